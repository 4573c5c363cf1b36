namespace LayersAppV3.Core.Localization
{
    /// <summary>
    /// Translation keys named in code.
    /// </summary>
    public static class TrKey
    {
        public const string InvalidQrCode = nameof(InvalidQrCode);
        public const string LayerNotFound = nameof(LayerNotFound);
    }
}
