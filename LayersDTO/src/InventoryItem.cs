/*
 * Inventory entry of an AR item for a user and layer, with a quantity, a NewItem flag, a name,
 * images and timestamps.
 */
using System;

namespace LayersDTO;

public class InventoryItem
{
    #region Properties

    public Guid Id { get; set; }
    public Guid ArItemId { get; set; }
    public Guid? TemplateId { get; set; }
    public string UserId { get; set; }
    public string LayerId { get; set; }
    public int Quantity { get; set; }
    public bool NewItem { get; set; }
    /// <summary>
    /// Returns OfflineImageUrl whenever it is non-null, even if it is empty; otherwise it returns
    /// ImageUrl.
    /// </summary>
    public string Image => OfflineImageUrl ?? ImageUrl;
    public string ImageUrl { get; set; }
    public string OfflineImageUrl { get; set; }
    public string Name { get; set; }

    public DateTime Created { get; set; }
    public DateTime Updated { get; set; }

    #endregion
}
