/*
 * Contract for AR content. It fetches online asset URLs and builds an app-side AR object from
 * template data and offline URLs. It also fetches a pick-up item's requirement and tests overlap
 * using four Xamarin.Forms points.
 */
using LayersAppV3.Core.Models;
using LayersDTO;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface IArLogic
    {
        Task<ArObjectUrl> GetArObjectOnlineUrls(Guid id, string layerId);
        /// <summary>
        /// Written fully qualified so the app model type is chosen regardless of the other imported
        /// namespaces.
        /// </summary>
        Task<LayersAppV3.Core.Models.ArObject> GetArObject(Guid id, Guid templateId, string layerId, string templateRef, bool pickUpItem, int? animationIndex, ArObjectUrl offlineUrls, string audioUrl = null);
        Task<RequiredObject> GetArObjectPickUpItem(Guid id, string layerId);
        bool ObjectsOverlap(Point l1, Point r1, Point l2, Point r2);
    }
}
