using System;
using System.IO;
using System.Text;

/// <summary>
///     Document structure base actions
/// </summary>
internal partial class CacheEvents : IDisposable, IDataSink
{
    /// <summary>
    ///     Create Document Stream
    /// </summary>
    /// <param name="stream">Input Stream</param>
    public void Save2(Stream stream)
    {
        WriteHeaderRow();
        if (!Settings.chzf)
        {
            throw new Exception(ResourceStrings.DecodeString("", 57799));
        }
        EnsureSheetName();
        SelectFirstVisibleSheet();
        if (protectedWorkbook == null)
        {
            protectedWorkbook = new ProtectedWorkbook(stream, true);
            protectedWorkbook.Write(Items);
            return;
        }
        stream.SetLength(0);
        protectedWorkbook.WriteWorkbook(stream, Items);
        stream.Flush();
    }

    /// <summary>
    ///     Create Default Document Stream
    /// </summary>
    /// <param name="stream">Input Stream</param>
    public void Export(Stream stream)
    {
        EnsureSheetName();
        if (Items.Password == null || Items.Password == string.Empty)
        {
            WriteContent(stream);
            return;
        }
        WriteEncrypted(stream, Items.Password);
    }

    /// <summary>
    ///     Create Document Stream by name
    /// </summary>
    /// <param name="stream">Input Stream</param>
    public void Export(Stream stream, string name)
    {
        WriteEncrypted(stream, name);
    }

    /// <summary>
    ///     Create Document Stream
    /// </summary>
    /// <param name="stream">Input Stream</param>
    /// <param name="index">Stream Index</param>
    public void WriteItem(Stream stream, int index)
    {
        WriteHeaderRow();
        if (!Settings.chzf)
        {
            throw new Exception(ResourceStrings.DecodeString("", 57895));
        }
        Items.Sheets[index].SaveAsXml(stream);
    }

    /// <summary>
    ///     Create Document Stream
    /// </summary>
    /// <param name="stream">Input Stream</param>
    /// <param name="index">Stream Index</param>
    public void WriteItem(Stream stream, int index, Encoding encoding)
    {
        WriteHeaderRow();
        if (!Settings.chzf)
        {
            throw new Exception(ResourceStrings.DecodeString("", 61250));
        }
        Items.Sheets[index].SaveAsXml(stream, encoding);
    }

    /// <summary>
    ///     Create Document Stream
    /// </summary>
    /// <param name="stream">Input Stream</param>
    public void WriteRoot(Stream stream)
    {
        WriteHeaderRow();
        if (!Settings.chzf)
        {
            throw new Exception(ResourceStrings.DecodeString("", 62999));
        }
        Items.Sheets[0].SaveAsHtml(stream);
    }

    /// <summary>
    /// Create Document Stream
    /// </summary>
    /// <param name="stream">Input Stream</param>
    /// <param name="index">Stream Index</param>
    public void WriteRoot(Stream stream, int index)
    {
        WriteHeaderRow();
        if (!Settings.chzf)
        {
            throw new Exception(ResourceStrings.DecodeString("", 58201));
        }
        Items.Sheets[index].SaveAsHtml(stream);
    }
}
