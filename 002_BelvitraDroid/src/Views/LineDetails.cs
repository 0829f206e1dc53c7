/*
 * Shows one line's details as a tabbed pager whose pages share a single LineDetailsViewModel
 * resolved from the container. Navigating to the page initializes that view model with the
 * navigation parameter, and the pager asks GetPage and GetPageTitle for each tab. The routes tab
 * lists routes and stops, and a tap on either runs the view model's select command for that item.
 * The timetable tab fills a schedule-day spinner and two departure lists, and scrolls those lists
 * when the view model announces a preselected departure. Taps flow from the views into the view
 * model, and its observable collections flow back into the lists through MVVM Light recycler
 * adapters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Belvitra.Core.Localization;
using Belvitra.Core.Models;
using Belvitra.Core.ViewModels;
using Belvitra.Droid.Utils;
using GalaSoft.MvvmLight.Command;
using OpenExtensions.Droid;
using OpenExtensions.Droid.Adapters;
using OpenExtensions.Droid.App;
using OpenExtensions.Droid.FragmentNavigation;
using Unity;

namespace Belvitra.Droid.Views
{
    public class LineDetails : NavigationFragment, IFragmentPagerAdapterEx
	{
		/// <summary>
		/// This one instance is handed to every page that GetPage builds, so both tabs read and
		/// change the same state.
		/// </summary>
		readonly LineDetailsViewModel VM = Belvitra.Core.App.Container.Resolve<LineDetailsViewModel>();

		/// <summary>
		/// Needs VM before the framework calls OnCreate, because both adapters are built from the
		/// view model's collections there: GetPage sets it, and a fragment that the framework
		/// recreates takes it from the LineDetails that hosts it.
		/// </summary>
		internal class LineFragment : Android.Support.V4.App.Fragment
		{
			public LineDetailsViewModel VM;
			RecyclerView RouteDetailsRv;
			RecyclerView StopsRv;
			GalaSoft.MvvmLight.Helpers.ObservableRecyclerAdapter<Route, GalaSoft.MvvmLight.Helpers.CachingViewHolder> RouteDetailsRvAdapter;
			GalaSoft.MvvmLight.Helpers.ObservableRecyclerAdapter<Stop, GalaSoft.MvvmLight.Helpers.CachingViewHolder> StopsRvAdapter;
			public override void OnCreate(Android.OS.Bundle savedInstanceState)
			{
				base.OnCreate(savedInstanceState);
				VM = VM ?? ((LineDetails)ParentFragment).VM;
				// The first lambda fills a recycled row and the second runs when a row is
				// selected, receiving the old and new positions and views.
				RouteDetailsRvAdapter = VM.RouteDetails.GetRecyclerAdapter((holder, item, position) =>
					      {
						      holder.FindCachedViewById<Android.Widget.TextView>(Resource.Id.routeDescription).Text = item.Description;
					      }, Resource.Layout.route_list_item, async (oldP, oldV, newP, newV) =>
					      {
						      // On the first selection there is no previously selected row, so
						      // oldV is null and only the new radio button is set.
						      if (oldV != null)
							      oldV.FindViewById<Android.Widget.RadioButton>(Resource.Id.isSelected).Checked = false;
						      newV.FindViewById<Android.Widget.RadioButton>(Resource.Id.isSelected).Checked = true;
						      var item = VM.RouteDetails[newP];
						      // The radio buttons are updated before the await, so the tap shows
						      // at once even while the route command is still running.
						      await VM.SelectRouteCommand(item);

					      });
				StopsRvAdapter = VM.StopsList.GetRecyclerAdapter((holder, item, position) =>
					      {
						      // A stop with RouteStopOrder 3 and Description "X" is shown as "3:
						      // X".
						      holder.FindCachedViewById<Android.Widget.TextView>(Resource.Id.description).Text = item.RouteStopOrder + ": " + item.Description;

					      }, Resource.Layout.simple_list_item, (oldP, oldV, newP, newV) =>
					      {
						      // The stop is looked up by the tapped position in the same
						      // collection that feeds the adapter, so the index matches the row.
						      var item = VM.StopsList[newP];
						      VM.SelectStopCommand(item);
					      });
			}
			public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
			{
				var root = inflater.Inflate(Resource.Layout.line_fragment_layout, container, false);

				RouteDetailsRv = root.FindViewById<RecyclerView>(Resource.Id.RouteDetailsRv);
				StopsRv = root.FindViewById<RecyclerView>(Resource.Id.StopsRv);

				RouteDetailsRv.SetLayoutManager(new LinearLayoutManager(Context));
				StopsRv.SetLayoutManager(new LinearLayoutManager(Context));

				RouteDetailsRv.SetAdapter(RouteDetailsRvAdapter);
				StopsRv.SetAdapter(StopsRvAdapter);
				return root;
			}
		}

		internal class TimeTableFragment : Android.Support.V4.App.Fragment
		{
			public LineDetailsViewModel VM;
			RecyclerView StartPointRv;
			RecyclerView EndPointRv;
			Android.Widget.Spinner spinner;
			GalaSoft.MvvmLight.Helpers.ObservableRecyclerAdapter<Go, GalaSoft.MvvmLight.Helpers.CachingViewHolder> StartPointAdapter;
			GalaSoft.MvvmLight.Helpers.ObservableRecyclerAdapter<Come, GalaSoft.MvvmLight.Helpers.CachingViewHolder> EndPointAdapter;
			Android.Widget.ArrayAdapter<string> ScheduleDaysAdapter;

			public override void OnCreate(Android.OS.Bundle savedInstanceState)
			{
				// Fills the spinner on the first change to ScheduleDays: the placeholder goes to
				// position 0, then one description for each schedule day. It then unsubscribes
				// itself, so later changes to the collection add nothing more to the spinner.
				void updateShceduleDays(object s, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
				{
					ScheduleDaysAdapter.Insert("Choose!!", 0);
					ScheduleDaysAdapter.AddAll(VM.ScheduleDays.Select(x => x.Description).ToList());

					VM.ScheduleDays.CollectionChanged -= updateShceduleDays;
				}

				base.OnCreate(savedInstanceState);
				VM = VM ?? ((LineDetails)ParentFragment).VM;
				VM.ScheduleDays.CollectionChanged += updateShceduleDays;

				// The spinner adapter starts empty and only gets items once the schedule-day
				// handler runs.
				ScheduleDaysAdapter = new Android.Widget.ArrayAdapter<string>(Context, Resource.Layout.shceduleday_item, new List<string>());

				// Departure rows only show their Time text; these lists take no selection
				// callback.
				StartPointAdapter = VM.StartPointTimes.GetRecyclerAdapter((holder, item, position) =>
					{
						holder.FindCachedViewById<Android.Widget.TextView>(Resource.Id.description).Text = item.Time;
					}, Resource.Layout.simple_list_item);
				EndPointAdapter = VM.EndPointTimes.GetRecyclerAdapter((holder, item, position) =>
					{
						holder.FindCachedViewById<Android.Widget.TextView>(Resource.Id.description).Text = item.Time;
					}, Resource.Layout.simple_list_item);

				// Each list scrolls to the departure that the view model preselects.
				VM.PropertyChanged += (s, e) =>
				{
					if (e.PropertyName == nameof(VM.StartPointSelectedItem))
						StartPointRv.ScrollToPosition(VM.StartPointTimes.IndexOf(VM.StartPointSelectedItem));
					else if (e.PropertyName == nameof(VM.EndPointSelectedItem))
						EndPointRv.ScrollToPosition(VM.EndPointTimes.IndexOf(VM.EndPointSelectedItem));
				};

			}

			public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
			{
				var root = inflater.Inflate(Resource.Layout.line_timetable_fragment_layout, container, false);

				spinner = root.FindViewById<Android.Widget.Spinner>(Resource.Id.spinner);
				// Because the placeholder sits at position 0, spinner positions are one ahead of
				// ScheduleDays: position 3 selects ScheduleDays[2].
				spinner.ItemSelected += async (s, e) =>
				{
					if (e.Position == 0) return;// NoItem

					await VM.SelectScheduleCommand(VM.ScheduleDays[e.Position - 1]);//1 is for "Choose!" , so schedule days start at 1
				};
				StartPointRv = root.FindViewById<RecyclerView>(Resource.Id.StartPointRv);
				StartPointRv.SetLayoutManager(new LinearLayoutManager(Context));
				StartPointRv.SetAdapter(StartPointAdapter);

				EndPointRv = root.FindViewById<RecyclerView>(Resource.Id.EndPointRv);
				EndPointRv.SetLayoutManager(new LinearLayoutManager(Context));
				EndPointRv.SetAdapter(EndPointAdapter);

				spinner.Adapter = ScheduleDaysAdapter;

				return root;
			}
		}





		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			var root = inflater.Inflate(Resource.Layout.line_view_layout, container, false);

			var viewPager = root.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.viewpager);
			var tabLayout = root.FindViewById<Android.Support.Design.Widget.TabLayout>(Resource.Id.sliding_tabs);

			// Pages are created through ChildFragmentManager, so each page's ParentFragment is
			// this LineDetails, which the pages' view-model fallback casts to.
			viewPager.Adapter = new FragmentPagerAdapterEx(ChildFragmentManager, 2, this);


			tabLayout.SetupWithViewPager(viewPager);
			return root;
		}

		/// <summary>
		/// The view model must be initialized with the navigation parameter before its collections
		/// hold anything for the tabs to show.
		/// </summary>
		public override async Task OnNavigatingTo() => await VM.InitializeAsync(Nav_parameter);

		public Android.Support.V4.App.Fragment GetPage(int index)
		{
			// Index 1 gives the timetable tab; every other index gives the routes tab.
			if (index == 1)
				return new TimeTableFragment() { VM = VM};
			else
				return new LineFragment() { VM = VM };

		}

		public string GetPageTitle(int index)
		{
			// Index 1 is titled timetable and index 2 map; any other index, including 0, is titled
			// routes.
			switch (index)
			{
				case 1:
					return GetString(Resource.String.timeTable);
				case 2:
					return GetString(Resource.String.map);
				default:
					return GetString(Resource.String.routes);
			}
		}

		/// <summary>
		/// Leaving the page is passed straight to the view model.
		/// </summary>
		public override Task OnNavigatingFrom() =>  VM.OnNavigatingFrom();

		internal class MapFragment : Android.Support.V4.App.Fragment
		{
			readonly LineDetailsViewModel VM;
			public override void OnCreate(Android.OS.Bundle savedInstanceState)
			{
				base.OnCreate(savedInstanceState);
			}
			public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
			{
				return base.OnCreateView(inflater, container, savedInstanceState);
			}
		}




	}
}
