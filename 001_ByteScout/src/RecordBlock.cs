using System;

class RecordBlock
{
	public RecordBlock(global::System.Byte[] data, global::System.Int32 offset, Level3 level)
	{
		this.data = data;
		this.offset = offset;
		this.level = level;
	}

	public RecordBlock(Level3 level)
	{
		this.level = level;
		global::System.Int32 num = ((level != Level3.RsaFull) ? 72 : 60);
		this.data = new global::System.Byte[num];
		this.offset = 0;
	}

	internal global::System.Byte[] Data
	{
		get
		{
			return this.data;
		}
	}

	internal global::System.Int32 Offset
	{
		get
		{
			return this.offset;
		}
	}

	public global::System.UInt32 Tag
	{
		get
		{
			return global::System.BitConverter.ToUInt32(this.data, this.offset);
		}
		set
		{
			global::System.BitConverter.GetBytes((global::System.UInt16)value).CopyTo(this.data, this.offset);
		}
	}

	public global::System.Byte[] Salt
	{
		get
		{
			global::System.Byte[] array = new global::System.Byte[16];
			global::System.Buffer.BlockCopy(this.data, this.offset + 4, array, 0, 16);
			return array;
		}
		set
		{
			global::System.Buffer.BlockCopy(value, 0, this.data, this.offset + 4, 16);
		}
	}

	public global::System.Byte[] Nonce
	{
		get
		{
			global::System.Byte[] array = new global::System.Byte[16];
			global::System.Buffer.BlockCopy(this.data, this.offset + 20, array, 0, 16);
			return array;
		}
		set
		{
			global::System.Buffer.BlockCopy(value, 0, this.data, this.offset + 20, 16);
		}
	}

	public global::System.UInt32 Timestamp
	{
		get
		{
			return global::System.BitConverter.ToUInt32(this.data, this.offset + 36);
		}
		set
		{
			global::System.BitConverter.GetBytes(value).CopyTo(this.data, this.offset + 36);
		}
	}

	public global::System.Byte[] Payload
	{
		get
		{
			int num;
			if (this.level == Level3.RsaFull)
			{
				num = 20;
			}
			else
			{
				num = 32;
			}
			int num2 = num;
			global::System.Byte[] array = new global::System.Byte[num2];
			global::System.Buffer.BlockCopy(this.data, this.offset + 40, array, 0, num2);
			return array;
		}
		set
		{
			int num;
			if (this.level == Level3.RsaFull)
			{
				num = 20;
			}
			else
			{
				num = 32;
			}
			int num2 = num;
			global::System.Buffer.BlockCopy(value, 0, this.data, this.offset + 40, num2);
		}
	}

	public global::System.Int32 Count
	{
		get
		{
			return this.count;
		}
		set
		{
			this.count = value;
		}
	}

	public global::System.UInt32 MaxEntries
	{
		get
		{
			return this.maxEntries;
		}
		set
		{
			this.maxEntries = value;
		}
	}

	private global::System.Byte[] data;

	private global::System.Int32 offset;

	private Level3 level;

	internal global::System.Byte[] Scratch;

	private global::System.Int32 count;

	private global::System.UInt32 maxEntries = 50000u;
}
