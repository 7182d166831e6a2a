/*
 * Carries out a validated preview on disk and keeps the successful moves of the latest run as an
 * undo history. Apply renames only Ready items, records each success, and replaces the history;
 * UndoLast walks that history backwards to move items back to their original paths. Per-item I/O,
 * permission and security errors are collected as messages instead of stopping the batch.
 */
using RenomeadorPro.Core.Models;

namespace RenomeadorPro.Core.Services;

public sealed class RenameOperationService
{
    private readonly IFileSystemService _fileSystem;
    /// <summary>
    /// Holds the last run's successful moves in the order performed; an empty list means there is
    /// nothing to undo.
    /// </summary>
    private IReadOnlyList<RenameHistoryItem> _lastOperation = [];

    public RenameOperationService(IFileSystemService fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public bool HasUndo => _lastOperation.Count > 0;

    public RenameOperationResult Apply(IReadOnlyList<PreviewItem> preview)
    {
        var errors = new List<string>();
        var done = new List<RenameHistoryItem>();
        // Files go first, then folders from deepest to shallowest, so a folder moves only after
        // every item inside it; moving a parent earlier would change the stored paths of its
        // contents and make their moves fail.
        var sorted = preview.Where(item => item.Status == PreviewStatus.Ready)
            .OrderBy(item => item.Item.Kind == FileSystemEntryKind.File ? 0 : 1)
            .ThenByDescending(item => item.Item.Kind == FileSystemEntryKind.Folder ? CountSeparators(item.Item.FullPath) : 0)
            .ThenBy(item => item.Item.FullPath, NaturalStringComparer.OrdinalIgnoreCase)
            .ToList();

        foreach (var item in sorted)
        {
            try
            {
                _fileSystem.Rename(item.Item.Kind, item.Item.FullPath, item.NewFullPath);
                done.Add(new RenameHistoryItem(item.Item.Kind, item.Item.FullPath, item.NewFullPath));
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Security.SecurityException)
            {
                errors.Add($"{item.Item.CurrentName}: {FormatRenameError(ex)}");
            }
        }

        // The history is replaced even when nothing succeeded, so an earlier run can no longer be
        // undone.
        _lastOperation = done;
        // Ignored counts every item that was not Ready; with 10 items, 7 Ready and 2 failures, the
        // result is 5 renamed, 2 errors and 3 ignored.
        return new RenameOperationResult
        {
            TotalProcessed = preview.Count,
            TotalRenamed = done.Count,
            TotalErrors = errors.Count,
            TotalIgnored = preview.Count - sorted.Count,
            Errors = errors
        };
    }

    public RenameOperationResult UndoLast()
    {
        var errors = new List<string>();
        var failed = new List<RenameHistoryItem>();
        var undone = 0;
        var history = _lastOperation;
        // Reverse order restores shallow folders before the deeper items inside them, so each
        // stored new path is valid again by the time its move is undone.
        foreach (var item in history.Reverse())
        {
            try
            {
                // An item whose original name is taken again is skipped, so the undo never
                // overwrites an existing item; after a case-only rename the name found is the item
                // itself.
                if (_fileSystem.TargetExists(item.OriginalPath) && !string.Equals(item.OriginalPath, item.NewPath, StringComparison.OrdinalIgnoreCase))
                {
                    errors.Add($"{Path.GetFileName(item.NewPath)}: o nome original já existe.");
                    failed.Add(item);
                    continue;
                }

                _fileSystem.Rename(item.Kind, item.NewPath, item.OriginalPath);
                undone++;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or System.Security.SecurityException)
            {
                errors.Add($"{Path.GetFileName(item.NewPath)}: {FormatRenameError(ex)}");
                failed.Add(item);
            }
        }

        // Only the items that failed stay in the history, in their original order, so a retry
        // undoes exactly the rest.
        failed.Reverse();
        _lastOperation = failed;

        return new RenameOperationResult
        {
            TotalProcessed = history.Count,
            TotalRenamed = undone,
            TotalErrors = errors.Count,
            TotalIgnored = 0,
            Errors = errors
        };
    }

    private static int CountSeparators(string path) => path.Count(c => c == Path.DirectorySeparatorChar || c == Path.AltDirectorySeparatorChar);

    /// <summary>
    /// Permission and security exceptions, and IOExceptions carrying the access-denied or
    /// sharing-violation HRESULT, get fixed guidance text; any other error keeps its own message.
    /// </summary>
    private static string FormatRenameError(Exception ex)
    {
        if (ex is UnauthorizedAccessException or System.Security.SecurityException)
        {
            return "O Windows negou permissao para alterar este item. Feche programas que estejam usando o arquivo, verifique se a pasta permite escrita e, se estiver em Imagens/Documentos/Desktop, libere o Renomeador Pro no Windows Defender em Protecao contra ransomware > Acesso controlado a pastas.";
        }

        if (ex is IOException ioEx && IsAccessDenied(ioEx))
        {
            return "O Windows bloqueou o acesso ao arquivo ou pasta. Feche arquivos abertos em outros programas e verifique se o Renomeador Pro esta liberado no Windows Defender, especialmente para pastas protegidas como Imagens, Documentos e Desktop.";
        }

        return ex.Message;
    }

    private static bool IsAccessDenied(IOException ex)
    {
        const int accessDeniedHResult = unchecked((int)0x80070005);
        const int sharingViolationHResult = unchecked((int)0x80070020);
        return ex.HResult is accessDeniedHResult or sharingViolationHResult;
    }
}
