/*
 * Carries ArId, LayerId, an optional TemplateId and an Amount for an inventory addition.
 */
using System;

namespace LayersDTO;

public class AddInventoryRequest
{
    #region Properties

    public Guid? TemplateId { get; set; }
    
    public string ArId { get; set; }
    public string LayerId { get; set; }
    public int Amount { get; set; }

    #endregion
}
