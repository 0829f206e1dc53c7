/*
 * Backs the news page. InitializeAsync fetches the news list into News, with the loading indicator
 * on during the fetch. GetNewsHTML fetches one article's HTML by its Link. Both calls use the
 * token that OnNavigatingFrom cancels, so GetNewsHTML expects InitializeAsync to have created it.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

using GalaSoft.MvvmLight;

using OpenExtensions.Core.Collections;

using Belvitra.Core.Localization;
using Belvitra.Core.Messages;
using Belvitra.Core.Services;
using Belvitra.Core.Models;


namespace Belvitra.Core.ViewModels
{
    public class OASANewsViewModel : ViewModelBase
    {
        public OCollection<NewsData> News = new OCollection<NewsData>();

        private CancellationTokenSource cts;
        public async Task InitializeAsync()
        {
            cts = new CancellationTokenSource();
            SimpleMessenger.Default.Send(new Title(CodeResources.OasaNews));
            SimpleMessenger.Default.Send(new Loading(true));
            var oasaNews = await Task.Run(async () => await OasaNewsAPI.GetNewsListAsync(cts.Token));
            if (oasaNews != null)
            {
                // A null list leaves the earlier news in place instead of clearing it.
                News.ReplaceRange(oasaNews);
            }
            SimpleMessenger.Default.Send(new Loading(false));
        }

        public Task OnNavigatingFrom()
        {
            cts?.Cancel();
            SimpleMessenger.Default.Send(new Loading(false));
            return Task.CompletedTask;
        }

        public async Task<string> GetNewsHTML(NewsData news)
        {
            SimpleMessenger.Default.Send(new Loading(true));
            // The result is returned as the service gives it, which may be null.
            var Html = await Task.Run(async () => await OasaNewsAPI.GetNewsAsync(news.Link, cts.Token));
            SimpleMessenger.Default.Send(new Loading(false));
            return Html;
        }
    }
}
