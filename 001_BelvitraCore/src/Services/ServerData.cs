/*
 * Fetches JSON from a URL and deserializes it to T. When a storage is given, it checks that cache
 * first and stores fresh results in it under the given key. Every use of the shared storage's Key
 * happens while StorageLock is held. Failed requests are retried until one succeeds or the token
 * is cancelled.
 */
using Newtonsoft.Json;
using OpenExtensions.Core.Services;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Belvitra.Core.Services
{
    public static class ServerData
    {
        public static async Task<T> GetDataAsync<T>(string url, CancellationToken token = default(CancellationToken), IStorageCache storage = null, string key = null)
            where T : class
        {
            // A cached entry found under key is returned without any request; if it fails to
            // deserialize, the result is null rather than a fresh fetch.
            if (storage != null)
            {
                // The key is set before the check because the storage object is shared, and
                // DataExistsAsync looks up its current Key; the lock keeps other callers from
                // changing it until the cached data is read.
                await StorageLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    storage.Key = key;
                    if (await storage.DataExistsAsync<T>().ConfigureAwait(false))
                        return JsonService.TryDeserialize<T>(storage.SerializedCachedData, out var temp) ? temp : null;
                }
                finally
                {
                    StorageLock.Release();
                }
            }

            bool success = false;
            // Network or caching errors land in the catch and retry after 500 ms; with the default
            // token, only a response ends the loop.
            while (!success)
            {
                if (token.IsCancellationRequested)
                    return null;
                try
                {
                    var serverResponse = await Http.GetStringAsync(url).ConfigureAwait(false);

                    // A body of exactly "null", or one that fails to deserialize, returns null at
                    // once without retrying or caching.
                    if (serverResponse == "null")
                        return null;

                    T data;
                    if (JsonService.TryDeserialize<T>(serverResponse, out  data))
                        success = true;
                    else
                        return null;

                    if (storage != null)
                    {
                        await StorageLock.WaitAsync().ConfigureAwait(false);
                        try
                        {
                            storage.Key = key;
                            await storage.CacheDataAsync(data).ConfigureAwait(false);
                        }
                        finally
                        {
                            StorageLock.Release();
                        }
                    }
                    return data;
                }
                catch (Exception)
                {
                    success = false;
                    await Task.Delay(500).ConfigureAwait(false);
                }
            }
            return null;
        }

        /// <summary>
        /// One client is shared by all requests.
        /// </summary>
        static readonly HttpClient Http = new HttpClient();

        /// <summary>
        /// Held while the shared storage's Key is set and used.
        /// </summary>
        internal static readonly SemaphoreSlim StorageLock = new SemaphoreSlim(1, 1);
    }
}
