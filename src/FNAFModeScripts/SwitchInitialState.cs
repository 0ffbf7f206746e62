/*
 * Two-value starting state for a switch: Off is 0, On is 1.
 */
namespace FNAFModeScripts
{
    public enum SwitchInitialState
    {
        Off = 0,
        On = 1,
    };
}
