/*
 * Selects whether files, folders or both are the entries to act on.
 */
namespace RenomeadorPro.Core.Models;

public enum RenameTarget
{
    Files,
    Folders,
    FilesAndFolders
}
