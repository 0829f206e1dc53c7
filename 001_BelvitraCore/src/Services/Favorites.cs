/*
 * Keeps the user's favorite lines and stops in two in-memory lists and mirrors them into one
 * SQLite row that holds both lists as JSON. The constructor starts loading that row. Every add or
 * remove first awaits that load, changes a list, then rewrites the whole row. Exists reads the
 * lists directly without waiting, so it can answer false before loading ends.
 */
using System;
using System.Collections.Generic;
using Belvitra.Core.Models;
using OpenExtensions.Core.Services;
using System.Threading.Tasks;
using SQLite;

namespace Belvitra.Core.Services
{
    public class Favorites : IFavorites
    {
        public List<Line> Lines { get; private set; }
        public List<Stop> Stops { get; private set; }
        public string Key { get; } = "Favorite";
        /// <summary>
        /// Task of the startup load. Each add and remove awaits it, so no write happens before the
        /// stored favorites are in the lists.
        /// </summary>
        readonly Task loaded;

        public Favorites()
        {
            Lines = new List<Line>();
            Stops = new List<Stop>();
            // The load is started but not awaited, so the lists can be read while still empty and
            // filled in afterwards; adding and removing wait for it.
            loaded = ReadData();
        }
        
        public async Task AddToFavorites(Line Line)
        {
            await loaded;
            // There is no duplicate check here; the import checks Exists before calling.
            Lines.Add(Line);
            await WriteData();
        }

        public async Task AddToFavorites(Stop Stop)
        {
            await loaded;
            Stops.Add(Stop);
            await WriteData();
        }

        public async Task RemoveFromFavorites(Line Line)
        {
            await loaded;
            // Matches by line_id and removes only the first such entry; the row is rewritten even
            // when nothing matched.
            Lines?.Remove(Lines?.Find(x => x.line_id == Line.line_id));
            await WriteData();
        }

        public async Task RemoveFromFavorites(Stop Stop)
        {
            await loaded;
            Stops?.Remove(Stops?.Find(x => x.StopCode == Stop.StopCode));
            await WriteData();
        }

        public bool Exists(Line Line) => Lines.Exists(x => x.line_id.Equals(Line.line_id));

        public bool Exists(Stop Stop) => Stops.Exists(x => x.StopCode.Equals(Stop.StopCode));

        async Task ReadData()
        {
            await App.SQL.Db.CreateTableAsync<FavoritesData>();

            try
            {
                // Only row Key 0 is ever written. When it is missing or its JSON can't be read,
                // the empty catch leaves the lists as they are.
                var temp = await App.SQL.Db.GetAsync<FavoritesData>(x => x.Key == 0);
                if (temp.FavoriteLines != null)
                    Lines.AddRange(JsonService.Deserialize<List<Line>>(temp.FavoriteLines));

                if (temp.FavoriteStops != null)
                    Stops.AddRange(JsonService.Deserialize<List<Stop>>(temp.FavoriteStops));
            }
            catch { }
        }

        async Task WriteData()
        {
            var lines = JsonService.Serialize(Lines);
            var stops = JsonService.Serialize(Stops);

            var fdata = new FavoritesData(lines, stops);
            await App.SQL.Db.InsertOrReplaceAsync(fdata);
        }

        [Table("FavoritesData")]
        internal class FavoritesData
        {
            public string FavoriteLines { get; set; }
            public string FavoriteStops { get; set; }
            /// <summary>
            /// The unique Key lets InsertOrReplace overwrite the single row 0 instead of adding
            /// more rows.
            /// </summary>
            [Unique]
            public int Key { get; set; }
            public FavoritesData(string lines, string stops, int key = 0)
            {
                FavoriteLines = lines;
                FavoriteStops = stops;
                Key = key;
            }

            public FavoritesData() { }
        }
    }
}
