/*
 * Backs a stop's page, which receives the Stop as JSON. InitializeAsync loads the buses serving
 * the stop once per stop. StartUpdate then runs a loop that refreshes every 30 seconds until
 * OnNavigatingFrom cancels cts. Each pass takes live arrival minutes where the stop reports them.
 * Other buses fall back to their next scheduled departure, and the list is sorted so the nearest
 * arrivals come first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Views;

using OpenExtensions.Core.Collections;
using OpenExtensions.Core.Services;

using Plugin.ExternalMaps;
using Plugin.ExternalMaps.Abstractions;

using Belvitra.Core.Services;
using Belvitra.Core.Models;
using Belvitra.Core.Messages;
using Belvitra.Core.Localization;


namespace Belvitra.Core.ViewModels
{
    public class StationDetailsViewModel : ViewModelBase
    {
        public Stop StopParameter { get; private set; }

        public OCollection<Bus> Buses = new OCollection<Bus>();

        private string _LastTimeUpadted;
        public string LastTimeUpdated
        {
            get => _LastTimeUpadted;
            private set => Set(ref _LastTimeUpadted, value);
        }

        private readonly INavigationService _navigationService;
        /// <summary>
        /// Holds the running refresh loop, so StartUpdate can tell whether one is still alive.
        /// </summary>
        private Task UpdateTask;

        public StationDetailsViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// This is created anew by each InitializeAsync; cancelling it ends the refresh loop, its
        /// delay and its requests.
        /// </summary>
        CancellationTokenSource cts;
        #region Events

        public async Task InitializeAsync(object parameter)
        {
            cts = new CancellationTokenSource();
            var previousStopCode = StopParameter?.StopCode;
            StopParameter = OpenExtensions.Core.Services.JsonService.Deserialize<Stop>(parameter.ToString());
            SimpleMessenger.Default.Send(new Title(StopParameter.Description));


            // Another stop than the one shown before starts with an empty list.
            if (previousStopCode != null && previousStopCode != StopParameter.StopCode)
                Buses.Clear();
            // A repeat visit to the same stop keeps the loaded buses; a null result leaves the
            // list empty, so the next visit retries.
            if (Buses.Count == 0)
            {
                SimpleMessenger.Default.Send(new Loading(true));
                var buses = await Task.Run(() => OasaAPI.GetStopDetailsAsync(StopParameter.StopCode, cts.Token));
                if (buses != null)
                {
                    Buses.ReplaceRange(buses);
                    
                }
                SimpleMessenger.Default.Send(new Loading(false));
            }
        }

        public Task OnNavigatingFrom()
        {
            cts?.Cancel();
            SimpleMessenger.Default.Send(new Loading(false));
            return Task.CompletedTask;
        }


        public void StartUpdate()
        {
            // StartUpdate starts only one refresh loop; calling it again leaves the running loop
            // alone, and a loop that ended on leaving the page is started again.
            if (UpdateTask == null || UpdateTask.IsCompleted)
                UpdateTask = Update();
        }

        private async Task Update()
        {
            // It is created up front so the Dispose after the loop always has an instance, even if
            // the loop body never runs.
            var uCts = new CancellationTokenSource();
            // The cts field is read on every pass, so if InitializeAsync replaced it before this
            // check, the loop follows the new source.
            while (!cts.IsCancellationRequested)
            {
                SimpleMessenger.Default.Send(new Loading(true));
                var tasksDictionary = new Dictionary<Bus, Task<string>>();
                // The linked source is cancelled when cts is cancelled or, once CancelAfter runs
                // below, after 10 seconds, whichever comes first.
                uCts = CancellationTokenSource.CreateLinkedTokenSource(new CancellationToken(), cts.Token);
                //Call API
                var BusArrivals = await Task.Run(async () => await OasaAPI.GetStopArrivalsAsync(StopParameter.StopCode, uCts.Token));

                if (BusArrivals != null)
                {
                    foreach (var Bus in Buses)
                    {
                        string arrivaltime = null;
                        var matchingBus = BusArrivals.Where(x => x.route_code == Bus.RouteCode).ToList();
                        // Only the first matching arrival must parse as minutes. For example,
                        // btime2 values "3" and "12" give "3' & 12'" with Less_Arrival_time 3.
                        // With no match, FirstOrDefault yields null, the parse fails, and the bus
                        // uses the schedule fallback.
                        if (int.TryParse(matchingBus?.FirstOrDefault()?.btime2, out int arrTime))
                        {
                            for (int i = 0; i < matchingBus.Count; i++)
                            {
                                arrivaltime += matchingBus[i].btime2 + "'";
                                if (matchingBus.Count > i + 1) arrivaltime += " & ";
                            }
                            Bus.Arrival_time = arrivaltime;
                            Bus.ArrivalPrefix = CodeResources.ArrivingIn;
                            Bus.Less_Arrival_time = arrTime;
                        }
                        else
                        {
                            await addTask(Bus);
                        }
                    }

                    // Buses with live minutes sort ahead of schedule fallbacks, which carry 5000.
                    Buses.Sort(x => x.Less_Arrival_time);
                }
                else
                {
                    // A null response while uCts is cancelled means the page was left, so the loop
                    // stops. Any other null response sends every bus to the schedule lookup.
                    if (uCts.IsCancellationRequested)
                        break;
                    foreach (var Bus in Buses)
                    {
                        await addTask(Bus);
                    }
                }
                // Schedule lookups still running 10 seconds from now are cancelled through this
                // token.
                uCts.CancelAfter(10000);
                // Lookups are drained in completion order. Each finished task is matched back to
                // its bus by task Id, and a null result shows as "...".
                while (tasksDictionary.Values.Count != 0)
                {

                    //After await we get a completed task, we save its result when complete
                    Task<string> finished = await Task.WhenAny(tasksDictionary.Values);
                    var tempBus = tasksDictionary.First(x => x.Value.Id == finished.Id).Key;
                    tasksDictionary.Remove(tempBus);
                    tempBus.Arrival_time = await finished ?? "...";
                }


                SimpleMessenger.Default.Send(new Loading(false));
                LastTimeUpdated = CodeResources.Last_updated_on + DateTime.Now.ToString("HH:mm");
                // The delay observes cts, and ContinueWith absorbs the cancellation, so leaving
                // the page cuts the wait short without an exception; the while check then exits.
                await Task.Delay(30000, cts.Token).ContinueWith(tsk => { });


                async Task addTask(Bus bus)
                {
                    // 5000 sits above any realistic minute count, so schedule fallbacks sort after
                    // live arrivals.
                    bus.Less_Arrival_time = 5000;//Big time=>Puts it in the end.
                    bus.ArrivalPrefix = CodeResources.NextDeparture;
                    tasksDictionary.Add(bus, Task.Run(() => OasaAPI.GetNextScheduleForBus(bus, uCts.Token)));
                    // The 100 ms pause spaces out starting the schedule requests, one per bus.
                    await Task.Delay(100);
                }
            }
            SimpleMessenger.Default.Send(new Loading(false));
            uCts.Dispose();
        }
        #endregion

        #region Commands 
        public void SelectBusCommand(Bus bus)
        {
            // This Line carries only the fields LineDetailsViewModel reads from its parameter:
            // line_code, ml_code, line_id and the descriptions.
            var item = new Line()
            {
                line_code = bus.LineCode,
                line_descr = bus.LineDescr,
                line_descr_eng = bus.LineDescrEng,
                line_id = bus.LineID,
                ml_code = bus.MasterLineCode
            };
            var itemJson = OpenExtensions.Core.Services.JsonService.Serialize(item);
            _navigationService.NavigateTo("LineDetails", itemJson);
        }

        /// <summary>
        /// StopLat and StopLng are stored as strings, and double.Parse throws FormatException when
        /// they do not hold a number.
        /// </summary>
        public async Task OpenMapCommand() => await CrossExternalMaps.Current.NavigateTo(StopParameter.Description, double.Parse(StopParameter.StopLat), double.Parse(StopParameter.StopLng), NavigationType.Default);
        #endregion
    }
}
