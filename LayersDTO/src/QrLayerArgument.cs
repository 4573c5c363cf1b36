/*
 * Navigation argument that carries a whole Layer object, set through the constructor.
 */
namespace LayersDTO
{
    public class QrLayerArgument : INavigationArgument
    {
        public Layer Layer { get; set; }

        public QrLayerArgument(Layer layer)
        {
            Layer = layer;
        }
    }
}
