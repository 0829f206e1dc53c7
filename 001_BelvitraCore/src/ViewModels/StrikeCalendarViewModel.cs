/*
 * Backs the strike calendar page. Initialization only sets the title, and the page's content comes
 * from CalendarLink.
 */
using System.Threading.Tasks;

using GalaSoft.MvvmLight;

using Belvitra.Core.Localization;
using Belvitra.Core.Messages;

namespace Belvitra.Core.ViewModels
{
    public class StrikeCalendarViewModel : ViewModelBase
    {
        public const string CalendarLink = "http://www.apergia.gr";

        public Task Initilize()
        {
            SimpleMessenger.Default.Send(new Title(CodeResources.StrikeCalendar));
            return Task.CompletedTask;
        }
    }
}
