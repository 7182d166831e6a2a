/*
 * Holds the options a preview reads to build each new name. By default there is no prefix, no
 * suffix and no text edit, and the counter starts at 1 with three digits and a "_" separator.
 * Callers get changed copies with `with`.
 */
namespace RenomeadorPro.Core.Models;

/// <summary>
/// The rules that build each new name in a preview.
/// </summary>
public sealed record RenameRules
{
    public string Prefix { get; init; } = string.Empty;
    public string Suffix { get; init; } = string.Empty;
    public string SearchText { get; init; } = string.Empty;
    public string ReplacementText { get; init; } = string.Empty;
    public string RemoveText { get; init; } = string.Empty;
    public bool RemoveAccents { get; init; }
    public TextCaseMode CaseMode { get; init; }
    public bool IgnoreOriginalName { get; init; }
    public bool UseCounter { get; init; }
    /// <summary>
    /// The tests show that a negative start counts from zero.
    /// </summary>
    public int StartNumber { get; init; } = 1;
    public int Digits { get; init; } = 3;
    /// <summary>
    /// The tests show that null adds no separator; for example, counter 7 after the name gives
    /// "x_name7.txt".
    /// </summary>
    public string? Separator { get; init; } = "_";
    public CounterPosition CounterPosition { get; init; }
}
