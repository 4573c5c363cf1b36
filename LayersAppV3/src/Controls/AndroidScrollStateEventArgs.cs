using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// Event arguments carrying a scroll state.
    /// </summary>
    public class AndroidScrollStateEventArgs
    {
        /// <summary>Gets or sets the AndroidScrollState value.</summary>
        public AndroidScrollState State { get; set; }
    }
}
