using Xamarin.Forms;

namespace LayersAppV3.Controls
{
    /// <summary>
    /// A Frame that switches itself to the Material visual when constructed.
    /// </summary>
    public class CustomShadowFrame : Frame
    {       

        public CustomShadowFrame() : base()
        {            
                Visual = VisualMarker.Material;            
        }
    }    
}
