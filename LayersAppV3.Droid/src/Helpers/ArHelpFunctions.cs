/*
 * Holds AR and geographic math helpers, plus a platform helper that opens the app's system
 * settings page. GenerateRandomCoordinates picks a uniformly random point in the rectangle spanned
 * by a detected plane's extents around its center. It keeps the center's height and rotation and
 * anchors a node there. DegreeBearing gives the rhumb-line bearing between two coordinates in
 * degrees from 0 to 360. ArAnimationModel groups a template id, a model animator and an animation
 * index.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Net;
using Google.AR.Core;
using Google.AR.Sceneform;
using Google.AR.Sceneform.Animation;
using LayersAppV3.Controls;
using LayersAppV3.Core.Mvvm.Interfaces;

namespace LayersAppV3.Droid.Helpers
{
    public class ArAnimationModel
    {
        public Guid? TemplateId { get; set; }
        public ModelAnimator ModelAnimator { get; set; }
        public int? AnimationIndex { get; set; }
    }

    public static class ArHelpFunctions
    {
        private static readonly Random Random = new Random();

        public static float DegreesToRadians(float degrees) => (float)(degrees * (Math.PI / 180));

        public static AnchorNode GenerateRandomCoordinates(Plane plane)
        {
            var theCenterPose = plane.CenterPose;
            // Extents are full widths, so halving gives the offset from the center; center x 1.0
            // with ExtentX 2.0 gives x in [0, 2]. The rectangle is aligned to world X and Z, not
            // turned with the plane.
            var extentX = plane.ExtentX / 2;
            var extentZ = plane.ExtentZ / 2;

            var minPoint = new Xamarin.Forms.Point(theCenterPose.Tx() - extentX, theCenterPose.Tz() - extentZ);
            var maxPoint = new Xamarin.Forms.Point(theCenterPose.Tx() + extentX, theCenterPose.Tz() + extentZ);

            var newX = GetRandomCoordinate(minPoint.X, maxPoint.X);
            var newZ = GetRandomCoordinate(minPoint.Y, maxPoint.Y);

            var posArray = new List<float>
            {
                (float) newX,
                theCenterPose.Ty(),
                (float) newZ
            };

            var randomPose = new Pose(posArray.ToArray(), theCenterPose.GetRotationQuaternion());
            var anchor = plane.CreateAnchor(randomPose);
            var anchorNode = new AnchorNode(anchor);
            return anchorNode;
        }

        public static double DegreeBearing(double lat1, double lon1, double lat2, double lon2)
        {
            var dLon = ToRad(lon2 - lon1);
            // dPhi is the difference between the two latitudes projected onto Mercator, which the
            // rhumb-line bearing needs.
            var dPhi = Math.Log(Math.Tan(ToRad(lat2) / 2 + Math.PI / 4.0) / Math.Tan(ToRad(lat1) / 2 + Math.PI / 4.0));
            // Takes the shorter way across the antimeridian; for lon1 170 and lon2 -170, dLon of
            // -340° becomes +20°.
            if (Math.Abs(dLon) > Math.PI)
                dLon = dLon > 0 ? -(2 * Math.PI - dLon) : 2 * Math.PI + dLon;

            return ToBearing(Math.Atan2(dLon, dPhi));
        }

        private static double ToRad(double degrees)
        {
            return degrees * (Math.PI / 180);
        }

        private static double ToDegrees(double radians)
        {
            return radians * 180 / Math.PI;
        }

        /// <summary>
        /// Atan2 returns -π to π; adding 360 and taking the remainder maps -90° to 270°.
        /// </summary>
        private static double ToBearing(double radians)
        {
            // convert radians to degrees (as bearing: 0...360)
            return (ToDegrees(radians) + 360) % 360;
        }


        private static double GetRandomCoordinate(double min, double max)
        {
            return Random.NextDouble() * (max - min) + min;
        }
    }

    public class PlatformHelper : IPlatformHelper
    {
        readonly Context Context;

        public PlatformHelper()
        {
            Context = Application.Context;
        }

        public void OpenSettings()
        {
            // SetAction replaces the MAIN action, so the app-details settings screen opens, and
            // the package URI selects this app's page.
            var intent = new Intent("android.intent.action.MAIN").SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");
            // NewTask is needed because the activity is started from the application context, not
            // from an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            intent.SetData(Android.Net.Uri.Parse("package:" + Context.PackageName));
            Context.StartActivity(intent);
        }
    }
}
