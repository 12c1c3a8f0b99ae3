/*
 * Lets the user fill in missing background images or videos in the newest playlist, using the
 * backgrounds chosen for the same songs in earlier playlists. The constructor resolves the
 * playlist and background folders. The start button then scans every playlist into a song
 * repository and every background file into a name-keyed lookup, loads the newest playlist while
 * keeping its XmlDocument and song nodes, and fills its empty backgrounds from the most used
 * repository match. Manual changes, made from either grid or from a file dialog, edit the same
 * in-memory XML, which is written back only when the save button is clicked. SetStatus decides
 * which of the start, save and close buttons is visible at each step.
 */
using System.Diagnostics;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml;
using Microsoft.Win32;

namespace SongBackgrounds;

public partial class SongBackgroundsWindow : Window
{
    /// <summary>
    /// Shown to the user in the start text of the Init status.
    /// </summary>
    public const string CurrentVersion = "2025-01-25";
    /// <summary>
    /// These folder paths are resolved once in the constructor. The videos path has no fallback and
    /// may stay null, which GetBackgroundFileNames allows for.
    /// </summary>
    private readonly string _backgroundsLocation;
    private readonly string _backgroundVideosLocation;
    private readonly string _playlistsLocation;
    private readonly string _locationsInfo;
    /// <summary>
    /// Holds each distinct songbook, number and background combination seen in any playlist, with
    /// Score counting repeats; it is rebuilt on each start click.
    /// </summary>
    private List<Song> _songRepository = null!;
    /// <summary>
    /// Maps a normalised file name key from GetBackgroundKey to the first full path found with that
    /// key.
    /// </summary>
    private Dictionary<string, string> _backgroundRepository = null!;
    /// <summary>
    /// Full path of the playlist that gets suggestions and is saved; it is null when no playlist
    /// file is found.
    /// </summary>
    private string _mostRecentPlaylistFileName = null!;
    /// <summary>
    /// Set by SetBackground and cleared on start and on save; it decides whether the start click
    /// ends in the auto-updated or the not-updated status.
    /// </summary>
    private bool _mostRecentPlaylistUpdated = false;
    /// <summary>
    /// The parsed newest playlist: SetBackground edits its nodes and SaveButton_Click writes it
    /// back, so it must be the same instance that supplied each Song.SongNode.
    /// </summary>
    private XmlDocument? _mostRecentPlaylistXmlDocument;
    private string? _selectedBackground;
    /// <summary>
    /// Both checks compare the Windows user name and switch folder defaults, titles and path
    /// rewrites for specific machines.
    /// </summary>
    private static bool UserIsIxsavik => Environment.UserName == "Robin";
    private static bool UserIsLanveTroLaptop => Environment.UserName == "info";

    public SongBackgroundsWindow()
    {
        Title = UserIsLanveTroLaptop ? "Kerkcentrum Noord - OPS achtergronden" : "OPS achtergronden";
        InitializeComponent();

        // als het settings-bestand van OPS bestaat halen we daar de locaties uit
        const string DefaultSettingsFilename = @"C:\ProgramData\Stichting Opwekking\OPS 8\settings.json";
        // Folder entries are picked by their folder type number: 2 for playlists, 3 for
        // backgrounds and 4 for videos. A missing entry leaves the field null.
        if (File.Exists(DefaultSettingsFilename))
        {
            using var fileStream = File.OpenRead(DefaultSettingsFilename);
            var settings = JsonSerializer.Deserialize<OpsSettings>(fileStream);
            _playlistsLocation = settings?.Folders.FirstOrDefault(f => f.OpsFolder == 2)?.Path!;
            _backgroundsLocation = settings?.Folders.FirstOrDefault(f => f.OpsFolder == 3)?.Path!;
            _backgroundVideosLocation = settings?.Folders.FirstOrDefault(f => f.OpsFolder == 4)?.Path!;
        }

        // als locatie van settings niet goed and default niet goed dan nemen we de OPS default locatie via environment
        if (string.IsNullOrEmpty(_playlistsLocation) || !Directory.Exists(_playlistsLocation) || !Directory.EnumerateFileSystemEntries(_playlistsLocation).Any())
        {
            // The configured path is rejected when it is null, missing or an empty folder, so an
            // empty configured folder also falls back to the Documents location.
            var documentsFolderLocation = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            _playlistsLocation = UserIsIxsavik ? $@"{documentsFolderLocation}\Kerkcentrum Noord\OPS\Playlist" : $@"{documentsFolderLocation}\OPS\Playlist";
        }

        // idem achtergrondenlocatie
        if (string.IsNullOrEmpty(_backgroundsLocation) || !Directory.Exists(_backgroundsLocation) || !Directory.EnumerateFileSystemEntries(_backgroundsLocation).Any())
        {
            var imagesFolderLocation = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            _backgroundsLocation = UserIsIxsavik ? $@"{imagesFolderLocation}\Backgrounds" : $@"{imagesFolderLocation}\OPS";
        }

        // Built after both fallbacks, so the tooltip and the start text show the paths actually
        // used.
        _locationsInfo = $"Playlists locatie: {_playlistsLocation}\n" +
                         $"Achtergronden locatie: {_backgroundsLocation}";
        LabelAllPlaylist.ToolTip = _locationsInfo;
        // Starts with the preview empty and both background buttons hidden.
        SetSelectedBackground(null, false);
        SetStatus(Status.Init);
    }

    /// <summary>
    /// Every action button is hidden first and each case shows at most one of them, so the window
    /// only offers the next step; Busy shows none, which keeps the user from starting again while
    /// work runs.
    /// </summary>
    private void SetStatus(Status status, string busyText = "")
    {
        StartButton.Visibility = Visibility.Collapsed;
        SaveButton.Visibility = Visibility.Collapsed;
        CloseButton.Visibility = Visibility.Collapsed;

        switch (status)
        {
            case Status.Init:
                InfoTextBlock.Text = $"OPS achtergronden {(UserIsLanveTroLaptop ? "voor Kerkcentrum Noord " : string.Empty)}versie {CurrentVersion}\n{_locationsInfo}\n" +
                                     "Maak zo nodig eerst met OPS een nieuwe playlist, sluit daarna OPS en klik dan op de 'Inlezen' knop.";
                StartButton.Visibility = Visibility.Visible;

                if (!UserIsLanveTroLaptop)
                {
                    // A hyperlink in a plain window does not navigate by itself, so the handler
                    // opens the address through the shell.
                    var link = new Hyperlink
                    {
                        NavigateUri = new Uri("https://songtools.example/software/songbackgrounds.htm")
                    };
                    link.RequestNavigate += (_, e) =>
                    {
                        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)
                        {
                            UseShellExecute = true
                        });
                        e.Handled = true;
                    };
                    link.Inlines.Add(new Run { Text = "Informatie en updates" });
                    InfoTextBlock.Inlines.Add(Environment.NewLine);
                    InfoTextBlock.Inlines.Add(link);
                }
                break;
            case Status.Busy:
                InfoTextBlock.Text = "Bezig...\n" + busyText;
                break;
            case Status.PlaylistAutoUpdated:
                InfoTextBlock.Text = $"Suggesties voor achtergronden zijn ingevuld in de meest recente playlist '{Path.GetFileNameWithoutExtension(_mostRecentPlaylistFileName)}'. Klik op 'Opslaan'.";
                SaveButton.Visibility = Visibility.Visible;
                break;
            case Status.PlaylistUpdated:
                InfoTextBlock.Text = $"Achtergronden zijn aangepast in de meest recente playlist '{Path.GetFileNameWithoutExtension(_mostRecentPlaylistFileName)}'. Klik op 'Opslaan'.";
                SaveButton.Visibility = Visibility.Visible;
                break;
            case Status.PlaylistSaved:
                InfoTextBlock.Text = $"De playlist is opgeslagen. Controleer de achtergronden en pas deze zo nodig aan. Kopieer eventueel een achtergrond vanuit deze tool door op een regel te klikken.";
                CloseButton.Visibility = Visibility.Visible;
                break;
            case Status.PlaylistNotUpdated:
                InfoTextBlock.Text = $"Er zijn geen aanpassingen in de meest recente playlist '{Path.GetFileNameWithoutExtension(_mostRecentPlaylistFileName)}' gedaan. Controleer de achtergronden en pas deze zo nodig aan.";
                CloseButton.Visibility = Visibility.Visible;
                break;
        }

        InfoTextBlock.Refresh();
        StartButton.Refresh();
        SaveButton.Refresh();
        CloseButton.Refresh();
    }

    private void StartButton_Click(object sender, RoutedEventArgs e)
    {
        // Reset here so that only suggestions made during this run decide the final status.
        _mostRecentPlaylistUpdated = false;
        SetStatus(Status.Busy, "Inlezen playlists.");
        // Subfolders are included for the repository, while the newest playlist below is taken
        // from the top folder only.
        var playlistFilenames = GetPlaylistFileNames(_playlistsLocation, true);

        SetStatus(Status.Busy, "Inlezen achtergronden.");
        // Must be filled before any playlist is loaded, because LoadPlaylist checks every
        // background against this lookup.
        _backgroundRepository = GetBackgroundFileNames(_backgroundsLocation, _backgroundVideosLocation);

        _songRepository = [];
        foreach (var playlistFilename in playlistFilenames)
        {
            SetStatus(Status.Busy, "Inlezen playlist " + Path.GetFileName(playlistFilename));
            AddPlaylistToSongRepository(playlistFilename);
        }

        SetStatus(Status.Busy, "Sorteren.");
        // Sort order is Opwekking first, then Eigen Teksten, then other songbooks alphabetically,
        // then by number as an integer so 10 follows 9 and a song without one comes last, then by title.
        _songRepository = _songRepository
            .OrderBy(r => r.Bundel != "Opwekking")
            .ThenBy(r => r.Bundel != "Eigen Teksten")
            .ThenBy(r => r.Bundel)
            .ThenBy(r => int.TryParse(r.Nummer, out var nummer) ? nummer : int.MaxValue)
            .ThenBy(r => r.Titel).ToList();
        // The newest playlist is the last top-folder file in name order. With no file it is null,
        // and LoadPlaylist then returns an empty list.
        _mostRecentPlaylistFileName = GetPlaylistFileNames(_playlistsLocation, false).LastOrDefault()!;
        SetStatus(Status.Busy, "Invullen playlist " + Path.GetFileName(_mostRecentPlaylistFileName));
        // Loaded only after the repository is complete, because suggestions read scores from all
        // scanned playlists, including this one if it was scanned too.
        var mostRecentPlaylist = LoadMostRecentPlaylist(_mostRecentPlaylistFileName);
        SongRepositoryDataGrid.ItemsSource = _songRepository;
        MostRecentPlaylistDataGrid.ItemsSource = mostRecentPlaylist;
        LabelMostRecentPlaylist.Text = "Meest recente playlist " + (_mostRecentPlaylistUpdated ? "met achtergrond suggesties " : string.Empty) + $"({Path.GetFileNameWithoutExtension(_mostRecentPlaylistFileName)})";
        LabelMostRecentPlaylist.ToolTip = _mostRecentPlaylistFileName;
        SetStatus(_mostRecentPlaylistUpdated ? Status.PlaylistAutoUpdated : Status.PlaylistNotUpdated);
    }

    /// <summary>
    /// Collects every file below the backgrounds folder and the optional videos folder into one
    /// case-insensitive lookup keyed by GetBackgroundKey. A folder that can't be read is logged to
    /// the console and adds nothing. TryAdd keeps the first path per key, so an image wins over a
    /// video with the same normalised name, and among duplicates the first one listed by
    /// Directory.GetFiles wins.
    /// </summary>
    private static Dictionary<string, string> GetBackgroundFileNames(string backgroundsLocation, string backgroundVideosLocation)
    {
        var fileNames = new List<string?>();
        try
        {
            var backgroundFileNames = Directory.GetFiles(backgroundsLocation, "*.*", SearchOption.AllDirectories);
            fileNames.AddRange(backgroundFileNames);
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception);
        }

        if (!string.IsNullOrEmpty(backgroundVideosLocation) && Directory.Exists(backgroundVideosLocation))
        {
            try
            {
                var backgroundVideoFileNames = Directory.GetFiles(backgroundVideosLocation, "*.*", SearchOption.AllDirectories);
                fileNames.AddRange(backgroundVideoFileNames);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception);
            }
        }

        var dictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        foreach (var fileName in fileNames)
        {
            var key = GetBackgroundKey(fileName);
            if (key != null)
            {
                dictionary.TryAdd(key, fileName!);
            }
        }

        return dictionary;
    }

    /// <summary>
    /// Turns a file name into a lookup key by lowercasing it and keeping only ASCII letters and
    /// digits. For example "D:\Pics\Blue Sky-2.JPG" gives "bluesky2jpg" without the folder, so the
    /// same file found in another folder still matches.
    /// </summary>
    private static string? GetBackgroundKey(string backgroundFileName)
    {
        var name = Path.GetFileName(backgroundFileName);
        // An empty file name is returned as it is, without going through the regex.
        if (string.IsNullOrEmpty(name))
        {
            return name;
        }
        var regex = new Regex("[^a-zA-Z0-9]");
        return regex.Replace(name.ToLowerInvariant(), string.Empty);
    }

    /// <summary>
    /// Returns the .plsx files under the folder, or an empty list when the folder can't be read.
    /// For the top folder only, the paths are sorted so that the last one is the newest by name.
    /// With subfolders, only the first path found for each file name without extension is kept, so
    /// a copy of the same playlist in a subfolder adds its songs to the repository scores only
    /// once.
    /// </summary>
    private static List<string> GetPlaylistFileNames(string playlistsLocation, bool includeSubDirs)
    {
        var playlistFilenames = Array.Empty<string>();
        try
        {
            playlistFilenames = Directory.GetFiles(playlistsLocation, "*.plsx", includeSubDirs ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception);
        }

        if (!includeSubDirs)
        {
            return playlistFilenames.OrderBy(n => n).ToList();
        }

        // hier wordt eventueel een playlist uit een onderliggende folder (bijv OPS 8) opgenomen
        // tenzij dezelfde playlist ook al in de hoofdfolder (Playlists) voorkomt
        var playlistFilenamesInSubFoldersValid = new List<string>();
        foreach (var playlistFilename in playlistFilenames)
        {
            if (playlistFilenamesInSubFoldersValid.All(q => Path.GetFileNameWithoutExtension(q) != Path.GetFileNameWithoutExtension(playlistFilename)))
            {
                playlistFilenamesInSubFoldersValid.Add(playlistFilename);
            }
        }
        return playlistFilenamesInSubFoldersValid;
    }

    /// <summary>
    /// Only songs that still have a background after LoadPlaylist's check are counted. A song that
    /// matches an entry on songbook, number and background raises that entry's Score. A different
    /// background for the same song adds a separate entry, so backgrounds compete by how often they
    /// were used.
    /// </summary>
    private void AddPlaylistToSongRepository(string playlistFilename)
    {
        foreach (var song in LoadPlaylist(playlistFilename, false).Where(s => !string.IsNullOrEmpty(s.Achtergrond)))
        {
            var repositorySong = _songRepository.FirstOrDefault(r => r.Bundel == song.Bundel && r.Nummer == song.Nummer && r.Achtergrond == song.Achtergrond);
            if (repositorySong == null)
            {
                _songRepository.Add(song);
            }
            else
            {
                repositorySong.Score += 1;
            }
        }
    }

    /// <summary>
    /// Only songs whose background is empty after validation get a suggestion: the repository entry
    /// with the same songbook and number and the highest Score. On a tie, MaxBy keeps the first
    /// entry in sort order; for example, entries with scores 3 and 1 for the same song give the
    /// background of the first.
    /// </summary>
    private IEnumerable<Song> LoadMostRecentPlaylist(string playlistFilename)
    {
        var recentPlaylist = LoadPlaylist(playlistFilename, true);
        foreach (var song in recentPlaylist.Where(s => string.IsNullOrEmpty(s.Achtergrond)).ToList())
        {
            var topRepositorySong = _songRepository.Where(s => s.Bundel == song.Bundel && s.Nummer == song.Nummer).MaxBy(s => s.Score);
            var suggestedAchtergrond = topRepositorySong?.Achtergrond;
            if (!string.IsNullOrEmpty(suggestedAchtergrond))
            {
                SetBackground(song, suggestedAchtergrond);
            }
        }

        return recentPlaylist;
    }

    /// <summary>
    /// Works only for songs from the newest playlist, because it needs SongNode and the kept
    /// XmlDocument; songs from other playlists have a null SongNode.
    /// </summary>
    private void SetBackground(Song song, string background)
    {
        // dit past de werkelijke xml in het geheugen aan, die geheel aan het eind weggeschreven kan worden
        var alternativeBackgroundNode = song.SongNode!.SelectSingleNode("AlternativeBackground");
        if (alternativeBackgroundNode == null)
        {
            // Created when the song has no background element yet, so a first suggestion adds one
            // to the song node.
            alternativeBackgroundNode = _mostRecentPlaylistXmlDocument!.CreateNode(XmlNodeType.Element, "AlternativeBackground", string.Empty);
            song.SongNode.AppendChild(alternativeBackgroundNode);
        }
        alternativeBackgroundNode.InnerText = background;

        // update overige huidige instellingen
        song.Achtergrond = background;
        _mostRecentPlaylistUpdated = true;
        UpdateShortBackgroundName(song);
    }

    /// <summary>
    /// Reads each Song element of a playlist. A background that points at a file not in the lookup
    /// is repaired by matching its file name key, or cleared when there is no match, so later steps
    /// only see paths from the lookup.
    /// </summary>
    private List<Song> LoadPlaylist(string playlistFilename, bool isMostRecentPlaylist)
    {
        var songs = new List<Song>();
        if (string.IsNullOrEmpty(playlistFilename))
        {
            return songs;
        }

        var xmlDocument = new XmlDocument();
        xmlDocument.Load(playlistFilename);
        if (isMostRecentPlaylist)
        {
            // Kept only for the newest playlist, so that SetBackground and save act on this exact
            // document.
            _mostRecentPlaylistXmlDocument = xmlDocument;
        }
        if (xmlDocument.DocumentElement != null)
        {
            // ophalen liederen uit de xml
            var nodes = xmlDocument.DocumentElement.SelectNodes("/Playlist/Items/Song");
            if (nodes != null)
                foreach (XmlNode? songNode in nodes)
                {
                    var song = new Song
                    {
                        Bundel = songNode?.SelectSingleNode("SongBookName")?.InnerText,
                        Nummer = songNode?.SelectSingleNode("Number")?.InnerText,
                        Titel = songNode?.SelectSingleNode("Title")?.InnerText,
                        Achtergrond = songNode?.SelectSingleNode("AlternativeBackground")?.InnerText,
                        SongNode = isMostRecentPlaylist ? songNode : null
                    };

                    // als opgegeven achtergrond niet gevonden kan worden dan proberen we via repository een naaste gelijk bestand te vinden
                    if (!string.IsNullOrEmpty(song.Achtergrond))
                    {
                        // t.b.v. de gedeelde laptop de juiste locatie instellen
                        if (UserIsLanveTroLaptop)
                        {
                            // Rewrites the two old folder names to their current ones before
                            // validation, so playlists that still use the old folders match the
                            // lookup.
                            song.Achtergrond = song.Achtergrond.Replace(@"D:\OneDrive\Pictures\OPS\Images", @"D:\OneDrive\Pictures\OPS\Achtergrondafbeeldingen", StringComparison.OrdinalIgnoreCase);
                            song.Achtergrond = song.Achtergrond.Replace(@"D:\OneDrive\Pictures\OPS\MovieClips", @"D:\OneDrive\Pictures\OPS\Achtergrondclips", StringComparison.OrdinalIgnoreCase);
                        }

                        // ContainsValue compares full paths exactly and scans all entries; the
                        // file name key is used only on a miss. Example: "E:\Old\Blue Sky.jpg" is
                        // not in the lookup, so its key "blueskyjpg" finds the path stored under
                        // that key, which then replaces it.
                        if (!_backgroundRepository.ContainsValue(song.Achtergrond))
                        {
                            var key = GetBackgroundKey(song.Achtergrond);
                            if (!string.IsNullOrEmpty(key) && _backgroundRepository.TryGetValue(key, out var validAchtergrond))
                            {
                                song.Achtergrond = validAchtergrond;
                            }
                            else
                            {
                                song.Achtergrond = string.Empty;
                            }
                        }
                    }

                    UpdateShortBackgroundName(song);
                    songs.Add(song);
                }
        }

        return songs;
    }

    /// <summary>
    /// Example: "C:\Pics\Nature\Blue.jpg" gives the file "Blue.jpg". Removing "\Blue.jpg" leaves
    /// "C:\Pics\Nature", whose last part gives "Nature\Blue.jpg".
    /// </summary>
    private static void UpdateShortBackgroundName(Song song)
    {
        if (!string.IsNullOrEmpty(song.Achtergrond))
        {
            // de naam van de bovenliggende map plus de bestandsnaam
            var backgroundFileName = Path.GetFileName(song.Achtergrond);
            var shortName = Path.GetFileName(song.Achtergrond.Replace(@"\" + backgroundFileName, string.Empty));
            song.ShortBackgroundName = shortName + "\\" + backgroundFileName;
        }
        else
        {
            song.ShortBackgroundName = string.Empty;
        }
    }

    /// <summary>
    /// Sets what the preview and the two buttons show. The apply button needs a background picked
    /// in the left grid while a right-hand song is selected. The file dialog button needs the call
    /// to come from the right side with a song selected. Any non-empty background is also copied to
    /// the clipboard.
    /// </summary>
    private void SetSelectedBackground(string? background, bool senderIsSongRepositoryDataGrid)
    {
        _selectedBackground = background;

        // de preview van de achtergrond
        PreviewMediaElement.Source = string.IsNullOrEmpty(background) ? null : new Uri(background);
        PreviewMediaElement.ToolTip = background;

        // de knop om de achtergrond uit de lijst over te nemen pas zetten als je liedje in linkerlijst selecteert en rechts een playlistnummer is geselecteerd
        ApplyBackgroundButton.Visibility =
            !string.IsNullOrEmpty(background) && senderIsSongRepositoryDataGrid &&
            MostRecentPlaylistDataGrid.SelectedItem != null
                ? Visibility.Visible
                : Visibility.Hidden;
        FileDialogBackgroundButton.Visibility =
            !senderIsSongRepositoryDataGrid &&
            MostRecentPlaylistDataGrid.SelectedItem != null
                ? Visibility.Visible
                : Visibility.Hidden;
        FileDialogBackgroundButton.Content = string.IsNullOrEmpty(background) ? "Kies achtergrond" : "Kies andere achtergrond";

        if (!string.IsNullOrEmpty(background))
        {
            try
            {
                // Clipboard.SetText throws when another process holds the clipboard; the copy is
                // optional, so that error is ignored.
                Clipboard.SetText(background);
            }
            catch
            {
                // Kan gebeuren
            }
        }
    }

    /// <summary>
    /// Handles both grids; the sender tells which side changed.
    /// </summary>
    private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Clearing a grid's selection in code raises this event with no added items, and that must
        // not reset the preview.
        if (e.AddedItems.Count <= 0)
        {
            return;
        }

        if (e.AddedItems[0] is Song song)
        {
            SetSelectedBackground(song.Achtergrond, ReferenceEquals(sender, SongRepositoryDataGrid));
        }

        if (ReferenceEquals(sender, MostRecentPlaylistDataGrid))
        {
            var songFromMostRecentPlaylist = e.AddedItems[0] as Song;

            // haal de selectie links weg en scroll links naar hetzelfde lied
            if (songFromMostRecentPlaylist != null)
            {
                // Clears the left selection so that the apply button only appears after a new pick
                // on the left. It then scrolls to the first left entry with the same songbook and
                // number.
                SongRepositoryDataGrid.SelectedItem = null;
                var selectedLeftItem = SongRepositoryDataGrid.Items.Cast<Song>().FirstOrDefault(a => a.Bundel == songFromMostRecentPlaylist.Bundel && a.Nummer == songFromMostRecentPlaylist.Nummer);
                if (selectedLeftItem != null)
                {
                    SongRepositoryDataGrid.ScrollIntoView(selectedLeftItem);
                }
            }
        }
    }

    /// <summary>
    /// Applies the last picked background to the selected right-hand song. Clearing the left
    /// selection and passing false to SetSelectedBackground hides the apply button and shows the
    /// file dialog button again for the same song.
    /// </summary>
    private void ApplyBackgroundButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (MostRecentPlaylistDataGrid.SelectedItem is Song song)
        {
            // Not null here, because the apply button only shows with a background and the dialog
            // sets one before it calls this handler.
            SetBackground(song, _selectedBackground!);
            SongRepositoryDataGrid.SelectedItem = null;
            SetSelectedBackground(_selectedBackground, false);
            SetStatus(Status.PlaylistUpdated);
        }
    }

    private void FileDialogBackgroundButton_OnClick(object sender, RoutedEventArgs e)
    {
        var title = "Kies achtergrond";
        if (MostRecentPlaylistDataGrid.SelectedItem is Song song)
        {
            title = $"Kies achtergrond voor {song.Bundel} {song.Nummer} '{song.Titel}'";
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
            // Reuses the apply path, with the dialog's file as the selected background.
            ApplyBackgroundButton_OnClick(sender, e);
        }
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
        SetStatus(Status.Busy, "Opslaan.");
        // Overwrites the playlist file with the edited document, including both suggested and
        // manual backgrounds.
        _mostRecentPlaylistXmlDocument!.Save(_mostRecentPlaylistFileName);
        _mostRecentPlaylistUpdated = false;
        SongRepositoryDataGrid.SelectedItem = null;
        MostRecentPlaylistDataGrid.SelectedItem = null;
        // Resets the selections and the preview so that nothing stays selected from before the
        // save.
        SetSelectedBackground(null, false);
        SetStatus(Status.PlaylistSaved);
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
