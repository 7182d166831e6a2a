/*
 * Holds the counts and error messages from a rename run; all properties are init-only, so they are
 * set once when the object is built.
 */
namespace RenomeadorPro.Core.Models;

public sealed class RenameOperationResult
{
    public int TotalProcessed { get; init; }
    public int TotalRenamed { get; init; }
    public int TotalErrors { get; init; }
    public int TotalIgnored { get; init; }
    public IReadOnlyList<string> Errors { get; init; } = Array.Empty<string>();

    /// <summary>
    /// The Portuguese summary gives the four counts in a fixed order and leaves out the Errors
    /// list.
    /// </summary>
    public string ToSummary() =>
        $"Total processado: {TotalProcessed}; renomeado: {TotalRenamed}; erros: {TotalErrors}; ignorado: {TotalIgnored}.";
}
