/*
 * Contract reporting AR availability as none, ok or not installed.
 */
namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface ISystemInfo
    {
        ARSupport HasArSupport();
    }

    public enum ARSupport
    {
        None,
        Ok,
        NotInstalled,
    }
}
