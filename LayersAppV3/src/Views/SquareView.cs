/*
 * Keeps the view square by setting its height request to its width after each size allocation.
 */
using Xamarin.Forms;

namespace LayersAppV3.Views
{
    public class SquareView : ContentView
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            base.HeightRequest = this.Width;
        }
    }
}
