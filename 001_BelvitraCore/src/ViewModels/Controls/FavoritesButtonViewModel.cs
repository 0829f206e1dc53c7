/*
 * Lets a favorites button check, add or remove an item whose type is not known in advance. It
 * sends Line and Stop items to the matching IFavorites overloads. Any other object counts as not a
 * favorite, and adding or removing it does nothing.
 */
using System.Threading.Tasks;

using Belvitra.Core.Models;
using Belvitra.Core.Services;

namespace Belvitra.Core.ViewModels.Controls
{
    public class FavoritesButtonViewModel
    {
        private readonly IFavorites _favorites;
        public FavoritesButtonViewModel(IFavorites favorites)
        {
            _favorites = favorites;
        }

        public bool IsFavorite(object item)
        {
            if (item is Line line)
            {
                return _favorites.Exists(line);
            }
            else if (item is Stop stop)
            {
                return _favorites.Exists(stop);
            }
            return false;
        }

        public Task FavoriteItem(object item)
        {
            if (item is Line line)
            {
                return _favorites.AddToFavorites(line);
            }
            else if (item is Stop stop)
            {
                return _favorites.AddToFavorites(stop);
            }
            // For unsupported types the method returns an already finished task, so callers can
            // await every call the same way.
            return Task.CompletedTask;
        }

        public Task UnFavoriteItem(object item)
        {
            if (item is Line line)
            {
                return _favorites.RemoveFromFavorites(line);
            }
            else if (item is Stop stop)
            {
                return _favorites.RemoveFromFavorites(stop);
            }
            return Task.CompletedTask;
        }
    }
}
