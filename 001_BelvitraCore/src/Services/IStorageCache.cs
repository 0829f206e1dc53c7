/*
 * A cache addressed by a settable Key: data is stored and checked asynchronously, read back typed,
 * cleared, and its size reported as text.
 */
using System.Threading.Tasks;

namespace Belvitra.Core.Services
{
    public interface IStorageCache
    {
        string Key { get; set; }
        string SerializedCachedData { get; }
        Task CacheDataAsync<T>(T DataToCache);
        Task<bool> DataExistsAsync<T>();
        T GetCachedData<T>();
        Task ClearCache();
        Task<string> GetCacheSize();
    }
}
