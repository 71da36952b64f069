namespace Bytescout.Spreadsheet.Charts
{
    /// <summary>
    /// Chart series marker shapes, with the numbers of the spreadsheet automation model.
    /// </summary>
    public enum MarkerStyle
    {
        Square = 1,
        Diamond = 2,
        Triangle = 3,
        Star = 5,
        Circle = 8,
        Plus = 9,
        Dash = -4115,
        Dot = -4118,
        None = -4142,
        X = -4168
    }
}
