namespace Bytescout.Spreadsheet.OpenXML.Types
{
    /// <summary>
    /// The editAs value of a drawing's two-cell anchor: how the drawing moves and sizes with the
    /// cells under it; member names are the attribute values.
    /// </summary>
    public enum AnchorEditType
    {
        twoCell = 0,
        oneCell = 1,
        absolute = 2
    }
}
