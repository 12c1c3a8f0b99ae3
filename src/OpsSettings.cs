namespace SongBackgrounds;

/// <summary>
/// The part of the presentation program's settings.json that the windows read: the folder
/// entries, where OpsFolder 2 is the playlist folder, 3 the image folder and 4 the video folder.
/// </summary>
public class OpsSettings
{
    public List<OpsSettingsFolder> Folders { get; set; } = [];
}

public class OpsSettingsFolder
{
    public int OpsFolder { get; set; }
    public string? Path { get; set; }
}
