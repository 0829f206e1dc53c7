/*
 * Caches serialized data in an SQLite table, one row per Key, stamped with the day it was written.
 * DataExistsAsync checks the row for the current Key and loads its text into SerializedCachedData,
 * which GetCachedData then reads. Callers must therefore set Key and call DataExistsAsync first.
 */
using System;
using System.Threading.Tasks;
using SQLite;
using OpenExtensions.Core.Services;
using Plugin.Connectivity;

namespace Belvitra.Core.Services
{
	public class StorageCache : IStorageCache
	{
		public string Key { get; set; }

		public string SerializedCachedData { get; private set; }

		public StorageCache()
		{
			App.SQL.Db.CreateTableAsync<Cache>().ConfigureAwait(false);
		}

		public async Task CacheDataAsync<T>(T DataToCache)
		{
			var temp = new Cache(JsonService.Serialize(DataToCache), DateTime.Today, Key);
			await App.SQL.Db.InsertOrReplaceAsync(temp).ConfigureAwait(false);
		}

		public async Task<bool> DataExistsAsync<T>()
		{
			Cache cache = null;
			try
			{
				cache = await App.SQL.Db.GetAsync<Cache>(x => x.Key.Equals(Key)).ConfigureAwait(false);
			}
			catch
			{
				// Any failure of the lookup counts as no cached data.
				return false;
			}

			if (cache == null)
				return false;

			// While offline, a row is used however old it is.
			if (!CrossConnectivity.Current.IsConnected)
			{
				SerializedCachedData = cache.SerializedData;
				return true;
			}

			// If a month old or older, we need to refresh data.
			if (cache.Date.AddMonths(1) <= DateTime.Today)
				return false;

			SerializedCachedData = cache.SerializedData;

			return true;
		}

		public T GetCachedData<T>()
		{
			return JsonService.Deserialize<T>(SerializedCachedData);
		}

		public async Task ClearCache()
		{
			// Dropping and recreating the table clears every key at once.
			await App.SQL.Db.DropTableAsync<Cache>().ConfigureAwait(false);
			await App.SQL.Db.CreateTableAsync<Cache>().ConfigureAwait(false);
		}

		public Task<string> GetCacheSize()
		{
			return Task.Run(() =>
			{
				return "";
			});
		}

		internal class Cache
		{
			public string SerializedData { get; set; }

			public DateTime Date { get; set; }

			/// <summary>
			/// The unique Key makes InsertOrReplace overwrite the row for that key.
			/// </summary>
			[Unique]
			public string Key { get; set; }

			public Cache(string serializedData, DateTime date, string key)
			{
				SerializedData = serializedData;
				Date = date;
				Key = key;
			}

			public Cache()
			{

			}
		}
	}
}
