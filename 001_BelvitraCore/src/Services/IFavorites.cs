/*
 * The favourite lines and stops: lists to read, asynchronous add and remove for each kind, and
 * synchronous checks of whether an item is already a favourite.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Belvitra.Core.Models;

namespace Belvitra.Core.Services
{
    public interface IFavorites
    {
        List<Line> Lines { get; }
        List<Stop> Stops { get; }
        Task AddToFavorites(Line Line);
        Task AddToFavorites(Stop Stop);
        Task RemoveFromFavorites(Line Line);
        Task RemoveFromFavorites(Stop Stop);
        bool Exists(Line Line);
        bool Exists(Stop Stop);
    }
}
