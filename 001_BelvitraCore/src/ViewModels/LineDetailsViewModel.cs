/*
 * Backs the line details page for a Line that arrives as a JSON string. InitializeAsync loads the
 * line's routes and schedule days into collections that persist across visits and act as a cache.
 * The commands then fill stops for a chosen route and start and end times for a chosen schedule
 * day. One cancellation source, created per initialization and cancelled on leaving the page, is
 * shared by every request. InitializeAsync must run before any command, because the commands read
 * both Parameter and cts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Views;

using OpenExtensions.Core.Collections;

using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;

using Belvitra.Core.Models;
using Belvitra.Core.Messages;
using Belvitra.Core.Services;
using Belvitra.Core.Localization;

namespace Belvitra.Core.ViewModels
{
    public class LineDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// These collections survive navigation; an empty collection is what marks its data as not
        /// loaded yet.
        /// </summary>
        public OCollection<Route> RouteDetails { get; private set; } = new OCollection<Route>();

        public OCollection<Stop> StopsList { get; private set; } = new OCollection<Stop>();

        public OCollection<ScheduleDay> ScheduleDays { get; private set; } = new OCollection<ScheduleDay>();

        public OCollection<Go> StartPointTimes { get; private set; } = new OCollection<Go>();
        public OCollection<Come> EndPointTimes { get; private set; } = new OCollection<Come>();

        private Go _StartPointSelectedItem;
        public Go StartPointSelectedItem
        {
            get => _StartPointSelectedItem;
            // Set raises property-changed, so the view can move its selection to the preselected
            // time.
            private set => Set(ref _StartPointSelectedItem, value);
        }

        private Come _EndPointSelectedItem;
        public Come EndPointSelectedItem
        {
            get => _EndPointSelectedItem;
            private set => Set(ref _EndPointSelectedItem, value);
        }

        /// <summary>
        /// This is the line from the most recent InitializeAsync; its line_code tells the next
        /// visit whether the line changed.
        /// </summary>
        private Line Parameter { get; set; }

        /// <summary>
        /// The string argument is the route code of the route whose map points should be redrawn.
        /// </summary>
        public event EventHandler<string> UpdateMap;
        private void RaiseUpdateMapPoints(string key) => UpdateMap?.Invoke(this, key);

        #region Ctor

        private readonly INavigationService _navigationService;
        public LineDetailsViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        #endregion

        /// <summary>
        /// This is replaced on every InitializeAsync, so a request started on an earlier visit
        /// keeps the token that was already cancelled.
        /// </summary>
        private CancellationTokenSource cts;

        #region Events

        public async Task InitializeAsync(object parameter)
        {
            cts = new CancellationTokenSource();
            // The previous code is read before Parameter is overwritten; on the first visit it is
            // null and nothing is cleared.
            var previousLineCode = Parameter?.line_code;
            Parameter = OpenExtensions.Core.Services.JsonService.Deserialize<Line>(parameter.ToString());
            SimpleMessenger.Default.Send(new Title($"{Parameter.line_id}: {Parameter.Description}"));
            // Another line than the one shown before starts with empty lists.
            if (previousLineCode != null && previousLineCode != Parameter.line_code)
            {
                RouteDetails.Clear();
                StopsList.Clear();
                ScheduleDays.Clear();
                StartPointTimes.Clear();
                EndPointTimes.Clear();
            }
            // Returning to the same line keeps the earlier routes and makes no request; a null
            // result leaves the list empty, so the next visit tries again.
            if (RouteDetails.Count == 0)
            {
                SimpleMessenger.Default.Send(new Loading(true));
                var routeDetails = await Task.Run(() => OasaAPI.GetRouteDetailsAsync(Parameter.line_code, cts.Token));
                if (routeDetails != null)
                {
                    RouteDetails.ReplaceRange(routeDetails);
                }
                SimpleMessenger.Default.Send(new Loading(false));
            }
            // Schedule days follow the same rule: they load only while the list is empty.
            if (ScheduleDays.Count == 0)
            {
                SimpleMessenger.Default.Send(new Loading(true));
                var scheds = await Task.Run(async () => await OasaAPI.GetSchedulesAsync(Parameter.line_code, cts.Token));
                if (scheds != null)
                {
                    ScheduleDays.ReplaceRange(scheds);
                }
                SimpleMessenger.Default.Send(new Loading(false));
            }
        }

        public Task OnNavigatingFrom()
        {
            // Cancelling the shared source also affects any command still running, because every
            // command passes cts.Token.
            cts?.Cancel();
            // Loading(false) is sent here too, so leaving the page hides the indicator whatever
            // state an in-flight load is in.
            SimpleMessenger.Default.Send(new Loading(false));
            return Task.CompletedTask;
        }
        #endregion

        #region Commands

        public async Task SelectRouteCommand(Route route)
        {
            SimpleMessenger.Default.Send(new Loading(true));
            // The stop list is replaced for each route chosen; the numeric route_code is passed as
            // a string.
            StopsList.ReplaceRange(await OasaAPI.GetStopsAsync(route.route_code.ToString(),cts.Token));
            SimpleMessenger.Default.Send(new Loading(false));
        }

        public async Task SelectScheduleCommand(ScheduleDay shcedule)
        {
            SimpleMessenger.Default.Send(new Loading(true));
            // The request combines the line's ml_code and line_code with the chosen day's
            // sdc_code.
            var times = await Task.Run(async () => await OasaAPI.GetScheduleTimesAsync(Parameter.ml_code, shcedule.sdc_code, Parameter.line_code, cts.Token));
            SimpleMessenger.Default.Send(new Loading(false));
            // A null result leaves the earlier time lists and selections as they were.
            if (times == null)
                return;
            this.StartPointTimes.ReplaceRange(times.StartPoint);
            this.EndPointTimes.ReplaceRange(times.EndPoint);
            // For each direction, the first entry whose Time equals the time returned by
            // GetNextTime is preselected. When that time is null, the previous selection stays.
            var startTime = OasaAPI.GetNextTime(times.StartPoint, cts.Token);
            var endTime = OasaAPI.GetNextTime(times.EndPoint, cts.Token);
            if (startTime != null)
                StartPointSelectedItem = times.StartPoint.Find(x => x.Time == startTime);
            if (endTime != null)
                EndPointSelectedItem = times.EndPoint.Find(x => x.Time == endTime);
        }

        public void SelectStopCommand(Stop stop) => _navigationService.NavigateTo("StationDetails", OpenExtensions.Core.Services.JsonService.Serialize(stop));

        /// <summary>
        /// The map is not updated here; a view subscribed to UpdateMap receives the route code and
        /// redraws.
        /// </summary>
        public void UpdateMapPointsCommand(Route route) => RaiseUpdateMapPoints(route.route_code);

        public void OpenMapCommand()
        {

        }

        #endregion
    }
}
