using System;
using System.Text;

class ArchiveIndex : SectorChainStream
{
	public ArchiveIndex(global::System.IO.Stream stream, ISectorChain chain, global::System.UInt32 startSector, global::System.UInt32 length) : base(stream, chain, startSector, length)
	{
		this.header = new IndexHeader(this.data);
		global::System.Int32 endOffset = (global::System.Int32)this.header.EndOffset;
		this.version = new VersionTag(this.data, endOffset);
		global::System.UInt32 num = global::System.BitConverter.ToUInt32(this.data, endOffset + 4);
		this.rootName = global::System.Text.Encoding.UTF8.GetString(this.data, endOffset + 8, (global::System.Int32)num);
	}

	public ArchiveIndex()
	{
		ByteBuffer2 bytes = new ByteBuffer2();
		this.header = new IndexHeader();
		this.version = new VersionTag();
		bytes.AddRange(this.header.ToBytes());
		bytes.AddRange(this.version.CopyBytes());
		this.data = bytes.ToArray();
	}

	public IndexHeader Header
	{
		get
		{
			return this.header;
		}
	}

	public VersionTag Version
	{
		get
		{
			return this.version;
		}
	}

	public string RootName
	{
		get
		{
			return this.rootName;
		}
	}

	private IndexHeader header;

	private VersionTag version;

	private string rootName;
}
