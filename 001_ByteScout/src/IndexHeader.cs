using System;
using System.Text;

class IndexHeader
{
	public IndexHeader(byte[] data)
	{
		this.data = data;
		this.Parse();
	}

	public IndexHeader()
	{
		ByteBuffer2 bytes = new ByteBuffer2();
		bytes.AddRange(BitConverter.GetBytes(1u));
		string text = ResourceStrings.DecodeString(string.Empty, 57731);
		int num = Encoding.Unicode.GetByteCount(text);
		bytes.AddRange(BitConverter.GetBytes((uint)num));
		bytes.AddRange(Encoding.Unicode.GetBytes(text));
		if (num % 4 == 2)
		{
			bytes.AddRange(BitConverter.GetBytes((ushort)0));
		}
		bytes.InsertRange(0, BitConverter.GetBytes((uint)(bytes.Length + 4)));
		text = ResourceStrings.DecodeString(string.Empty, 58504);
		num = Encoding.Unicode.GetByteCount(text);
		bytes.AddRange(BitConverter.GetBytes((uint)num));
		bytes.AddRange(Encoding.Unicode.GetBytes(text));
		if (num % 4 == 2)
		{
			bytes.AddRange(BitConverter.GetBytes((ushort)0));
		}
		bytes.AddRange(BitConverter.GetBytes(1u));
		bytes.AddRange(BitConverter.GetBytes(1u));
		bytes.AddRange(BitConverter.GetBytes(1u));
		bytes.AddRange(BitConverter.GetBytes(0u));
		bytes.AddRange(BitConverter.GetBytes(0u));
		bytes.AddRange(BitConverter.GetBytes(0u));
		this.endOffset = (uint)bytes.Length;
		this.data = bytes.ToArray();
	}

	private void Parse()
	{
		int i = 8;
		uint num = BitConverter.ToUInt32(this.data, i);
		this.name = Encoding.Unicode.GetString(this.data, i + 4, (int)num);
		i += 4 + (int)num + (int)(num % 4u);
		num = BitConverter.ToUInt32(this.data, i);
		this.label = Encoding.Unicode.GetString(this.data, i + 4, (int)num);
		i += 4 + (int)num + (int)(num % 4u);
		this.primaryRef = new WordPair(this.data, i);
		this.secondaryRef = new WordPair(this.data, i + 4);
		this.tertiaryRef = new WordPair(this.data, i + 8);
		this.endOffset = (uint)(i + 12);
	}

	public uint Major
	{
		get
		{
			return BitConverter.ToUInt32(this.data, 0);
		}
	}

	public uint Minor
	{
		get
		{
			return BitConverter.ToUInt32(this.data, 4);
		}
	}

	public string Name
	{
		get
		{
			return this.name;
		}
	}

	public string Label
	{
		get
		{
			return this.label;
		}
	}

	public WordPair PrimaryRef
	{
		get
		{
			return this.primaryRef;
		}
	}

	public WordPair SecondaryRef
	{
		get
		{
			return this.secondaryRef;
		}
	}

	public WordPair TertiaryRef
	{
		get
		{
			return this.tertiaryRef;
		}
	}

	public uint EndOffset
	{
		get
		{
			return this.endOffset;
		}
	}

	public byte[] ToBytes()
	{
		byte[] array = new byte[this.endOffset];
		Array.Copy(this.data, 0, array, 0, (int)this.endOffset);
		return array;
	}

	private byte[] data;

	private string name;

	private string label;

	private WordPair primaryRef;

	private WordPair secondaryRef;

	private WordPair tertiaryRef;

	private uint endOffset;
}
