/*
 * Builds real files under a temporary root, asks RenamePlanner for a preview, passes that preview
 * to RenameOperationService, and then checks the disk, the counts and the undo state. xUnit
 * creates a new instance for each test, so each test gets a fresh root, and Dispose deletes it
 * recursively. Two tests wrap the real service in SimulatedFileSystem to change only the
 * permission answer or the existence answer.
 */
using RenomeadorPro.Core.Models;
using RenomeadorPro.Core.Services;

namespace RenomeadorPro.Core.Tests;

/// <summary>
/// Each job runs through PhysicalFileSystemService on a temporary folder of its own.
/// </summary>
public sealed class JobTests : IDisposable
{
    /// <summary>
    /// FullName is kept so that relative paths joined to it are absolute.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("renomeadorpro-").FullName;
    private readonly PhysicalFileSystemService _fileSystem = new();

    public void Dispose() => Directory.Delete(_root, recursive: true);

    /// <summary>
    /// Creates missing parent folders first. Each file's content is its relative path, and the full
    /// path is returned so a test can delete the file later.
    /// </summary>
    private string CreateFile(string relativePath)
    {
        var path = Path.Combine(_root, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, relativePath);
        return path;
    }

    /// <summary>
    /// By default it previews only files at the top level of the root.
    /// </summary>
    private IReadOnlyList<PreviewItem> Preview(RenameRules rules, RenameTarget target = RenameTarget.Files, bool includeSubfolders = false) =>
        new RenamePlanner(_fileSystem).GeneratePreview(_root, target, includeSubfolders, rules);

    [Fact]
    public void Preview_ListsFilesInNaturalOrderWithNewNames()
    {
        CreateFile("file10.txt");
        CreateFile("file2.txt");
        CreateFile(Path.Combine("sub", "inner.txt"));

        // The counter runs across the subfolder too, so inner gets 003. "sub" itself is absent
        // because only files are targeted.
        var preview = Preview(new RenameRules { Prefix = "x_", UseCounter = true, CounterPosition = CounterPosition.AfterName }, includeSubfolders: true);

        // Natural order puts "file2" before "file10", where an ordinal compare would put "file10"
        // first.
        Assert.Equal(
            ["file2.txt", "file10.txt", Path.Combine("sub", "inner.txt")],
            preview.Select(item => item.Item.RelativePath));
        Assert.Equal(["x_file2_001.txt", "x_file10_002.txt", "x_inner_003.txt"], preview.Select(item => item.NewName));
        Assert.All(preview, item => Assert.Equal(PreviewStatus.Ready, item.Status));
    }

    [Theory]
    [InlineData(RenameTarget.Files, false, "a.txt")]
    [InlineData(RenameTarget.Folders, false, "sub")]
    [InlineData(RenameTarget.FilesAndFolders, true, "a.txt|sub|sub/deep|sub/deep/c.txt")]
    public void Preview_SelectsTargetAndDepth(RenameTarget target, bool includeSubfolders, string expected)
    {
        CreateFile("a.txt");
        CreateFile(Path.Combine("sub", "deep", "c.txt"));

        // With Files and no depth only a.txt appears, and with Folders only "sub" appears, not
        // "deep". With both kinds and depth, each folder is listed before its contents.
        var preview = Preview(new RenameRules { Prefix = "x_" }, target, includeSubfolders);

        // Separators are normalised so that the expected strings hold on both Windows and Linux.
        Assert.Equal(expected.Split('|'), preview.Select(item => item.Item.RelativePath.Replace(Path.DirectorySeparatorChar, '/')));
    }

    [Fact]
    public void Preview_StartsCounterAtStartNumberRaisingNegativesToZero()
    {
        CreateFile("a.txt");
        CreateFile("b.txt");

        // StartNumber -5 with two digits yields 00 then 01. IgnoreOriginalName drops the base
        // name, leaving counter, separator and extension.
        var preview = Preview(new RenameRules { UseCounter = true, IgnoreOriginalName = true, StartNumber = -5, Digits = 2 });

        Assert.Equal(["00_.txt", "01_.txt"], preview.Select(item => item.NewName));
    }

    [Fact]
    public void Preview_MarksEachItemWithItsStatus()
    {
        // Replacing "x" with "con" gives: "x" becomes reserved "con"; "ax" and "aX" both become
        // "acon", so the search ignores case; "bx" becomes the existing "bcon"; "bcon" has no "x"
        // and is unchanged; "cx" becomes a free "ccon".
        foreach (var name in new[] { "x.txt", "ax.txt", "aX.txt", "bx.txt", "bcon.txt", "cx.txt" })
        {
            CreateFile(name);
        }

        var preview = Preview(new RenameRules { SearchText = "x", ReplacementText = "con" })
            .ToDictionary(item => item.CurrentName);

        Assert.Equal(PreviewStatus.InvalidName, preview["x.txt"].Status);
        Assert.Equal("O nome é reservado pelo Windows.", preview["x.txt"].Message);
        Assert.Equal(PreviewStatus.DuplicateTarget, preview["ax.txt"].Status);
        Assert.Equal(PreviewStatus.DuplicateTarget, preview["aX.txt"].Status);
        Assert.Equal("Duplicado", preview["aX.txt"].StatusText);
        Assert.Equal(PreviewStatus.Conflict, preview["bx.txt"].Status);
        Assert.Equal("Já existe um arquivo ou pasta com o nome previsto.", preview["bx.txt"].Message);
        Assert.Equal(PreviewStatus.Ignored, preview["bcon.txt"].Status);
        Assert.Equal(PreviewStatus.Ready, preview["cx.txt"].Status);
        Assert.Equal("Pronto", preview["cx.txt"].StatusText);
    }

    [Fact]
    public void Preview_OfMissingFolderThrows()
    {
        var planner = new RenamePlanner(_fileSystem);

        // The exact message matters because Program prints ex.Message to the user.
        var error = Assert.Throws<DirectoryNotFoundException>(
            () => planner.GeneratePreview(Path.Combine(_root, "missing"), RenameTarget.Files, false, new RenameRules()));
        Assert.Equal("A pasta informada não foi encontrada.", error.Message);
    }

    [Fact]
    public void Apply_RenamesFilesAndNestedFoldersThenUndoRestoresThem()
    {
        CreateFile(Path.Combine("a", "b", "c.txt"));
        CreateFile("d.txt");
        var service = new RenameOperationService(_fileSystem);

        // Four items are previewed: a, a/b, a/b/c.txt and d.txt. The nested file still ends at
        // x_a/x_b/x_c.txt, so renaming the parent folders does not lose the paths taken at preview
        // time.
        var result = service.Apply(Preview(new RenameRules { Prefix = "x_" }, RenameTarget.FilesAndFolders, includeSubfolders: true));

        Assert.Equal("Total processado: 4; renomeado: 4; erros: 0; ignorado: 0.", result.ToSummary());
        Assert.True(File.Exists(Path.Combine(_root, "x_a", "x_b", "x_c.txt")));
        Assert.True(File.Exists(Path.Combine(_root, "x_d.txt")));
        Assert.True(service.HasUndo);

        var undo = service.UndoLast();

        Assert.Equal(4, undo.TotalRenamed);
        Assert.Empty(undo.Errors);
        Assert.True(File.Exists(Path.Combine(_root, "a", "b", "c.txt")));
        Assert.True(File.Exists(Path.Combine(_root, "d.txt")));
        Assert.False(service.HasUndo);
    }

    [Fact]
    public void Apply_GoesOnPastAFailedItemAndReportsIt()
    {
        CreateFile("a.txt");
        CreateFile("b.txt");
        var service = new RenameOperationService(_fileSystem);
        var preview = Preview(new RenameRules { Prefix = "x_" });
        // x_a.txt appears only after the preview, so the preview still marked a.txt as ready.
        // Apply then fails on it but goes on to rename b.txt.
        CreateFile("x_a.txt");

        var result = service.Apply(preview);

        Assert.Equal(1, result.TotalRenamed);
        Assert.Equal(1, result.TotalErrors);
        Assert.StartsWith("a.txt: ", Assert.Single(result.Errors));
        Assert.True(File.Exists(Path.Combine(_root, "x_b.txt")));
    }

    [Fact]
    public void UndoLast_LeavesATakenNameAloneUntilItIsFree()
    {
        CreateFile("a.txt");
        CreateFile("b.txt");
        var service = new RenameOperationService(_fileSystem);
        service.Apply(Preview(new RenameRules { Prefix = "x_" }));
        // Recreating b.txt after the apply takes the name that x_b.txt must return to.
        var blocker = CreateFile("b.txt");

        var first = service.UndoLast();

        // The error names the current name, x_b.txt, not the original.
        Assert.Equal(["x_b.txt: o nome original já existe."], first.Errors);
        Assert.True(File.Exists(Path.Combine(_root, "a.txt")));
        Assert.True(File.Exists(Path.Combine(_root, "x_b.txt")));
        // The blocked item keeps undo available, so a later call can retry it once the name is
        // free.
        Assert.True(service.HasUndo);

        File.Delete(blocker);
        var retry = service.UndoLast();

        Assert.Empty(retry.Errors);
        // Ordered so that the check does not depend on enumeration order.
        Assert.Equal(["a.txt", "b.txt"], Directory.GetFiles(_root).Select(Path.GetFileName).Order());
        Assert.False(service.HasUndo);
    }

    [Fact]
    public void Preview_MarksItemsInAFolderWithoutWritePermissionAndApplySkipsThem()
    {
        CreateFile("a.txt");
        // With writable false, CanWriteInDirectory answers false, which the preview marks
        // PermissionDenied. Apply then leaves a.txt in place.
        var fileSystem = new SimulatedFileSystem(_fileSystem, writable: false);
        var preview = new RenamePlanner(fileSystem).GeneratePreview(_root, RenameTarget.Files, false, new RenameRules { Prefix = "x_" });

        var result = new RenameOperationService(fileSystem).Apply(preview);

        Assert.Equal(PreviewStatus.PermissionDenied, Assert.Single(preview).Status);
        Assert.Equal(0, result.TotalRenamed);
        Assert.True(File.Exists(Path.Combine(_root, "a.txt")));
    }

    [Fact]
    public void UndoLast_RestoresACaseOnlyRenameOnADiskThatIgnoresCase()
    {
        CreateFile("a.txt");
        // With case ignored, the original "a.txt" looks taken by the renamed "A.TXT" itself. Undo
        // must still restore it, as asserted below.
        var fileSystem = new SimulatedFileSystem(_fileSystem, ignoreCase: true);
        var service = new RenameOperationService(fileSystem);
        service.Apply(new RenamePlanner(fileSystem).GeneratePreview(_root, RenameTarget.Files, false, new RenameRules { CaseMode = TextCaseMode.Upper }));

        var undo = service.UndoLast();

        Assert.Empty(undo.Errors);
        Assert.Equal(["a.txt"], Directory.GetFiles(_root).Select(Path.GetFileName));
    }

    /// <summary>
    /// Gives answers that tests running as root on Linux cannot get from the disk: folders that are
    /// not writable, or names found without regard to case, as on Windows.
    /// </summary>
    private sealed class SimulatedFileSystem(IFileSystemService inner, bool writable = true, bool ignoreCase = false) : IFileSystemService
    {
        public bool DirectoryExists(string path) => inner.DirectoryExists(path);
        /// <summary>
        /// Compares whole paths without regard to case against every entry in the parent folder, so
        /// a path ending "A.TXT" matches an entry ending "a.txt".
        /// </summary>
        public bool TargetExists(string path) => ignoreCase
            ? Directory.EnumerateFileSystemEntries(Path.GetDirectoryName(path)!).Any(entry => string.Equals(entry, path, StringComparison.OrdinalIgnoreCase))
            : inner.TargetExists(path);
        /// <summary>
        /// Combined with the inner answer, so a folder the real disk refuses stays refused.
        /// </summary>
        public bool CanWriteInDirectory(string directoryPath) => writable && inner.CanWriteInDirectory(directoryPath);
        public IEnumerable<FileSystemEntry> EnumerateEntries(string rootPath, RenameTarget target, bool includeSubfolders) =>
            inner.EnumerateEntries(rootPath, target, includeSubfolders);
        public void Rename(FileSystemEntryKind kind, string sourcePath, string targetPath) => inner.Rename(kind, sourcePath, targetPath);
    }
}
