using System.IO;
using System.Linq;
using System.Reflection;

namespace LayersAppV3.Core
{
    public static class ResourceLoader
    {
        /// <summary>
        /// The text of a resource embedded in the assembly, found by its file name (the end of
        /// its manifest name), e.g. "MapStyle.json".
        /// </summary>
        public static string GetEmbeddedResourceString(Assembly assembly, string resourceFileName)
        {
            var resourceName = assembly.GetManifestResourceNames()
                .Single(name => name == resourceFileName || name.EndsWith("." + resourceFileName));

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
