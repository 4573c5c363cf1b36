/*
 * Map display choices whose implicit values 0 to 3 follow declaration order.
 */
namespace LayersAppV3.Core.Models
{
    public enum DisplayMode
    {
        Automatic,
        Light,
        Dark,
        Satellite,
    }
}
