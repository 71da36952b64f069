internal partial class CacheEvents : System.IDisposable, IDataSink
{
    /// <summary>
    /// Each overload calls WriteHeaderRow first, then saves the sheet at sheetIndex to path as CSV
    /// only while Settings.IsAllowed is true, and otherwise throws.
    /// </summary>
    public void Dispatch(string path, int sheetIndex)
    {
        // This runs before the check, so it still happens when the call goes on to throw.
        WriteHeaderRow();
        if (Settings.IsAllowed)
        {
            // sheetIndex goes straight into Items.Sheets with no range check here.
            Items.Sheets[sheetIndex].SaveAsCsv(path);
            // Returning here means the throw below only runs when the check fails.
            return;
        }
        // The message is produced by ResourceStrings.DecodeString from the string and number
        // given.
        throw new System.Exception(ResourceStrings.DecodeString("‮础硂砄碆砈砊䕌健ㅎ㡐湒湔ㅖ⥘㉚㭜㩞愠挢愤ぢ㜨愪㍬⍮㝰㭲㱴䅶乸⽺卼䩾　⥂慄⹆ㅈ㥊㩌ⵎ㕐㙒≔⩖㝘㡚㝜٠", 62150));
    }

    /// <summary>
    /// Follows the same steps and also passes delimiter to SaveAsCsv.
    /// </summary>
    public void Dispatch(string path, int sheetIndex, string delimiter)
    {
        WriteHeaderRow();
        if (Settings.IsAllowed)
        {
            Items.Sheets[sheetIndex].SaveAsCsv(path, delimiter);
            return;
        }
        throw new System.Exception(ResourceStrings.DecodeString("‮础硂砄碆砈砊䕌健ㅎ㡐氒洔⅖⭙棛஝ぞ㡠愢㵤㝦㙨㝪歬ぬ㡮扰灲ㅴ㵶⵸㑺⁼慁差潁湷掉卋䑍ⵏ㍑ٓ", 59153));
    }

    /// <summary>
    /// Adds quote to the delimiter overload's arguments.
    /// </summary>
    public void Dispatch(string path, int sheetIndex, string delimiter, string quote)
    {
        WriteHeaderRow();
        if (Settings.IsAllowed)
        {
            Items.Sheets[sheetIndex].SaveAsCsv(path, delimiter, quote);
            return;
        }
        throw new System.Exception(ResourceStrings.DecodeString("‮础硂砄碆砈砊䕌健ㅎ㡐氒洔⅖⭙棛஝ぞ㡠愢㵤㝦㙨㝪歬ぬ㡮扰灲ㅴ㵶⵸㑺⁼慁差湁䕃久呇ぉ㉋应", 59803));
    }

    /// <summary>
    /// Adds encoding to the quote overload's arguments.
    /// </summary>
    public void Dispatch(string path, int sheetIndex, string delimiter, string quote, System.Text.Encoding encoding)
    {
        WriteHeaderRow();
        if (Settings.IsAllowed)
        {
            Items.Sheets[sheetIndex].SaveAsCsv(path, delimiter, quote, encoding);
            return;
        }
        throw new System.Exception(ResourceStrings.DecodeString("‮础硂砄碆砈砊䕌健ㅎ㡐氒洔⅖⭙棛஝ぞ㡠愢㵤㝦㙨㝪歬ぬ㡮扰灲ㅴ㵶⵸㑺⁼慁差湁䕃㙅敇晉之⍍", 60911));
    }

    public void Dispatch(string path, int sheetIndex, string delimiter, string quote, System.Text.Encoding encoding, bool flag)
    {
        WriteHeaderRow();
        if (Settings.IsAllowed)
        {
            // flag goes unchanged to SaveAsCsv as its fifth argument.
            Items.Sheets[sheetIndex].SaveAsCsv(path, delimiter, quote, encoding, flag);
            return;
        }
        throw new System.Exception(ResourceStrings.DecodeString("‮础硂砄碆砈砊䕌健ㅎ㡐氒洔⅖⭙棛஝ぞ㡠愢㵤㝦㙨㝪歬ぬ㡮扰灲ㅴ㵶⵸㑺⁼慁差湁䕃㥅乇ㅉ⑋㍍ᙏ⅑㕓", 59335));
    }
}
