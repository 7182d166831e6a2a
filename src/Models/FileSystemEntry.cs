/*
 * Immutable description of one scanned file or folder, including its root-relative path.
 */
namespace RenomeadorPro.Core.Models;

public sealed record FileSystemEntry(
    FileSystemEntryKind Kind,
    string FullPath,
    string DirectoryPath,
    string CurrentName,
    string BaseName,
    string Extension,
    string RelativePath);
