/*
 * Declares async generic storage operations over mapped types and primary keys, plus a synchronous
 * TableExists check by name. Only the reads require T to be a class with a parameterless
 * constructor. Every write and delete reports a bool per call. Dispose returns a Task, so callers
 * await it instead of relying on IDisposable.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LayersAppV3.Core.DataAccess
{
    public interface ILocalDataContext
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
        bool TableExists(string name);
    }
}
