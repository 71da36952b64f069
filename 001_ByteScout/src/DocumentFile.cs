/// <summary>
/// Holds a file's content in a stream object.
/// </summary>
internal class DocumentFile
{
    private readonly PdfStream _node;

    /// <summary>
    /// Opens the file read-only, copies its whole length into a new stream object and closes the
    /// file afterwards.
    /// </summary>
    public DocumentFile(string filename)
    {
        var file = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);

        _node = new PdfStream();
        CreateBlob(file, _node);

        file.Close();
    }

    /// <summary>
    /// The caller keeps ownership of the stream; it is read here but not closed.
    /// </summary>
    public DocumentFile(System.IO.Stream s)
    {
        _node = new PdfStream();
        CreateBlob(s, _node);
    }

    public void SaveToFile(string filename)
    {
        using (System.IO.FileStream file = new System.IO.FileStream(filename, System.IO.FileMode.Create))
        {
            SaveTo(file);
        }
    }

    public void SaveToStream(System.IO.Stream outputStream)
    {
        SaveTo(outputStream);
    }

    internal PdfStream GetDocument()
    {
        return _node;
    }

    /// <summary>
    /// ApplyFilters runs on the stream object before its content stream is written out, so the
    /// bytes written are whatever the filters leave.
    /// </summary>
    private void SaveTo(System.IO.Stream s)
    {
        _node.ApplyFilters();
        _node.GetContentStream().WriteTo(s);
    }

    /// <summary>
    /// Sets two name entries on the target's dictionary, sizes its content stream to the input
    /// length and reads the input into that buffer from offset 0.
    /// </summary>
    private void CreateBlob(System.IO.Stream stream, PdfStream targetBlobTag)
    {
        targetBlobTag.Dictionary.Set(ResourceStrings.DecodeString("", 59141), new PdfName(ResourceStrings.DecodeString("", 57937)));
        targetBlobTag.Dictionary.Set(ResourceStrings.DecodeString("", 58550), new PdfName(ResourceStrings.DecodeString("", 60096)));

        targetBlobTag.GetContentStream().SetLength(stream.Length);
        stream.Read(targetBlobTag.GetContentStream().GetBuffer(), 0, (int)stream.Length);
    }

    /// <summary>
    /// For a dictionary, returns a new dictionary holding one fixed name entry plus the object
    /// found under one key of the source, placed as is rather than cloned; any other object is
    /// returned unchanged.
    /// </summary>
    internal static PdfObject CopyProperty(PdfObject source)
    {
        if (source is PdfDictionary2)
        {
            var blobClone = new PdfDictionary2();
            blobClone.Set(ResourceStrings.DecodeString("", 59255), new PdfName(ResourceStrings.DecodeString("", 61952)));

            var stream = (source as PdfDictionary2)[ResourceStrings.DecodeString("", 59922)];

            blobClone.Set(ResourceStrings.DecodeString("", 59922), stream);

            return blobClone;
        }

        return source;
    }
}
