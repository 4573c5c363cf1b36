/*
 * Title, sender, image URL and the id of the PersonalPoi it points to.
 */
using System;

namespace LayersDTO;

public class Notification
{
    public string Title { get; set; }
    public string UserFrom { get; set; }
    public string ImageUrl { get; set; }
    public Guid PersonalPoiId { get; set; }
}
