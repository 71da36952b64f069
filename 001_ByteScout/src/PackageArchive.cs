using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

/// <summary>
/// A zip archive held in memory, as the parts of an OpenXML package or an OpenDocument file:
/// entries are read from the central directory of a zip file or stream, added by name, extracted
/// to a folder, and written back as a zip (deflated unless an entry is marked Stored).
/// </summary>
internal class PackageArchive : IDisposable
{
	private const uint LocalHeaderSignature = 0x04034b50;
	private const uint CentralHeaderSignature = 0x02014b50;
	private const uint EndOfDirectorySignature = 0x06054b50;
	private const ushort MethodStored = 0;
	private const ushort MethodDeflated = 8;
	private const ushort Utf8NameFlag = 0x0800;

	private List<PackageEntry> entries = new List<PackageEntry>();

	public PackageArchive()
	{
	}

	/// <summary>
	/// Reads the archive from a file; the file is closed again once it has been read.
	/// </summary>
	public PackageArchive(string fileName, bool closeSource)
	{
		using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
		{
			Read(stream);
		}
	}

	/// <summary>
	/// Reads the archive from a stream; closeSource closes the stream once it has been read.
	/// </summary>
	public PackageArchive(Stream stream, bool closeSource)
	{
		Read(stream);
		if (closeSource)
			stream.Close();
	}

	public int Count
	{
		get { return entries.Count; }
	}

	public PackageEntry this[int index]
	{
		get { return entries[index]; }
	}

	/// <summary>
	/// Adds an entry with the content of source (an empty entry when source is null).
	/// </summary>
	public PackageEntry AddEntry(Stream source, string name)
	{
		MemoryStream data = new MemoryStream();
		if (source != null)
			source.CopyTo(data);
		data.Position = 0;
		PackageEntry entry = new PackageEntry(name, data);
		entries.Add(entry);
		return entry;
	}

	/// <summary>
	/// Writes every entry below the folder, creating the folders of the entry names.
	/// </summary>
	public void ExtractTo(string directory)
	{
		Directory.CreateDirectory(directory);
		foreach (PackageEntry entry in entries)
		{
			if (entry.Name.EndsWith("/"))
				continue;
			string path = Path.Combine(directory, entry.Name.Replace('/', Path.DirectorySeparatorChar));
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			using (FileStream output = new FileStream(path, FileMode.Create, FileAccess.Write))
			{
				entry.Data.Position = 0;
				entry.Data.CopyTo(output);
			}
			entry.Data.Position = 0;
		}
	}

	public void Save(string fileName)
	{
		using (FileStream output = new FileStream(fileName, FileMode.Create, FileAccess.Write))
		{
			Save(output);
		}
	}

	public void Save(Stream output)
	{
		List<long> offsets = new List<long>();
		List<byte[]> names = new List<byte[]>();
		List<uint> crcs = new List<uint>();
		List<long> compressedSizes = new List<long>();
		List<ushort> methods = new List<ushort>();
		long start = output.Position;
		ushort time = DosTime(DateTime.Now);
		ushort date = DosDate(DateTime.Now);

		foreach (PackageEntry entry in entries)
		{
			byte[] name = Encoding.UTF8.GetBytes(entry.Name);
			entry.Data.Position = 0;
			uint crc = (uint)new Crc32().ComputeStream(entry.Data);
			entry.Data.Position = 0;
			ushort method = entry.Stored ? MethodStored : MethodDeflated;
			byte[] content = method == MethodStored ? entry.Data.ToArray() : Deflate(entry.Data);

			offsets.Add(output.Position - start);
			names.Add(name);
			crcs.Add(crc);
			compressedSizes.Add(content.Length);
			methods.Add(method);

			BinaryWriter header = new BinaryWriter(output);
			header.Write(LocalHeaderSignature);
			header.Write((ushort)20);
			header.Write(Utf8NameFlag);
			header.Write(method);
			header.Write(time);
			header.Write(date);
			header.Write(crc);
			header.Write((uint)content.Length);
			header.Write((uint)entry.Data.Length);
			header.Write((ushort)name.Length);
			header.Write((ushort)0);
			header.Write(name);
			header.Write(content);
			header.Flush();
		}

		long directoryStart = output.Position - start;
		BinaryWriter writer = new BinaryWriter(output);
		for (int i = 0; i < entries.Count; i++)
		{
			writer.Write(CentralHeaderSignature);
			writer.Write((ushort)20);
			writer.Write((ushort)20);
			writer.Write(Utf8NameFlag);
			writer.Write(methods[i]);
			writer.Write(time);
			writer.Write(date);
			writer.Write(crcs[i]);
			writer.Write((uint)compressedSizes[i]);
			writer.Write((uint)entries[i].Data.Length);
			writer.Write((ushort)names[i].Length);
			writer.Write((ushort)0);
			writer.Write((ushort)0);
			writer.Write((ushort)0);
			writer.Write((ushort)0);
			writer.Write((uint)0);
			writer.Write((uint)offsets[i]);
			writer.Write(names[i]);
		}
		long directorySize = output.Position - start - directoryStart;
		writer.Write(EndOfDirectorySignature);
		writer.Write((ushort)0);
		writer.Write((ushort)0);
		writer.Write((ushort)entries.Count);
		writer.Write((ushort)entries.Count);
		writer.Write((uint)directorySize);
		writer.Write((uint)directoryStart);
		writer.Write((ushort)0);
		writer.Flush();
	}

	public void Dispose()
	{
		foreach (PackageEntry entry in entries)
			entry.Data.Dispose();
		entries.Clear();
	}

	private void Read(Stream stream)
	{
		byte[] data = new byte[stream.Length - stream.Position];
		long start = stream.Position;
		int read = 0;
		while (read < data.Length)
		{
			int n = stream.Read(data, read, data.Length - read);
			if (n <= 0)
				break;
			read += n;
		}

		int end = FindEndOfDirectory(data);
		if (end < 0)
			throw new InvalidDataException("The zip end of central directory was not found.");
		int count = BitConverter.ToUInt16(data, end + 10);
		int position = (int)BitConverter.ToUInt32(data, end + 16);
		for (int i = 0; i < count; i++)
		{
			if (BitConverter.ToUInt32(data, position) != CentralHeaderSignature)
				throw new InvalidDataException("Broken zip central directory.");
			ushort method = BitConverter.ToUInt16(data, position + 10);
			int compressedSize = (int)BitConverter.ToUInt32(data, position + 20);
			int size = (int)BitConverter.ToUInt32(data, position + 24);
			int nameLength = BitConverter.ToUInt16(data, position + 28);
			int extraLength = BitConverter.ToUInt16(data, position + 30);
			int commentLength = BitConverter.ToUInt16(data, position + 32);
			int localOffset = (int)BitConverter.ToUInt32(data, position + 42);
			// Package part names are ASCII, which UTF-8 reads the same whether or not the
			// entry has the UTF-8 name flag.
			string name = Encoding.UTF8.GetString(data, position + 46, nameLength);
			position += 46 + nameLength + extraLength + commentLength;

			if (BitConverter.ToUInt32(data, localOffset) != LocalHeaderSignature)
				throw new InvalidDataException("Broken zip local header.");
			int dataStart = localOffset + 30 + BitConverter.ToUInt16(data, localOffset + 26) + BitConverter.ToUInt16(data, localOffset + 28);
			MemoryStream content = new MemoryStream(size > 0 ? size : 0);
			if (method == MethodStored)
			{
				content.Write(data, dataStart, compressedSize);
			}
			else if (method == MethodDeflated)
			{
				using (DeflateStream inflater = new DeflateStream(new MemoryStream(data, dataStart, compressedSize), CompressionMode.Decompress))
				{
					inflater.CopyTo(content);
				}
			}
			else
			{
				throw new InvalidDataException("Unsupported zip compression method " + method + ".");
			}
			content.Position = 0;
			PackageEntry entry = new PackageEntry(name, content);
			entry.Stored = method == MethodStored;
			entries.Add(entry);
		}
	}

	// The end record is 22 bytes plus a comment of at most 65535 bytes, so it is searched
	// backwards from the end.
	private static int FindEndOfDirectory(byte[] data)
	{
		int last = Math.Max(0, data.Length - 22 - 65535);
		for (int i = data.Length - 22; i >= last; i--)
		{
			if (BitConverter.ToUInt32(data, i) == EndOfDirectorySignature)
				return i;
		}
		return -1;
	}

	private static byte[] Deflate(Stream source)
	{
		MemoryStream output = new MemoryStream();
		using (DeflateStream deflater = new DeflateStream(output, CompressionMode.Compress, true))
		{
			source.CopyTo(deflater);
		}
		source.Position = 0;
		return output.ToArray();
	}

	private static ushort DosTime(DateTime time)
	{
		return (ushort)((time.Hour << 11) | (time.Minute << 5) | (time.Second / 2));
	}

	private static ushort DosDate(DateTime time)
	{
		return (ushort)(((time.Year - 1980) << 9) | (time.Month << 5) | time.Day);
	}
}

/// <summary>
/// One entry of a PackageArchive: its name within the archive and its uncompressed content.
/// </summary>
internal class PackageEntry
{
	private string name;
	private MemoryStream data;
	private bool stored;

	public PackageEntry(string name, MemoryStream data)
	{
		this.name = name;
		this.data = data;
	}

	public string Name
	{
		get { return name; }
	}

	public MemoryStream Data
	{
		get { return data; }
	}

	/// <summary>
	/// True writes the entry without compression.
	/// </summary>
	public bool Stored
	{
		get { return stored; }
		set { stored = value; }
	}
}

/// <summary>
/// Writes into the content of an archive entry; closing the writer on top of it leaves the
/// entry's content open, so the archive can still save it.
/// </summary>
internal class PackageEntryStream : Stream
{
	private Stream inner;

	public PackageEntryStream(Stream inner)
	{
		this.inner = inner;
	}

	public override bool CanRead { get { return inner.CanRead; } }
	public override bool CanSeek { get { return inner.CanSeek; } }
	public override bool CanWrite { get { return inner.CanWrite; } }
	public override long Length { get { return inner.Length; } }

	public override long Position
	{
		get { return inner.Position; }
		set { inner.Position = value; }
	}

	public override void Flush()
	{
		inner.Flush();
	}

	public override int Read(byte[] buffer, int offset, int count)
	{
		return inner.Read(buffer, offset, count);
	}

	public override long Seek(long offset, SeekOrigin origin)
	{
		return inner.Seek(offset, origin);
	}

	public override void SetLength(long value)
	{
		inner.SetLength(value);
	}

	public override void Write(byte[] buffer, int offset, int count)
	{
		inner.Write(buffer, offset, count);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
			inner.Flush();
		base.Dispose(disposing);
	}
}
