/*
 * Shows a station's buses with live arrival data and a last-updated time, from a
 * StationDetailsViewModel resolved from the container. OnCreate builds the bus adapter,
 * OnCreateView binds the list, the time label and the map button, and navigation initializes the
 * view model and then starts its updates. Arrival fields are bound to each bus item, so they
 * change as the view model updates the items.
 */
using System;
using System.Threading.Tasks;
using Android.Support.V7.Widget;
using Belvitra.Core.Messages;
using Belvitra.Core.Models;
using Belvitra.Core.ViewModels;
using Belvitra.Droid.Utils;
using GalaSoft.MvvmLight.Helpers;
using OpenExtensions.Droid;
using OpenExtensions.Droid.App;
using OpenExtensions.Droid.FragmentNavigation;
using Unity;

namespace Belvitra.Droid.Views
{
    public class StationDetails : NavigationFragment
    {
		StationDetailsViewModel VM = Belvitra.Core.App.Container.Resolve<StationDetailsViewModel>();

		RecyclerView BusesRv;
		ObservableRecyclerAdapter<Bus, CachingViewHolder> BusesRvAdapter;
		public override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// The first lambda fills a recycled row; the second runs the bus selection for the
			// tapped position.
			BusesRvAdapter = VM.Buses.GetRecyclerAdapter((holder, item, position) =>
			      {
				      var LineName = holder.FindCachedViewById<Android.Widget.TextView>(Resource.Id.description);
				      // A bus with LineID "5" and RouteDescription "Y" is shown as "5 : Y".
				      LineName.Text = item.LineID + " : " + item.RouteDescription;

				      var ArrivalTime = holder.FindCachedViewById<Android.Widget.TextView>(Resource.Id.lineArrival);
				      var ArrivalMetrics = holder.FindCachedViewById<Android.Widget.TextView>(Resource.Id.arrivalMetrics);
					  // Need to replace bind because we have wrong textview after refresh.
				      holder.ReplaceBinding(ArrivalTime, ArrivalTime.CreateBinding(item, () => item.Arrival_time, () => ArrivalTime.Text));
				      holder.ReplaceBinding(ArrivalMetrics, ArrivalMetrics.CreateBinding(item, () => item.ArrivalPrefix, () => ArrivalMetrics.Text));

					
			      }, Resource.Layout.busdetails_item, (oldP, oldV, newP, newV) =>
			      {
				      var item = VM.Buses[newP];
				      VM.SelectBusCommand(item);
			      });
		}
		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			var root = inflater.Inflate(Resource.Layout.station_details_view, container, false);

			BusesRv = root.FindViewById<RecyclerView>(Resource.Id.BusesRv);
			BusesRv.SetLayoutManager(new LinearLayoutManager(Context));

			BusesRv.SetAdapter(BusesRvAdapter);
			var lastUpdated = root.FindViewById<Android.Widget.TextView>(Resource.Id.lastUpdated);
			// The label follows the view model's LastTimeUpdated through a one-way binding.
			lastUpdated.CreateBinding(VM, () => VM.LastTimeUpdated, () => lastUpdated.Text);
			root.FindViewById<Android.Widget.Button>(Resource.Id.openMap).Click += async (s, e) => await VM.OpenMapCommand();
			// Announces that loading has started as soon as the view is built.
			SimpleMessenger.Default.Send(new Loading(true));
			return root;
		}

		public override async Task OnNavigatingTo()
		{
			await VM.InitializeAsync(Nav_parameter);
			// Updates start only after initialization with the navigation parameter has finished.
			VM.StartUpdate();
		}

		public override Task OnNavigatingFrom() => VM.OnNavigatingFrom();
	}
}
