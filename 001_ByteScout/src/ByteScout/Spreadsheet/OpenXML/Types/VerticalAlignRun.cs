namespace Bytescout.Spreadsheet.OpenXML.Types
{
    /// <summary>
    /// The vertAlign value of an OpenXML run or font; member names are the attribute values.
    /// </summary>
    public enum VerticalAlignRun
    {
        baseline = 0,
        superscript = 1,
        subscript = 2
    }
}
