using LayersAppV3.Core.DataAccess.Entities;
using LayersDTO;

namespace LayersAppV3.Core.Helpers.Mappers
{
    /// <summary>
    /// Between the inventory item the service sends and its stored row. The offline image URL is
    /// ImageOfflineUrl in the row and OfflineImageUrl in the item; Send exists only in the row.
    /// </summary>
    public static class InventoryItemMapper
    {
        public static InventoryItemEntity ToEntity(this InventoryItem item)
        {
            return new InventoryItemEntity
            {
                Id = item.Id,
                ArItemId = item.ArItemId,
                TemplateId = item.TemplateId,
                UserId = item.UserId,
                LayerId = item.LayerId,
                Name = item.Name,
                Quantity = item.Quantity,
                ImageUrl = item.ImageUrl,
                ImageOfflineUrl = item.OfflineImageUrl,
                NewItem = item.NewItem,
                Created = item.Created,
                Updated = item.Updated
            };
        }

        public static InventoryItem ToDto(this InventoryItemEntity entity)
        {
            return new InventoryItem
            {
                Id = entity.Id,
                ArItemId = entity.ArItemId,
                TemplateId = entity.TemplateId,
                UserId = entity.UserId,
                LayerId = entity.LayerId,
                Name = entity.Name,
                Quantity = entity.Quantity,
                ImageUrl = entity.ImageUrl,
                OfflineImageUrl = entity.ImageOfflineUrl,
                NewItem = entity.NewItem,
                Created = entity.Created,
                Updated = entity.Updated
            };
        }
    }
}
