/*
 * Adds a CachingViewHolder helper that swaps the binding saved under a key for a new one.
 */
using Android.Runtime;
using GalaSoft.MvvmLight.Helpers;

namespace Belvitra.Droid.Utils
{
	public static class Extensions
	{
		public static void ReplaceBinding(this CachingViewHolder holder, object key, Binding binding)
		{
			holder.DeleteBinding(key);
			holder.SaveBinding(key, binding);
		}
	}
}
