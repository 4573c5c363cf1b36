/*
 * One day's opening span as two free-text times, which ToString formats for display.
 */
namespace LayersDTO.Templating.Api
{
    public class Day
    {
        public string From { get; set; } = string.Empty;
        public string To { get; set; } = string.Empty;

        public override string ToString()
        {
            // Example: From "09:00" and To "17:00" give "09:00   -   17:00"; with only From set,
            // the result is "09:00   -   ".
            if (string.IsNullOrEmpty(From) && string.IsNullOrEmpty(To)) return string.Empty;
            return From + "   -   " + To;
        }
    }
}
