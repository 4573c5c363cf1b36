/*
 * Email with an optional app type; LayerUser starts as true.
 */
namespace LayersDTO;

public class ForgotPassword
{
    public string Email { get; set; }
    public FilteringLayerType? AppType { get; set; }

    public bool LayerUser { get; set; } = true;
}
