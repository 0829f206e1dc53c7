/*
 * Hosts the app's single-activity shell: a navigation drawer, a toolbar with line search, a
 * favorites button and a floating button that opens a favorites dialog, with pages swapped as
 * fragments by a navigation service taken from the Unity container. OnLaunchAsync wires the
 * drawer, the floating button, the search box and the messenger handlers, then opens "Home". Each
 * navigation raises NavigationServiceNavigated, which updates the favorites button from the page's
 * JSON parameter. Title, Dialog and Loading messages may be sent from any thread, so their
 * handlers post their UI work through RunOnUiThread.
 */
using Android.App;
using Android.Content.PM;
using Android.Database;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Belvitra.Core;
using Belvitra.Core.Localization;
using Belvitra.Core.Messages;
using Belvitra.Core.Models;
using Belvitra.Core.Services;
using Belvitra.Droid.Controls;
using Belvitra.Droid.Views;
using GalaSoft.MvvmLight.Views;
using OpenExtensions.Core.Services;
using OpenExtensions.Droid;
using OpenExtensions.Droid.App;
using OpenExtensions.Droid.FragmentNavigation;
using System;
using System.Threading.Tasks;
using Unity;
using Xamarin.Essentials;
using static Android.Widget.SearchView;
using Dialog = Belvitra.Core.Messages.Dialog;
using Fragment = Android.Support.V4.App.Fragment;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Belvitra.Droid
{
    /// <summary>
    /// Orientation and screen size changes are delivered to this activity instead of recreating it,
    /// so the handlers and messenger registrations made in OnLaunchAsync are not set up again on
    /// rotation.
    /// </summary>
    [Activity(MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class Shell : FragmentNavigationActivity
    {
        public override Task OnLaunchAsync(Android.OS.Bundle savedInstanceState)
        {
            // Platform.Init runs first so that the Xamarin.Essentials calls made later, such as
            // Launcher.OpenAsync and the permission forwarding, have the activity to work with.
            Platform.Init(this, savedInstanceState);

            Nav_view.NavigationItemSelected += NavigationItemSelected;

            CreateFavoritesDialogFab();

            CreateSearchView();

            // The three registrations are keyed to this activity as recipient and chained, so each
            // message type reaches exactly one handler here.
            SimpleMessenger.Default
                .Register<Title>(this, TitleMessage)
                .Register<Dialog>(this, DialogueMessage)
                .Register<Loading>(this, LoadingMessage);

            NavigationService.NavigateTo("Home");

            // Nothing here is awaited, so an already completed task is returned.
            return Task.CompletedTask;
        }

        public override Fragment OnCreateNavigationService()
        {
            // The container's INavigationService is cast to FragmentNavigationService, so the cast
            // throws if the container holds any other implementation.
            var ns = (FragmentNavigationService)Core.App.Container.Resolve<INavigationService>();

            ns.SetAnimations(Resource.Animation.animationSlideInLeft, Resource.Animation.animationSlideOutLeft,
                Resource.Animation.animationSlideInRight, Resource.Animation.animationSlideOutRight);

            // These keys are the strings passed to NavigateTo throughout this class, so they must
            // match exactly.
            ns.Configure("Home", typeof(Home))
            .Configure("LineDetails", typeof(LineDetails))
            .Configure("StationDetails", typeof(StationDetails))
            .Configure("OASANews", typeof(OASANews))
            .Configure("Settings", typeof(Settings))
            .Configure("StrikeCalendar", typeof(StrikeCalendar));

            ns.Navigated += NavigationServiceNavigated;

            return ns;
        }

        private void NavigationServiceNavigated(object sender, NavigationEventArgs e)
        {
            // The parameter is treated as a JSON string. For example, a LineDetails navigation
            // carrying a serialized Line gives that Line to the button. Any other page clears it
            // with null.
            if (e.PageType == typeof(LineDetails))
            {
                var line = JsonService.Deserialize<Line>(e.Parameter.ToString());
                FavoritesButton.Update(line);
            }
            else if (e.PageType == typeof(StationDetails))
            {
                var stop = JsonService.Deserialize<Stop>(e.Parameter.ToString());
                FavoritesButton.Update(stop);
            }
            else
                FavoritesButton.Update(null);
        }

        /// <summary>
        /// Because this is an async void event handler, the drawer closes only after the awaited
        /// case finishes. When clearing the cache, the drawer stays open until the cache is cleared
        /// and the toast is shown.
        /// </summary>
        private async void NavigationItemSelected(object sender, NavigationView.NavigationItemSelectedEventArgs e)
        {
            switch (e.MenuItem.ItemId)
            {
                case Resource.Id.trip_planner:
                    NavigationService.NavigateTo("Home");
                    break;
                case Resource.Id.oasa_news:
                    NavigationService.NavigateTo("OASANews");
                    break;
                case Resource.Id.strike_calendar:
                    NavigationService.NavigateTo("StrikeCalendar");
                    break;
                case Resource.Id.opensource_developers:
                    await Launcher.OpenAsync("http://www.developers.example");
                    break;
                case Resource.Id.clear_cache:
                    await Core.App.Container.Resolve<IStorageCache>().ClearCache();
                    // DialogueMessage is called directly instead of through the messenger. It
                    // still goes through RunOnUiThread, which covers the thread resumed after the
                    // await.
                    DialogueMessage(new Dialog(NotificationResources.CacheCleared));
                    break;
                case Resource.Id.settings:
                    NavigationService.NavigateTo("Settings");
                    break;
                case Resource.Id.rate:
                    break;
                case Resource.Id.upgrade:
                    break;
                case Resource.Id.modify_logo:
                    break;
            };

            Drawer.CloseDrawers();
        }

        private void DialogueMessage(Dialog dialogue)
        {
            RunOnUiThread(() =>
            {
                // Only Notification dialogs produce output, as a long toast. Other dialog types
                // are dropped.
                switch (dialogue.Type)
                {
                    case Dialog.DialogType.Notification:
                        Toast.MakeText(this, dialogue.Message, ToastLength.Long).Show();
                        break;
                }
            });
        }

        private void LoadingMessage(Loading loading)
        {
            RunOnUiThread(() => MyToolbar.SetLoading(loading.IsLoading));
        }

        private void TitleMessage(Title title)
        {
            RunOnUiThread(() =>
            {
                SupportActionBar.Title = title.NewTitle;
            });
        }

        private void CreateFavoritesDialogFab()
        {
            var favoritesDialogFab = FindViewById<FloatingActionButton>(Resource.Id.favoritesDialogFab);
            favoritesDialogFab.Click += (s, e) =>
            {
                // The dialog is created on first click and the same instance is reused. Each click
                // opens a new transaction to show it under its own Tag.
                if (favoritesDialog == null)
                    favoritesDialog = new FavoritesDialog();

                var ft = SupportFragmentManager.BeginTransaction();
                favoritesDialog.Show(ft, favoritesDialog.Tag);
            };
        }

        private void CreateSearchView()
        {
            var searchView = MyToolbar.SearchView;
            searchView.SuggestionsAdapter = this.CreateSimpleCursorAdapter(Resource.Layout.SearchResult, Resource.Id.textViewSuggestion);
            // Every text change runs SearchForLines and swaps the adapter's cursor. Each row shows
            // "line_id: Description" and also carries the line serialized as JSON.
            searchView.QueryTextChange += (s, e) =>
            {
                searchView.SuggestionsAdapter.ChangeCursor(
                    OasaAPI.SearchForLines(e.NewText)
                    .ToMatrixCursor(x => $"{x.line_id}: {x.Description}", x => JsonService.Serialize(x)));
            };
            searchView.SuggestionClick += (s, e) =>
            {
                var cursor = searchView.SuggestionsAdapter.Cursor;
                // The shared cursor is moved to the tapped row before its values are read. Column
                // 2 is then passed to LineDetails, where NavigationServiceNavigated deserializes
                // it as a Line.
                cursor.MoveToPosition(e.Position);
                // The dismissal is not awaited, so navigation starts while the search view is
                // still closing.
                MyToolbar.DismissSearchAsync();
                NavigationService.NavigateTo("LineDetails", cursor.GetString(2));
            };
        }

        public override Toolbar Toolbar => MyToolbar.Toolbar;

        public override DrawerLayout Drawer => FindViewById<DrawerLayout>(Resource.Id.drawer_layout);

        public override int ShellLayout => Resource.Layout.Shell;

        public override int NavigationServiceFrame => Resource.Id.container;

        /// <summary>
        /// The theme service is given both the light and the dark style and applies one of them to
        /// this activity.
        /// </summary>
        public override void SetTheme() => ThemeService.Initialize(this, Resource.Style.light, Resource.Style.dark);

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Permission results go to Xamarin.Essentials first, then to the base activity.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override IGestureService OnCreateGestureService() => Core.App.Container.Resolve<IGestureService>();

        /// <summary>
        /// This property and the view properties below call FindViewById on every access instead of
        /// caching the view.
        /// </summary>
        private MyToolbar MyToolbar => FindViewById<MyToolbar>(Resource.Id.myToolbar); //Includes Toolbar and SearchView

        private NavigationView Nav_view => FindViewById<NavigationView>(Resource.Id.nav_view);
        /// <summary>
        /// Null until the floating button is first clicked, then kept for the activity's lifetime.
        /// </summary>
        private FavoritesDialog favoritesDialog;
        private FavoritesButton FavoritesButton => FindViewById<FavoritesButton>(Resource.Id.favoritesButton);
    }
}
