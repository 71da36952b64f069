namespace Bytescout.Spreadsheet.OpenXML.Types
{
    /// <summary>
    /// The state attribute of a sheet in an OpenXML workbook; member names are the attribute values.
    /// </summary>
    public enum SheetState
    {
        visible = 0,
        hidden = 1,
        veryHidden = 2
    }
}
