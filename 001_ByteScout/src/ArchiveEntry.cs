using System;
using System.Security.Cryptography;

class ArchiveEntry
{
	public ArchiveEntry(global::System.Byte[] data, global::System.Int32 offset)
	{
		this.data = data;
		this.offset = offset;
		this.id = new ResourceFlags(global::System.BitConverter.ToUInt32(data, offset));
	}

	public ArchiveEntry(global::System.String name)
	{
		byte[] bytes = global::System.Text.Encoding.Unicode.GetBytes(name + ResourceStrings.DecodeString(global::System.String.Empty, 62927));
		this.data = new global::System.Byte[32 + bytes.Length];
		global::System.Buffer.BlockCopy(bytes, 0, this.data, 32, bytes.Length);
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

	public ResourceFlags Id
	{
		get
		{
			return this.id;
		}
		set
		{
			this.id = value;
			global::System.BitConverter.GetBytes(value.Value).CopyTo(this.data, this.offset);
		}
	}

	public Tag2 Kind
	{
		get
		{
			return (Tag2)global::System.BitConverter.ToInt32(this.data, this.offset + 8);
		}
		set
		{
			global::System.BitConverter.GetBytes((global::System.Int32)value).CopyTo(this.data, this.offset + 8);
		}
	}

	public Flag2Set State
	{
		get
		{
			return (Flag2Set)global::System.BitConverter.ToInt32(this.data, this.offset + 12);
		}
		set
		{
			global::System.BitConverter.GetBytes((global::System.Int32)value).CopyTo(this.data, this.offset + 12);
		}
	}

	public global::System.Int32 Slot
	{
		get
		{
			return this.slot;
		}
		set
		{
			this.slot = value;
		}
	}

	public global::System.UInt32 Length
	{
		get
		{
			return global::System.BitConverter.ToUInt32(this.data, this.offset + 16);
		}
		set
		{
			global::System.BitConverter.GetBytes(value).CopyTo(this.data, this.offset + 16);
		}
	}

	public Level3 Block
	{
		get
		{
			uint num = global::System.BitConverter.ToUInt32(this.data, this.offset + 20);
			uint num2 = num;
			switch (num2)
			{
			case 1u:
				return Level3.RsaFull;
			default:
				if (num2 == 24u)
				{
					return Level3.RsaAes;
				}
				break;
			}
			return Level3.Standard;
		}
		set
		{
			global::System.BitConverter.GetBytes((uint)value).CopyTo(this.data, this.offset + 20);
		}
	}

	public global::System.String Name
	{
		get
		{
			global::System.Int32 num = this.offset + 32;
			global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder();
			global::System.Char[] chars = global::System.Text.Encoding.Unicode.GetChars(this.data, num, 2);
			global::System.Int32 num2 = 2;
			while (chars[0] != '\0' && num + num2 < this.data.Length - 1)
			{
				stringBuilder.Append(chars[0]);
				chars = global::System.Text.Encoding.Unicode.GetChars(this.data, num + num2, 2);
				num2 += 2;
			}
			return stringBuilder.ToString();
		}
	}

	private global::System.Byte[] data;

	private global::System.Int32 offset;

	private ResourceFlags id;

	private global::System.Int32 slot;

	internal global::System.Byte[] Scratch;

	internal global::System.Security.Cryptography.CipherMode Mode = CipherMode.CBC;
}
