/*
 * Plays four strengths of vibration through the system vibrator taken from the current activity at
 * construction. On Android O and later, each uses a one-shot effect with a duration in
 * milliseconds and an amplitude; older versions accept only a duration.
 */
using Android.OS;

using LayersAppV3.Core.Helpers;

namespace LayersAppV3.Droid.Dependency
{
    public class HapticFeedBack : IHapticFeedBack
    {
        Vibrator _vibrator;

        public HapticFeedBack()
        {
            _vibrator =(Vibrator)Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.GetSystemService(Android.Content.Context.VibratorService);
        }

        public void VibrateHeavy()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                _vibrator.Vibrate(VibrationEffect.CreateOneShot(400, VibrationEffect.DefaultAmplitude));
            else
                _vibrator.Vibrate(400);
        }

        public void VibrateMedium()
        {
            // The newer path vibrates for 100 ms at amplitude 20 out of 255, while the older path
            // vibrates for 10 ms.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                _vibrator.Vibrate(VibrationEffect.CreateOneShot(100, 20));
            else
                _vibrator.Vibrate(10);
        }

        public void VibrateSelection()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                _vibrator.Vibrate(VibrationEffect.CreateOneShot(100, 50));
            else
                _vibrator.Vibrate(100);
        }

        public void VibrateLight()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                _vibrator.Vibrate(VibrationEffect.CreateOneShot(50, 15));
            else
                _vibrator.Vibrate(5);
        }
    }
}
