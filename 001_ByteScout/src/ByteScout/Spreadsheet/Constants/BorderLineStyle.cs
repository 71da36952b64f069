namespace Bytescout.Spreadsheet.Constants
{
    /// <summary>
    /// Line styles of chart borders, with the numbers of the spreadsheet automation model
    /// (BorderFormat refuses -4119, the double line).
    /// </summary>
    public enum BorderLineStyle
    {
        Continuous = 1,
        DashDot = 4,
        DashDotDot = 5,
        SlantDashDot = 13,
        Dash = -4115,
        Dot = -4118,
        LineStyleNone = -4142,
        None = LineStyleNone
    }
}
