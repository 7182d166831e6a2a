/*
 * Builds a new name from the transformed base name, prefix, suffix and an optional zero-padded
 * counter, then re-appends the original extension for files only.
 */
using RenomeadorPro.Core.Models;

namespace RenomeadorPro.Core.Services;

public sealed class RenameNameGenerator
{
    private readonly TextTransformer _textTransformer = new();

    public string Generate(FileSystemEntry entry, RenameRules rules, int sequenceNumber)
    {
        var baseName = rules.IgnoreOriginalName ? string.Empty : _textTransformer.Transform(entry.BaseName, rules);
        var result = rules.Prefix + baseName + rules.Suffix;

        if (rules.UseCounter)
        {
            // Digits below 1 become 1; with 3 digits, sequence 7 and separator "-" after the name,
            // "foto" gives "foto-007" before ".jpg" is added.
            var width = Math.Max(1, rules.Digits);
            var number = sequenceNumber.ToString(new string('0', width));
            var separator = rules.Separator ?? string.Empty;
            result = rules.CounterPosition == CounterPosition.BeforeName
                ? number + separator + result
                : result + separator + number;
        }

        return entry.Kind == FileSystemEntryKind.File ? result + entry.Extension : result;
    }
}
