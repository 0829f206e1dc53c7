/*
 * Data for the buses that serve a stop. Bus holds one route's fields as received, plus arrival
 * text that raises change notifications so bound views refresh. BusArrival holds one arrival
 * entry's route code, vehicle code and btime2 text.
 */
using GalaSoft.MvvmLight;

namespace Belvitra.Core.Models
{
    /// <summary>
    /// A route that serves a stop (webRoutesForStop), with the arrival text that the station page
    /// fills in and binds to.
    /// </summary>
    public class Bus : ObservableObject
    {
        public string RouteCode { get; set; }
        public string LineCode { get; set; }
        public string RouteDescr { get; set; }
        public string RouteDescrEng { get; set; }
        public string RouteType { get; set; }
        public string LineID { get; set; }
        public string LineDescr { get; set; }
        public string LineDescrEng { get; set; }
        public string MasterLineCode { get; set; }

        /// <summary>
        /// Picks the Greek or the English route text through Line.Localized, by the current UI
        /// culture.
        /// </summary>
        public string RouteDescription => Line.Localized(RouteDescr, RouteDescrEng);

        private string _Arrival_time;
        public string Arrival_time
        {
            get => _Arrival_time;
            // MvvmLight's Set stores the value and raises PropertyChanged only when it differs
            // from the current one.
            set => Set(ref _Arrival_time, value);
        }

        private string _ArrivalPrefix;
        public string ArrivalPrefix
        {
            get => _ArrivalPrefix;
            set => Set(ref _ArrivalPrefix, value);
        }

        public int Less_Arrival_time { get; set; }
    }

    public class BusArrival
    {
        public string route_code { get; set; }
        public string veh_code { get; set; }
        public string btime2 { get; set; }
    }
}
