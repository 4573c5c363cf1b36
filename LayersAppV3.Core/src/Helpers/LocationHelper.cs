using Plugin.Geolocator.Abstractions;
using LayersDTO;
using System;

namespace LayersAppV3.Core.Helpers
{
    public static class LocationHelper
    {
        public const double EarthRadiusInMiles = 3956.0;
        public const double EarthRadiusInKilometers = 6367.0;

        #region Geocode conversion: Degree to Radian

        //This function converts decimal degree to radian    
        public static double ToRadian(double val)
        {
            // For example, 180 degrees gives π.
            return (Math.PI / 180) * val;
        }

        //This function returns the difference of two decimal degree values in radian   
        public static double DiffRadian(double val1, double val2)
        {
            // Order matters: the result is val2 minus val1, so swapping arguments flips the sign.
            return ToRadian(val2) - ToRadian(val1);
        }

        #endregion

        public static double GetDistance(this Plugin.Geolocator.Abstractions.Position userPosition, LayersDTO.Position poi)
        {
            // Result is in kilometers; the multiply and divide by 1000 cancel.
            var meters = GeolocatorUtils.CalculateDistance(userPosition.Latitude, userPosition.Longitude, poi.Latitude, poi.Longitude, GeolocatorUtils.DistanceUnits.Kilometers) * 1000;
            return meters / 1000;
        }


        //This function calculate the distance between two Geocode coordinates in miles or kilometers 
        public enum GeoCodeCalcMeasurement { Miles = 0, Kilometers = 1 };
        public static double CalcDistance(double lat1, double lng1, double lat2, double lng2)
        {
            // Defaults to miles.
            return CalcDistance(lat1, lng1, lat2, lng2, GeoCodeCalcMeasurement.Miles);
        }

        //This function calculate the distance between two Geocode coordinates in miles or kilometers 
        public static double CalcDistance(double lat1, double lng1, double lat2, double lng2, GeoCodeCalcMeasurement m)
        {
            double radius = EarthRadiusInMiles;

            if (m == GeoCodeCalcMeasurement.Kilometers)
            {
                radius = EarthRadiusInKilometers;
            }

            // Haversine formula; Min(1, …) keeps rounding from pushing Asin's argument above 1,
            // which would give NaN.
            return radius * 2 * Math.Asin(Math.Min(1, Math.Sqrt((Math.Pow(Math.Sin((DiffRadian(lat1, lat2)) / 2.0), 2.0) + Math.Cos(ToRadian(lat1)) * Math.Cos(ToRadian(lat2)) * Math.Pow(Math.Sin((DiffRadian(lng1, lng2)) / 2.0), 2.0)))));
        }
    }
}
