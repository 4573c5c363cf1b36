namespace LayersDTO
{
    public interface IResponseMessage<T> where T : class
    {
    }

    public interface IBadResponseMessage
    {
    }

    /// <summary>
    /// Marks what one page hands the next when it opens it.
    /// </summary>
    public interface INavigationArgument
    {
    }

    public interface IArObject
    {
    }

    /// <summary>
    /// Common part of the POI models.
    /// </summary>
    public class GeneralPoiData
    {
    }

    public class EncodedUrl
    {
    }
}
