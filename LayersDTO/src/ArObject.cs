/*
 * Describes one AR object: model URLs for iOS and Android, an iOS texture URL, an image URL,
 * animations kept as raw JSON text, a user id and timestamps.
 */
using System;
using Newtonsoft.Json;

namespace LayersDTO;

public class ArObject : IArObject
{

    #region Properties

    public Guid Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime Updated { get; set; }
    public string Name { get; set; }
    public string ArObjectIosUrl { get; set; }
    public string ArObjectAndroidUrl { get; set; }
    public string TextureIosUrl { get; set; }
    public string AnimationsJson { get; set; }
    public string ImageUrl { get; set; }
    public string UserId { get; set; }

    #endregion
}
