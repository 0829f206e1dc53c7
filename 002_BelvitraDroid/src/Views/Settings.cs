/*
 * Shows the settings page as a tabbed pager with a general tab and a changelog tab, both holding
 * the SettingsViewModel resolved from the container. The general tab sets the language spinner and
 * theme switch from that view model, writes their changes back, and shows the app version and a
 * markdown description. A theme change is only applied after the user confirms a dialog, and then
 * the hosting activity restarts. Both tabs render markdown through SetMarkdownTheme, which picks
 * colors from the current theme.
 */
using Android.App;
using Android.Content;
using Android.Print;
using Android.Widget;
using Belvitra.Core.Localization;
using Belvitra.Core.Messages;
using Belvitra.Core.ViewModels;
using Belvitra.Droid.Controls;
using Belvitra.Droid.Utils;
using GalaSoft.MvvmLight.Command;
using OpenExtensions.Core.Services;
using OpenExtensions.Droid;
using OpenExtensions.Droid.Adapters;
using OpenExtensions.Droid.App;
using OpenExtensions.Droid.FragmentNavigation;
using System;
using System.Threading.Tasks;
using Unity;

namespace Belvitra.Droid.Views
{
    public class Settings : NavigationFragment, IFragmentPagerAdapterEx
    {
		readonly SettingsViewModel viewModel = Belvitra.Core.App.Container.Resolve<SettingsViewModel>();

		public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			// Sends the page title to whoever listens on SimpleMessenger each time the view is
			// created.
			SimpleMessenger.Default.Send(new Title(SettingsResources.Settings));
			var root = inflater.Inflate(Resource.Layout.settings_view_layout, container, false);
			var viewPager = root.FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.viewpager);
			var tabLayout = root.FindViewById<Android.Support.Design.Widget.TabLayout>(Resource.Id.sliding_tabs);
			// Child fragments go through ChildFragmentManager, so GeneralFragment can reach this
			// Settings through ParentFragment.
			viewPager.Adapter = new FragmentPagerAdapterEx(ChildFragmentManager, 2, this);


			tabLayout.SetupWithViewPager(viewPager);
			return root;
		}



		public Android.Support.V4.App.Fragment GetPage(int index)
		{
			// Index 1 gives the changelog tab; every other index gives the general tab.
			switch (index)
			{
				case 1:
					return new ChangelogFragment() { viewModel = viewModel} ;
				default:
					return new GeneralFragment() {viewModel = viewModel};
			}
		}

		public string GetPageTitle(int index)
		{
			// Titles follow GetPage: index 1 is changelog, all others general.
			switch (index)
			{
				case 1:
					return GetString(Resource.String.changelog);
				default:
					return GetString(Resource.String.general);
			}
		}

		internal class GeneralFragment : NavigationFragment
		{
			public SettingsViewModel viewModel;
			Spinner languageSpinner;

			public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
			{
				// GetPage sets the view model; a fragment that the framework recreates takes it from
				// the Settings page that hosts it.
				viewModel = viewModel ?? ((Settings)ParentFragment).viewModel;
				var root =  inflater.Inflate(Resource.Layout.settings_general_layout, container, false);
				SetThemeSwitch(root);

				languageSpinner = root.FindViewById<Spinner>(Resource.Id.languageSpinner);
				languageSpinner.Adapter = viewModel.LangNames.ToArrayAdapter(Context);
				languageSpinner.SetSelection(viewModel.CurrentLang);
				// Prin kateu na prosthesw onItemSelectedListener prepei na kalestei to .setSelection giati alliws
				// o adapter kanei trigger to onItemSelectedListener alla me to position 0 pou einai default kai einai lathos
				languageSpinner.ItemSelected += (s, e) =>
				{
					// The spinner position is passed as the language index, matching the order of
					// LangNames in the adapter.
					viewModel.SetLanguage(e.Position);
					// dn xreiazetai restart meta apo allagi glwssas.
				};

				var version = root.FindViewById<TextView>(Resource.Id.version);
				// The label is the localized prefix, a space, then the version string that
				// Xamarin.Essentials reports.
				version.Text = SettingsResources.AppVersion + " " + Xamarin.Essentials.AppInfo.VersionString;

				var description = root.FindViewById<MarkdownWebView>(Resource.Id.descriptionWebView);
				// Colors and font sizes are set before the markdown is loaded.
				SetMarkdownTheme(description);
				description.SetMarkdown(SettingsResources.Description);
				return root;

			}

			public override System.Threading.Tasks.Task OnNavigatingTo()
			{
				// This tab has nothing to load when navigated to.
				return System.Threading.Tasks.Task.CompletedTask;
			}

			void SetThemeSwitch(Android.Views.View rootview)
			{
				var themeSwitch = rootview.FindViewById<Android.Widget.Switch>(Resource.Id.stime);
				// The switch starts on only when the stored theme is Dark.
				themeSwitch.Checked = viewModel.Theme == ThemeType.Dark;
				// Click fires after the switch has toggled, so Checked already holds the requested
				// theme. The dialog cannot be dismissed, so the user must choose: OK saves and
				// restarts, Cancel flips the switch back to the stored theme.
				themeSwitch.Click += (s, e) =>
				{
					var alertDialog = new Android.Support.V7.App.AlertDialog
					.Builder(Context)
					.SetView(new TextView(Context) { Text = NotificationResources.Restart, TextSize = 18 })
					.SetPositiveButton("OK", (obj, args) =>
					{
						// The theme is saved before the restart so the restarted activity starts
						// with the new theme.
						viewModel.SetTheme(themeSwitch.Checked ? ThemeType.Dark : ThemeType.Light);
						((FragmentNavigationActivity)Activity).RestartAsync();
					})
					.SetNegativeButton("Cancel", (obj, args) =>
					{
						// Undoes the toggle so the switch matches the theme that stays stored.
						themeSwitch.Checked = !themeSwitch.Checked;
					})
					.SetCancelable(false)
					.Create();
					alertDialog.Show();
				};
			}


		}
		internal class ChangelogFragment : Android.Support.V4.App.Fragment
		{
			public SettingsViewModel viewModel;
			public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
			{
				var root = inflater.Inflate(Resource.Layout.settings_changelog_layout, container, false);

				// The changelog tab shows the Android changelog with the same markdown styling as
				// the description.
				var changelog = root.FindViewById<MarkdownWebView>(Resource.Id.markdownWebView);
				SetMarkdownTheme(changelog);
				changelog.SetMarkdown(SettingsResources.Changelog_Android);


				return root;
			}
		}


		/// <summary>
		/// Only the dark theme changes the colors; under any other theme the view keeps its default
		/// colors. Header sizes are set for both themes.
		/// </summary>
		static void SetMarkdownTheme(MarkdownWebView description)
		{
			if (ThemeService.GetCurrentTheme() == ThemeType.Dark)
			{
				description.BackgroundColor = Android.Graphics.Color.DarkGray;
				description.ForegroundColor = Android.Graphics.Color.White;
				description.LinkForegroundColor = Android.Graphics.Color.LightBlue;
			}
			description.Header1FontSize = 22;
			description.Header2FontSize = 18;
		}

	}
}
