/*
 * Discount with business and discount names, a Coins value and an optional required AR object and
 * quantity; its string fields start empty, not null.
 */
using System;

namespace LayersDTO;

public class DiscountDto
{
    public Guid Id { get; set; }
    public string LayerId { get; set; } = "";
    public string BusinessName { get; set; } = "";
    public string DiscountName { get; set; } = "";
    public string UserId { get; set; } = "";
    public int Coins { get; set; }
    public Guid? ArObjectIdNeeded { get; set; }
    public ArObject ArObjectNeeded { get; set; }
    public int ArObjectQuantity { get; set; }
}
