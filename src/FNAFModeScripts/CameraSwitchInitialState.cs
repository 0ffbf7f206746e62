/*
 * Two-value starting state for a camera switch: Off is 0, On is 1.
 */
namespace FNAFModeScripts
{
    public enum CameraSwitchInitialState
    {
        Off = 0,
        On = 1,
    };
}
