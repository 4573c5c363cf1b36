namespace LayersAppV3.Core.Models
{
    /// <summary>
    /// The kinds of QR code a scan may accept.
    /// </summary>
    public enum QrType
    {
        Layer,
        LayerId,
        Discount,
        Account,
        Answer,
        LayerComplete
    }
}
