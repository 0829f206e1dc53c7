/*
 * Drives the home page. Initialization sets the page title and loads the lines only while
 * OasaAPI.Lines is still null, with the loading indicator on during the load. It then raises
 * LinesUpdated so the view can rebind. Choosing a line serializes it to JSON and opens the
 * LineDetails page with that string as its parameter.
 */
using System;
using System.Threading.Tasks;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;

using OpenExtensions.Core.Services;

using Belvitra.Core.Messages;
using Belvitra.Core.Localization;
using Belvitra.Core.Services;
using Belvitra.Core.Models;

namespace Belvitra.Core.ViewModels
{
    public class HomeViewModel : ViewModelBase
    {

        public event EventHandler LinesUpdated;
        private void RaiseLinesUpdated() => LinesUpdated?.Invoke(this, EventArgs.Empty);

        private INavigationService _navigationService;

        public HomeViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public async Task InitializeAsync()
        {
            SimpleMessenger.Default.Send(new Title(CodeResources.Home));
            // When Lines is already set, both the request and the LinesUpdated event are skipped,
            // so later visits show whatever OasaAPI holds.
            if (OasaAPI.Lines == null)
            {
                SimpleMessenger.Default.Send(new Loading(true));
                await OasaAPI.GetLinesAsync();
                RaiseLinesUpdated();
                SimpleMessenger.Default.Send(new Loading(false));
            }
        }

        private RelayCommand<Line> _LinesCommand;
        /// <summary>
        /// The command is built on first read and reused after that, so a bound view always gets
        /// the same instance.
        /// </summary>
        public RelayCommand<Line> LinesCommand => _LinesCommand ?? (_LinesCommand = new RelayCommand<Line>(param =>
        {
            var lineJson = JsonService.Serialize(param);
            _navigationService.NavigateTo("LineDetails", lineJson);
        }));
    }
}
