using LayersDTO;
using Newtonsoft.Json;

namespace LayersAppV3.Core.Helpers
{
    public static class ArObjectUrlExtensions
    {
        /// <summary>
        /// A copy sharing no objects with the original, so changing the copy's URLs leaves the
        /// original's alone.
        /// </summary>
        public static ArObjectUrl DeepCopy(this ArObjectUrl arObjectUrl) =>
            JsonConvert.DeserializeObject<ArObjectUrl>(JsonConvert.SerializeObject(arObjectUrl));
    }
}
