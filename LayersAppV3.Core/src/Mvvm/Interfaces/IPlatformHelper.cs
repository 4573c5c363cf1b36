/*
 * Contract with one method to open the platform settings.
 */
namespace LayersAppV3.Core.Mvvm.Interfaces
{
    public interface IPlatformHelper
    {
        void OpenSettings();
    }
}
