using System.IO;

/// <summary>
/// State handed to PdfObject.Write: the output, scratch buffers for streams, the document's
/// render mode and the encryption of the object being written.
/// </summary>
internal struct PdfWriteContext
{
	public Stream Output;

	/// <summary>
	/// True while the encryption dictionary is written: dictionaries and streams held in it are
	/// written in place instead of as "N 0 R" references.
	/// </summary>
	public bool IsEncryptDictionary;

	public MemoryStream Buffer;

	public MemoryStream SecondaryBuffer;

	public DocumentRenderMode Context;

	/// <summary>
	/// Null writes strings and stream data as they are.
	/// </summary>
	public EncryptionInfo Encryption;

	/// <summary>
	/// Number of the indirect object being written; strings and streams are encrypted with the key
	/// of this object.
	/// </summary>
	public int ObjectNumber;

	public PdfWriteContext(Stream output)
	{
		this.Output = output;
		this.IsEncryptDictionary = false;
		this.Buffer = null;
		this.SecondaryBuffer = null;
		this.Context = DocumentRenderMode.Normal;
		this.Encryption = null;
		this.ObjectNumber = 0;
	}
}
