namespace Bytescout.Spreadsheet.Constants
{
    /// <summary>
    /// Cell border line styles; the values are the border style codes of the BIFF XF record.
    /// </summary>
    public enum LineStyle
    {
        None = 0,
        Thin = 1,
        Medium = 2,
        Dashed = 3,
        Dotted = 4,
        Thick = 5,
        Double = 6,
        Hair = 7,
        MediumDashed = 8,
        ThinDashDotted = 9,
        MediumDashDotted = 10,
        ThinDashDotDoted = 11,
        MediumDashDotDotted = 12,
        SlantedMediumDashDotted = 13
    }
}
