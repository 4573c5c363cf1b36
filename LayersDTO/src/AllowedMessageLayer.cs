/*
 * Pairs a layer's Guid and name with a company name.
 */
using System;

namespace LayersDTO;

public class AllowedMessageLayer
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string CompanyName { get; set; }
}
