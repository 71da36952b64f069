/*
 * Decodes and encodes a path stored in a string value record, whose first unit selects the form.
 * Kind 1 is a sequence of control codes and characters, kind 2 is plain text after that unit, and
 * any other kind is plain text including that unit. DisplayName rebuilds the path as text, and
 * ResolveRelativeName rebuilds it against a base directory. EncodePath turns a file-system path
 * into the coded form and passes it to StringCodec.EncodeWordString.
 */
using System;
using System.IO;
using System.Text;

internal class EncodedPathName : ValueRecord2
{
	public EncodedPathName(byte[] bytes, uint off) : base(bytes, off)
	{
	}

	public EncodedPathName(byte[] bytes, uint off, bool wc) : base(bytes, off, wc)
	{
	}

	public EncodedPathName(byte[] bytes, uint off, ushort cch) : base(bytes, off, cch)
	{
	}

	public string DisplayName
	{
		get
		{
			StringBuilder stringBuilder = new StringBuilder();
			// start skips the kind unit, which is two bytes for wide strings and one byte
			// otherwise.
			uint start = this.IsWide ? this.offset + this.DataOffset + 2U : this.offset + this.DataOffset + 1U;
			ushort kind = this.IsWide ? BitConverter.ToUInt16(this.data, (int)(this.offset + this.DataOffset)) : this.data[(int)(this.offset + this.DataOffset)];
			switch (kind)
			{
			case 1:
			{
				bool flag2 = false;
				bool flag3 = false;
				// Covers each unit after the kind unit. Codes 1 and 5 only change how the next
				// character is handled, and codes 2 and 3 become backslashes.
				for (int i = 0; i < (this.IsWide ? (this.ByteLength - 2U) / 2U : this.ByteLength - 1U); i++)
				{
					int code = this.IsWide ? BitConverter.ToUInt16(this.data, (int)(start + i * 2)) : this.data[start + i];
					switch (code)
					{
					case 1:
						flag2 = true;
						break;
					case 2:
					case 3:
						stringBuilder.Append('\\');
						break;
					case 4:
						stringBuilder.Append(ResourceStrings.DecodeString("", 63117));
						break;
					case 5:
						flag3 = true;
						break;
					default:
					{
						string text;
						if (this.IsWide)
						{
							text = SpreadsheetConversions.CodePointToString(code);
						}
						else
						{
							byte[] array = new byte[]
							{
								(byte)code
							};
							text = Encoding.Default.GetString(array, 0, array.Length);
						}
						// After a code 1, the next character is written followed by "!" unless it
						// matches one particular string. After a code 5, the next character is
						// dropped.
						if (flag2)
						{
							if (text == ResourceStrings.DecodeString("", 59768))
							{
								stringBuilder.Append(ResourceStrings.DecodeString("", 57849));
							}
							else
							{
								stringBuilder.Append(text + "!");
							}
							flag2 = false;
						}
						else if (flag3)
						{
							flag3 = false;
						}
						else
						{
							stringBuilder.Append(text);
						}
						break;
					}
					}
				}
				break;
			}
			case 2:
				if (this.IsWide)
				{
					stringBuilder.Append(Encoding.Unicode.GetString(this.data, (int)start, (int)this.ByteLength - 2));
				}
				else
				{
					stringBuilder.Append(Encoding.Default.GetString(this.data, (int)start, (int)this.ByteLength - 1));
				}
				break;
			// Decoding starts at DataOffset itself, so the kind unit becomes part of the text.
			default:
				if (this.IsWide)
				{
					stringBuilder.Append(Encoding.Unicode.GetString(this.data, (int)(this.offset + this.DataOffset), (int)this.ByteLength));
				}
				else
				{
					stringBuilder.Append(Encoding.Default.GetString(this.data, (int)(this.offset + this.DataOffset), (int)this.ByteLength));
				}
				break;
			}
			return stringBuilder.ToString();
		}
	}

	/// <summary>
	/// Walks the same codes as DisplayName but anchors the result at basePath. Codes 2 and 3 append
	/// basePath and a separator. Code 4 replaces the result with the parent of what has been built,
	/// or of basePath when nothing has. A plain character that arrives while the builder is empty
	/// is prefixed with basePath and a separator.
	/// </summary>
	public string ResolveRelativeName(string basePath)
	{
		StringBuilder stringBuilder = new StringBuilder();
		uint start = this.IsWide ? this.offset + this.DataOffset + 2U : this.offset + this.DataOffset + 1U;
		ushort kind = this.IsWide ? BitConverter.ToUInt16(this.data, (int)(this.offset + this.DataOffset)) : this.data[(int)(this.offset + this.DataOffset)];
		switch (kind)
		{
		case 1:
		{
			bool flag2 = false;
			bool flag3 = false;
			for (int i = 0; i < (this.IsWide ? (this.ByteLength - 2U) / 2U : this.ByteLength - 1U); i++)
			{
				int code = this.IsWide ? BitConverter.ToUInt16(this.data, (int)(start + i * 2)) : this.data[start + i];
				switch (code)
				{
				case 1:
					flag2 = true;
					break;
				case 2:
				case 3:
					stringBuilder.Append(basePath + ResourceStrings.DecodeString("", 59418));
					break;
				case 4:
					if (stringBuilder.Length > 0)
					{
						// DirectoryInfo.FullName resolves the ".." into an absolute parent path,
						// and the fresh builder discards the previous text.
						stringBuilder = new StringBuilder(new DirectoryInfo(Path.Combine(stringBuilder.ToString(), "..")).FullName + ResourceStrings.DecodeString("", 59418));
					}
					else
					{
						stringBuilder.Append(new DirectoryInfo(Path.Combine(basePath, "..")).FullName + ResourceStrings.DecodeString("", 59418));
					}
					break;
				case 5:
					flag3 = true;
					break;
				default:
				{
					string text;
					if (this.IsWide)
					{
						text = SpreadsheetConversions.CodePointToString(code);
					}
					else
					{
						byte[] array = new byte[]
						{
							(byte)code
						};
						text = Encoding.Default.GetString(array, 0, array.Length);
					}
					if (flag2)
					{
						if (text == ResourceStrings.DecodeString("", 63501))
						{
							stringBuilder.Append(ResourceStrings.DecodeString("", 57911));
						}
						else
						{
							stringBuilder.Append(text + "!");
						}
						flag2 = false;
					}
					else if (flag3)
					{
						flag3 = false;
					}
					else if (stringBuilder.Length > 0)
					{
						stringBuilder.Append(text);
					}
					else
					{
						stringBuilder.Append(basePath + ResourceStrings.DecodeString("", 59418) + text);
					}
					break;
				}
				}
			}
			break;
		}
		case 2:
			if (this.IsWide)
			{
				stringBuilder.Append(Encoding.Unicode.GetString(this.data, (int)start, (int)this.ByteLength - 2));
			}
			else
			{
				stringBuilder.Append(Encoding.Default.GetString(this.data, (int)start, (int)this.ByteLength - 1));
			}
			break;
		default:
			if (this.IsWide)
			{
				stringBuilder.Append(Encoding.Unicode.GetString(this.data, (int)(this.offset + this.DataOffset), (int)this.ByteLength));
			}
			else
			{
				stringBuilder.Append(Encoding.Default.GetString(this.data, (int)(this.offset + this.DataOffset), (int)this.ByteLength));
			}
			break;
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// The output always starts with code 1. "X:\…" adds code 1 and the drive letter; "\\server\…"
	/// adds code 1 and the server name; a leading "\" or "/" adds code 2. Each later separator
	/// becomes code 3. For example, "\\srv\a\b.xls" gives 1, 1, "srv", 3, "a", 3, "b.xls", where
	/// the backslash right after the server yields an empty segment plus code 3.
	/// </summary>
	public static byte[] EncodePath(string str)
	{
		StringBuilder stringBuilder = new StringBuilder();
		int start = 0;
		stringBuilder.Append('\u0001');
		// An empty string throws here. So do "C" and "\" (str[1] is read) and "C:" (str[2] is
		// read).
		if (char.IsLetter(str[0]) && str[1] == ':' && str[2] == '\\')
		{
			stringBuilder.Append('\u0001');
			stringBuilder.Append(str[0]);
			start = 3;
		}
		else if (str[0] == '\\' && str[1] == '\\')
		{
			stringBuilder.Append('\u0001');
			// A UNC path with no backslash after the server name makes IndexOf return -1, and
			// Substring then throws.
			start = str.IndexOf('\\', 2);
			stringBuilder.Append(str.Substring(2, start - 2));
		}
		else if (str[0] == '\\' || str[0] == '/')
		{
			stringBuilder.Append('\u0002');
			start = 1;
		}
		int num = str.IndexOf('\\', start);
		while (num != -1)
		{
			stringBuilder.Append(str.Substring(start, num - start));
			stringBuilder.Append('\u0003');
			start = num + 1;
			num = str.IndexOf('\\', start);
		}
		// Forward slashes are searched only after the last backslash. In "a/b\c" the "/" therefore
		// stays in the text.
		num = str.IndexOf('/', start);
		while (num != -1)
		{
			stringBuilder.Append(str.Substring(start, num - start));
			stringBuilder.Append('\u0003');
			start = num + 1;
			num = str.IndexOf('/', start);
		}
		stringBuilder.Append(str.Substring(start));
		return StringCodec.EncodeWordString(stringBuilder.ToString());
	}
}
