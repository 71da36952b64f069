namespace Bytescout.Spreadsheet.Constants
{
    /// <summary>
    /// Visibility of a workbook window or sheet; the values follow the BIFF hidden-state codes.
    /// </summary>
    public enum VisibilityTypes
    {
        visible = 0,
        hidden = 1,
        veryHidden = 2
    }
}
