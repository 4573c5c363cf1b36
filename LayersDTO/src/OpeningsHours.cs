/*
 * Opening hours as one free-form string per weekday, Monday through Sunday, with no parsing or
 * checks here.
 */
namespace LayersDTO
{
    public class OpeningsHours
    {
        public string Monday { get; set; }
        public string Tuesday { get; set; }
        public string Wednesday { get; set; }
        public string Thursday { get; set; }
        public string Friday { get; set; }
        public string Saturday { get; set; }
        public string Sunday { get; set; }
    }
}
