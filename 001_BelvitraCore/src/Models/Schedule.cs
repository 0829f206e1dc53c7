/*
 * Timetable data. Schedule maps the JSON "go" and "come" arrays to lists of departures, and both
 * kinds expose their departure through ITime. ScheduleDay names a schedule day and gives its
 * description by UI culture.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Belvitra.Core.Models
{
    public interface ITime
    {
        /// <summary>
        /// The departure as "HH:mm".
        /// </summary>
        string Time { get; }
    }

    public class ScheduleDay
    {
        public string sdc_code { get; set; }
        public string sdc_descr { get; set; }
        public string sdc_descr_eng { get; set; }

        public string Description => Line.Localized(sdc_descr, sdc_descr_eng);
    }

    public class Schedule
    {
        [JsonProperty("go")]
        public List<Go> StartPoint { get; set; }

        [JsonProperty("come")]
        public List<Come> EndPoint { get; set; }
    }

    public class Go : ITime
    {
        // The server sends "1900-01-01 05:30:00"; the time part starts at index 11.
        public string sde_start1 { get; set; }

        public string Time => sde_start1?.Substring(11, 5);
    }

    public class Come : ITime
    {
        public string sde_start2 { get; set; }

        /// <summary>
        /// Takes the same cut as Go.Time: characters 11 to 15 of the timestamp. A null start stays
        /// null, and a string shorter than 16 characters makes Substring throw.
        /// </summary>
        public string Time => sde_start2?.Substring(11, 5);
    }
}
