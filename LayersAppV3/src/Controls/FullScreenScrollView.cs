/*
 * A ScrollView subclass with no members beyond a constructor calling the base.
 */
using LayersAppV3.Core.Utilities;
using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    public class FullScreenScrollView : ScrollView
    {
        public FullScreenScrollView() : base()
        {
        }
    }
}
