/*
 * Reads playlist files from a folder tree and builds a repository of which background each song
 * (book plus number) has been given, then suggests backgrounds for songs in the newest top-level
 * playlist that have none. The start handler loads the background files first. It then loads every
 * playlist into the repository, sorts it, and loads the newest playlist while keeping its XML
 * document and song nodes so edits can be written back. Selecting rows in the two grids previews a
 * background and lets the user apply it, or pick a file, for the selected playlist song. The save
 * handler writes the edited XML over the same file, and a status value decides which action button
 * is visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using Microsoft.Win32;
using System.Xml;

namespace SongBackgrounds
{
    /// <summary>
    /// One song entry from a playlist; change notification lets the grids update when a background
    /// is applied after loading. Score counts repeat uses of the same Bundel, Nummer and
    /// Achtergrond across playlists, starting at 0 for the first use. SongNode is set only for
    /// songs of the newest playlist, whose XML is edited.
    /// </summary>
    [DebuggerDisplay("Bundel = {Bundel}, Nummer = {Nummer}, Titel = {Titel}, Achtergrond = {Achtergrond}, Score = {Score}")]
    public class Song : INotifyPropertyChanged
    {
        private string _bundel;
        private string _nummer;
        private string _titel;
        private string _achtergrond;
        private int _score;
        private string _shortBackgroundName;
        private XmlNode _songNode;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Bundel
        {
            get => _bundel;
            set
            {
                _bundel = value;
                OnPropertyChanged();
            }
        }

        public string Nummer
        {
            get => _nummer;
            set
            {
                _nummer = value;
                OnPropertyChanged();
            }
        }

        public string Titel
        {
            get => _titel;
            set
            {
                _titel = value;
                OnPropertyChanged();
            }
        }

        public string Achtergrond
        {
            get => _achtergrond;
            set
            {
                _achtergrond = value;
                OnPropertyChanged();
            }
        }

        public int Score
        {
            get => _score;
            set
            {
                _score = value;
                OnPropertyChanged();
            }
        }

        public string ShortBackgroundName
        {
            get => _shortBackgroundName;
            set
            {
                _shortBackgroundName = value;
                OnPropertyChanged();
            }
        }

        public XmlNode SongNode
        {
            get => _songNode;
            set
            {
                _songNode = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises
        /// PropertyChanged for itself without passing a string.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public partial class MainWindow : Window
    {
        private const string CurrentVersion = "2024-01-13";
        private readonly string _backgroundsLocation;
        private readonly string _playlistLocation;
        private readonly string _locationsInfo;
        /// <summary>
        /// Songs that carry a background in any playlist, one entry per Bundel, Nummer and
        /// Achtergrond; filled by StartButton_Click and read when making suggestions.
        /// </summary>
        private List<Song> _songRepository;
        /// <summary>
        /// Maps a normalized file-name key (see GetBackgroundKey) to the full path of the first
        /// file found with that key.
        /// </summary>
        private Dictionary<string, string> _backgroundRepository;

        /// <summary>
        /// State of the newest playlist: its path, whether any background was set since loading,
        /// and the XML document whose song nodes SetBackground edits and SaveButton_Click writes.
        /// </summary>
        private string _mostRecentPlaylistFileName;
        private bool _mostRecentPlaylistUpdated;
        private XmlDocument _mostRecentPlaylistXmlDocument;

        /// <summary>
        /// Background path currently previewed; ApplyBackgroundButton_OnClick writes this value
        /// into the selected playlist song.
        /// </summary>
        private string _selectedBackground;

        /// <summary>
        /// Account-name checks choose per-user fallback folders and window texts.
        /// </summary>
        private static bool UserIsIxsavik => Environment.UserName == "Ixsavik";
        private static bool UserIsLanveTroLaptop => Environment.UserName == "info";

        /// <summary>
        /// Locations come from the JSON settings file at the fixed ProgramData path when it exists,
        /// with the folder entry of type 2 giving the playlist folder and type 3 the backgrounds
        /// folder.
        /// </summary>
        public MainWindow()
        {
            Title = UserIsLanveTroLaptop ? "LanveTro - OPS achtergronden" : "OPS achtergronden";
            InitializeComponent();

            var opsSettingsFile =
                @"C:\ProgramData\Stichting Opwekking\OPS 8\settings.json";
            if (File.Exists(opsSettingsFile))
            {
                // The stream is disposed when the if block ends.
                using var opsSettingsFileStream = File.OpenRead(opsSettingsFile);
                var opsSettings = JsonSerializer.Deserialize<OpsSettings>(opsSettingsFileStream);
                // A missing folder entry or a null deserialization result leaves the location
                // null, which triggers the fallback below.
                _playlistLocation = opsSettings?.Folders.FirstOrDefault(f => f.OpsFolder == 2)?.Path;
                _backgroundsLocation = opsSettings?.Folders.FirstOrDefault(f => f.OpsFolder == 3)?.Path;
            }

            // A location that is unset, missing or empty falls back to a folder under the user's
            // Documents (playlists) or Pictures (backgrounds), with a different subfolder for one
            // account; the Exists check runs first, so a missing folder is never enumerated.
            if (string.IsNullOrEmpty(_playlistLocation) || !Directory.Exists(_playlistLocation) ||
                !Directory.EnumerateFileSystemEntries(_playlistLocation).Any())
            {
                var mydocuments = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                _playlistLocation =
                    UserIsIxsavik ? $@"{mydocuments}\LanveTro\OPS\Playlist" : $@"{mydocuments}\OPS\Playlist";
            }

            if (string.IsNullOrEmpty(_backgroundsLocation) || !Directory.Exists(_backgroundsLocation) ||
                !Directory.EnumerateFileSystemEntries(_backgroundsLocation).Any())
            {
                var mypictures = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                _backgroundsLocation = UserIsIxsavik ? $@"{mypictures}\Background images" : $@"{mypictures}\OPS";
            }

            // Shown both in this tooltip and in the Init status text.
            _locationsInfo = $"Playlists locatie: {_playlistLocation}" + "\n" +
                             $"Achtergronden locatie: {_backgroundsLocation}";
            LabelAllPlaylist.ToolTip = _locationsInfo;

            // Starts with no selection, so the preview is empty and both background buttons are
            // hidden.
            SetSelectedBackground(null, false);
            SetStatus(Status.Init, "");
        }

        /// <summary>
        /// All three action buttons are hidden first, so each status shows at most the one it
        /// names; Busy shows none while StartButton_Click or SaveButton_Click runs.
        /// </summary>
        private void SetStatus(Status status, string busyText = "")
        {
            StartButton.Visibility = Visibility.Collapsed;
            SaveButton.Visibility = Visibility.Collapsed;
            CloseButton.Visibility = Visibility.Collapsed;

            switch (status)
            {
                case Status.Init:
                    // Assigning Text replaces all inlines, so the hyperlink added below exists
                    // only while the Init text is shown.
                    InfoTextBlock.Text = "OPS achtergronden " + (UserIsLanveTroLaptop ? "voor LanveTro " : string.Empty) +
                                         "versie " + CurrentVersion + "\n" + _locationsInfo +
                                         "\n\nMaak zo nodig eerst met OPS een nieuwe playlist, sluit daarna OPS en klik dan op de 'Inlezen' knop.";
                    StartButton.Visibility = Visibility.Visible;
                    if (!UserIsLanveTroLaptop)
                    {
                        // Create a hyperlink element.
                        Hyperlink hyperlink = new Hyperlink();

                        // Set the Uri (destination page) of the hyperlink.
                        hyperlink.NavigateUri = new Uri(@"https://songbackgrounds.example/software/songbackgrounds.htm");

                        // The link is opened through the shell, which hands the address to the
                        // default browser; marking the event handled stops the hyperlink from
                        // navigating by itself.
                        hyperlink.RequestNavigate +=
                            delegate (object _, RequestNavigateEventArgs e)
                            {
                                // For more information about UseShellExecute
                                // and its default setting, see
                                // https://docs.microsoft.com/dotnet/api/system.diagnostics.processstartinfo.useshellexecute#System_Diagnostics_ProcessStartInfo_UseShellExecute
                                ProcessStartInfo psi = new ProcessStartInfo(e.Uri.AbsoluteUri)
                                {
                                    UseShellExecute = true,
                                };
                                Process.Start(psi);
                                e.Handled = true;
                            };
                        hyperlink.Inlines.Add(new Run { Text = "Informatie en updates" });
                        InfoTextBlock.Inlines.Add(Environment.NewLine);
                        InfoTextBlock.Inlines.Add(hyperlink);
                    }
                    break;

                case Status.Busy:
                    InfoTextBlock.Text = "Bezig...\n" + busyText;
                    break;

                case Status.PlaylistAutoUpdated:
                    InfoTextBlock.Text = "Suggesties voor achtergronden zijn ingevuld in de meest recente playlist '" +
                                         Path.GetFileNameWithoutExtension(_mostRecentPlaylistFileName) +
                                         "'. Klik op 'Opslaan'.";
                    SaveButton.Visibility = Visibility.Visible;
                    break;

                case Status.PlaylistUpdated:
                    InfoTextBlock.Text = "Achtergronden zijn aangepast in de meest recente playlist '" +
                                         Path.GetFileNameWithoutExtension(_mostRecentPlaylistFileName) +
                                         "'. Klik op 'Opslaan'.";
                    SaveButton.Visibility = Visibility.Visible;
                    break;

                case Status.PlaylistSaved:
                    InfoTextBlock.Text =
                        "De playlist is opgeslagen. Controleer de achtergronden en pas deze zo nodig aan. Kopieer eventueel een achtergrond vanuit deze tool door op een regel te klikken.";
                    CloseButton.Visibility = Visibility.Visible;
                    break;

                case Status.PlaylistNotUpdated:
                    InfoTextBlock.Text = "Er zijn geen aanpassingen in de meest recente playlist '" +
                                         Path.GetFileNameWithoutExtension(_mostRecentPlaylistFileName) +
                                         "' gedaan. Controleer de achtergronden en pas deze zo nodig aan.";
                    CloseButton.Visibility = Visibility.Visible;
                    break;
            }

            // The click handlers run on the UI thread without returning between steps, so Refresh
            // forces a render here; without it the Busy texts would not appear until the whole
            // operation finished.
            InfoTextBlock.Refresh();
            StartButton.Refresh();
            SaveButton.Refresh();
            CloseButton.Refresh();
        }

        /// <summary>
        /// Order matters: the background map must exist before any playlist loads, because
        /// LoadPlaylist resolves each stored path against it. The repository must also be complete
        /// before the newest playlist loads, because suggestions are read from it. The newest
        /// playlist is itself among the scanned files unless a same-named file elsewhere was found
        /// first, so it usually contributes to the repository too.
        /// </summary>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Cleared so the label and final status reflect only suggestions made during this
            // load.
            _mostRecentPlaylistUpdated = false;

            SetStatus(Status.Busy, "Inlezen playlists.");
            IEnumerable<string> files = GetPlaylistFileNames(true);
            SetStatus(Status.Busy, "Inlezen achtergronden.");
            _backgroundRepository = GetBackgroundFileNames();
            _songRepository = new List<Song>();

            foreach (var file in files)
            {
                SetStatus(Status.Busy, "Inlezen playlist " + Path.GetFileName(file));
                AddPlaylistToSongRepository(file);
            }

            SetStatus(Status.Busy, "Sorteren.");
            // Sort order: the "Opwekking" book first, then "Eigen Teksten", then the other books
            // by name. Within a book, songs sort by number as an integer, so "9" comes before
            // "10" and a song without a plain number comes last, then by title.
            _songRepository = _songRepository
                .OrderBy(r => r.Bundel != "Opwekking")
                .ThenBy(r => r.Bundel != "Eigen Teksten")
                .ThenBy(r => r.Bundel)
                .ThenBy(r => int.TryParse(r.Nummer, out var nummer) ? nummer : int.MaxValue)
                .ThenBy(r => r.Titel)
                .ToList();

            // Takes the top-level playlist whose path sorts last; when there is none this is null
            // and LoadPlaylist returns an empty list.
            _mostRecentPlaylistFileName = GetPlaylistFileNames(false).LastOrDefault();

            SetStatus(Status.Busy, "Invullen playlist " + Path.GetFileName(_mostRecentPlaylistFileName));
            IEnumerable<Song> mostRecentPlaylist = LoadMostRecentPlaylist(_mostRecentPlaylistFileName);

            SongRepositoryDataGrid.ItemsSource = _songRepository;
            MostRecentPlaylistDataGrid.ItemsSource = mostRecentPlaylist;

            LabelMostRecentPlaylist.Text = "Meest recente playlist " +
                                           (_mostRecentPlaylistUpdated ? "met achtergrond suggesties " : string.Empty) +
                                           "(" + Path.GetFileNameWithoutExtension(_mostRecentPlaylistFileName) +
                                           ")";
            LabelMostRecentPlaylist.ToolTip = _mostRecentPlaylistFileName;

            // The final status depends on whether LoadMostRecentPlaylist filled in any suggestion.
            SetStatus(_mostRecentPlaylistUpdated ? Status.PlaylistAutoUpdated : Status.PlaylistNotUpdated);
        }

        /// <summary>
        /// Scans every file below the backgrounds folder, of any type, and keys each one by
        /// GetBackgroundKey. When two files share a key, for example 'Blue Sky.jpg' and
        /// 'blue-sky.jpg' in different subfolders, the first one returned keeps the entry. A failed
        /// scan is written to the console and yields an empty map.
        /// </summary>
        private Dictionary<string, string> GetBackgroundFileNames()
        {
            var backgroundFileNames = Array.Empty<string>();
            try
            {
                backgroundFileNames = Directory.GetFiles(_backgroundsLocation, "*.*", SearchOption.AllDirectories);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            // The comparer ignores case, although GetBackgroundKey already lower-cases the keys.
            var backgrounds = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var backgroundFileName in backgroundFileNames)
            {
                var key = GetBackgroundKey(backgroundFileName);
                if (key is not null && !backgrounds.ContainsKey(key))
                {
                    backgrounds.Add(key, backgroundFileName);
                }
            }

            return backgrounds;
        }

        /// <summary>
        /// Builds a lookup key from the file name only: lower-cased, with every character outside a
        /// to z and 0 to 9 removed. For D:\Pics\Winter\Blue Sky_01.JPG this gives 'bluesky01jpg'.
        /// Folders are ignored, so a file moved to another subfolder keeps its key, while the
        /// extension stays in it, so 'a.jpg' and 'a.png' differ.
        /// </summary>
        private static string GetBackgroundKey(string backgroundFileName)
        {
            var backgroundFileNameWithoutPath = Path.GetFileName(backgroundFileName);
            if (string.IsNullOrEmpty(backgroundFileNameWithoutPath))
            {
                return backgroundFileNameWithoutPath;
            }

            // Letters outside plain ASCII, such as accented ones, are dropped along with spaces
            // and punctuation.
            var regex = new Regex("[^a-zA-Z0-9]");
            return regex.Replace(backgroundFileNameWithoutPath.ToLowerInvariant(), string.Empty);
        }

        /// <summary>
        /// With subfolders, returns each .plsx file whose name without extension was not already
        /// taken by an earlier file, so copies of one playlist in several folders count once; names
        /// compare with exact case. Without subfolders, returns the top-level files sorted by path,
        /// and StartButton_Click takes the last one as the newest. On an error the exception goes
        /// to the console and the result is empty.
        /// </summary>
        private IEnumerable<string> GetPlaylistFileNames(bool includeSubDirs)
        {
            var files = Array.Empty<string>();
            try
            {
                files = Directory.GetFiles(
                    _playlistLocation,
                    "*.plsx",
                    includeSubDirs ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly
                );
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }

            if (!includeSubDirs)
            {
                return files.OrderBy(n => n).ToList();
            }

            var playlistFilenames = new List<string>();
            foreach (var playlistFilename in files)
            {
                if (playlistFilenames.All(q =>
                        Path.GetFileNameWithoutExtension(q) !=
                        Path.GetFileNameWithoutExtension(playlistFilename)))
                {
                    playlistFilenames.Add(playlistFilename);
                }
            }

            return playlistFilenames;
        }

        /// <summary>
        /// Only songs with a resolved background are counted. A song is matched by Bundel, Nummer
        /// and Achtergrond, not by title. The first occurrence is added with Score 0 and each later
        /// one adds 1, so a background used for a song in four playlists ends with Score 3.
        /// </summary>
        private void AddPlaylistToSongRepository(string playlistFilename)
        {
            foreach (var song in LoadPlaylist(playlistFilename, false).Where(s => !string.IsNullOrEmpty(s.Achtergrond)))
            {
                var existingSong = _songRepository.FirstOrDefault(r =>
                    r.Bundel == song.Bundel && r.Nummer == song.Nummer && r.Achtergrond == song.Achtergrond);
                if (existingSong == null)
                {
                    _songRepository.Add(song);
                }
                else
                {
                    existingSong.Score += 1;
                }
            }
        }

        /// <summary>
        /// Loads the newest playlist with its XML kept. For each song without a background, it
        /// takes the repository entry with the same Bundel and Nummer and the highest Score, and
        /// writes that background into the XML through SetBackground. Example: if the repository
        /// holds the song with background A at Score 2 and B at Score 0, A is suggested. Songs with
        /// no repository entry stay empty.
        /// </summary>
        private IEnumerable<Song> LoadMostRecentPlaylist(string playlistFilename)
        {
            var songs = LoadPlaylist(playlistFilename, true);

            foreach (var song in songs.Where(s => string.IsNullOrEmpty(s.Achtergrond)))
            {
                var background = _songRepository.Where(s => s.Bundel == song.Bundel && s.Nummer == song.Nummer)
                    .MaxBy(s => s.Score)?.Achtergrond;
                if (!string.IsNullOrEmpty(background))
                {
                    SetBackground(song, background);
                }
            }

            return songs;
        }

        /// <summary>
        /// Needs a song from the newest playlist, since only those carry SongNode, and the new
        /// element is created from that playlist's document so it can be appended to the node. The
        /// XML, the Achtergrond property and the short name are updated together. It also raises
        /// the updated flag, which StartButton_Click reads to choose its label and status.
        /// </summary>
        private void SetBackground(Song song, string background)
        {
            var alternativeBackgroundNode = song.SongNode.SelectSingleNode("AlternativeBackground");
            if (alternativeBackgroundNode == null)
            {
                alternativeBackgroundNode =
                    _mostRecentPlaylistXmlDocument.CreateNode(XmlNodeType.Element, "AlternativeBackground", string.Empty);
                song.SongNode.AppendChild(alternativeBackgroundNode);
            }

            alternativeBackgroundNode.InnerText = background;
            song.Achtergrond = background;

            _mostRecentPlaylistUpdated = true;

            UpdateShortBackgroundName(song);
        }

        private List<Song> LoadPlaylist(string playlistFilename, bool isMostRecentPlaylist)
        {
            var songs = new List<Song>();
            // An empty file name gives an empty list without reading the disk.
            if (string.IsNullOrEmpty(playlistFilename))
            {
                return songs;
            }

            var document = new XmlDocument();
            document.Load(playlistFilename);
            if (isMostRecentPlaylist)
            {
                _mostRecentPlaylistXmlDocument = document;
            }

            // Only Song elements under /Playlist/Items are read; a missing child element leaves
            // the matching property null.
            var songXmlNodes = document.DocumentElement?.SelectNodes("/Playlist/Items/Song");
            if (songXmlNodes != null)
            {
                foreach (XmlNode songXmlNode in songXmlNodes)
                {
                    // SongNode is kept only for the newest playlist so that SetBackground can
                    // write into it later.
                    var song = new Song
                    {
                        Bundel = songXmlNode.SelectSingleNode("SongBookName")?.InnerText,
                        Nummer = songXmlNode.SelectSingleNode("Number")?.InnerText,
                        Titel = songXmlNode.SelectSingleNode("Title")?.InnerText,
                        Achtergrond = songXmlNode.SelectSingleNode("AlternativeBackground")?.InnerText,
                        SongNode = isMostRecentPlaylist ? songXmlNode : null
                    };
                    // A stored background that is not exactly one of the scanned paths is looked
                    // up by its normalized key, which finds the same file name in another folder
                    // or with different case or punctuation. If nothing matches, the background is
                    // cleared, so the song counts as having none and can receive a suggestion.
                    // Example: a stored C:\Old\Sea.jpg with D:\Pics\sea.jpg on disk resolves to
                    // the latter through the key 'seajpg'. Only the Song changes; the XML keeps
                    // its old text until SetBackground overwrites it.
                    if (!string.IsNullOrEmpty(song.Achtergrond) &&
                        !_backgroundRepository.Values.Contains(song.Achtergrond))
                    {
                        var key = GetBackgroundKey(song.Achtergrond);
                        if (!string.IsNullOrEmpty(key) && _backgroundRepository.TryGetValue(key, out var background))
                        {
                            song.Achtergrond = background;
                        }
                        else
                        {
                            song.Achtergrond = string.Empty;
                        }
                    }

                    UpdateShortBackgroundName(song);

                    songs.Add(song);
                }
            }

            return songs;
        }

        /// <summary>
        /// Builds 'folder\file' by removing '\file' from the full path and taking the last
        /// remaining segment. Example: D:\Pics\Winter\snow.jpg gives the file name snow.jpg, then
        /// D:\Pics\Winter, then the folder name Winter, so the result is Winter\snow.jpg.
        /// </summary>
        private static void UpdateShortBackgroundName(Song song)
        {
            if (!string.IsNullOrEmpty(song.Achtergrond))
            {
                var fileName = Path.GetFileName(song.Achtergrond);
                var folderName = Path.GetFileName(song.Achtergrond.Replace("\\" + fileName, string.Empty));
                song.ShortBackgroundName = folderName + "\\" + fileName;
            }
            else
            {
                song.ShortBackgroundName = string.Empty;
            }
        }

        /// <summary>
        /// Shows a background in the preview and decides which buttons appear. Apply appears only
        /// when the background came from the repository grid and a playlist song is selected to
        /// receive it. The file dialog button appears only when a playlist row is selected and the
        /// call did not come from the repository grid.
        /// </summary>
        private void SetSelectedBackground(string background, bool senderIsSongRepositoryDataGrid)
        {
            _selectedBackground = background;
            PreviewMediaElement.Source = !string.IsNullOrEmpty(background) ? new Uri(background) : null;
            PreviewMediaElement.ToolTip = background;
            ApplyBackgroundButton.Visibility = !string.IsNullOrEmpty(background) && senderIsSongRepositoryDataGrid &&
                                               MostRecentPlaylistDataGrid.SelectedItem != null
                ? Visibility.Visible
                : Visibility.Hidden;
            FileDialogBackgroundButton.Visibility = !senderIsSongRepositoryDataGrid &&
                                                    MostRecentPlaylistDataGrid.SelectedItem != null
                ? Visibility.Visible
                : Visibility.Hidden;
            FileDialogBackgroundButton.Content = string.IsNullOrEmpty(background)
                ? "Kies achtergrond"
                : "Kies andere achtergrond";
            // Copying the path lets the user paste it elsewhere; the saved-playlist status text
            // invites this.
            if (!string.IsNullOrEmpty(background))
            {
                try
                {
                    Clipboard.SetText(background);
                }
                catch
                {
                    // doesn't really matter 
                }
            }
        }

        /// <summary>
        /// Shared by both grids. Events with no added items, such as those raised when code sets
        /// SelectedItem to null, return at once, so clearing one grid does not reset the preview.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0)
            {
                return;
            }

            if (e.AddedItems[0] is Song song)
            {
                // Comparing sender with the grids tells which grid raised the event: a repository
                // row shows Apply, a playlist row shows the file dialog button.
                SetSelectedBackground(song.Achtergrond, Equals(sender, SongRepositoryDataGrid));
            }

            if (Equals(sender, MostRecentPlaylistDataGrid))
            {
                var selectedSong = e.AddedItems[0] as Song;
                if (selectedSong == null)
                {
                    return;
                }

                // If a repository row was selected, this raises that grid's own SelectionChanged
                // with no added items, which returns at the first check.
                SongRepositoryDataGrid.SelectedItem = null;
                // Scrolls the repository to its first entry with the same Bundel and Nummer, so
                // the backgrounds used before for this song come into view.
                var matchingSong = SongRepositoryDataGrid.Items.Cast<Song>().FirstOrDefault(a =>
                    a.Bundel == selectedSong.Bundel &&
                    a.Nummer == selectedSong.Nummer);
                if (matchingSong != null)
                {
                    SongRepositoryDataGrid.ScrollIntoView(matchingSong);
                }
            }
        }

        /// <summary>
        /// Writes the previewed background into the selected playlist song. It then reruns
        /// SetSelectedBackground as if called from the playlist grid, so Apply hides and the file
        /// dialog button shows for the row that is still selected. The file dialog handler also
        /// reaches this method with the chosen file.
        /// </summary>
        private void ApplyBackgroundButton_OnClick(object sender, RoutedEventArgs e)
        {
            var selectedSong = MostRecentPlaylistDataGrid.SelectedItem as Song;
            if (selectedSong == null)
            {
                return;
            }

            SetBackground(selectedSong, _selectedBackground);

            SongRepositoryDataGrid.SelectedItem = null;
            SetSelectedBackground(_selectedBackground, false);

            SetStatus(Status.PlaylistUpdated);
        }

        /// <summary>
        /// The dialog starts in the backgrounds folder and filters to image and video types. When
        /// the user confirms, the chosen path replaces _selectedBackground and the apply handler
        /// does the rest; cancelling changes nothing.
        /// </summary>
        private void FileDialogBackgroundButton_OnClick(object sender, RoutedEventArgs e)
        {
            var title = "Kies achtergrond";
            if (MostRecentPlaylistDataGrid.SelectedItem is Song selectedSong)
            {
                title = $"Kies achtergrond voor {selectedSong.Bundel} {selectedSong.Nummer} '{selectedSong.Titel}'";
            }

            var dialog = new OpenFileDialog
            {
                Filter = "Achtergronden|*.jpg;*.jpeg;*.png;*.mp4;*.wmv",
                InitialDirectory = _backgroundsLocation,
                Title = title
            };
            if (dialog.ShowDialog() == true)
            {
                _selectedBackground = dialog.FileName;
                ApplyBackgroundButton_OnClick(sender, e);
            }
        }

        /// <summary>
        /// Overwrites the newest playlist file with the edited XML document. It then clears both
        /// selections and the preview before showing the saved status, which offers only the close
        /// button.
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            SetStatus(Status.Busy, "Opslaan.");
            _mostRecentPlaylistXmlDocument.Save(_mostRecentPlaylistFileName);
            _mostRecentPlaylistUpdated = false;

            SongRepositoryDataGrid.SelectedItem = null;
            MostRecentPlaylistDataGrid.SelectedItem = null;
            SetSelectedBackground(null, false);
            SetStatus(Status.PlaylistSaved);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
