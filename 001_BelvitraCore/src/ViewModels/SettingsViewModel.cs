/*
 * Backs the settings page with a language picker indexed into a fixed list of display name and
 * culture code pairs, plus a theme choice. Each real change is saved through the localization or
 * theme service and followed by a popup asking for a restart.
 */
using System.Linq;
using System.Collections.Generic;

using GalaSoft.MvvmLight;

using OpenExtensions.Core.Services;

using Belvitra.Core.Messages;
using Belvitra.Core.Localization;

namespace Belvitra.Core.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private readonly List<KeyValuePair<string, string>> Languages = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string,string>("Ελληνικά","el"),
                new KeyValuePair<string,string>("English","en")
            };


        public int CurrentLang { get; private set; }
        public ThemeType Theme { get; private set; }

        public IEnumerable<string> LangNames => Languages.Select(x => x.Key);

        public SettingsViewModel()
        {
            SimpleMessenger.Default.Send(new Title(SettingsResources.Settings));
            Theme = ThemeService.GetCurrentTheme();

            var lang = LocalizationService.CultureName;
            // CurrentLang is the first entry whose code starts with the current culture name. For
            // example, "en" gives index 1, while "en-US" matches no entry and gives -1.
            CurrentLang = Languages.FindIndex(x => x.Value.StartsWith(lang));
        }

        public void SetTheme(ThemeType themeType)
        {
            // Picking the current theme again saves nothing and shows no popup.
            if (themeType == Theme) return;
            ThemeService.SetTheme(themeType);
            this.Theme = themeType;
            SimpleMessenger.Default.Send(new Dialog(NotificationResources.Restart, Dialog.DialogType.Popup));
        }

        public void SetLanguage(int index)
        {
            if (index == CurrentLang) return;
            // The index must be 0 or 1; any other value makes the list indexer throw
            // ArgumentOutOfRangeException.
            LocalizationService.SetCulture(Languages[index].Value);
            this.CurrentLang = index;
            SimpleMessenger.Default.Send(new Dialog(NotificationResources.Restart, Dialog.DialogType.Popup));
        }
    }
}
