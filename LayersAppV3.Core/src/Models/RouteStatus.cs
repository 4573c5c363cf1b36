/*
 * Route states: none, first stage and editing, with implicit values 0 to 2.
 */
namespace LayersAppV3.Core.Models
{
    public enum RouteStatus
    {
        None,
        FirstStage,
        Editing
    }
}
