/*
 * One translation of a layer's title and descriptions into LangCode, linked back to its Layer.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace LayersDTO;

public class LayerTranslate
{
    #region Properties

    public Guid Id { get; set; }
    /// <summary>
    /// [ForeignKey] names LayerId as the key behind the Layer reference.
    /// </summary>
    [ForeignKey("LayerId")]
    public Layer Layer { get; set; }
    public string LayerId { get; set; }
    public string LangCode { get; set; }
    public string Title { get; set; }
    public string ShortDescription { get; set; }
    public string Description { get; set; }
    public DateTime Created { get; set; }

    #endregion
}
