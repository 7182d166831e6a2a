/*
 * Tells apart the two entry kinds: a file or a folder.
 */
namespace RenomeadorPro.Core.Models;

public enum FileSystemEntryKind
{
    File,
    Folder
}
