/*
 * Enumerates states from initialization and busy through playlist updated, saved, or not updated.
 */
namespace SongBackgrounds;

public enum Status
{
    Init,
    Busy,
    PlaylistAutoUpdated,
    PlaylistUpdated,
    PlaylistSaved,
    PlaylistNotUpdated
}
