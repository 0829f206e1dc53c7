using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belvitra.Core;
using Belvitra.Core.Models;
using Belvitra.Core.Services;
using Plugin.Connectivity;
using Unity;
using Xunit;

namespace Belvitra.Tests
{
    /// <summary>
    /// The rules the jobs rest on, in the app that AppFixture started.
    /// </summary>
    [Collection("App")]
    public class CoreTests
    {
        /// <summary>
        /// Asking for the fixture makes xUnit start the shared app before any test here runs.
        /// </summary>
        public CoreTests(AppFixture app) { }

        /// <summary>
        /// Each time becomes a Go whose sde_start1 is that clock time on 1 January 1900, e.g.
        /// "07:30" gives "1900-01-01 07:30:00", so only the time of day can matter.
        /// </summary>
        static List<Go> Times(params string[] times) => times.Select(t => new Go { sde_start1 = "1900-01-01 " + t + ":00" }).ToList();

        [Fact]
        public void GetNextTime_PrefersALaterHour_AndWrapsPastMidnight()
        {
            var now = DateTime.Now;
            // The 05 is literal: at 14:20 later is "16:05" and earlier is "13:20", and the later
            // one, still to come today, must win.
            var later = now.AddHours(2).ToString("HH:05");
            var earlier = now.AddHours(-1).ToString("HH:mm");
            Assert.Equal(later, Times(earlier, later).GetNextTime(CancellationToken.None));
            // Only a time earlier today: the search runs on through midnight to it.
            Assert.Equal(earlier, Times(earlier).GetNextTime(CancellationToken.None));
            // With no times at all there is nothing to find, and the result is null.
            Assert.Null(Times().GetNextTime(CancellationToken.None));
        }

        [Fact]
        public void GetCodeForToday_ChoosesByEntryCount()
        {
            // Three days coded a, b and c; the code each count of days yields depends on today's
            // weekday, so the expected codes are worked out from DayOfWeek rather than fixed.
            var days = new[] { "a", "b", "c" }.Select(c => new ScheduleDay { sdc_code = c }).ToList();
            var today = DateTime.Now.DayOfWeek;
            Assert.Equal("a", days.Take(1).GetCodeForToday());
            // With two entries the second is for the weekend: b on Saturday or Sunday, a
            // otherwise.
            Assert.Equal(today == DayOfWeek.Saturday || today == DayOfWeek.Sunday ? "b" : "a", days.Take(2).GetCodeForToday());
            // With three, Saturday and Sunday each get their own: b, then c, and a on weekdays.
            Assert.Equal(today == DayOfWeek.Saturday ? "b" : today == DayOfWeek.Sunday ? "c" : "a", days.GetCodeForToday());
        }

        [Fact]
        public async Task SearchForLines_IgnoresCaseAndSeparators()
        {
            // SearchForLines returns its result without awaiting, so the lines are fetched first.
            await OasaAPI.GetLinesAsync();
            Assert.Equal(new[] { "X95" }, OasaAPI.SearchForLines("x-9(5)").Select(x => x.line_id));
            Assert.Equal(new[] { "550" }, OasaAPI.SearchForLines("κηφισια - π.φαληρο").Select(x => x.line_id));
            // No match gives an empty sequence, not null.
            Assert.Empty(OasaAPI.SearchForLines("zz"));
        }

        [Fact]
        public async Task StorageCache_ServesTodaysEntry_NotOneFromAnotherMonth()
        {
            var previous = CrossConnectivity.Current;
            // Connected whatever the machine's network, so the entry's age alone decides whether
            // it counts as existing.
            CrossConnectivity.Current = new Network { IsConnected = true };
            try
            {
                var cache = new StorageCache { Key = "test-month" };
                await cache.CacheDataAsync(new List<string> { "kept" });
                Assert.True(await cache.DataExistsAsync<List<string>>());
                // The stored entry comes back as it was written.
                Assert.Equal("kept", cache.GetCachedData<List<string>>().Single());

                // Dates are stored as ticks; moving the date one month back makes the entry stale.
                await App.SQL.Db.ExecuteAsync("UPDATE Cache SET Date = ? WHERE Key = ?", DateTime.Today.AddMonths(-1).Ticks, cache.Key);
                Assert.False(await cache.DataExistsAsync<List<string>>());
                // Age counts, not the calendar month: a year old is stale, 15 days old is fresh.
                await App.SQL.Db.ExecuteAsync("UPDATE Cache SET Date = ? WHERE Key = ?", DateTime.Today.AddYears(-1).Ticks, cache.Key);
                Assert.False(await cache.DataExistsAsync<List<string>>());
                await App.SQL.Db.ExecuteAsync("UPDATE Cache SET Date = ? WHERE Key = ?", DateTime.Today.AddDays(-15).Ticks, cache.Key);
                Assert.True(await cache.DataExistsAsync<List<string>>());
            }
            finally
            {
                // Put back so later tests see the connectivity they started with.
                CrossConnectivity.Current = previous;
            }
        }

        [Fact]
        public async Task ServerData_NullBodyAndBadJsonGiveNull_CachedAnswerIsServed_CancelEndsRetries()
        {
            Assert.Null(await ServerData.GetDataAsync<List<BusArrival>>("http://telematics.oasa.gr/api/?act=getStopArrivals&p1=10020"));
            Assert.Null(await ServerData.GetDataAsync<List<Line>>("http://www.oasa.gr/newscat.php?id=anak&lang=el"));

            // The app's own cache from its Unity container, so entries land in the same Cache
            // table the app uses.
            var cache = App.Container.Resolve<IStorageCache>();
            var url = "http://telematics.oasa.gr/api/?act=getRoutesForLine&p1=1151";
            Assert.Equal("2006", (await ServerData.GetDataAsync<List<Route>>(url, default, cache, "test-server")).First().route_code);
            // Overwriting the stored JSON tells a cached answer from a fresh one: the next call
            // returns "cached", so a fresh entry is served without fetching again.
            await App.SQL.Db.ExecuteAsync("UPDATE Cache SET SerializedData = ? WHERE Key = ?", "[{\"route_code\":\"cached\"}]", "test-server");
            Assert.Equal("cached", (await ServerData.GetDataAsync<List<Route>>(url, default, cache, "test-server")).Single().route_code);
            // Two fetches at once through the shared storage each get their own key's data.
            var other = "http://telematics.oasa.gr/api/?act=getRoutesForLine&p1=1220";
            await ServerData.GetDataAsync<List<Route>>(other, default, cache, "test-server-2");
            var both = await Task.WhenAll(ServerData.GetDataAsync<List<Route>>(url, default, cache, "test-server"), ServerData.GetDataAsync<List<Route>>(other, default, cache, "test-server-2"));
            // The answers stay apart: "cached" for the first key, and the two routes stored for
            // 1220 for the second.
            Assert.Equal("cached", both[0].Single().route_code);
            Assert.Equal(2, both[1].Count);

            // The stand-in answers 404 here, so only the token ends the retries.
            using (var cts = new CancellationTokenSource(1500))
                Assert.Null(await ServerData.GetDataAsync<List<Line>>("http://www.oasa.gr/missing", cts.Token));
        }

        [Fact]
        public async Task GetNextScheduleForBus_GivesATimeOfTodaysSchedule()
        {
            var bus = new Bus { LineCode = "1310", MasterLineCode = "88", RouteType = "2" };
            var days = await OasaAPI.GetSchedulesAsync(bus.LineCode, CancellationToken.None);
            // The expected times come by the same steps: the line's schedule days, today's code
            // among them, then that day's times.
            var times = await OasaAPI.GetScheduleTimesAsync(bus.MasterLineCode, days.GetCodeForToday(), bus.LineCode, CancellationToken.None);
            var next = await OasaAPI.GetNextScheduleForBus(bus, CancellationToken.None);
            // For route type 2 the next time is one of the end-point times and none of the
            // start-point times.
            Assert.Contains(next, times.EndPoint.Select(x => x.Time));
            Assert.DoesNotContain(next, times.StartPoint.Select(x => x.Time));
        }

        [Fact]
        public async Task Favorites_AreKeptForANewInstance_AndRemovedById()
        {
            var line = new Line { line_id = "T1", line_code = "9" };
            var other = new Line { line_id = "T2", line_code = "8" };
            var first = new Favorites();
            // The pause lets this instance finish reading the stored favorites before T1 is added.
            await Task.Delay(300);
            await first.AddToFavorites(line);

            // Added right after construction, before the stored ones are read: both are kept, once.
            var second = new Favorites();
            await second.AddToFavorites(other);
            // T2 appears once, although it was added before the stored list arrived.
            Assert.Single(second.Lines, x => x.line_id == "T2");
            // T1, added through the first instance, was read from storage.
            Assert.True(second.Exists(line));
            // A Line with only line_id set is enough: removal goes by line_id, not by the whole
            // object.
            await second.RemoveFromFavorites(new Line { line_id = "T1" });
            Assert.False(second.Exists(line));

            // A third instance sees what the second left stored: T1 removed, T2 kept.
            var third = new Favorites();
            await Task.Delay(300);
            Assert.False(third.Exists(line));
            Assert.True(third.Exists(other));
            // Removes T2 so no test favorite stays in the shared database.
            await third.RemoveFromFavorites(other);
        }
    }
}
