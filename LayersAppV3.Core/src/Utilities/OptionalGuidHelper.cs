using System;

namespace LayersAppV3.Core.Utilities
{
    public static class OptionalGuidHelper
    {
        /// <summary>
        /// Null or empty gives null; any other text that is not a Guid throws FormatException.
        /// </summary>
        public static Guid? ToOptionalGuid(this string value)
        {
            return string.IsNullOrEmpty(value) ? (Guid?)null : new Guid(value);
        }
    }
}
