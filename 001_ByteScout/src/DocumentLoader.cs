/*
 * Wraps raw bytes as a two-element PDF array: the name Stream, followed by a PdfStream holding
 * every input byte. Each constructor takes a stream, a byte array or a file path. It reads the
 * four bytes at offset 16, compares their ASCII text with three filter tags and, on a match, sets
 * BitsPerComponent and Filter through SetFilter. Title and Version read the two elements back by
 * position.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Internal. Do not use!
/// 
/// Stream
/// </summary>
internal class DocumentLoader : PdfArray, IContentResource
{
    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public DocumentLoader(System.IO.Stream stream)
    {
        this.Add(new PdfName("Stream"));

        PdfStream streamDict = new PdfStream();

        byte[] tmp = new byte[4];
        // The stream must be seekable. If no tag matches, the dictionary gets neither
        // BitsPerComponent nor Filter, and the bytes are still stored.
        stream.Position = 16;
        stream.Read(tmp, 0, tmp.Length);

        String filter = AsciiHelper.ToAsciiString(tmp);
        if (filter == "DCT")
        {
            this.SetFilter(streamDict.Dictionary, 4, "DCTDecode");
        }
        else if (filter == "Fla")
        {
            this.SetFilter(streamDict.Dictionary, 1, "FlateDecode");
        }
        else if (filter == "LZW")
        {
            this.SetFilter(streamDict.Dictionary, 3, "LZWDecode");
        }
        // The full contents are copied from position 0, including the tag bytes read above.
        tmp = new byte[stream.Length];
        stream.Position = 0;
        stream.Read(tmp, 0, tmp.Length);

        streamDict.GetContentStream().Write(tmp, 0, tmp.Length);

        this.Add(streamDict);
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public DocumentLoader(byte[] buffer)
    {
        this.Add(new PdfName("Stream"));

        PdfStream streamDict = new PdfStream();

        byte[] tmp = new byte[4];
        // The buffer needs at least 20 bytes; a shorter one makes this loop throw
        // IndexOutOfRangeException.
        for (int i = 16; i < 20; i++)
        {
            tmp[i - 16] = buffer[i];
        }

        String filter = AsciiHelper.ToAsciiString(tmp);
        if (filter == "DCT")
        {
            this.SetFilter(streamDict.Dictionary, 4, "DCTDecode");
        }
        else if (filter == "Fla")
        {
            this.SetFilter(streamDict.Dictionary, 1, "FlateDecode");
        }
        else if (filter == "LZW")
        {
            this.SetFilter(streamDict.Dictionary, 3, "LZWDecode");
        }
        // The whole buffer is written, tag bytes included.
        streamDict.GetContentStream().Write(buffer, 0, buffer.Length);

        this.Add(streamDict);
    }

    /// <summary>
    /// Internal. Do not use!
    /// 
    /// 
    /// </summary>
    public DocumentLoader(String filePath)
    {
        // The file is opened with FileMode.Open, so it must exist; it is closed only after being
        // read in full.
        System.IO.FileStream fs = new System.IO.FileStream(filePath, System.IO.FileMode.Open);

        this.Add(new PdfName("Stream"));

        PdfStream streamDict = new PdfStream();

        byte[] tmp = new byte[4];
        fs.Position = 16;
        fs.Read(tmp, 0, tmp.Length);

        String filter = AsciiHelper.ToAsciiString(tmp);
        if (filter == "DCT")
        {
            this.SetFilter(streamDict.Dictionary, 4, "DCTDecode");
        }
        else if (filter == "Fla")
        {
            this.SetFilter(streamDict.Dictionary, 1, "FlateDecode");
        }
        else if (filter == "LZW")
        {
            this.SetFilter(streamDict.Dictionary, 3, "LZWDecode");
        }
        tmp = new byte[fs.Length];
        fs.Position = 0;
        fs.Read(tmp, 0, tmp.Length);

        streamDict.GetContentStream().Write(tmp, 0, tmp.Length);

        this.Add(streamDict);
        fs.Close();
    }

    public string Title
    {
        get
        {
            // Element 0 is the PdfName added first by every constructor.
            return (this[0] as PdfName).GetName();
        }
    }

    public int Version
    {
        get
        {
            // Reads the Length entry of element 1's dictionary. If that entry is not a PdfNumber,
            // the as cast yields null and GetValue throws NullReferenceException.
            return (int)((this[1] as PdfStream).Dictionary["Length"] as PdfNumber).GetValue();
        }
    }

    /// <summary>
    /// Writes both keys together, so a matched tag always sets them as a pair.
    /// </summary>
    private void SetFilter(PdfDictionary2 dictionary, int num, String filter)
    {
        dictionary.Set("BitsPerComponent", new PdfNumber(num));
        dictionary.Set("Filter", new PdfName(filter));
    }
}
