/*
 * Contract that maps a file name to a local file path.
 */
namespace LayersAppV3.Core.Mvvm.Interfaces
{
    public interface IFileHelper
    {
        string GetLocalFilePath(string filename);
    }
}
