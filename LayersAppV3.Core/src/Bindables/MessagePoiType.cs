/*
 * Lists message POI states; New is an alias with the same value as NewMessage.
 */
namespace LayersAppV3.Core.Bindables
{
    public enum MessagePoiType
    {
        Sent,
        Read,
        NewMessage,
        All,
        New = NewMessage
    }
}
