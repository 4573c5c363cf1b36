namespace LayersAppV3.Core.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// The text with its first letter in upper case ("nature" gives "Nature"); null and empty
        /// text come back as they are.
        /// </summary>
        public static string ToUpperFirstLetter(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
