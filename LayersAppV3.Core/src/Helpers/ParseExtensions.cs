/*
 * Pulls identifiers from shared links: it checks for a path marker, then takes the text after the
 * last '/', either as a Guid or, for game links, as a plain string.
 */
using System;
using System.Linq;

namespace LayersAppV3.Core.Helpers
{
    public static class ParseExtensions
    {
        public static bool TryParseDiscountCode(this string possibleId, out Guid guid)
        {
            return TryParseGuid(possibleId, "/discount/", out guid);
        }

        public static bool TryParseLayerId(this string possibleId, out Guid guid)
        {
            return TryParseGuid(possibleId, "/layer/", out guid);
        }

        public static bool TryParseAccountCode(this string possibleId, out Guid guid)
        {
            return TryParseGuid(possibleId, "/account/", out guid);
        }

        /// <summary>
        /// The marker check ignores case because the input is lowercased and every marker passed in
        /// is lowercase, while the Guid is read from the original text; a null input throws on
        /// ToLower.
        /// </summary>
        static bool TryParseGuid(string possibleGuid, string containsText, out Guid guid)
        {
            guid = Guid.Empty;
            if (!possibleGuid.ToLower().Contains(containsText))
                return false;
            // For input ending in "/layer/abc", the last segment "abc" is not a Guid, so the
            // method returns false and guid stays Guid.Empty; a trailing '/' gives an empty
            // segment and also false.
            string id = possibleGuid.Split('/').Last();
            return Guid.TryParse(id, out guid);
        }

        /// <summary>
        /// No format check is made on the code, so an input ending in '/' returns true with an
        /// empty gameCode.
        /// </summary>
        public static bool TryParseGameCode(this string text, out string gameCode)
        {
            gameCode = null;
            if (!text.ToLower().Contains("/game/"))
                return false;

            gameCode = text.Split('/').Last();

            return true;
        }
    }
}
