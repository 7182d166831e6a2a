/*
 * Checks the name-building pieces without touching the disk: Windows name validation, the order of
 * text transforms, counter placement and the folder extension rule. Each test builds its input
 * directly and compares the exact string produced.
 */
using RenomeadorPro.Core.Models;
using RenomeadorPro.Core.Services;

namespace RenomeadorPro.Core.Tests;

public sealed class RuleTests
{
    [Theory]
    [InlineData(" ", "O nome não pode ficar vazio.")]
    [InlineData("a/b.txt", "O nome contém caracteres inválidos para Windows.")]
    [InlineData("a\tb.txt", "O nome contém caracteres inválidos para Windows.")]
    [InlineData("name ", "O nome não pode terminar com espaço ou ponto.")]
    [InlineData("name.", "O nome não pode terminar com espaço ou ponto.")]
    [InlineData("LPT1", "O nome é reservado pelo Windows.")]
    [InlineData("con.txt", "O nome é reservado pelo Windows.")]
    [InlineData("console.txt", "")]
    public void Validator_AppliesWindowsNamingRules(string name, string expectedError)
    {
        var valid = new WindowsNameValidator().IsValidFileName(name, out var error);

        Assert.Equal(expectedError, error);
        // A name counts as valid exactly when the error is empty. So "console.txt" passes, because
        // only the whole base name "con" is reserved.
        Assert.Equal(expectedError.Length == 0, valid);
    }

    [Fact]
    public void Transformer_ReplacesThenRemovesThenStripsAccentsThenChangesCase()
    {
        // Tracing "cat": replace gives "cÁBt", removing "b" takes the uppercase "B" too and gives
        // "cÁt", stripping accents gives "cAt", and upper case gives "CAT".
        var rules = new RenameRules { SearchText = "a", ReplacementText = "ÁB", RemoveText = "b", RemoveAccents = true, CaseMode = TextCaseMode.Upper };

        Assert.Equal("CAT", new TextTransformer().Transform("cat", rules));
    }

    /// <summary>
    /// Counter 7 becomes "007" placed before the prefix with "_". Zero digits give an unpadded "7",
    /// and a null separator adds nothing. Ignoring the name keeps prefix, separator and padded
    /// counter, giving "x_-07".
    /// </summary>
    [Theory]
    [InlineData(CounterPosition.BeforeName, 3, "_", false, "007_x_name.txt")]
    [InlineData(CounterPosition.AfterName, 0, null, false, "x_name7.txt")]
    [InlineData(CounterPosition.AfterName, 2, "-", true, "x_-07.txt")]
    public void Generator_PlacesCounterWithWidthAndSeparator(CounterPosition position, int digits, string? separator, bool ignoreOriginalName, string expected)
    {
        // The entry's name splits into base "name" and extension ".txt".
        var entry = new FileSystemEntry(FileSystemEntryKind.File, "/r/name.txt", "/r", "name.txt", "name", ".txt", "name.txt");
        var rules = new RenameRules { Prefix = "x_", UseCounter = true, CounterPosition = position, Digits = digits, Separator = separator, IgnoreOriginalName = ignoreOriginalName };

        Assert.Equal(expected, new RenameNameGenerator().Generate(entry, rules, 7));
    }

    [Fact]
    public void Generator_GivesFoldersNoExtension()
    {
        var folder = new FileSystemEntry(FileSystemEntryKind.Folder, "/r/fotos.2024", "/r", "fotos.2024", "fotos", ".2024", "fotos.2024");

        // The folder's ".2024" part is dropped from the result, and the suffix follows the base
        // name "fotos".
        Assert.Equal("fotos_novo", new RenameNameGenerator().Generate(folder, new RenameRules { Suffix = "_novo" }, 1));
    }
}
