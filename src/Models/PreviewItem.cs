/*
 * Pairs a scanned entry with its planned new name and full target path, and carries a mutable
 * status and message that validation fills in; the other read-only properties turn the entry and
 * status into display text.
 */
namespace RenomeadorPro.Core.Models;

public sealed class PreviewItem
{
    public PreviewItem(FileSystemEntry item, string newName, string newFullPath)
    {
        Item = item;
        NewName = newName;
        NewFullPath = newFullPath;
    }

    public FileSystemEntry Item { get; }
    public string NewName { get; }
    public string NewFullPath { get; }
    /// <summary>
    /// Set during validation; only Ready makes CanRename true, which is the same test the rename
    /// step uses to pick items.
    /// </summary>
    public PreviewStatus Status { get; set; }
    public bool CanRename => Status == PreviewStatus.Ready;
    public string Message { get; set; } = "Pronto para renomear.";
    public string CurrentName => Item.CurrentName;
    public string TypeName => Item.Kind == FileSystemEntryKind.File ? "Arquivo" : "Pasta";
    public string Extension => Item.Kind == FileSystemEntryKind.File ? Item.Extension : string.Empty;
    public string Path => Item.FullPath;
    public string StatusText => Status switch
    {
        PreviewStatus.Ready => "Pronto",
        PreviewStatus.Ignored => "Ignorado",
        PreviewStatus.InvalidName => "Nome inválido",
        PreviewStatus.DuplicateTarget => "Duplicado",
        PreviewStatus.Conflict => "Conflito",
        PreviewStatus.PermissionDenied => "Sem permissão",
        _ => "Erro"
    };
}
