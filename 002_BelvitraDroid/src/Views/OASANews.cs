/*
 * Lists news items from an OASANewsViewModel and, when one is tapped, shows its content in a
 * dialog. OnCreate builds the adapter from the view model's News collection, OnCreateView puts it
 * in a RecyclerView made in code, and navigation starts and stops the view model. A tap loads the
 * item's HTML on a worker thread, then shows it in a WebView inside an alert dialog.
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
using OpenExtensions.Droid.FragmentNavigation;

namespace Belvitra.Droid.Views
{
    public class OASANews : NavigationFragment
    {
		/// <summary>
		/// Created directly with new, so this page gets its own view model rather than one from the
		/// container.
		/// </summary>
		OASANewsViewModel VM = new OASANewsViewModel();
		ObservableRecyclerAdapter<NewsData, CachingViewHolder> recyclerAdapter;
		public override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			recyclerAdapter = VM.News.GetRecyclerAdapter((holder, item, position) =>
				{
					holder.FindCachedViewById<Android.Widget.TextView>(Resource.Id.description).Text = item.Content;
				},
				Resource.Layout.simple_list_item,
				async (oldP, OldV, newP, newV) =>
				{
					// Task.Run moves the fetch off the UI thread; the await then resumes on the
					// captured UI context, which the WebView and dialog below need.
					string Markdown_content = await Task.Run(async () =>
					{
						return await VM.GetNewsHTML(VM.News[newP]);
					});
					// If no content comes back, nothing is shown for that tap.
					if (Markdown_content == null)
					{
						return;
					}
					var webView = new Android.Webkit.WebView(Context);
					// With a null base URL the HTML is loaded as given, declared as UTF-8
					// text/html.
					webView.LoadDataWithBaseURL(null, Markdown_content, "text/html", "UTF-8", null);
					new Android.Support.V7.App.AlertDialog
					.Builder(Context)
					.SetView(webView)
					.SetPositiveButton("Ok", (s, e) => { })
					.Show();
				});
		}
		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			var recyclerView = new RecyclerView(Context);

			recyclerView.SetLayoutManager(new LinearLayoutManager(Context));

			recyclerView.SetAdapter(recyclerAdapter);

			return recyclerView;
		}
		public override Task OnNavigatingTo() => VM.InitializeAsync();
		public override Task OnNavigatingFrom() => VM.OnNavigatingFrom() ;
	}
}
