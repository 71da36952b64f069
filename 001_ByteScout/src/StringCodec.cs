/*
 * Converts between strings and the length-prefixed byte layouts that the records use. Encoders
 * write a one- or two-byte length and usually an option byte whose bit 1 marks UTF-16 characters.
 * The readers reverse this. A repeated packing step stores one byte per character when every
 * character's high byte is zero. Otherwise it keeps full UTF-16, and EncodeRichText reports that
 * choice through Symbol2.Marked.
 */
using System;
using System.Text;

internal class StringCodec
{
	/// <summary>
	/// Writes a 2-byte count, an option byte (0 packed, 1 UTF-16), then the characters: "AB"
	/// becomes 02 00 00 41 42.
	/// </summary>
	public static byte[] EncodeUShortPrefixed( string text ) {
		byte[] unicode = Encoding.Unicode.GetBytes( text );
		byte[] compressed = new byte[text.Length];
		bool isCompressed = true;
		// Packing stops at the first character above U+00FF. 'é' (U+00E9) still packs, but 'Ω'
		// (U+03A9) switches the whole string to UTF-16.
		for ( int i = 0; i < compressed.Length; i++ ) {
			if ( unicode[i * 2 + 1] != 0 ) {
				isCompressed = false;
				compressed = unicode;
				break;
			}
			compressed[i] = unicode[i * 2];
		}
		byte[] result = new byte[compressed.Length + 3];
		Array.Copy( BitConverter.GetBytes( (ushort)text.Length ), result, 2 );
		if ( isCompressed ) {
			result[2] = 0;
		} else {
			result[2] = 1;
		}
		Array.Copy( compressed, 0, result, 3, compressed.Length );
		return result;
	}

	/// <summary>
	/// The one-byte length keeps only the low byte of Length, so 300 characters record 44. The
	/// option byte is always 1.
	/// </summary>
	public static byte[] EncodeByteLengthUnicode( string text ) {
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.Add( (byte)text.Length );
		buffer.Add( 1 );
		buffer.AddRange( Encoding.Unicode.GetBytes( text ) );
		return buffer.ToArray();
	}

	public static byte[] EncodeWordLengthUnicode( string text ) {
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange( BitConverter.GetBytes( (ushort)text.Length ) );
		buffer.Add( 1 );
		buffer.AddRange( Encoding.Unicode.GetBytes( text ) );
		return buffer.ToArray();
	}

	/// <summary>
	/// The option byte is 0 or 1, plus 8 when Data is present. That case adds a run count of
	/// Data.Length / 4 (12 bytes give 3) and appends Data after the characters.
	/// </summary>
	public static byte[] EncodeRichText( Symbol2 symbol ) {
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange( BitConverter.GetBytes( (ushort)symbol.Name.Length ) );
		byte[] unicode = Encoding.Unicode.GetBytes( symbol.Name );
		byte[] compressed = new byte[symbol.Name.Length];
		bool isCompressed = true;
		for ( int i = 0; i < compressed.Length; i++ ) {
			if ( unicode[i * 2 + 1] != 0 ) {
				isCompressed = false;
				compressed = unicode;
				break;
			}
			compressed[i] = unicode[i * 2];
		}
		// Marked is set as a side effect: true when the name had to stay UTF-16.
		symbol.Marked = !isCompressed;
		if ( symbol.Data != null && symbol.Data.Length != 0 ) {
			if ( isCompressed ) {
				buffer.Add( 8 );
			} else {
				buffer.Add( 9 );
			}
			buffer.AddRange( BitConverter.GetBytes( (ushort)( symbol.Data.Length / 4 ) ) );
			buffer.AddRange( compressed );
			buffer.AddRange( symbol.Data );
			return buffer.ToArray();
		}
		if ( isCompressed ) {
			buffer.Add( 0 );
		} else {
			buffer.Add( 1 );
		}
		buffer.AddRange( compressed );
		return buffer.ToArray();
	}

	/// <summary>
	/// Works like EncodeRichText but never packs. The option byte is 1, or 9 with the Data.Length /
	/// 4 count. The Data bytes are not appended; EncodeExtraData returns them separately.
	/// </summary>
	public static byte[] EncodeRichTextPlain( Symbol2 symbol ) {
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange( BitConverter.GetBytes( (ushort)symbol.Name.Length ) );
		if ( symbol.Data == null || symbol.Data.Length == 0 ) {
			buffer.Add( 1 );
			buffer.AddRange( Encoding.Unicode.GetBytes( symbol.Name ) );
		} else {
			buffer.Add( 9 );
			buffer.AddRange( BitConverter.GetBytes( (ushort)( symbol.Data.Length / 4 ) ) );
			buffer.AddRange( Encoding.Unicode.GetBytes( symbol.Name ) );
		}
		return buffer.ToArray();
	}

	/// <summary>
	/// Returns the bytes of Data, or nothing when Data is null or empty.
	/// </summary>
	public static byte[] EncodeExtraData( Symbol2 symbol ) {
		ByteBuffer2 buffer = new ByteBuffer2();
		if ( symbol.Data != null && symbol.Data.Length != 0 ) {
			buffer.AddRange( symbol.Data );
		}
		return buffer.ToArray();
	}

	/// <summary>
	/// Uses Encoding.Default, so the bytes depend on the machine's code page. The length byte
	/// counts characters, not bytes.
	/// </summary>
	public static byte[] EncodeDefaultBytes( string text ) {
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.Add( (byte)text.Length );
		Encoding encoding = Encoding.Default;
		buffer.AddRange( encoding.GetBytes( text ) );
		return buffer.ToArray();
	}

	/// <summary>
	/// Has no option byte: a count of 3 reads 6 UTF-16 bytes starting at position + 2.
	/// </summary>
	public static string ReadUnicodeString( byte[] data, int position ) {
		ushort count = BitConverter.ToUInt16( data, position );
		return Encoding.Unicode.GetString( data, position + 2, count * 2 );
	}

	/// <summary>
	/// Rejects text over 255 characters because the length must fit in one byte.
	/// </summary>
	public static byte[] EncodeShortString( string text ) {
		if ( text.Length > 255 ) {
			throw new Bytescout.Spreadsheet.SpreadsheetException( string.Format( StringTable.Text10, (byte)255) );
		}
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.Add( (byte)text.Length );
		buffer.AddRange( EncodeFlaggedString( text ) );
		return buffer.ToArray();
	}

	public static string ReadByteLengthString( byte[] data, int position ) {
		ushort count = data[position];
		return ReadFlaggedString( data, position + 1, count );
	}

	public static byte[] EncodeWordString( string text ) {
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange( BitConverter.GetBytes( (ushort)text.Length ) );
		buffer.AddRange( EncodeFlaggedString( text ) );
		return buffer.ToArray();
	}

	/// <summary>
	/// Reads a 2-byte count and a flagged string. One fixed value from ResourceStrings.DecodeString
	/// is returned as an empty string.
	/// </summary>
	public static string ReadDisplayString( byte[] data, int position ) {
		ushort count = BitConverter.ToUInt16( data, position );
		string text = ReadFlaggedString( data, position + 2, count );
		if ( text == ResourceStrings.DecodeString( "\uE3FF", 58161 ) ) {
			return string.Empty;
		}
		return text;
	}

	/// <summary>
	/// Gives the byte size of an EncodeWordString result: 2 count bytes, 1 option byte, and count
	/// or count*2 character bytes, so 5 UTF-16 characters take 13.
	/// </summary>
	public static int GetStringSize( byte[] data, int position ) {
		ushort count = BitConverter.ToUInt16( data, position );
		return GetFlaggedSize( data, position + 2, count ) + 2;
	}

	/// <summary>
	/// The option byte at position decides the width. Packed bytes get a zero high byte, so each
	/// maps to U+0000..U+00FF.
	/// </summary>
	public static string ReadFlaggedString( byte[] data, int position, ushort count ) {
		bool isWide = ( data[position] & 1 ) == 1;
		int byteCount = (int)( isWide ? count * 2u : count );
		if ( isWide ) {
			return Encoding.Unicode.GetString( data, position + 1, byteCount );
		}
		byte[] buffer = new byte[byteCount * 2];
		for ( int i = 0; i < byteCount; i++ ) {
			buffer[i * 2] = data[position + 1 + i];
			buffer[i * 2 + 1] = 0;
		}
		return Encoding.Unicode.GetString( buffer, 0, buffer.Length );
	}

	public static int GetFlaggedSize( byte[] data, int position, ushort count ) {
		if ( ( data[position] & 1 ) != 1 ) {
			return count + 1;
		}
		return count * 2 + 1;
	}

	public static byte[] EncodeFlaggedString( string text ) {
		byte[] unicode = Encoding.Unicode.GetBytes( text );
		byte[] compressed = new byte[text.Length];
		bool isCompressed = true;
		for ( int i = 0; i < compressed.Length; i++ ) {
			if ( unicode[i * 2 + 1] != 0 ) {
				isCompressed = false;
				compressed = unicode;
				break;
			}
			compressed[i] = unicode[i * 2];
		}
		ByteBuffer2 buffer = new ByteBuffer2();
		if ( isCompressed ) {
			buffer.Add( 0 );
		} else {
			buffer.Add( 1 );
		}
		buffer.AddRange( compressed );
		return buffer.ToArray();
	}

	/// <summary>
	/// Has no option byte: count bytes in Encoding.Default follow the length byte directly.
	/// </summary>
	public static string ReadShortString( byte[] data, int position ) {
		ushort count = data[position];
		return ReadAnsiString( data, position + 1, count );
	}

	public static string ReadWordString( byte[] data, int position ) {
		ushort count = BitConverter.ToUInt16( data, position );
		return ReadAnsiString( data, position + 2, count );
	}

	public static string ReadAnsiString( byte[] data, int position, ushort count ) {
		return Encoding.Default.GetString( data, position, count);
	}
}
