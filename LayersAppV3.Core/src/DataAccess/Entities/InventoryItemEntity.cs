/*
 * Row shape that sqlite-net maps to the collected-items table LocalDataContext creates;
 * InventoryItemMapper copies it to and from the service's InventoryItem.
 */
using System;
using SQLite;

namespace LayersAppV3.Core.DataAccess.Entities
{
    /// <summary>
    /// A collected AR item; Send tells whether the server has it.
    /// </summary>
    public class InventoryItemEntity
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public Guid ArItemId { get; set; }
        /// <summary>
        /// Nullable, so a row may belong to no template.
        /// </summary>
        public Guid? TemplateId { get; set; }
        public string UserId { get; set; }
        public string LayerId { get; set; }
        public string Name { get; set; }
        public int Quantity { get; set; }
        public string ImageUrl { get; set; }
        public string ImageOfflineUrl { get; set; }
        public bool NewItem { get; set; }
        /// <summary>
        /// ToEntity never sets it, so a row built from a service item starts false.
        /// </summary>
        public bool Send { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
    }
}
