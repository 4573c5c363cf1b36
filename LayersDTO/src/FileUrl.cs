/*
 * Wraps a single URL string in an object.
 */
namespace LayersDTO;

public class FileUrl
{
    public string UrlString { get; set; }
}
