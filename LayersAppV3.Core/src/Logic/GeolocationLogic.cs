/*
 * Returns the device's position after making sure the app holds when-in-use location permission.
 * It asks for that permission when missing, then checks that the geolocator is available and
 * enabled. It prefers the last known location and falls back to a live fix with a timeout. Every
 * failure surfaces as a LogicException with translated text. Success sets
 * SessionManager.LocationAuthorized to true.
 */
using Plugin.Geolocator.Abstractions;
using System;
using System.Threading.Tasks;
using LayersAppV3.Core.DataAccess;
using LayersAppV3.Core.Exceptions;
using LayersAppV3.Core.Helpers;
using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Utilities;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using PermissionStatus = Xamarin.Essentials.PermissionStatus;

namespace LayersAppV3.Core.Logic
{
    public class GeolocationLogic : BaseLogic, IGeolocationLogic
    {
        private readonly ITranslator _translator;
        private readonly IGeolocator _geolocator;

        public GeolocationLogic(ITranslator translator, ILocalDataContext localDataContext, IGeolocator geolocator) : base(translator)
        {
            _translator = translator;
            _geolocator = geolocator;
        }

        public async Task<Position> GetCurrentLocation()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();

            if (status != PermissionStatus.Granted)
            {
                // The permission prompt runs on the main thread; the lambda writes the captured
                // status, which is awaited before the check below reads it.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    var result = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                    // Any result other than Granted, such as Restricted, is collapsed to Denied.
                    status = result == PermissionStatus.Granted ? PermissionStatus.Granted : PermissionStatus.Denied;
                });
            }

            if (status != PermissionStatus.Granted)
                throw new LogicException(_translator.Get("LocationNotAllowed"), _translator.Get("UnableToGetLocationMessage"), null, ResultCode.Other);

            // Availability means the device supports location at all; enabled, checked next, means
            // it is switched on.
            if (!_geolocator.IsGeolocationAvailable)
                throw new LogicException(_translator.Get("GeolocationErrorMessage"), _translator.Get("GPSNotSupportedMessage"), null, ResultCode.Other);

            if (!_geolocator.IsGeolocationEnabled)
                throw new LogicException(_translator.Get("GeolocationErrorMessage"), _translator.Get("GPSNotEnabledMessage"), null, ResultCode.Other);

            Position position;
            try
            {
                // Set on the shared geolocator instance, so the value stays for later users of it.
                _geolocator.DesiredAccuracy = Constants.DEFAULT_ACCURACY_IN_METERS;

                position = await _geolocator.GetLastKnownLocationAsync();
                if (position != null)
                {
                    //got a cahched position, so let's use it.
                    SessionManager.LocationAuthorized = true;
                    return position;
                }

                // Null means no cancellation token and true asks for heading; the call gives up
                // after the configured timeout.
                position = await _geolocator
                    .GetPositionAsync(
                        TimeSpan.FromSeconds(Constants.DEFAULT_GEOLOCATOR_TIMEOUT_IN_SECONDS), null, true);
            }
            catch (Exception e)
            {
                // Failures of either lookup, timeouts included, are tracked and wrapped with the
                // same generic location message.
                Crashes.TrackError(e);
                throw new LogicException(_translator.Get("GeolocationErrorMessage"), _translator.Get("CurrentLocationErrorMessage"), e, ResultCode.Other);
            }

            // The live lookup can complete without a position, which gets the same message as a
            // thrown error.
            if (position == null)
                throw new LogicException(_translator.Get("GeolocationErrorMessage"), _translator.Get("CurrentLocationErrorMessage"), null, ResultCode.Other);

            SessionManager.LocationAuthorized = true;
            return position;
        }
    }
}
