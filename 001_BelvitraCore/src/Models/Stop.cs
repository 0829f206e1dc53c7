/*
 * One stop on a route, with its code, its names, its coordinates kept as strings and its order on
 * the route; Description picks the name by UI culture.
 */
namespace Belvitra.Core.Models
{
    public class Stop
    {
        public string StopCode { get; set; }
        public string StopDescr { get; set; }
        public string StopDescrEng { get; set; }
        public string StopLat { get; set; }
        public string StopLng { get; set; }
        public string RouteStopOrder { get; set; }

        public string Description => Line.Localized(StopDescr, StopDescrEng);
    }
}
