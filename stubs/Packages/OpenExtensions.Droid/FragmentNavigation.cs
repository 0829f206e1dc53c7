// Stand-in of OpenExtensions.Droid's fragment navigation: an activity that sets up the theme, the
// layout, the toolbar and the navigation service, and a service that shows one page at a time in
// its frame and keeps the pages behind it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Views;
using OpenExtensions.Core.Services;
using OpenExtensions.Droid.FragmentNavigation;
using OpenExtensions.Droid.Services;

namespace OpenExtensions.Droid.Services
{
    public class GestureService : IGestureService { }
}

namespace OpenExtensions.Droid.App
{
    public abstract class FragmentNavigationActivity : AppCompatActivity
    {
        public INavigationService NavigationService { get; private set; }
        public IGestureService GestureService { get; private set; }

        public abstract Toolbar Toolbar { get; }
        public abstract DrawerLayout Drawer { get; }
        public abstract int ShellLayout { get; }
        public abstract int NavigationServiceFrame { get; }

        public abstract void SetTheme();
        public abstract Task OnLaunchAsync(Bundle savedInstanceState);
        public abstract Fragment OnCreateNavigationService();
        public abstract IGestureService OnCreateGestureService();

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            LocalizationService.ApplySaved();
            SetTheme();
            base.OnCreate(savedInstanceState);
            SetContentView(ShellLayout);
            SetSupportActionBar(Toolbar);
            var navigation = OnCreateNavigationService();
            NavigationService = (INavigationService)navigation;
            SupportFragmentManager.BeginTransaction().Replace(NavigationServiceFrame, navigation).Commit();
            GestureService = OnCreateGestureService();
            await OnLaunchAsync(savedInstanceState);
        }

        /// <summary>
        /// Goes back a page; with none behind, the activity ends.
        /// </summary>
        public override void OnBackPressed()
        {
            if (NavigationService is FragmentNavigationService navigation && navigation.CanGoBack)
                navigation.GoBack();
            else
                base.OnBackPressed();
        }

        public Task RestartAsync()
        {
            Recreate();
            return Task.CompletedTask;
        }
    }
}

namespace OpenExtensions.Droid.FragmentNavigation
{
    /// <summary>
    /// The activity's gestures; the app calls none of its members.
    /// </summary>
    public interface IGestureService { }

    public class NavigationEventArgs : EventArgs
    {
        public Type PageType { get; }
        public object Parameter { get; }

        public NavigationEventArgs(Type pageType, object parameter)
        {
            PageType = pageType;
            Parameter = parameter;
        }
    }

    public abstract class NavigationFragment : Fragment
    {
        public object Nav_parameter { get; internal set; }

        public virtual Task OnNavigatingTo() => Task.CompletedTask;

        public virtual Task OnNavigatingFrom() => Task.CompletedTask;
    }

    public class FragmentNavigationService : Fragment, INavigationService
    {
        const int FrameId = 1;
        readonly Dictionary<string, Type> pages = new Dictionary<string, Type>();
        readonly Stack<(string Key, NavigationFragment Page)> stack = new Stack<(string, NavigationFragment)>();

        public event EventHandler<NavigationEventArgs> Navigated;

        public string CurrentPageKey => stack.Count == 0 ? null : stack.Peek().Key;

        public bool CanGoBack => stack.Count > 1;

        public FragmentNavigationService Configure(string key, Type pageType)
        {
            pages[key] = pageType;
            return this;
        }

        public void SetAnimations(int enter, int exit, int popEnter, int popExit) { }

        // A new frame starts with no pages behind it.
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            stack.Clear();
            return new FrameLayout(Context) { Id = FrameId };
        }

        public void NavigateTo(string pageKey) => NavigateTo(pageKey, null);

        /// <summary>
        /// The page is put in the frame first (its OnCreate and OnCreateView run), then the old
        /// page's OnNavigatingFrom and the new page's OnNavigatingTo are awaited, then Navigated is
        /// raised.
        /// </summary>
        public async void NavigateTo(string pageKey, object parameter)
        {
            var page = (NavigationFragment)Activator.CreateInstance(pages[pageKey]);
            page.Nav_parameter = parameter;
            var old = stack.Count > 0 ? stack.Peek().Page : null;
            stack.Push((pageKey, page));
            await Show(page, old);
        }

        /// <summary>
        /// Shows the page behind again, with the view it had, and calls its OnNavigatingTo again.
        /// </summary>
        public async void GoBack()
        {
            var old = stack.Pop().Page;
            await Show(stack.Peek().Page, old);
        }

        async Task Show(NavigationFragment page, NavigationFragment old)
        {
            ChildFragmentManager.BeginTransaction().Replace(FrameId, page).Commit();
            if (old != null)
                await old.OnNavigatingFrom();
            await page.OnNavigatingTo();
            Navigated?.Invoke(this, new NavigationEventArgs(page.GetType(), page.Nav_parameter));
        }
    }
}
