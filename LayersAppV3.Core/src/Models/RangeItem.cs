/*
 * A labelled distance: a display name paired with a range in meters, both set by the constructor.
 */
using System;

namespace LayersAppV3.Core.Models
{
    public class RangeItem  
    {
        public RangeItem(string name, int meters)
        {
            Name = name;
            Meters = meters;
        }
        public String Name { get; set; }
        public int Meters { get; set; }
    }
}
