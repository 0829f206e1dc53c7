/*
 * Backs the favorites dialog. It copies the IFavorites lists into two bindable collections and
 * opens a line or stop page when one is picked. It also exports or imports the favorites as a JSON
 * file. Picking an item raises Dismiss and then navigates, passing the item serialized as JSON.
 * Import adds through IFavorites, which stores each addition, and then refreshes the collections
 * with Update.
 */
using System;
using GalaSoft.MvvmLight;
using OpenExtensions.Core.Services;
using Belvitra.Core.Models;
using OpenExtensions.Core.Collections;
using GalaSoft.MvvmLight.Views;
using GalaSoft.MvvmLight.Command;
using Belvitra.Core.Services;

namespace Belvitra.Core.ViewModels.Controls
{
    public class FavoritesDialogViewModel : ViewModelBase
    {
        readonly IFavorites    _favorites;
        readonly INavigationService _navigationService;
        public readonly OCollection<Stop> Stops;
        public readonly OCollection<Line> Lines;

        /// <summary>
        /// Raised by the item commands before navigation.
        /// </summary>
        public event EventHandler Dismiss;

        public FavoritesDialogViewModel(INavigationService navigationService, IFavorites favorites)
        {
            _favorites = favorites;
            _navigationService= navigationService;
            Stops = new OCollection<Stop>();
            Lines = new OCollection<Line>();
            Update();
        }

        public void Update()
        {
            // Refreshes a collection only when its count differs from the favorites list, so a
            // change that keeps the count is not copied.
            if (Lines.Count != _favorites.Lines.Count)
                Lines.ReplaceRange(_favorites.Lines);
            if (Stops.Count != _favorites.Stops.Count)
                Stops.ReplaceRange(_favorites.Stops);
        }

        private RelayCommand<Line> _LinesCommand;

        /// <summary>
        /// Gets the LinesCommand.
        /// </summary>
        public RelayCommand<Line> LinesCommand
        {
            get
            {
                return _LinesCommand
                    ?? (_LinesCommand = new RelayCommand<Line>(
                    (Line param) =>
                    {
                        // The line travels to the LineDetails page as a JSON string.
                        var str = JsonService.Serialize(param);
                        Dismiss?.Invoke(this, new EventArgs());
                        _navigationService.NavigateTo("LineDetails", str);
                    }));
            }
        }

        private RelayCommand<Stop> _StopsCommand;

        /// <summary>
        /// Gets the StopsCommand.
        /// </summary>
        public RelayCommand<Stop> StopsCommand
        {
            get
            {
                return _StopsCommand
                    ?? (_StopsCommand = new RelayCommand<Stop>(
                    (Stop param) =>
                    {
                        var str = JsonService.Serialize(param);
                        Dismiss?.Invoke(this, new EventArgs());
                        // Same pattern as LinesCommand, with StationDetails as the target.
                        _navigationService.NavigateTo("StationDetails", str);
                    }));
            }
        }

        /// <summary>
        /// Export and Import use favorites.json in the Personal folder, beside the database.
        /// </summary>
        static string FavoritesFile => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "favorites.json");

        private RelayCommand _ExportCommand;

        /// <summary>
        /// Gets the ExportCommand.
        /// </summary>
        public RelayCommand ExportCommand
        {
            get
            {
                return _ExportCommand
                    ?? (_ExportCommand = new RelayCommand(
                    () =>
                    {
                        // Writes one object with stops and lines arrays; Import reads back the
                        // same two property names.
                        var str = JsonService.Serialize(new
                        {
                            stops = _favorites.Stops,
                            lines = _favorites.Lines
                        });

                        var strbyte = System.Text.Encoding.UTF8.GetBytes(str);

                        // File.Create in the second using replaces any earlier export.
                        using (var inputStream = new System.IO.MemoryStream(strbyte))
                        using (var outputStream = System.IO.File.Create(FavoritesFile))
                        {
                            inputStream.CopyTo(outputStream);
                        }

                        // The popup is sent only after the file is written; an exception while
                        // writing skips it.
                        Messages.SimpleMessenger.Default.Send<Messages.Dialog>(new Messages.Dialog("Saved succesfuly", Messages.Dialog.DialogType.Popup));
                    }));
            }
        }

        private RelayCommand _ImportCommand;

        /// <summary>
        /// Gets the ImportCommand.
        /// </summary>
        public RelayCommand ImportCommand
        {
            get
            {
                return _ImportCommand
                    ?? (_ImportCommand = new RelayCommand(
                    async () =>
                    {
                        // The file that Export writes; each line and stop not already kept is
                        // added.
                        if (!System.IO.File.Exists(FavoritesFile))
                            return;
                        // The anonymous template only gives the shape, with stops and lines read
                        // by those names.
                        var data = Newtonsoft.Json.JsonConvert.DeserializeAnonymousType(System.IO.File.ReadAllText(FavoritesFile),
                            new { stops = new System.Collections.Generic.List<Stop>(), lines = new System.Collections.Generic.List<Line>() });
                        // Each added item is awaited in turn, and each AddToFavorites rewrites the
                        // whole stored row, so importing n new items writes n times. Exists
                        // compares by line_id and StopCode.
                        foreach (var line in data.lines)
                            if (!_favorites.Exists(line))
                                await _favorites.AddToFavorites(line);
                        foreach (var stop in data.stops)
                            if (!_favorites.Exists(stop))
                                await _favorites.AddToFavorites(stop);
                        // When anything was added, the counts now differ, so Update copies the new
                        // lists into the collections.
                        Update();
                    }));
            }
        }
    }
}
