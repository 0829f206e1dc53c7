/*
 * A dialog that lists the favourite lines and stops in two lists, with export and import buttons.
 * OnCreate builds the two adapters over the view model's Lines and Stops once. It also ties the
 * view model's Dismiss event to closing the dialog. OnCreateView runs each time the dialog's view
 * is made: it first calls the view model's Update, then puts the adapters and the button handlers
 * on a newly inflated layout. A tapped row runs the line or stop command with the item at the
 * tapped position.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Belvitra.Core.Models;
using Belvitra.Core.ViewModels.Controls;
using GalaSoft.MvvmLight.Helpers;
using OpenExtensions.Droid;
using Unity;

namespace Belvitra.Droid.Controls
{
	/// <summary>
	/// The favourite lines and stops, with export and import; the lists are updated each time the
	/// dialog shows.
	/// </summary>
	public class FavoritesDialog : DialogFragment
	{
		readonly FavoritesDialogViewModel VM = Belvitra.Core.App.Container.Resolve<FavoritesDialogViewModel>();
		ObservableRecyclerAdapter<Line, CachingViewHolder> LinesAdapter;
		ObservableRecyclerAdapter<Stop, CachingViewHolder> StopsAdapter;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			VM.Dismiss += (s, e) => Dismiss();
			// The last argument handles a change of selection; only the new position is used, to
			// pick the item from VM.Lines.
			LinesAdapter = VM.Lines.GetRecyclerAdapter((holder, item, position) =>
				{
					holder.FindCachedViewById<TextView>(Resource.Id.description).Text = $"{item.line_id}: {item.Description}";
				}, Resource.Layout.simple_list_item, (oldP, oldV, newP, newV) => VM.LinesCommand.Execute(VM.Lines[newP]));
			StopsAdapter = VM.Stops.GetRecyclerAdapter((holder, item, position) =>
				{
					holder.FindCachedViewById<TextView>(Resource.Id.description).Text = item.Description;
				}, Resource.Layout.simple_list_item, (oldP, oldV, newP, newV) => VM.StopsCommand.Execute(VM.Stops[newP]));
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Called before the adapters are set on the new lists, so the rows bind after the view
			// model's update.
			VM.Update();
			var root = inflater.Inflate(Resource.Layout.favorites_dialog, container, false);

			var linesRv = root.FindViewById<RecyclerView>(Resource.Id.favoriteLinesRv);
			linesRv.SetLayoutManager(new LinearLayoutManager(Context));
			linesRv.SetAdapter(LinesAdapter);

			var stopsRv = root.FindViewById<RecyclerView>(Resource.Id.favoriteStopsRv);
			stopsRv.SetLayoutManager(new LinearLayoutManager(Context));
			stopsRv.SetAdapter(StopsAdapter);

			root.FindViewById<Button>(Resource.Id.exportButton).Click += (s, e) => VM.ExportCommand.Execute(null);
			root.FindViewById<Button>(Resource.Id.importButton).Click += (s, e) => VM.ImportCommand.Execute(null);
			return root;
		}
	}
}
