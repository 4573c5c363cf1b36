/*
 * Has the same fields as ForgotPassword, but AppType is not nullable, so it defaults to AllLayers.
 */
namespace LayersDTO;

public class ForgotPasswordModel
{
    public string Email { get; set; }
    public FilteringLayerType AppType { get; set; }
    public bool LayerUser { get; set; } = true;
}
