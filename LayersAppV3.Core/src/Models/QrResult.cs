/*
 * Abstract base for parsed QR contents, told apart by subtype: three carry a Guid (discount, layer
 * id, account) and one carries a full Layer.
 */
using System;
using LayersDTO;

namespace LayersAppV3.Core.Models
{
    public abstract class QrResult
    { }

    public class DiscountResult : QrResult
    {
        public Guid Value { get; set; }
    }

    public class LayerIdResult : QrResult
    {
        public Guid Value { get; set; }
    }

    public class LayerResult : QrResult
    {
        public Layer Value { get; set; }
    }

    public class AccountResult : QrResult
    {
        public Guid Value { get; set; }
    }
}
