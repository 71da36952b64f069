namespace Bytescout.Spreadsheet.Constants
{
    /// <summary>
    /// Font underline kinds; the values are those of the BIFF FONT record.
    /// </summary>
    public enum FontUnderlineStyle : byte
    {
        None = 0,
        Single = 1,
        Double = 2,
        SingleAccounting = 0x21,
        DoubleAccounting = 0x22
    }
}
