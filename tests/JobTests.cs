using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Belvitra.Core;
using Belvitra.Core.Localization;
using Belvitra.Core.Services;
using Belvitra.Droid.Controls;
using Plugin.Connectivity;
using Xunit;

namespace Belvitra.Tests
{
    /// <summary>
    /// One test a job, typed into the launcher's host as a user would.
    /// </summary>
    [Collection("App")]
    public class JobTests
    {
        readonly AppFixture app;
        public JobTests(AppFixture app) => this.app = app;

        /// <summary>
        /// Back to the home page through the trip_planner menu item, returning what was printed.
        /// </summary>
        string Home() => app.Run("menu trip_planner");

        // The rows of a list on the screen.
        static string[] Rows(string screen, string list) =>
            Regex.Match(screen, list + @":\n((?:[ ]+\[\d+\] .*\n)*)").Groups[1].Value.Split('\n', StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void Start_ShowsHomeWithTheLines()
        {
            // The first screen, captured when the host started, already shows Home with its three
            // lines and no loading text.
            Assert.Contains("title: " + CodeResources.Home, app.FirstScreen);
            Assert.Equal(3, Rows(app.FirstScreen, "linesRv").Length);
            Assert.DoesNotContain("loading", app.FirstScreen);
        }

        [Fact]
        public void Search_SuggestsLines_AndOpensTheChosenOne()
        {
            Home();
            // Typing in the toolbar's search gives suggestion rows; "x-9 5" yields only X95, the
            // row just before the linesRv list.
            var screen = app.Run("type myToolbar x-9 5");
            Assert.Matches(@"search: x-9 5\n +\[0\] X95: .*\nlinesRv", screen);
            // Choosing suggestion 0 opens X95, and the search line is then printed bare, with no
            // text after it.
            screen = app.Run("tap myToolbar 0");
            Assert.Contains("title: X95: ", screen);
            Assert.Contains("\nsearch\n", screen);
        }

        [Fact]
        public void HomeList_OpensTheLine() => Assert.Contains("title: 550: ", app.Run("menu trip_planner", "tap linesRv 1"));

        [Fact]
        public void Routes_ListTheirStops_AndAStopOpensItsStation()
        {
            Home();
            // Row 0 of the home list, then its second route; the marks show (x) on the chosen row
            // 1 and ( ) on row 0.
            var screen = app.Run("tap linesRv 0", "tap RouteDetailsRv 1");
            Assert.Matches(@"\[0\] \( \) .*\n +\[1\] \(x\) ", screen);
            // The stop number is read from each row, and the numbers must run 1, 2, 3 in order.
            Assert.Equal(new[] { "1", "2", "3" }, Rows(screen, "StopsRv").Select(r => Regex.Match(r, @"\] (\d+): ").Groups[1].Value));
            // Stop row 1 opens the KALLITHEA station, named in either language.
            Assert.Matches("title: (ΚΑΛΛΙΘΕΑ|KALLITHEA)", app.Run("tap StopsRv 1"));
        }

        [Fact]
        public void Timetable_ListsTheDays_AndPreselectsTheNextDepartures()
        {
            Home();
            var screen = app.Run("tap linesRv 1", "tap sliding_tabs 1");
            // The day spinner starts on the Choose!! row, marked "  <" as selected, followed by
            // two days.
            Assert.Matches(@"spinner:\n +\[0\] Choose!!  <\n +\[1\] \S+\n +\[2\] \S+\n", screen);
            screen = app.Run("tap spinner 1");
            var now = DateTime.Now.ToString("HH:mm");
            foreach (var list in new[] { "StartPointRv", "EndPointRv" })
            {
                // For each list the expected preselection is the first time not earlier than now,
                // comparing "HH:mm" strings, or the first time when none is left: at 14:20 among
                // 06:00, 14:30 and 22:00 it is 14:30; at 23:00 it is 06:00.
                var times = Rows(screen, list).Select(r => Regex.Match(r, @"\d\d:\d\d").Value).ToList();
                var next = times.FirstOrDefault(t => string.CompareOrdinal(t, now) >= 0) ?? times[0];
                Assert.Contains(Rows(screen, list), r => r.EndsWith(next + "  <"));
            }
        }

        /// <summary>
        /// Opens the station of stop row 1 on route 0 of home row 0, the KALLITHEA station used
        /// below.
        /// </summary>
        string Kallithea() => app.Run("menu trip_planner", "tap linesRv 0", "tap RouteDetailsRv 0", "tap StopsRv 1");

        [Fact]
        public void Station_ListsLiveArrivalsFirst_ThenSchedules_AndRefreshes()
        {
            var screen = Kallithea();
            var rows = Rows(screen, "BusesRv");
            // Four rows: two live arrivals, then two schedule rows.
            Assert.Equal(4, rows.Length);
            // A live row ends in two minute counts, "N' & M'"; the first counts must not decrease
            // from row to row, e.g. 3 then 7.
            var live = rows.Take(2).Select(r => int.Parse(Regex.Match(r, @" (\d+)' & \d+'$").Groups[1].Value)).ToList();
            Assert.True(live[0] <= live[1]);
            // Schedule rows show the line, " : ", and either a time or "..." where none is given.
            Assert.All(rows.Skip(2), r => Assert.Matches(@"^ +\[\d\] \S+ : .* (\d\d:\d\d|\.\.\.)$", r));
            Assert.Matches(@"lastUpdated: .*\d\d:\d\d", screen);

            // Waiting 31 seconds brings exactly one new request for stop 10002's arrivals.
            Assert.Equal(1, AppFixture.Requests(app.Run("wait 31"), "getStopArrivals&p1=10002"));
            // Leaving for a line and coming back also brings exactly one; on back, the navigation
            // stub calls the station's OnNavigatingTo again.
            Assert.Equal(1, AppFixture.Requests(app.Run("tap BusesRv 0", "back"), "getStopArrivals&p1=10002"));
        }

        [Fact]
        public void StationRow_OpensItsLine()
        {
            // Row 2 is the first schedule row; the line id before " : " is the title expected
            // after tapping it.
            var line = Regex.Match(Rows(Kallithea(), "BusesRv")[2], @"\] (\S+) : ").Groups[1].Value;
            Assert.Contains($"title: {line}: ", app.Run("tap BusesRv 2"));
        }

        [Fact]
        public void Map_IsAskedForTheStop() =>
            Assert.Matches(@"maps: (ΚΑΛΛΙΘΕΑ|KALLITHEA) at 37\.955, 23\.702", Kallithea() + app.Run("tap openMap"));

        [Fact]
        public void News_ListsTitles_AndShowsTheArticle()
        {
            var screen = app.Run("menu oasa_news");
            Assert.Contains("title: " + CodeResources.OasaNews, screen);
            Assert.Contains("[1] Στάση εργασίας", screen);
            // The item without a link is left out and the others are listed once.
            Assert.Contains("[2] Νέα στάση Καλλιθέα\nfavoritesDialogFab", screen);
            // Tapping news row 1 shows the article in a dialog with an Ok button; ok closes it.
            screen = app.Run("tap container 1");
            Assert.Matches(@"== dialog \[ok: Ok\] ==\nΤην Τετάρτη", screen);
            Assert.DoesNotContain("== dialog", app.Run("ok"));
        }

        [Fact]
        public void Settings_Theme_Language_Version_AndTexts()
        {
            var screen = app.Run("menu settings");
            // Settings opens on the General tab, marked selected, with Changelog beside it.
            Assert.Matches(@"sliding_tabs:\n +\[0\] General  <\n +\[1\] Changelog", screen);
            Assert.Contains($"version: {SettingsResources.AppVersion} 1.0", screen);
            Assert.Matches("descriptionWebView: Belvitra (Γραμμές|Lines),", screen);
            // The changelog, shown after switching to tab 1, mentions version 1.0.
            Assert.Contains("1.0", app.Run("tap sliding_tabs 1").Split("markdownWebView: ")[1]);

            // The theme switch asks first; cancel leaves it off.
            Assert.Contains("== dialog [ok: OK] [cancel: Cancel] ==", app.Run("tap sliding_tabs 0", "tap stime"));
            Assert.Contains("stime: ( ) ", app.Run("cancel"));
            // Confirming restarts the shell in the dark theme, and the switch stays on when
            // settings are opened again.
            Assert.Contains("== Shell, theme dark ==", app.Run("tap stime", "ok"));
            Assert.Contains("stime: (x) ", app.Run("menu settings"));
            // Host.Find gives the view itself; in the dark theme the description's background is
            // dark gray.
            Assert.Equal(Android.Graphics.Color.DarkGray, ((MarkdownWebView)app.Host.Find("descriptionWebView")).BackgroundColor);

            // Language row 1 gives English titles; below, language row 0 and the light theme are
            // put back, and titles are Greek again.
            Assert.Contains("title: Home", app.Run("tap languageSpinner 1", "menu trip_planner"));
            Assert.Contains("== Shell, theme light ==", app.Run("menu settings", "tap languageSpinner 0", "tap stime", "ok"));
            Assert.Contains("title: Αρχική", Home());
        }

        [Fact]
        public async Task Favorites_AreKept_Listed_Exported_AndImported()
        {
            Home();
            // Line row 2 (X95) is not a favorite at first; starring it, leaving and reopening
            // shows the star kept.
            Assert.Contains("favoritesButton: ☆", app.Run("tap linesRv 2"));
            Assert.Contains("favoritesButton: ★", app.Run("tap favoritesButton", "back", "tap linesRv 2"));
            // Its route 0 stop 1 is starred the same way.
            Assert.Contains("favoritesButton: ★", app.Run("tap RouteDetailsRv 0", "tap StopsRv 1", "tap favoritesButton"));
            // The favorites dialog lists both, and export writes favorites.json in the Personal
            // folder.
            var screen = app.Run("tap favoritesDialogFab", "tap exportButton");
            Assert.Matches(@"favoriteLinesRv:\n +\[0\] X95: .*\nfavoriteStopsRv:\n +\[0\] (ΑΕΡΟΔΡΟΜΙΟ|AIRPORT)\n", screen);
            // The JSON keeps the models' property names, line_id and StopCode.
            var json = File.ReadAllText(AppFixture.Personal("favorites.json"));
            Assert.Contains("\"line_id\":\"X95\"", json);
            Assert.Contains("\"StopCode\":\"10020\"", json);

            // A favorite line opens its page and closes the dialog.
            screen = app.Run("tap favoriteLinesRv 0");
            Assert.DoesNotContain("== dialog", screen);
            Assert.Contains("title: X95: ", screen);
            // Unstarring X95 here lets the import below show it coming back from the file.
            Assert.Contains("favoritesButton: ☆", app.Run("tap favoritesButton"));
            screen = app.Run("tap favoritesDialogFab", "tap importButton");
            Assert.Matches(@"favoriteLinesRv:\n +\[0\] X95: .*\nfavoriteStopsRv:\n +\[0\] \S+\nexportButton", screen);
            Assert.DoesNotContain("== dialog", app.Run("back"));
            // Kept in SQLite: a new instance reads each once.
            var stored = new Favorites();
            // Time for the new instance to read storage; the import must not have added a second
            // copy of either.
            await Task.Delay(300);
            Assert.Single(stored.Lines, x => x.line_id == "X95");
            Assert.Single(stored.Stops, x => x.StopCode == "10020");
        }

        [Fact]
        public async Task ClearCache_EmptiesTheCache()
        {
            // Clearing shows a toast and leaves no rows in Cache.
            Assert.Contains("toast: " + NotificationResources.CacheCleared, app.Run("menu clear_cache"));
            Assert.Equal(0, await App.SQL.Db.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM Cache"));
        }

        [Fact]
        public void Developers_OpensTheLink() =>
            Assert.Contains("launcher: open http://www.developers.example", app.Run("menu opensource_developers"));

        [Fact]
        public void StrikeCalendar_ShowsItsLink()
        {
            var screen = app.Run("menu strike_calendar");
            Assert.Contains("title: " + CodeResources.StrikeCalendar, screen);
            // The strike calendar page shows its link.
            Assert.Contains("http://www.apergia.gr", screen);
        }

        [Fact]
        public void Crash_BecomesANotification_AndTheAppGoesOn()
        {
            // Opening the map for this stop throws; the exception's message appears as a
            // notification instead of ending the app.
            var output = app.Run("menu trip_planner", "tap linesRv 2", "tap RouteDetailsRv 0", "tap StopsRv 1", "tap openMap");
            Assert.Matches(@"notification \[Default\] \w+: The input string '' was not in a correct format", output);
            // screen reprints the current page, and the station is still open.
            Assert.Contains("BusesRv:", app.Run("screen"));
        }

        [Fact]
        public void Back_ReturnsToThePageAsItWas()
        {
            // Opening a stop and going back shows the route page as it was left: route 0 still
            // chosen, with three stops.
            var screen = app.Run("menu trip_planner", "tap linesRv 0", "tap RouteDetailsRv 0", "tap StopsRv 0", "back");
            Assert.Matches(@"\[0\] \(x\) ", screen);
            Assert.Equal(3, Rows(screen, "StopsRv").Length);
            // A second back reaches home with its three lines.
            Assert.Equal(3, Rows(app.Run("back"), "linesRv").Length);
        }

        [Fact]
        public async Task Offline_CacheServesOldData_OnlineItIsFetchedAgain()
        {
            Home();
            // Opening line row 1 stores its routes under the key getRoutesForLine=1220.
            app.Run("tap linesRv 1");
            // The entry is made two months old and given one route named OLD.
            await App.SQL.Db.ExecuteAsync("UPDATE Cache SET Date = ?, SerializedData = ? WHERE Key = ?", DateTime.Today.AddMonths(-2).Ticks,
                "[{\"route_code\":\"0\",\"route_descr\":\"OLD\",\"route_descr_eng\":\"OLD\"}]", "getRoutesForLine=1220");
            var previous = CrossConnectivity.Current;
            try
            {
                CrossConnectivity.Current = new Network { IsConnected = false };
                // Offline, the stale entry is served rather than nothing.
                Assert.Contains("[0] ( ) OLD", app.Run("menu trip_planner", "tap linesRv 1"));
                CrossConnectivity.Current = new Network { IsConnected = true };
                // Online, the stale entry is fetched again and OLD is gone.
                Assert.DoesNotContain("OLD", app.Run("menu trip_planner", "tap linesRv 1"));
            }
            finally
            {
                // Put back for the other tests.
                CrossConnectivity.Current = previous;
            }
        }
    }
}
