/*
 * Declares two marker interfaces and two enums, none with members.
 */
namespace LayersDTO.LayersApi
{
    public interface IApiPoi
    {
    }

    public interface IBaseApiTemplate
    {
    }

    public enum ApiKeyType
    {
    }

    public enum ApiKeyStatus
    {
    }
}
