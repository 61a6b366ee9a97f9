/*
 * Async contract for storing and fetching items of any type by string id; the add, update and
 * delete calls report their outcome as a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZenleRio.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        /// <summary>
        /// Callers that omit the argument pass false; it is up to the implementation what a forced
        /// refresh does.
        /// </summary>
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
