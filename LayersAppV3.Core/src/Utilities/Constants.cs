/*
 * App-wide defaults for location handling and the API version, kept as public statics that stay
 * writable at runtime.
 */
using LayersAppV3.Core.Bindables;
using LayersDTO;

namespace LayersAppV3.Core.Utilities
{
    public static class Constants
    {
        /// <summary>
        /// Builds a fresh instance per call, so edits made by one caller never reach another.
        /// </summary>
        public static PlaceBindable DefaultLocation()
        {
            return new PlaceBindable()
            {
                Name = "De Bilt",
                Latitude = 52.107338,
                Longitude = 5.186354
            };
        }



        public static int DEFAULT_ACCURACY_IN_METERS = 50;
        public static int DEFAULT_GEOLOCATOR_TIMEOUT_IN_SECONDS = 5;
        public static int DEFAULT_RADIUS_IN_METERS = 5000;

        public static string APIVERSION { get; set; }= "2.0";
        public static bool NotRecreatieschap = true;
    }
}
