using System;
using Xamarin.Forms;

namespace LayersAppV3.Core.Controls
{
    /// <summary>
    /// Wraps a view (an image) so that it can be zoomed with two fingers, between 1x and 4x around
    /// the pinch point, and moved with one finger while zoomed in.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        private const double MaxScale = 4;

        private double _panStartX;
        private double _panStartY;

        public PinchToZoomContainer()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += OnPinchUpdated;
            GestureRecognizers.Add(pinch);

            var pan = new PanGestureRecognizer();
            pan.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(pan);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (Content == null) return;

            switch (e.Status)
            {
                case GestureStatus.Started:
                    Content.AnchorX = 0;
                    Content.AnchorY = 0;
                    break;
                case GestureStatus.Running:
                    var oldScale = Content.Scale;
                    var newScale = Math.Max(1, Math.Min(MaxScale, oldScale * e.Scale));
                    // Keeps the pinch point (given as a fraction of the content) under the fingers:
                    // the content moves by how much that point shifts as the scale changes.
                    var originX = e.ScaleOrigin.X * Content.Width;
                    var originY = e.ScaleOrigin.Y * Content.Height;
                    var pointX = (originX - Content.TranslationX) / oldScale;
                    var pointY = (originY - Content.TranslationY) / oldScale;
                    Content.Scale = newScale;
                    Content.TranslationX = Clamp(originX - pointX * newScale, Content.Width, newScale);
                    Content.TranslationY = Clamp(originY - pointY * newScale, Content.Height, newScale);
                    break;
            }
        }

        private void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Panning only moves zoomed-in content.
            if (Content == null || Content.Scale <= 1) return;

            switch (e.StatusType)
            {
                case GestureStatus.Started:
                    _panStartX = Content.TranslationX;
                    _panStartY = Content.TranslationY;
                    break;
                case GestureStatus.Running:
                    Content.TranslationX = Clamp(_panStartX + e.TotalX, Content.Width, Content.Scale);
                    Content.TranslationY = Clamp(_panStartY + e.TotalY, Content.Height, Content.Scale);
                    break;
            }
        }

        /// <summary>
        /// With the anchor at the top left, a translation between -(scale - 1) * size and 0 keeps
        /// the scaled content covering the container.
        /// </summary>
        private static double Clamp(double translation, double size, double scale) =>
            Math.Min(0, Math.Max(-(scale - 1) * size, translation));
    }
}
