using System.Globalization;

namespace Belvitra.Core.Models
{
    public class Line
    {
        public string ml_code { get; set; }
        public string sdc_code { get; set; }
        public string line_code { get; set; }
        public string line_id { get; set; }
        public string line_descr { get; set; }
        public string line_descr_eng { get; set; }

        public string Description => Localized(line_descr, line_descr_eng);

        /// <summary>
        /// The server sends each text in Greek and in English; English is shown only under an
        /// English UI culture, since Greek is the neutral language.
        /// </summary>
        internal static string Localized(string greek, string english) =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en" ? english : greek;
    }
}
