/*
 * Lists template ids together with the layer id they apply to.
 */
using System.Collections.Generic;

namespace LayersDTO;

public class CollectCoin
{
    #region Properties

    public List<string> TemplateIds { get; set; }


    public string LayerId { get; set; }

    #endregion
}
