// Stand-in of Xamarin.Essentials (the served package's netstandard build only throws): the
// launcher writes the address a browser would open; the version comes from the app's manifest.
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle) { }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Android.Host.Log("launcher: open " + uri);
            return Task.CompletedTask;
        }
    }

    public static class AppInfo
    {
        public static string VersionString => (string)XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml"))
            .Root.Attribute(XName.Get("versionName", "http://schemas.android.com/apk/res/android"));
    }
}
