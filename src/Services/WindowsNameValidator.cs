/*
 * Checks a proposed file or folder name against Windows naming rules, returning false with a
 * user-facing message for the first rule broken.
 */
using System.Text.RegularExpressions;

namespace RenomeadorPro.Core.Services;

public sealed class WindowsNameValidator
{
    private static readonly char[] InvalidChars = Path.GetInvalidFileNameChars();
    /// <summary>
    /// Anchored so a reserved device name is rejected with or without an extension, like "con.txt",
    /// while "CONSOLE" passes.
    /// </summary>
    private static readonly Regex ReservedNamePattern = new(
        @"^(CON|PRN|AUX|NUL|COM[1-9]|LPT[1-9])(\..*)?$",
        RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    public bool IsValidFileName(string name, out string error)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            error = "O nome não pode ficar vazio.";
            return false;
        }

        if (name.IndexOfAny(InvalidChars) >= 0 || name.Any(char.IsControl))
        {
            error = "O nome contém caracteres inválidos para Windows.";
            return false;
        }

        // Trailing spaces or dots are rejected, so "relatorio." is invalid.
        if (name.EndsWith(' ') || name.EndsWith('.'))
        {
            error = "O nome não pode terminar com espaço ou ponto.";
            return false;
        }

        if (ReservedNamePattern.IsMatch(name))
        {
            error = "O nome é reservado pelo Windows.";
            return false;
        }

        error = string.Empty;
        return true;
    }
}
