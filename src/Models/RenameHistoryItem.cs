/*
 * An immutable record that pairs an entry's kind with its original and new paths.
 */
namespace RenomeadorPro.Core.Models;

public sealed record RenameHistoryItem(
    FileSystemEntryKind Kind,
    string OriginalPath,
    string NewPath);
