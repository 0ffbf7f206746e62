/*
 * Contract for objects that report whether they draw power and how fast.
 */
namespace FNAFModeScripts
{
    public interface IFNAFPowerConsumer 
    {
        bool IsConsumingPower();
        float GetPowerDrainRate();
    };
}
