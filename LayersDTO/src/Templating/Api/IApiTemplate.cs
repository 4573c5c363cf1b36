/*
 * Declares IApiTemplate, an empty interface extending IBaseApiTemplate from LayersApi.
 */
namespace LayersDTO.Templating.Api
{
    public interface IApiTemplate : LayersDTO.LayersApi.IBaseApiTemplate
    {
    }
}
