/*
 * A week of opening hours with one Day per weekday, each created empty so callers can read any day
 * without null checks.
 */
namespace LayersDTO.Templating.Api
{
    public class OpeningHours
    {

        /// <summary>
        /// Each Day starts with empty From and To, so its ToString is empty until set; a setter can
        /// still assign null afterwards.
        /// </summary>
        public OpeningHours()
        {
            Monday = new Day();
            Tuesday = new Day();
            Wednesday = new Day();
            Thursday = new Day();
            Friday = new Day();
            Saturday = new Day();
            Sunday = new Day();
        }

        public Day Monday { get; set; }
        public Day Tuesday { get; set; }
        public Day Wednesday { get; set; }
        public Day Thursday { get; set; }
        public Day Friday { get; set; }
        public Day Saturday { get; set; }
        public Day Sunday { get; set; }
    }
}
