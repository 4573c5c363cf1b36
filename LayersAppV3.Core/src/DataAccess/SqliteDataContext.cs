using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;

namespace LayersAppV3.Core.DataAccess
{
    /// <summary>
    /// A SQLite database file with its tables, reached through sqlite-net. Each Boolean result
    /// tells whether a row was written or removed.
    /// </summary>
    public abstract class SqliteDataContext
    {
        private readonly SQLiteAsyncConnection _connection;

        /// <summary>
        /// Opens (or creates) the database file and creates the tables of the given types that it
        /// lacks.
        /// </summary>
        protected SqliteDataContext(string databasePath, params Type[] tables)
        {
            _connection = new SQLiteAsyncConnection(databasePath);
            var connection = _connection.GetConnection();
            using (connection.Lock())
            {
                connection.CreateTables(CreateFlags.None, tables);
            }
        }

        public Task Dispose() => _connection.CloseAsync();

        public async Task<IEnumerable<T>> GetAll<T>() where T : class, new() =>
            await _connection.Table<T>().ToListAsync();

        /// <summary>
        /// Null when no row has this key.
        /// </summary>
        public Task<TMappedType> FindByPrimaryKey<TMappedType>(object primaryKey) where TMappedType : class, new() =>
            _connection.FindAsync<TMappedType>(primaryKey);

        public async Task<bool> Delete<T>(object primaryKey) =>
            await _connection.DeleteAsync(primaryKey, await _connection.GetMappingAsync(typeof(T))) > 0;

        public async Task<bool> UpdateMappedObject<TMappedType>(TMappedType mappedTypeInstance) =>
            await _connection.UpdateAsync(mappedTypeInstance, typeof(TMappedType)) > 0;

        public async Task<bool> DeleteMappedObject<TMappedType>(TMappedType mappedTypeInstance) =>
            await _connection.DeleteAsync(mappedTypeInstance) > 0;

        public async Task<bool> InsertMappedObject<TMappedType>(TMappedType mappedTypeInstance) =>
            await _connection.InsertAsync(mappedTypeInstance, typeof(TMappedType)) > 0;

        public async Task<bool> InsertOrUpdateMappedObject<TMappedType>(TMappedType mappedTypeInstance) =>
            await _connection.InsertOrReplaceAsync(mappedTypeInstance, typeof(TMappedType)) > 0;

        /// <summary>
        /// All rows or none, in one transaction; true when every row was written.
        /// </summary>
        public async Task<bool> InsertRange<TMappedType>(IEnumerable<TMappedType> mappedTypeInstanceList)
        {
            var rows = mappedTypeInstanceList.ToList();
            return await _connection.InsertAllAsync(rows, typeof(TMappedType)) == rows.Count;
        }

        public async Task<bool> DeleteAll<TMappedType>()
        {
            await _connection.DeleteAllAsync(await _connection.GetMappingAsync(typeof(TMappedType)));
            return true;
        }

        public bool TableExists(string name)
        {
            var connection = _connection.GetConnection();
            using (connection.Lock())
            {
                return connection.ExecuteScalar<int>("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = ?", name) > 0;
            }
        }
    }
}
