using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Belvitra.Droid.Controls
{
	/// <summary>
	/// The toolbar with its search box and the loading indicator.
	/// </summary>
	public class MyToolbar : LinearLayout
	{
		public Toolbar Toolbar { get; }
		public SearchView SearchView { get; }
		readonly ProgressBar loading;

		public MyToolbar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Toolbar = new Toolbar(context);
			SearchView = new SearchView(context);
			loading = new ProgressBar(context) { Visibility = ViewStates.Gone };
			AddView(Toolbar);
			AddView(SearchView);
			AddView(loading);
		}

		public void SetLoading(bool isLoading) => loading.Visibility = isLoading ? ViewStates.Visible : ViewStates.Gone;

		/// <summary>
		/// Clears and collapses the search box after the current call, so a caller can still read
		/// the suggestion's cursor.
		/// </summary>
		public async Task DismissSearchAsync()
		{
			await Task.Yield();
			SearchView.SetQuery("", false);
			SearchView.Iconified = true;
		}
	}
}
