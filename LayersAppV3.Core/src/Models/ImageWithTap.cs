/*
 * Pairs an image URL with a Xamarin.Forms command. Running TapCommand calls TapClickEventHandler
 * with this instance, so the handler receives the tapped image.
 */
using LayersDTO;
using System;
using Xamarin.Forms;

namespace LayersAppV3.Core.Models
{
    public class ImageWithTap
    {
        public FileUrl Url { get; set; }

        public Action<ImageWithTap> TapClickEventHandler;

        public Command TapCommand { get; set; }

        public ImageWithTap()
        {
            TapCommand = new Command(OnImageClicked);
        }

        void OnImageClicked()
        {
            TapClickEventHandler.Invoke(this);
        }
    }
}
