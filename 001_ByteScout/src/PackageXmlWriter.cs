/*
 * Exposes an in-memory PackageArchive as an XmlWriter, which is saved to a file path or a stream
 * when Close runs. A caller opens an entry with BeginEntry or BeginEntryWithFlag, then writes XML
 * through the overrides or raw bytes through CopyFromStream and WriteBytes. The overrides forward
 * to an XmlTextWriter created lazily on the current entry stream. Opening the next entry closes
 * that writer, so its buffered output lands in the entry it belongs to.
 */
using System;
using System.Xml;
using System.IO;

internal class PackageXmlWriter : XmlWriter
{
	private XmlWriter xmlWriter;

	private PackageArchive archive;

	private Stream entryStream;

	private Stream outputStream;

	private string fileName;

	public PackageXmlWriter(string fileName)
	{
		if (this.archive != null || this.xmlWriter != null)
		{
			this.Close();
		}
		// Any existing file is deleted now, but the new one is written only when Close saves the
		// archive.
		if (File.Exists(fileName))
		{
			File.Delete(fileName);
		}
		this.fileName = fileName;
		this.archive = new PackageArchive();
		this.entryStream = null;
	}

	public PackageXmlWriter(Stream stream)
	{
		this.outputStream = stream;
		if (this.archive != null || this.xmlWriter != null)
		{
			this.Close();
		}
		this.archive = new PackageArchive();
		this.entryStream = null;
	}

	/// <summary>
	/// The XML writer is closed before the archive is saved, so text still buffered for the last
	/// entry reaches it. Exactly one of outputStream and fileName is set, depending on the
	/// constructor, and it picks the save target. Nulling archive makes a second Close skip saving.
	/// </summary>
	public override void Close()
	{
		if (this.xmlWriter != null)
		{
			this.xmlWriter.Close();
			this.xmlWriter = null;
		}
		if (this.archive != null)
		{
			if (this.outputStream != null)
			{
				this.archive.Save(this.outputStream);
			}
			else
			{
				this.archive.Save(this.fileName);
			}
			this.archive.Dispose();
			this.archive = null;
		}
		this.entryStream = null;
	}

	/// <summary>
	/// Drops the previous entry's writer; the next access to Writer builds a fresh one over this
	/// entry's stream.
	/// </summary>
	public void BeginEntry(string zipEntry)
	{
		if (this.xmlWriter != null)
		{
			this.xmlWriter.Close();
			this.xmlWriter = null;
		}
		this.entryStream = new PackageEntryStream(this.archive.AddEntry(null, zipEntry).Data);
	}

	public void BeginEntryWithFlag(string zipEntry)
	{
		if (this.xmlWriter != null)
		{
			this.xmlWriter.Close();
			this.xmlWriter = null;
		}
		PackageEntry entry = this.archive.AddEntry(null, zipEntry);
		// Marks the entry Stored before wrapping its data; in every other respect this matches
		// BeginEntry.
		entry.Stored = true;
		this.entryStream = new PackageEntryStream(entry.Data);
	}

	/// <summary>
	/// Scans entries in order and returns the first whose name matches exactly, or null if none
	/// does. The stream is rewound to position 0 so a reader starts at the beginning. The entry's
	/// own Data is returned, not a PackageEntryStream wrapper.
	/// </summary>
	internal Stream FindEntryStream(string filename)
	{
		for (int i = 0; i < this.archive.Count; i++)
		{
			if (this.archive[i].Name == filename)
			{
				this.archive[i].Data.Seek(0L, SeekOrigin.Begin);
				return this.archive[i].Data;
			}
		}
		return null;
	}

	public XmlWriter Writer
	{
		get
		{
			if (this.xmlWriter == null)
			{
				// Created on first use, so every forwarding override, including the WriteState
				// getter, can open the writer for the current entry.
				this.xmlWriter = new XmlTextWriter(this.entryStream, System.Text.Encoding.UTF8);
			}
			return this.xmlWriter;
		}
	}

	/// <summary>
	/// Copies in 4096-byte chunks until Read returns 0. The bytes go straight to the entry stream
	/// and bypass Writer, so XML not yet flushed from Writer would end up after them.
	/// </summary>
	public void CopyFromStream(Stream source)
	{
		byte[] buffer = new byte[4096];
		int count;
		while ((count = source.Read(buffer, 0, 4096)) > 0)
		{
			this.entryStream.Write(buffer, 0, count);
		}
	}

	public void WriteBytes(byte[] buffer)
	{
		this.entryStream.Write(buffer, 0, buffer.Length);
	}

	public override void WriteStartElement(string prefix, string localName, string ns)
	{
		this.Writer.WriteStartElement(prefix, localName, ns);
	}

	public override void WriteEndElement()
	{
		this.Writer.WriteEndElement();
	}

	public override void WriteStartAttribute(string prefix, string localName, string ns)
	{
		this.Writer.WriteStartAttribute(prefix, localName, ns);
	}

	public void WriteAttribute(string prefix, string localName, string ns, string value)
	{
		this.Writer.WriteAttributeString(prefix, localName, ns, value);
	}

	public override void WriteEndAttribute()
	{
		this.Writer.WriteEndAttribute();
	}

	public override void WriteString(string text)
	{
		this.Writer.WriteString(text);
	}

	public override void WriteFullEndElement()
	{
		this.Writer.WriteFullEndElement();
	}

	public override void WriteCData(string s)
	{
		this.Writer.WriteCData(s);
	}

	public override void WriteComment(string s)
	{
		this.Writer.WriteComment(s);
	}

	public override void WriteProcessingInstruction(string name, string text)
	{
		this.Writer.WriteProcessingInstruction(name, text);
	}

	public override void WriteEntityRef(string name)
	{
		this.Writer.WriteEntityRef(name);
	}

	public override void WriteCharEntity(char c)
	{
		this.Writer.WriteCharEntity(c);
	}

	public override void WriteWhitespace(string s)
	{
		this.Writer.WriteWhitespace(s);
	}

	public override void WriteSurrogateCharEntity(char lowChar, char highChar)
	{
		this.Writer.WriteSurrogateCharEntity(lowChar, highChar);
	}

	public override void WriteChars(char[] buffer, int index, int count)
	{
		this.Writer.WriteChars(buffer, index, count);
	}

	public override void WriteRaw(char[] buffer, int index, int count)
	{
		this.Writer.WriteRaw(buffer, index, count);
	}

	public override void WriteRaw(string data)
	{
		this.Writer.WriteRaw(data);
	}

	public override void WriteBase64(byte[] buffer, int index, int count)
	{
		this.Writer.WriteBase64(buffer, index, count);
	}

	public override WriteState WriteState
	{
		get
		{
			return this.Writer.WriteState;
		}
	}

	public override void Flush()
	{
		this.Writer.Flush();
	}

	public override string LookupPrefix(string ns)
	{
		return this.Writer.LookupPrefix(ns);
	}

	public override void WriteDocType(string name, string pubid, string sysid, string subset)
	{
		// Any DOCTYPE request fails with NotSupportedException instead of being forwarded.
		throw new NotSupportedException();
	}

	public override void WriteEndDocument()
	{
		this.Writer.WriteEndDocument();
	}

	public override void WriteStartDocument(bool standalone)
	{
		this.Writer.WriteStartDocument(standalone);
	}

	public override void WriteStartDocument()
	{
		this.Writer.WriteStartDocument();
	}

	internal PackageArchive Archive
	{
		get
		{
			return this.archive;
		}
	}
}
