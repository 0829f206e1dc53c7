/*
 * Wraps the transit service's JSON endpoints, each as one ServerData.GetDataAsync call with a URL
 * and, for most, a storage cache key built from the action and its parameters. The full line list
 * is loaded into the static Lines, read from or written to the shared storage under StorageLock,
 * and searched by stripped, upper-cased text. The schedule helpers chain calls: schedule days,
 * then today's schedule code, then times, then the next departure after the current clock time.
 */
using Belvitra.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Unity;

namespace Belvitra.Core.Services
{
	public static class OasaAPI
	{
		/// <summary>
		/// Null until GetLinesAsync finishes, and search returns nothing before that.
		/// </summary>
		public static List<Line> Lines { get; private set; }

		private static IStorageCache StorageCache => App.Container.Resolve<IStorageCache>();

		public static List<Line> SearchForLines(string searchTerm)
		{
			if (Lines == null || Lines.Count == 0)
				return new List<Line>();
            var term = RemoveSpecial(searchTerm);
			// Matches a substring anywhere in the stripped line_id plus Description, so searching
			// "x 1" finds line "X-1" because both strip to "X1".
			var temp = Lines.Where(x => RemoveSpecial(x).Contains(term));
            
                return temp.ToList();
		}

        internal static string RemoveSpecial(string text)
        {
            text = text.ToString().ToUpper();
            // Drops hyphens, parentheses, dots, colons and spaces after upper-casing, so "a-1
            // (North)" becomes "A1NORTH".
            string cleaned = Regex.Replace(text, "[-().: ]", string.Empty);
            return cleaned;
        }

        internal static string RemoveSpecial(Line line)
        {
            return RemoveSpecial(line.line_id + line.Description);
        }

        async public static Task<List<Line>> GetLinesAsync()
        {
            var url = "http://telematics.oasa.gr/api/?act=webGetLinesWithMLInfo";
            var cache = StorageCache;
            // The shared storage is held while its Key is set and used, as in ServerData.
            await ServerData.StorageLock.WaitAsync().ConfigureAwait(false);
            try
            {
                cache.Key = "webGetLinesWithMLInfo";

                // A hit fills Lines from the cache and skips the network; GetCachedData reads the
                // text that DataExistsAsync just loaded, so both run under the same lock hold.
                if (await cache.DataExistsAsync<List<Line>>().ConfigureAwait(false))
                {
                    Lines = cache.GetCachedData<List<Line>>();
                    return Lines;
                }
            }
            finally
            {
                ServerData.StorageLock.Release();
            }

            // The lock is released before the request, so other cache users are not blocked while
            // it retries. No storage is passed, so the list is cached below only after
            // de-duplication.
            var temp = await ServerData.GetDataAsync<List<Line>>(url).ConfigureAwait(false);

            // Keeps the first line for each line_id, so the cache and search see each id once.
            Lines = temp
               .GroupBy(x => x.line_id)
               .Select(x => x.First())
               .ToList();
            await ServerData.StorageLock.WaitAsync().ConfigureAwait(false);
            try
            {
                cache.Key = "webGetLinesWithMLInfo";
                await cache.CacheDataAsync(Lines).ConfigureAwait(false);
            }
            finally
            {
                ServerData.StorageLock.Release();
            }

            return Lines;
        }

        public static Task<List<Route>> GetRouteDetailsAsync(string linecode, CancellationToken token)
        {
            return ServerData.GetDataAsync<List<Route>>($"http://telematics.oasa.gr/api/?act=getRoutesForLine&p1={linecode}", token, StorageCache, "getRoutesForLine=" + linecode);
        }

        public static Task<List<Stop>> GetStopsAsync(string routecode, CancellationToken token)
        {
           return ServerData.GetDataAsync<List<Stop>>($"http://telematics.oasa.gr/api/?act=webGetStops&p1={routecode}", token, StorageCache, "webGetStops=" + routecode);
        }

        public static Task<List<BusArrival>> GetStopArrivalsAsync(string stopcode, CancellationToken token)
        {
            // No storage or key is passed, so arrivals are fetched from the server on every call.
            return ServerData.GetDataAsync<List<BusArrival>>($"http://telematics.oasa.gr/api/?act=getStopArrivals&p1={stopcode}", token, null, null);
        }

        async public static Task<List<Bus>> GetStopDetailsAsync(string stopcode, CancellationToken token)
        {
            var temp = await ServerData.GetDataAsync<List<Bus>>($"http://telematics.oasa.gr/api/?act=webRoutesForStop&p1={stopcode}", token, StorageCache, "webRoutesForStop=" + stopcode).ConfigureAwait(false);
            return temp
              .GroupBy(x => x.RouteCode)
              .Select(grp => grp.First()).ToList();
        }

        public static Task<List<ScheduleDay>> GetSchedulesAsync(string linecode, CancellationToken token)
        {
            return ServerData.GetDataAsync<List<ScheduleDay>>($"http://telematics.oasa.gr/api/?act=getScheduleDaysMasterline&p1={linecode}", token, StorageCache, "getScheduleDaysMasterLine=" + linecode);
        }

        async public static Task<Schedule> GetScheduleTimesAsync(string mlcode, string sdcCode, string linecode, CancellationToken token)
        {
            // link to such api call: http://telematics.oasa.gr/api/?act=getSchedLines&p1=155&p2=360167&p3=92

            var temp = await ServerData.GetDataAsync<Schedule>($"http://telematics.oasa.gr/api/?act=getSchedLines&p1={mlcode}&p2={sdcCode}&p3={linecode}", token, StorageCache, "getSchedLines="+mlcode+"="+sdcCode+"="+linecode) .ConfigureAwait(false);

            // Drops repeated times and keeps the first of each; a null list stays null.
            temp.StartPoint = temp.StartPoint?
                    .GroupBy(x => x.Time)
                    .Select(x => x.First())
                    .ToList();
            temp.EndPoint = temp.EndPoint?
                    .GroupBy(x => x.Time)
                    .Select(x => x.First())
                    .ToList();
            return temp;
        }


        async public static Task<string> GetNextScheduleForBus(Bus bus, CancellationToken token)
        {
            var schedules = await GetSchedulesAsync(bus.LineCode, token);
            // Returns null when cancelled or when no schedule days came back.
            if (token.IsCancellationRequested || schedules == null)
                return null;

            var sdcCode = schedules.GetCodeForToday();
            var schedTimes = await GetScheduleTimesAsync(bus.MasterLineCode, sdcCode, bus.LineCode, token).ConfigureAwait(false);
            if (token.IsCancellationRequested || schedTimes == null)
                return null;
            
            // Go type
            string nextTime;
            // RouteType "1" reads StartPoint times; any other value reads EndPoint.
            if (bus.RouteType == "1")
                nextTime = schedTimes.StartPoint.GetNextTime(token);
            else
                nextTime = schedTimes.EndPoint.GetNextTime(token);

            return nextTime;
        }

        /// <summary>
        /// Picks today's sdc_code by position and count. Weekdays take the first entry. Saturday
        /// takes the second when there are two or three. Sunday takes the second of two or the
        /// third of three. Any other count uses the first, and an empty sequence makes ElementAt(0)
        /// throw.
        /// </summary>
        public static string GetCodeForToday(this IEnumerable<ScheduleDay> schedulesDays)
        {
            var dayToday = DateTime.Now.DayOfWeek;
            switch (dayToday)
            {
                case DayOfWeek.Saturday:
                    var temp = schedulesDays.Count();
                    
                    if (temp == 2 || temp == 3)
                        return schedulesDays.ElementAt(1).sdc_code;
                    return schedulesDays.ElementAt(0).sdc_code;
                case DayOfWeek.Sunday:
                    if (schedulesDays.Count() == 2)
                        return schedulesDays.ElementAt(1).sdc_code;
                    else if (schedulesDays.Count() == 3)
                        return schedulesDays.ElementAt(2).sdc_code;
                    return schedulesDays.ElementAt(0).sdc_code;

                default:
                    return schedulesDays.ElementAt(0).sdc_code;
            }
        }

        /// <summary>
        /// Reads the hour from characters 0-1 and the minute from 3-4. Starting at the current hour
        /// and minute, it takes the first entry in that hour whose minute is not earlier, and
        /// otherwise moves to later hours from minute 0. For example, at 14:50 with 14:30 and
        /// 15:10, hour 14 has no minute at or after 50, so it moves to hour 15 and returns 15:10.
        /// It needs at least one entry whose hour is 00 to 23.
        /// </summary>
        public static string GetNextTime(this IEnumerable<ITime> times, CancellationToken token)
        {
            if (times == null || times.Count() == 0 || token.IsCancellationRequested)
                return null;

            var timeNow = System.DateTime.Now;
			var hourNow = timeNow.Hour;
			var minuteNow = timeNow.Minute;

			IEnumerable<string> timesByHour = new List<string>();
			FindTimesByHour();

			if (token.IsCancellationRequested)
				return null;

			string timeNext = null;

			while (true)
			{
				// Takes the first match in list order, not the smallest minute; an unparsable
				// minute counts as 0.
				timeNext = timesByHour.FirstOrDefault(x =>
				{
					Int32.TryParse(x.Substring(3, 2), out int mue);
					return mue >= minuteNow;
				});

				if (timeNext != null)
				{
					return timeNext;
				}
				else
				{
					IncreaseByOneHour();
					FindTimesByHour();
				}
			}


			void FindTimesByHour()
			{
				timesByHour = times.Where(x => x.Time.Substring(0, 2) == GetMyTimeString(hourNow)).Select(x => x.Time);

				// Skip past until we find the next hour we need.
				while (timesByHour.Count() == 0)
				{
					IncreaseByOneHour();
					timesByHour = times.Where(x => x.Time.Substring(0, 2) == GetMyTimeString(hourNow)).Select(x => x.Time);
				}
			}


			void IncreaseByOneHour()
			{
				// Wraps from hour 23 to 0, and the minute resets so every time in the next hour
				// qualifies.
				if (++hourNow >= 24)
					hourNow = 0;
				minuteNow = 0;
			}


			string GetMyTimeString(int timeNumber)
			{
				var timeStr = timeNumber.ToString();
				// Pads one-digit hours, so 7 becomes "07" to match the two-character prefix.
				if (timeStr.Count() == 1)
					timeStr = timeStr.Insert(0, "0");

				return timeStr;
			}
		}
    }
}
