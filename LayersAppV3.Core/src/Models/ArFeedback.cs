/*
 * AR guidance states. None shares Hide's value, so the two compare equal.
 */
namespace LayersAppV3.Core.Models
{
    public enum ArFeedback
    {
        Hide,
        Scanning,
        TapObject,
        SoundOn,
        None = Hide,
    }
}
