// Stand-in of Plugin.ExternalMaps: a device's maps app is not rebuilt; what it would be asked to
// show is written to standard output.
using System.Globalization;
using System.Threading.Tasks;
using Plugin.ExternalMaps.Abstractions;

namespace Plugin.ExternalMaps.Abstractions
{
    public enum NavigationType { Default, Walking, Driving }
}

namespace Plugin.ExternalMaps
{
    public class CrossExternalMaps
    {
        public static CrossExternalMaps Current { get; } = new CrossExternalMaps();

        public Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType = NavigationType.Default)
        {
            Android.Host.Log(string.Format(CultureInfo.InvariantCulture, "maps: {0} at {1}, {2} ({3})", name, latitude, longitude, navigationType));
            return Task.FromResult(true);
        }
    }
}
