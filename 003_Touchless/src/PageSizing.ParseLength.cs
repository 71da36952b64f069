using System;
using System.Globalization;

internal static partial class PageSizing
{
    /// <summary>
    /// Reads a length such as "10cm", "2.5in" or "300": the number (invariant culture) times the
    /// factor of its unit suffix from UnitFactors, case ignored; no suffix counts as px. An unknown
    /// unit or a bad number throws ArgumentException or FormatException.
    /// </summary>
    private static float ParseLength(string text)
    {
        int end = text.Length;
        while (end > 0 && char.IsLetter(text[end - 1]))
        {
            end--;
        }
        string unit = text.Substring(end).ToLowerInvariant();
        float value = float.Parse(text.Substring(0, end).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        if (unit.Length == 0)
        {
            unit = "px";
        }
        float factor;
        if (!UnitFactors.TryGetValue(unit, out factor))
        {
            throw new ArgumentException($"Can't parse size string {text}");
        }
        return value * factor;
    }
}
