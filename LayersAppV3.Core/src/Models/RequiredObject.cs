/*
 * A required object with its id, image URL, name, remaining not-found count and a flag for other
 * items in this POI.
 */
using System;

namespace LayersAppV3.Core.Models
{
    public class RequiredObject
    {
        public Guid Id { get; set; }

        public string ImageUrl { get; set; }

        public string Name { get; set; }

        public int QuantityNotFoundYet { get; set; }

        public bool FindOtherItemsInThisPoi { get; set; }
    }
}
