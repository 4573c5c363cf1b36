/*
 * Contract with four vibration calls of differing strength, one for selection feedback.
 */
namespace LayersAppV3.Core.Helpers
{
    public interface IHapticFeedBack
    {
        void VibrateLight();
        void VibrateSelection();
        void VibrateMedium();
        void VibrateHeavy();
    }
}
