internal partial class CacheEvents : System.IDisposable, IDataSink {
    /// <summary>
    /// Passes only the stream to SaveRangeAsCsv on the sheet at index, which indexes Items.Sheets
    /// directly.
    /// </summary>
    public void Write(System.IO.Stream stream, int index) {
        // WriteHeaderRow runs before the enabled check, so it runs even on the path that ends by
        // throwing.
        WriteHeaderRow();
        if (Settings.IsEnabled) {
            Items.Sheets[index].SaveRangeAsCsv(stream);
            return;
        }
        // When Settings.IsEnabled is false, nothing is written to the stream and a plain
        // System.Exception is thrown with a message from ResourceStrings.DecodeString.
        throw new System.Exception(ResourceStrings.DecodeString("踹樰熛災Ψ獲Ħ浞ɥ結濦Ʈ強躰σ媡ɿ穩躧Υ丮ε躺₅必鷻璪áÚÄÇ躂₩鷆", 58477));
    }

    /// <summary>
    /// This overload follows the same steps as the stream-and-index overload and also forwards name
    /// to SaveRangeAsCsv.
    /// </summary>
    public void Write(System.IO.Stream stream, int index, string name) {
        WriteHeaderRow();
        if (Settings.IsEnabled) {
            Items.Sheets[index].SaveRangeAsCsv(stream, name);
            return;
        }
        throw new System.Exception(ResourceStrings.DecodeString("譶烛瀆霫Τ㈺ħ灬", 62720));
    }

    public void Write(System.IO.Stream stream, int index, string name, string text) {
        WriteHeaderRow();
        if (Settings.IsEnabled) {
            Items.Sheets[index].SaveRangeAsCsv(stream, name, text);
            return;
        }
        throw new System.Exception(ResourceStrings.DecodeString("譶烛瀪螆ί・Ĳ浘ɑ結濚Ʃ", 57436));
    }

    /// <summary>
    /// The encoding is passed on unchanged, while the shorter overloads leave it to SaveRangeAsCsv.
    /// </summary>
    public void Write(System.IO.Stream stream, int index, string name, string text, System.Text.Encoding encoding) {
        WriteHeaderRow();
        if (Settings.IsEnabled) {
            Items.Sheets[index].SaveRangeAsCsv(stream, name, text, encoding);
            return;
        }
        throw new System.Exception(ResourceStrings.DecodeString("踹樰熛災Ψ獲ª滧Ʒ嬯ŵ浗Ţ濦ŧ熔躨ƨ嵵碘Ꭷ弤", 58342));
    }

    public void Write(System.IO.Stream stream, int index, string name, string text, System.Text.Encoding encoding, bool flag) {
        WriteHeaderRow();
        if (Settings.IsEnabled) {
            Items.Sheets[index].SaveRangeAsCsv(stream, name, text, encoding, flag);
            return;
        }
        throw new System.Exception(ResourceStrings.DecodeString("踹樰熛災Ψ獲ί激ŧ嚴ɬ猯Ŧ激Ȫ媩Ʈ濦ȩ嬶Ɑ漦霫Ū", 60677));
    }

    /// <summary>
    /// After the same header call and enabled check, this writes the sheet with SaveAsHtml instead
    /// of as CSV.
    /// </summary>
    public void WriteFooter(System.IO.Stream stream, int index) {
        WriteHeaderRow();
        if (Settings.IsEnabled) {
            Items.Sheets[index].SaveAsHtml(stream);
            return;
        }
        throw new System.Exception(ResourceStrings.DecodeString("媮樰灙輦ŧἶĪ擸Ŷ㈧Ȳ甮ȩ", 62144));
    }
}
