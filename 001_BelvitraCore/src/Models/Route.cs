/*
 * One route of a line; Description gives the Greek or English name by the current UI culture.
 */
namespace Belvitra.Core.Models
{
    public class Route
    {
        public string route_code { get; set; }
        public string route_descr { get; set; }
        public string route_descr_eng { get; set; }
        public string route_type { get; set; }

        public string Description => Line.Localized(route_descr, route_descr_eng);
    }
}
