/*
 * A fragment whose view is a WebView that loads the view model's CalendarLink; navigating to the
 * fragment runs the view model's Initilize.
 */
using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Belvitra.Core.ViewModels;
using OpenExtensions.Droid.FragmentNavigation;

namespace Belvitra.Droid.Views
{
	/// <summary>
	/// Shows the strike calendar's site.
	/// </summary>
	public class StrikeCalendar : NavigationFragment
	{
		readonly StrikeCalendarViewModel VM = new StrikeCalendarViewModel();

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// A new WebView, with a new load of the link, is made each time the fragment is asked
			// for its view.
			var webView = new WebView(Context);
			webView.LoadUrl(StrikeCalendarViewModel.CalendarLink);
			return webView;
		}

		public override Task OnNavigatingTo() => VM.Initilize();
	}
}
