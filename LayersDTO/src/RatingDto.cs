/*
 * Rating by a person for a POI or a layer, both optional Guids, with an integer value and
 * timestamps.
 */
using System;

namespace LayersDTO;

public class RatingDto
{
    public Guid Id { get; set; }
    public string PersonId { get; set; }
    public Guid? PoiId { get; set; }
    public Guid? LayerId { get; set; }
    public int RatingValue { get; set; }
    public DateTime Created { get; set; }
    public DateTime Updated { get; set; }
}
