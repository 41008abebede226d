/*
 * Names the haptic feedback kinds that callers can pick; nothing here plays them.
 */
namespace MoreMountains.NiceVibrations
{
    /* HAPTICS */
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact
    }
}
