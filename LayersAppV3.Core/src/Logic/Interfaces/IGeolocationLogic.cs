/*
 * Contract returning the current position as a Geolocator plugin Position.
 */
using Plugin.Geolocator.Abstractions;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface IGeolocationLogic
    {
        Task<Position> GetCurrentLocation();
    }
}
