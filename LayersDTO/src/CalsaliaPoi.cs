/*
 * Links an Id and a LayerId to a long description text.
 */
namespace LayersDTO;

public class CalsaliaPoi
{
    #region Properties

    public string Id { get; set; }
    public string LayerId { get; set; }
    public string LongDescription { get; set; }

    #endregion
}
