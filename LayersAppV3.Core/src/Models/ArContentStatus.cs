/*
 * Three AR content states with implicit values 0 to 2.
 */
namespace LayersAppV3.Core.Models
{
    public enum ArContentStatus
    {
        Initializing,
        Spawned,
        Action,
    }
}
