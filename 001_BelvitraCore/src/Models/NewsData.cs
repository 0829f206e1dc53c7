/*
 * A news item: its text content and a link, both plain strings.
 */
namespace Belvitra.Core.Models
{
    public class NewsData
    {
        public string Content { get; set; }
        public string Link { get; set; }
    }
}
