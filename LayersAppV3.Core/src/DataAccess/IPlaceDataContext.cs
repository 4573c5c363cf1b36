/*
 * Declares the same async generic storage operations as ILocalDataContext, but without
 * TableExists. Only the reads require a class with a parameterless constructor. Every write and
 * delete returns a bool. Dispose is an awaitable Task rather than IDisposable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.DataAccess
{
    public interface IPlaceDataContext
    {
        Task Dispose();
        Task<IEnumerable<T>> GetAll<T>() where T : class, new();
        Task<TMappedType> FindByPrimaryKey<TMappedType>(object primaryKey) where TMappedType : class, new();
        Task<bool> Delete<T>(object primaryKey);
        Task<bool> UpdateMappedObject<TMappedType>(TMappedType mappedTypeInstance);
        Task<bool> DeleteMappedObject<TMappedType>(TMappedType mappedTypeInstance);
        Task<bool> InsertMappedObject<TMappedType>(TMappedType mappedTypeInstance);
        Task<bool> InsertOrUpdateMappedObject<TMappedType>(TMappedType mappedTypeInstance);
        Task<bool> InsertRange<TMappedType>(IEnumerable<TMappedType> mappedTypeInstanceList);
        Task<bool> DeleteAll<TMappedType>();
    }
}
