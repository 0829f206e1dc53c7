using HtmlAgilityPack;
using Belvitra.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace Belvitra.Core.Services
{
    /// <summary>
    /// Reads service news by parsing the operator's HTML pages, so it depends on the element ids
    /// maincol1 and mboxcontent.
    /// </summary>
    public static class OasaNewsAPI
    {
        public static async Task<List<NewsData>> GetNewsListAsync(CancellationToken token)
        {
            bool success = false;
            var web = new HtmlWeb();
            var News = new List<NewsData>();
            // Retries every 500 ms until it succeeds or the token is cancelled; any error,
            // including a page layout change, leads to another request.
            while (!success)
            {
                if (token.IsCancellationRequested)
                    return News;
                try
                {
                    // Each try starts the list anew, so items of a failed try are not kept twice.
                    News.Clear();
                    var doc = await web.LoadFromWebAsync("http://www.oasa.gr/newscat.php?id=anak&lang=el").ConfigureAwait(false);
                    // Reloads the document with only the main column, so the later id lookup
                    // searches inside that column.
                    doc.LoadHtml(doc.GetElementbyId("maincol1").InnerHtml);

                    var node = doc.GetElementbyId("mboxcontent").Element("ul").Elements("li").ToList();
                    // At most the first 50 items are taken.
                    for (int i = 0; i < 50 && i < node.Count; i++)
                    {
                        var li = node[i];
                        // An item without a link has no article to open and is left out.
                        if (li.Element("a") == null)
                            continue;
                        // Link is the page-relative href, which GetNewsAsync adds to the site
                        // root.
                        News.Add(new NewsData { Content = li.Element("a").InnerText, Link = li.Element("a").GetAttributeValue("href", "") });
                    }
                    success = true;
                    return News;
                }
                catch (Exception)
                {
                    await Task.Delay(500).ConfigureAwait(false);
                    continue;
                }
            }

            return News;
        }

        public static async Task<string> GetNewsAsync(string Link, CancellationToken token)
        {
            var web = new HtmlWeb();
            if (token.IsCancellationRequested)
                return null;
            try
            {
                var doc = await web.LoadFromWebAsync("http://www.oasa.gr/" + Link).ConfigureAwait(false);
                doc.LoadHtml(doc.GetElementbyId("maincol1").InnerHtml);

                // Only the paragraph elements are kept, joined as raw HTML for display.
                var node = doc.GetElementbyId("mboxcontent").Elements("p").ToList();
                string html = "";
                foreach (var paragraph in node)
                    html += paragraph.OuterHtml;

                return html;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
