using System;
using System.Linq;

namespace LayersAppV3.Core.Helpers
{
    public static class UrlToFileName
    {
        /// <summary>
        /// The local file name a downloaded URL is stored under: the URL without its scheme, every
        /// character that is not a letter, digit, '.', '-' or '_' replaced by '_'. So
        /// "https://host/media/a b.jpg" gives "host_media_a_b.jpg". Null stays null.
        /// </summary>
        public static string ConvertUrl(this string url)
        {
            if (string.IsNullOrEmpty(url))
                return url;

            var schemeEnd = url.IndexOf("://", StringComparison.Ordinal);
            var withoutScheme = schemeEnd >= 0 ? url.Substring(schemeEnd + 3) : url;

            return new string(withoutScheme.Select(c => char.IsLetterOrDigit(c) || c == '.' || c == '-' || c == '_' ? c : '_').ToArray());
        }
    }
}
