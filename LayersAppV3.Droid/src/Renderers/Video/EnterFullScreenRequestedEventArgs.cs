/*
 * Event data that carries the Android view to show when a video asks for full-screen mode.
 */
using System;
using Android.Views;

namespace LayersAppV3.Droid.Renderers.Video
{
    public class EnterFullScreenRequestedEventArgs : EventArgs
    {
        public EnterFullScreenRequestedEventArgs(View view)
        {
            View = view;
        }

        public View View { get; }
    }
}
