/*
 * Orders strings so that runs of digits compare by numeric value and other characters compare
 * case-insensitively, giving a natural order such as "file2" before "file10"; it sorts scanned
 * paths and the rename order.
 */
namespace RenomeadorPro.Core.Services;

public sealed class NaturalStringComparer : IComparer<string>, System.Collections.IComparer
{
    public static NaturalStringComparer OrdinalIgnoreCase { get; } = new();

    public int Compare(object? x, object? y) => Compare(x as string, y as string);

    public int Compare(string? x, string? y)
    {
        // Null sorts before any string; identical references, including two nulls, are equal.
        if (ReferenceEquals(x, y))
        {
            return 0;
        }

        if (x is null)
        {
            return -1;
        }

        if (y is null)
        {
            return 1;
        }

        var xIndex = 0;
        var yIndex = 0;
        while (xIndex < x.Length && yIndex < y.Length)
        {
            var xChar = x[xIndex];
            var yChar = y[yIndex];

            if (char.IsDigit(xChar) && char.IsDigit(yChar))
            {
                // Both sides start a digit run, so each run is read whole and compared as a
                // number; for "a01" against "a1" the numbers tie, the loop ends, and the final
                // length check puts "a1" first.
                var xNumber = ReadNumber(x, ref xIndex);
                var yNumber = ReadNumber(y, ref yIndex);
                var numberComparison = xNumber.CompareTo(yNumber);
                if (numberComparison != 0)
                {
                    return numberComparison;
                }

                continue;
            }

            var compare = char.ToUpperInvariant(xChar).CompareTo(char.ToUpperInvariant(yChar));
            if (compare != 0)
            {
                return compare;
            }

            xIndex++;
            yIndex++;
        }

        return x.Length.CompareTo(y.Length);
    }

    private static decimal ReadNumber(string value, ref int index)
    {
        var start = index;
        while (index < value.Length && char.IsDigit(value[index]))
        {
            index++;
        }

        // A run too long to parse as decimal becomes decimal.MaxValue, so it sorts after every
        // parsable number.
        return decimal.TryParse(value[start..index], out var number) ? number : decimal.MaxValue;
    }
}
