/*
 * Abstracts file system access through directory and target existence checks, a write check, entry
 * enumeration under a root, and renaming by entry kind.
 */
using RenomeadorPro.Core.Models;

namespace RenomeadorPro.Core.Services;

public interface IFileSystemService
{
    bool DirectoryExists(string path);
    bool TargetExists(string path);
    bool CanWriteInDirectory(string directoryPath);
    /// <summary>
    /// Takes the root path, the entry kinds to target, and whether subfolders are included.
    /// </summary>
    IEnumerable<FileSystemEntry> EnumerateEntries(string rootPath, RenameTarget target, bool includeSubfolders);
    void Rename(FileSystemEntryKind kind, string sourcePath, string targetPath);
}
