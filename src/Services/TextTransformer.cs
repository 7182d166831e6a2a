/*
 * Applies the text rules to a base name in a fixed order: search-and-replace, removal, accent
 * stripping, then case change; the replace and remove steps match case-insensitively, and each
 * step is skipped when its rule is empty or off.
 */
using System.Globalization;
using System.Text;
using RenomeadorPro.Core.Models;

namespace RenomeadorPro.Core.Services;

public sealed class TextTransformer
{
    public string Transform(string value, RenameRules rules)
    {
        var result = value;

        if (!string.IsNullOrEmpty(rules.SearchText))
        {
            result = result.Replace(rules.SearchText, rules.ReplacementText, StringComparison.OrdinalIgnoreCase);
        }

        if (!string.IsNullOrEmpty(rules.RemoveText))
        {
            result = result.Replace(rules.RemoveText, string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        if (rules.RemoveAccents)
        {
            result = RemoveDiacritics(result);
        }

        result = rules.CaseMode switch
        {
            TextCaseMode.Upper => result.ToUpperInvariant(),
            TextCaseMode.Lower => result.ToLowerInvariant(),
            TextCaseMode.Title => CultureInfo.CurrentCulture.TextInfo.ToTitleCase(result.ToLower(CultureInfo.CurrentCulture)),
            _ => result
        };

        return result;
    }

    private static string RemoveDiacritics(string value)
    {
        // FormD splits letters from combining accents, which are dropped, then FormC recomposes
        // the rest, so "Ação" becomes "Acao".
        var normalized = value.Normalize(NormalizationForm.FormD);
        var builder = new StringBuilder(normalized.Length);
        foreach (var c in normalized)
        {
            if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
            {
                builder.Append(c);
            }
        }

        return builder.ToString().Normalize(NormalizationForm.FormC);
    }
}
