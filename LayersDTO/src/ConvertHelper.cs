/*
 * Formats a byte count as megabyte text.
 */
using System;

namespace LayersDTO
{
    public static class ConvertHelper
    {
        public static string ConvertToMB(int size)
        {
            try
            {
                // Divides by 1024 squared, so 1572864 gives "1.50 MB" and 0 gives "0.00 MB"; the
                // decimal separator follows the current culture.
                float result = size / 1048576f;
                return result.ToString("0.00") + " MB";
            }
            catch
            {
                return String.Empty;
            }
        }
    }
}
