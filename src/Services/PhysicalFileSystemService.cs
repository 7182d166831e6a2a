/*
 * Implements the file system interface against the real disk: it probes directories for write
 * access, lists files and folders under a root, builds entries with paths relative to that root,
 * and moves items. Listing is lazy and yields every folder entry before any file entry, and a
 * directory whose listing fails to start is treated as empty instead of stopping the scan.
 */
using RenomeadorPro.Core.Models;

namespace RenomeadorPro.Core.Services;

public sealed class PhysicalFileSystemService : IFileSystemService
{
    public bool DirectoryExists(string path) => Directory.Exists(path);

    public bool TargetExists(string path) => File.Exists(path) || Directory.Exists(path);

    public bool CanWriteInDirectory(string directoryPath)
    {
        try
        {
            if (!Directory.Exists(directoryPath))
            {
                return false;
            }

            // A GUID in the probe name keeps it from colliding with an existing item; a missing
            // directory or any failure to create the probe reports no write access.
            var probePath = Path.Combine(directoryPath, $".renomeadorpro-{Guid.NewGuid():N}.tmp");
            using (File.Create(probePath, 1, FileOptions.DeleteOnClose))
            {
                // DeleteOnClose removes the probe as soon as the handle is closed.
            }

            // Fallback removal in case the probe survived closing.
            if (File.Exists(probePath))
            {
                File.Delete(probePath);
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    public IEnumerable<FileSystemEntry> EnumerateEntries(string rootPath, RenameTarget target, bool includeSubfolders)
    {
        var includeFiles = target is RenameTarget.Files or RenameTarget.FilesAndFolders;
        var includeFolders = target is RenameTarget.Folders or RenameTarget.FilesAndFolders;
        // The recursive walk is materialized once so the folder pass and the file pass reuse the
        // same list instead of walking the tree twice; without subfolders, folders are only the
        // root's direct children and files come from the root alone.
        var subdirectories = includeSubfolders ? EnumerateDirectoriesSafe(rootPath).ToList() : [];
        IEnumerable<string> searchRoots = includeSubfolders ? [rootPath, .. subdirectories] : [rootPath];

        if (includeFolders)
        {
            var folders = includeSubfolders ? subdirectories : EnumerateDirectoriesDirect(rootPath);
            foreach (var folder in folders)
            {
                yield return CreateFolderEntry(rootPath, folder);
            }
        }

        if (!includeFiles)
        {
            yield break;
        }

        foreach (var directory in searchRoots)
        {
            foreach (var file in EnumerateFilesDirect(directory))
            {
                yield return CreateFileEntry(rootPath, file);
            }
        }
    }

    public void Rename(FileSystemEntryKind kind, string sourcePath, string targetPath)
    {
        if (kind == FileSystemEntryKind.File)
        {
            File.Move(sourcePath, targetPath);
            return;
        }

        Directory.Move(sourcePath, targetPath);
    }

    private static FileSystemEntry CreateFileEntry(string rootPath, string path)
    {
        // GetDirectoryName returns null for a root path, in which case the scan root is used as
        // the directory.
        var name = Path.GetFileName(path);
        return new FileSystemEntry(
            FileSystemEntryKind.File,
            path,
            Path.GetDirectoryName(path) ?? rootPath,
            name,
            Path.GetFileNameWithoutExtension(path),
            Path.GetExtension(path),
            Path.GetRelativePath(rootPath, path));
    }

    private static FileSystemEntry CreateFolderEntry(string rootPath, string path)
    {
        // Trailing separators are trimmed so GetFileName returns the last segment; the whole name
        // is the base name with no extension, so a folder called "v1.2" keeps its dot.
        var name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        return new FileSystemEntry(
            FileSystemEntryKind.Folder,
            path,
            Path.GetDirectoryName(path) ?? rootPath,
            name,
            name,
            string.Empty,
            Path.GetRelativePath(rootPath, path));
    }

    private static IEnumerable<string> EnumerateFilesDirect(string directory)
    {
        try
        {
            return Directory.EnumerateFiles(directory);
        }
        catch
        {
            return [];
        }
    }

    private static IEnumerable<string> EnumerateDirectoriesDirect(string directory)
    {
        try
        {
            return Directory.EnumerateDirectories(directory);
        }
        catch
        {
            return [];
        }
    }

    private static IEnumerable<string> EnumerateDirectoriesSafe(string rootPath)
    {
        // Depth-first walk with an explicit stack: each child is yielded, then pushed so its own
        // children are listed later; the result is unsorted, and the planner sorts it afterwards.
        var pending = new Stack<string>();
        pending.Push(rootPath);

        while (pending.Count > 0)
        {
            var directory = pending.Pop();
            foreach (var child in EnumerateDirectoriesDirect(directory))
            {
                yield return child;
                pending.Push(child);
            }
        }
    }
}
