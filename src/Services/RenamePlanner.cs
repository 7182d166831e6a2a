/*
 * Builds the rename preview: it lists entries under a root, sorts them naturally by relative path,
 * numbers them in that order to generate new names, and then sets each item's status. Validation
 * runs per item, where the first failing check decides the status, and a second pass flags items
 * that share a target path.
 */
using RenomeadorPro.Core.Models;

namespace RenomeadorPro.Core.Services;

public sealed class RenamePlanner
{
    private readonly IFileSystemService _fileSystem;
    private readonly RenameNameGenerator _nameGenerator;
    private readonly WindowsNameValidator _validator;

    public RenamePlanner(IFileSystemService fileSystem, RenameNameGenerator? nameGenerator = null, WindowsNameValidator? validator = null)
    {
        _fileSystem = fileSystem;
        _nameGenerator = nameGenerator ?? new RenameNameGenerator();
        _validator = validator ?? new WindowsNameValidator();
    }

    public IReadOnlyList<PreviewItem> GeneratePreview(
        string rootPath,
        RenameTarget target,
        bool includeSubfolders,
        RenameRules rules)
    {
        if (!_fileSystem.DirectoryExists(rootPath))
        {
            throw new DirectoryNotFoundException("A pasta informada não foi encontrada.");
        }

        // Sorting before numbering makes the counter follow natural path order, so "img2" gets a
        // lower number than "img10".
        var entries = _fileSystem.EnumerateEntries(rootPath, target, includeSubfolders)
            .OrderBy(entry => entry.RelativePath, NaturalStringComparer.OrdinalIgnoreCase)
            .ToList();

        var preview = new List<PreviewItem>(entries.Count);
        var sequence = Math.Max(0, rules.StartNumber);
        foreach (var entry in entries)
        {
            var newName = _nameGenerator.Generate(entry, rules, sequence);
            preview.Add(new PreviewItem(
                entry,
                newName,
                Path.Combine(entry.DirectoryPath, newName)));
            sequence++;
        }

        ValidatePreview(preview);
        return preview;
    }

    private void ValidatePreview(IReadOnlyList<PreviewItem> preview)
    {
        foreach (var item in preview)
        {
            if (!_validator.IsValidFileName(item.NewName, out var error))
            {
                item.Status = PreviewStatus.InvalidName;
                item.Message = error;
                continue;
            }

            // Exact ordinal match only, so a case-only change such as "foto.JPG" to "foto.jpg"
            // still counts as a rename.
            if (string.Equals(item.Item.CurrentName, item.NewName, StringComparison.Ordinal))
            {
                item.Status = PreviewStatus.Ignored;
                item.Message = "O nome atual já é igual ao nome previsto.";
                continue;
            }

            if (!_fileSystem.CanWriteInDirectory(item.Item.DirectoryPath))
            {
                item.Status = PreviewStatus.PermissionDenied;
                item.Message = "Sem permissão para alterar itens nesta pasta.";
                continue;
            }

            // The case-insensitive self check lets a case-only rename through even though its
            // target path already exists as the item itself.
            if (_fileSystem.TargetExists(item.NewFullPath) && !string.Equals(item.Item.FullPath, item.NewFullPath, StringComparison.OrdinalIgnoreCase))
            {
                item.Status = PreviewStatus.Conflict;
                item.Message = "Já existe um arquivo ou pasta com o nome previsto.";
            }
        }

        // Ignored items join the grouping because an unchanged item still occupies its name; every
        // member of a group sharing a case-insensitive target becomes DuplicateTarget, including
        // the unchanged one.
        foreach (var group in preview
            .Where(item => item.Status is PreviewStatus.Ready or PreviewStatus.Ignored)
            .GroupBy(item => item.NewFullPath, StringComparer.OrdinalIgnoreCase)
            .Where(group => group.Count() > 1))
        {
            foreach (var item in group)
            {
                item.Status = PreviewStatus.DuplicateTarget;
                item.Message = "Mais de um item da prévia aponta para o mesmo destino.";
            }
        }
    }
}
