namespace Bytescout.Spreadsheet.Charts
{
    /// <summary>
    /// Pattern of a chart line; the values are those of the BIFF LINEFORMAT record.
    /// </summary>
    public enum ChartLineStyle
    {
        Solid = 0
    }
}
