/// <summary>
/// Layer id with its last-updated time kept as a string rather than a DateTime.
/// </summary>
public class LayerSyncModel
{
    public string LayerId { get; set; }
    public string LastUpdated { get; set; }
}
