using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Belvitra.Core.ViewModels.Controls;
using Unity;

namespace Belvitra.Droid.Controls
{
	/// <summary>
	/// Shows whether the shown line or stop is a favourite; a tap adds or removes it.
	/// </summary>
	public class FavoritesButton : Button
	{
		readonly FavoritesButtonViewModel VM = Belvitra.Core.App.Container.Resolve<FavoritesButtonViewModel>();
		object item;

		public FavoritesButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Click += async (s, e) =>
			{
				if (VM.IsFavorite(item))
					await VM.UnFavoriteItem(item);
				else
					await VM.FavoriteItem(item);
				ShowState();
			};
		}

		/// <summary>
		/// Null hides the button.
		/// </summary>
		public void Update(object item)
		{
			this.item = item;
			Visibility = item == null ? ViewStates.Gone : ViewStates.Visible;
			ShowState();
		}

		void ShowState() => Text = VM.IsFavorite(item) ? "★" : "☆";
	}
}
