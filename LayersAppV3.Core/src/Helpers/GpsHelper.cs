/*
 * Turns location accuracy readings into Low, Medium or High signal levels and can show a
 * low-signal dialog through a private event. VerifyGpsSignal feeds UpdateGpsSignalStrength, which
 * fires the event only on a first reading or a drop in level. The handler added by
 * InitGpsSignalStrengthCheck then decides whether to show the dialog. All state is static and
 * shared by every caller.
 */
using System;
using FFImageLoading.Forms;
using Plugin.Geolocator.Abstractions;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Dialogs;
using Xamarin.Essentials;

namespace LayersAppV3.Core.Helpers
{
    public static class GpsHelper
    {
        /// <summary>
        /// Starts with a no-op handler so Invoke works before InitGpsSignalStrengthCheck runs; each
        /// Init call adds one more handler.
        /// </summary>
        private static event Action<GpsSignalStrength> NotifyNewGpsStrength = (x) => { };

        private static GpsSignalStrength? _currentGpsSignalStrength = null;
        private static DateTime? _gpsSignalDialogLastTriggerdAt = null;
        private static bool _lowSignalIsNotified = false;
        private const int DialogTriggerDelayMinutes = 3;

        public static void InitGpsSignalStrengthCheck(IDialogs dialogs, ITranslator translator)
        {
            NotifyNewGpsStrength += async (gpsSignalStrength) =>
            {
                // Runs before _currentGpsSignalStrength is updated, so it still holds the previous
                // level. A dialog is due on Low when there was no previous level, no dialog has
                // been shown yet, or the last one was more than three minutes ago.
                var triggerNotification = gpsSignalStrength == GpsSignalStrength.Low &&
                    (!_currentGpsSignalStrength.HasValue || (!_gpsSignalDialogLastTriggerdAt.HasValue || DateTime.Now > _gpsSignalDialogLastTriggerdAt?.AddMinutes(DialogTriggerDelayMinutes)));

                if (!triggerNotification)
                    return;

                _gpsSignalDialogLastTriggerdAt = DateTime.Now;

                if (!_lowSignalIsNotified)
                {
                    _lowSignalIsNotified = true;
                    var result = await MainThread.InvokeOnMainThreadAsync(() => dialogs.ShowDialog(
                        title: translator.Get("GpsSignalLowTitle"),
                        message: translator.Get("GpsSignalLowMessage"),
                        cancel: null,
                        accept: "OK"
                    ));
                    // The flag is cleared only when ShowDialog returns true.
                    _lowSignalIsNotified = !result;
                }
            };
        }

        public static void ResetCurrentGpsSignal()
        {
            // With no current level, the next reading notifies whatever its level.
            _currentGpsSignalStrength = null;
        }

        public static void VerifyGpsSignal(Position userPosition)
        {
            var accuracy = userPosition?.Accuracy;
            if (!accuracy.HasValue)
                return;

            // E.g. accuracy 120 gives Low, 75 gives Medium, and exactly 50 gives High.
            if (accuracy > 100)
                UpdateGpsSignalStrength(GpsSignalStrength.Low);
            else if (accuracy > 50)
                UpdateGpsSignalStrength(GpsSignalStrength.Medium);
            else
                UpdateGpsSignalStrength(GpsSignalStrength.High);
        }

        private static void UpdateGpsSignalStrength(GpsSignalStrength gpsSignalStrength)
        {
            if (_currentGpsSignalStrength == gpsSignalStrength)
                return;

            // The enum order is Low < Medium < High, so only a first reading or a weaker level
            // notifies.
            if (!_currentGpsSignalStrength.HasValue || gpsSignalStrength < _currentGpsSignalStrength)
                NotifyNewGpsStrength.Invoke(gpsSignalStrength);

            _currentGpsSignalStrength = gpsSignalStrength;
        }

        private enum GpsSignalStrength
        {
            Low,
            Medium,
            High
        }
    }
}
