/*
 * Sets up the Android application process when it starts. It starts App Center analytics and crash
 * reporting, creates the "Default" notification channel, and opens the SQL database file in the
 * personal folder. It then registers shared singleton services in the core container. Finally it
 * turns unhandled Android exceptions into a posted notification instead of letting them end the
 * process.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.App;
using Belvitra.Core;
using Belvitra.Core.Services;
using GalaSoft.MvvmLight.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using OpenExtensions.Core.Services;
using OpenExtensions.Droid.FragmentNavigation;
using OpenExtensions.Droid.Services;
using Unity;

namespace Belvitra.Droid
{
    [Application]
    public class App : Application
    {
        /// <summary>
        /// Xamarin.Android needs this constructor to wrap an instance that the runtime creates from
        /// a Java handle.
        /// </summary>
        public App(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public override void OnCreate()
        {
            base.OnCreate();
            AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));
            // The channel is created before the exception handler is attached, so notifications
            // built on "Default" already have their channel.
            CreateNotificationChannel();
            Core.App.SQL.Initialize(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "database.db3"));

            // Each registration yields one shared instance for every resolve of that interface.
            Core.App.Container
                .RegisterSingleton<IStorageCache, StorageCache>()
                .RegisterSingleton<IFavorites, Favorites>()
                .RegisterSingleton<INavigationService, FragmentNavigationService>()
                .RegisterSingleton<IGestureService, GestureService>();

            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
        }

        void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            // Marking the exception handled stops the runtime's default crash for it.
            e.Handled = true;

            NotificationCompat.BigTextStyle textStyle = new NotificationCompat.BigTextStyle()
                                                        .BigText(e.Exception.Message);

            Notification notification = new NotificationCompat.Builder(this, "Default")
                                        .SetContentTitle(e.Exception.TargetSite?.Name)
                                        .SetSmallIcon(Resource.Drawable.ic_launcher_foreground)
                                        .SetStyle(textStyle)
                                        .Build();

            NotificationManager manager = (NotificationManager)GetSystemService(NotificationService);
            // The fixed id 0 makes each new exception notification replace the previous one rather
            // than add another.
            manager.Notify(0, notification);
        }

        void CreateNotificationChannel()
        {
            // Android 8 and later show a notification only on a channel created first.
            var channel = new NotificationChannel("Default", "Default", NotificationImportance.Default);
            ((NotificationManager)GetSystemService(NotificationService)).CreateNotificationChannel(channel);
        }
    }
}
