/*
 * Reads a font program from a ByteScanner and pulls out its title, size, bounding box,
 * code-to-name encoding and a per-glyph width table. The constructor runs three stages in a fixed
 * order. First it finds the encrypted section from the end of the buffer. Then it searches the
 * clear text before that section. Last, it decrypts the section and walks its glyph entries,
 * reading each width from the encrypted glyph programs. Subroutine offsets are collected on first
 * use and reused for later glyphs.
 */
using System; 
using System.Collections.Generic; 
using System.Drawing; 

class Type1FontParser
{
	internal string Title
	{
		get
		{
			return title;
		}
	}

	internal Rectangle Bounds
	{
		get
		{
			return bounds;
		}
	}

	internal int FontSize
	{
		get
		{
			return fontSize;
		}
	}

	internal string FallbackName
	{
		get
		{
			return fallbackName;
		}
	}

	/// <summary>
	/// Offset in the input buffer where encrypted data begins; ParseClearText searches only below
	/// this, so it must be set before them.
	/// </summary>
	private int encryptedStart;

	private int encryptedLength;

	private int fontSize;

	private string title = "";

	/// <summary>
	/// Left null when the encoding is given by name rather than as numbered entries; fallbackName
	/// holds that name instead.
	/// </summary>
	private List<KeyValuePair<ushort,string>> codeNames;

	private string fallbackName;

	/// <summary>
	/// Maps each glyph name to the width read from its program; a name whose program yields no
	/// width maps to 0.
	/// </summary>
	private Dictionary<string,int> nameIndex;

	/// <summary>
	/// Built lazily by ParseSubrs on the first subroutine call and shared by all later glyphs.
	/// </summary>
	private SubrEntry[] subrs;

	private Rectangle bounds = Rectangle.Empty;

	struct SubrEntry
	{
		public int Offset;
		public int Length;
		public SubrEntry(int offset, int length)
		{
			Offset = offset;
			Length = length;
		}
	}


	internal Type1FontParser(ByteScanner scanner)
	{
		Parse(scanner);
	}

	internal List<KeyValuePair<ushort,string>> GetCodeNames()
	{
		return codeNames;
	}

	internal Dictionary<string,int> GetNameIndex()
	{
		return nameIndex;
	}

	/// <summary>
	/// Expects at least one byte; an empty array fails on the index.
	/// </summary>
	internal static bool HasMarkerHeader(byte[] data)
	{
		byte first = data[0];
		if (first == '%') {
			return true;
		}

		return data[0] == 0x80;
	}

	private void Parse(ByteScanner scanner)
	{
		// Order matters: later stages read encryptedStart and encryptedLength set here.
		LocateEncryptedSection(scanner);
		ParseClearText(scanner);
		DecryptPrivate(scanner);
	}

	private void LocateEncryptedSection(ByteScanner scanner)
	{
		scanner.Cursor = scanner.Length;
		// Both markers are searched backwards from the end, so the last occurrence of each wins.
		encryptedLength = scanner.LastIndexOf(ResourceStrings.DecodeString("", 60746));
		encryptedStart = scanner.LastIndexOf(ResourceStrings.DecodeString("", 58989));
		if (encryptedLength > 0 && encryptedStart > 0) {
			encryptedStart += 7;
			// The length is the gap between the two markers minus a fixed 519 bytes.
			encryptedLength = encryptedLength - encryptedStart - 519;
		} else {
			throw new FontFormatException();
		}
	}

	private void ParseClearText(ByteScanner scanner)
	{
		ParseTitle(scanner);
		ParseFontSize(scanner);
		ParseBounds(scanner);
		ParseEncoding(scanner);
	}

	private void ParseTitle(ByteScanner scanner)
	{
		int index = scanner.IndexOfInRange(ResourceStrings.DecodeString("", 59330), 0, encryptedStart);
		// A match at offset 0 counts as not found, as in the other clear-text searches.
		if (index > 0) {
			scanner.Cursor = index + 9;
			scanner.SkipWhitespace();
			if (scanner.Peek() == 40) {
				var stringBuilder = new System.Text.StringBuilder();
				scanner.Cursor++;
				// Reading stops at ')', end of data (-1) or a zero byte; escapes are not handled.
				while (scanner.Peek() != ')' && scanner.Peek() != -1 && scanner.Peek() != 0) {
					stringBuilder.Append ((char)(scanner.ReadByte ())); 
				}

				title = stringBuilder.ToString();
			} else {
				title = ResourceStrings.DecodeString("", 59323);
			}

			return;
		}

		title = ResourceStrings.DecodeString("", 59323);
	}

	private void ParseFontSize(ByteScanner scanner)
	{
		int index = scanner.IndexOfInRange(ResourceStrings.DecodeString("", 63051), 0, encryptedStart);
		if (index <= 0) {
			return;
		}

		scanner.Cursor = index + 12;
		scanner.SkipWhitespace();
		scanner.ReadToken();
		bool parsed;
		float size = (float)scanner.Sink.ParseDouble(out parsed);
		// The value is truncated toward zero, so 12.9 becomes 12.
		fontSize = (int)size;
	}

	private void ParseBounds(ByteScanner scanner)
	{
		int index = scanner.IndexOfInRange(ResourceStrings.DecodeString("", 59145), 0, encryptedStart);
		if (index <= 0) {
			return;
		}

		scanner.Cursor = index + 9;
		scanner.SkipWhitespace();
		if (scanner.Peek() != '{' && scanner.Peek() != '[') {
			return;
		}

		scanner.Cursor++;
		scanner.ReadToken();
		bool parsed;
		int minX = (int)scanner.Sink.ParseDouble(out parsed);
		scanner.ReadToken();
		int minY = (int)scanner.Sink.ParseDouble(out parsed);
		scanner.ReadToken();
		int maxX = (int)scanner.Sink.ParseDouble(out parsed);
		scanner.ReadToken();
		int maxY = (int)scanner.Sink.ParseDouble(out parsed);
		// Rectangle takes x, y, width, height, so the third and fourth numbers are stored as Width
		// and Height exactly as read.
		bounds = new Rectangle(minX, minY, maxX, maxY);
	}

	private void ParseEncoding(ByteScanner scanner)
	{
		int index = scanner.IndexOfInRange(ResourceStrings.DecodeString("", 61882), 0, encryptedStart);
		if (index <= 0) {
			throw new FontFormatException();
		}

		scanner.Cursor = index + 9;
		scanner.SkipWhitespace();
		scanner.ReadToken();
		ByteSpanParser token = scanner.Sink;
		bool parsed;
		// A non-numeric first token means a named encoding: its text becomes fallbackName and
		// codeNames stays null.
		token.ParseInt(out parsed);
		if (!parsed) {
			fallbackName = token.ToString();
			return;
		}

		scanner.ReadToken();
		int mark = scanner.Cursor;
		scanner.ReadToken();
		// If the token after the count is already an entry start, the cursor rewinds so the loop
		// below sees it; otherwise tokens are skipped up to a closing token, and an empty token
		// throws.
		if (token.EqualsText(ResourceStrings.DecodeString("", 61452))) {
			scanner.Cursor = mark;
		} else {
			while (true) {
				scanner.ReadToken();
				if (token.EqualsText(ResourceStrings.DecodeString("", 61533))) {
					break;
				}

				if (token.EqualsText("")) {
					throw new FontFormatException();
				}
			}

			scanner.SkipWhitespace();
		}

		codeNames = new List<KeyValuePair<ushort,string>>();
		while (true) {
			scanner.ReadToken();
			if (token.EqualsText(ResourceStrings.DecodeString("", 59230))) {
				break;
			}

			// Tokens between entries are ignored; only an entry-start token begins a code/name
			// pair.
			if (!token.EqualsText(ResourceStrings.DecodeString("", 61452))) {
				continue;
			}

			scanner.SkipWhitespace();
			scanner.ReadToken();
			int code = token.ParseInt(out parsed);
			if (!parsed) {
				throw new FontFormatException();
			}

			scanner.SkipWhitespace();
			if (scanner.Peek() != '/') {
				throw new FontFormatException();
			}

			scanner.Cursor++;
			scanner.ReadToken();
			string value = token.ToString();
			scanner.SkipWhitespace();
			scanner.ReadToken();
			if (!token.EqualsText(ResourceStrings.DecodeString("", 58141))) {
				throw new FontFormatException();
			}

			scanner.SkipWhitespace();
			// The code is cast to ushort, so values above 65535 wrap; for example an entry with 65
			// and /A adds (65, "A").
			codeNames.Add(new KeyValuePair<ushort,string>((ushort)code, value));
		}
	}

	private void DecryptPrivate(ByteScanner scanner)
	{
		scanner.Cursor = encryptedStart;
		byte[] data = null;
		ushort key = 55665;
		// A leading 0x80 byte selects the binary form; anything else is read as hex text.
		if (scanner.Peek() != '\x80') {
			if (encryptedLength < 8) {
				throw new FontFormatException();
			}

			data = new byte[encryptedLength - 8];
			// The first four decrypted bytes only advance the key and are discarded.
			for (int k = 0; k < 4; k++) {
				Decrypt(ReadHexByte(scanner), ref key);
			}

			int count = 0;
			while (scanner.Cursor <= encryptedStart + encryptedLength) {
				byte value = ReadHexByte(scanner);
				// More hex pairs than the buffer holds is a format error.
				if (count >= data.Length) {
					throw new FontFormatException();
				}

				data[count] = Decrypt(value, ref key);
				count++;
			}
		} else {
			// Skips six bytes starting at the 0x80 byte; here the first four decrypted bytes are
			// kept in data.
			scanner.Cursor += 6;
			if (encryptedLength < 6) {
				throw new FontFormatException();
			}

			data = new byte[encryptedLength - 6];
			int j = 0;
			while (j < data.Length) {
				data[j] = Decrypt(scanner.ReadByte(), ref key);
				j++;
			}
		}

		if (!ParseCharStrings(data)) {
			throw new FontFormatException();
		}
	}

	private bool ParseCharStrings(byte[] data)
	{
		var scanner = new ByteScanner(data);
		if (!SeekCharStrings(scanner)) {
			return false;
		}

		nameIndex = new Dictionary<string,int>();
		while (true) {
			// The list ends at the first entry not starting with '/'; the result then depends on
			// whether that token matches the closing text.
			if (scanner.Peek() != '/') {
				scanner.ReadToken();
				return scanner.Sink.EqualsText(ResourceStrings.DecodeString("", 62805));
			}

			scanner.Cursor++;
			scanner.ReadToken();
			string name = scanner.Sink.ToString();
			scanner.ReadToken();
			bool parsed;
			int length = scanner.Sink.ParseInt(out parsed);
			if (!parsed) {
				return false;
			}

			scanner.ReadToken();
			if (!scanner.Sink.EqualsText(ResourceStrings.DecodeString("", 61000)) && !scanner.Sink.EqualsText(ResourceStrings.DecodeString("", 60614))) {
				return false;
			}

			// Skips the single separator byte before the glyph's binary program.
			scanner.Cursor++;
			int width = 0;
			// The returned flag is ignored, so a program without an end opcode leaves width at 0.
			ReadCharStringWidth(scanner, length, ref width);
			// A duplicate glyph name makes Dictionary.Add throw.
			nameIndex.Add(name, width);
			scanner.SkipWhitespace();
			scanner.ReadToken();
			if (!scanner.Sink.EqualsText(ResourceStrings.DecodeString("", 62137)) && !scanner.Sink.EqualsText(ResourceStrings.DecodeString("", 60234))) {
				return false;
			}

			scanner.SkipWhitespace();
		}
	}

	/// <summary>
	/// Decrypts a glyph program with its own key seed, keeping the last number decoded. On opcode
	/// 13 that number is the result. On opcode 10 it is used as a subroutine index, and a width
	/// found inside the subroutine is returned. Because the key is local, the recursive call does
	/// not disturb this program's decryption.
	/// </summary>
	private bool ReadCharStringWidth(ByteScanner scanner, int length, ref int value)
	{
		ushort key = 4330;
		for (int i = 0; i < 4; i++) {
			Decrypt(scanner.ReadByte(), ref key);
		}

		int number = 0;
		for (int k = 4; k < length; k++) {
			byte code = Decrypt(scanner.ReadByte(), ref key);
			if (code >= 32) {
				// DecodeNumber advances k for extra operand bytes, so k keeps counting bytes
				// consumed from this program.
				number = DecodeNumber(code, ref key, scanner, ref k);
			} else if (code == 10) {
				// ParseSubrs moves the cursor to the start of the buffer, so the position is saved
				// and restored afterwards.
				int position = scanner.Cursor;
				if (subrs == null) {
					ParseSubrs(scanner);
				}

				if (number < 0 || number >= subrs.Length) {
					throw new FontFormatException();
				}

				SubrEntry subr = subrs[number];
				scanner.Cursor = subr.Offset;
				if (ReadCharStringWidth(scanner, subr.Length, ref number)) {
					value = number;
					scanner.Cursor = position;
					// Skips the rest of this program so the caller's cursor lands after it.
					scanner.Cursor += length - k;
					return true;
				}

				scanner.Cursor = position;
			} else if (code == 13) {
				scanner.Cursor += length - k;
				value = number;
				return true;
			}
		}

		return false;
	}

	private bool SeekCharStrings(ByteScanner scanner)
	{
		scanner.Cursor = 0;
		// Searches the decrypted buffer from its start, then skips tokens up to a closing token;
		// an empty token means end of data and gives false.
		int index = scanner.IndexOfFromCursor(ResourceStrings.DecodeString("", 58393));
		if (index <= 0) {
			return false;
		}

		scanner.Cursor = index + 12;
		while (true) {
			scanner.ReadToken();
			if (scanner.Sink.EqualsText(ResourceStrings.DecodeString("", 62893))) {
				break;
			}

			if (scanner.Sink.EqualsText("")) {
				return false;
			}
		}

		scanner.SkipWhitespace();
		return true;
	}

	private int DecodeNumber(byte code, ref ushort key, ByteScanner scanner, ref int position)
	{
		int number;
		// One-byte form: 139 gives 0 and 32 gives -107.
		if (code >= ' ' && code <= 246) {
			number = code - 139;
		} else if (code >= 247 && code <= 250) {
			// Two-byte positive form: code 247 with next byte 0 gives 108, code 250 with 255 gives
			// 1131.
			number = (code - 247) * 256 + 108 + Decrypt(scanner.ReadByte(), ref key);
			position = position + 1;
		} else if (code >= 251 && code <= 254) {
			// Negative mirror: code 251 with 0 gives -108.
			number = -(code - 251) * 256 - 108 - Decrypt(scanner.ReadByte(), ref key);
			position = position + 1;
		} else {
			// Code 255: the next four decrypted bytes form a big-endian 32-bit integer.
			number = (Decrypt(scanner.ReadByte(), ref key) & 255) << 24;
			number |= (Decrypt(scanner.ReadByte(), ref key) & 255) << 16;
			number |= (Decrypt(scanner.ReadByte(), ref key) & 255) << 8;
			number |= Decrypt(scanner.ReadByte(), ref key) & 255;
			position = position + 4;
		}

		return number;
	}

	private byte ReadHexByte(ByteScanner scanner)
	{
		// Whitespace is skipped before each digit, so a pair may be split across lines.
		while (ByteScanner.IsWhitespace(scanner.Peek())) {
			scanner.Cursor++;
		}

		byte high = (byte)scanner.ReadByte();
		if (!IsHexDigit(high)) {
			throw new FontFormatException();
		}

		while (ByteScanner.IsWhitespace(scanner.Peek())) {
			scanner.Cursor++;
		}

		byte low = (byte)scanner.ReadByte();
		if (!IsHexDigit(low)) {
			throw new FontFormatException();
		}

		high = HexValue(high);
		low = HexValue(low);
		// For example '4' and 'F' give 4*16+15 = 79.
		return (byte)(high * 16 + low);
	}

	private byte Decrypt(int cipher, ref ushort key)
	{
		// The shift binds tighter than XOR, so the cipher byte is XORed with the key's high byte.
		var plain = (ushort)(cipher ^ key >> 8);
		// The key advances from the cipher byte, not the plain one, and the product is truncated
		// to 16 bits.
		key = (ushort)(((cipher + key) * 52845) + 22719);
		return (byte)plain;
	}

	private byte HexValue(byte digit)
	{
		if (digit >= '0' && digit <= '9') {
			return (byte)(digit - 48);
		}

		if (digit >= 'a' && digit <= 'f') {
			return (byte)(digit - 97 + 10);
		}

		if (digit >= 'A' && digit <= 'F') {
			return (byte)(digit - 65 + 10);
		}

		// Non-hex input gives 0; callers check IsHexDigit first.
		return 0;
	}

	private bool IsHexDigit(byte digit)
	{
		if (digit >= '0' && digit <= '9') {
			return true;
		}

		if (digit >= 'a' && digit <= 'f') {
			return true;
		}

		if (digit >= 'A' && digit <= 'F') {
			return true;
		}

		return false;
	}

	private void ParseSubrs(ByteScanner scanner)
	{
		scanner.Cursor = 0;
		// The position after the marker search is used without checking for a miss.
		int index = scanner.IndexOfFromCursor(ResourceStrings.DecodeString("", 59143));
		scanner.Cursor = index + 6;
		scanner.SkipWhitespace();
		ByteSpanParser token = scanner.Sink;
		scanner.ReadToken();
		bool parsed;
		int count = token.ParseInt(out parsed);
		// The count is capped by the buffer length as a sanity bound.
		if (!parsed || count < 0 || count > scanner.Length) {
			throw new FontFormatException();
		}

		scanner.ReadToken();
		if (token.EqualsText(ResourceStrings.DecodeString("", 60207))) {
			scanner.SkipWhitespace();
			subrs = new SubrEntry[count];
			for (int i = 0; i < count; i++) {
				scanner.ReadToken();
				if (!token.EqualsText(ResourceStrings.DecodeString("", 58459))) {
					throw new FontFormatException();
				}

				scanner.ReadToken();
				int number = token.ParseInt(out parsed);
				// Entries must appear in order: the i-th entry's index must equal i.
				if (!parsed || number != i) {
					throw new FontFormatException();
				}

				scanner.SkipWhitespace();
				scanner.ReadToken();
				int length = token.ParseInt(out parsed);
				if (!parsed) {
					throw new FontFormatException();
				}

				scanner.SkipWhitespace();
				scanner.ReadToken();
				scanner.SkipWhitespace();
				// Only offset and length are recorded; the bytes are decrypted later when a glyph
				// calls the subroutine.
				subrs[i] = new SubrEntry(scanner.Cursor, length);
				scanner.Cursor += length;
				scanner.ReadToken();
				scanner.SkipWhitespace();
			}

			return;
		}

		throw new FontFormatException();
	}
}
