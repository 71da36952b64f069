/// <summary>
/// Holds small helpers and data types for a document-object layer. They convert bytes to text,
/// carry a string or a PdfObject, and define cache exceptions whose messages come from StringTable.
/// Record types read and write named entries in a PdfDictionary2, and FileRecord packs a whole
/// file's bytes, checksum, size and timestamps into a stream object. Filters copy chosen keys from
/// one dictionary into a new one. The decoders turn ASCII85 and hexadecimal text back into bytes,
/// and the copiers drain them into a MemoryStream.
/// </summary>
internal static class ByteConverter {
	public static string BytesToString(byte[] bytes) {
		char[] chars = new char[bytes.Length];
		// Each byte becomes the char with the same numeric code, so 0–255 map straight to
		// U+0000–U+00FF with no encoding step; an empty array gives an empty string.
		for (int i = 0; i < bytes.Length; i++) {
			chars[i] = (char)bytes[i];
		}
		return new string(chars);
	}
	public static char ByteToChar(byte value) {
		return (char)value;
	}
}
internal class TextHolder {
	private readonly string text;
	internal string Item {
		get {
			return text;
		}
	}
	internal TextHolder(string text) {
		this.text = text;
	}
}
internal class DataEventArgs : System.EventArgs {
	private readonly PdfObject payload;
	public PdfObject Payload {
		get {
			return payload;
		}
	}
	public DataEventArgs(PdfObject payload) {
		this.payload = payload;
	}
}
/// <summary>
/// Root of the cache error types, so callers can catch every variant below with one handler.
/// </summary>
internal class CacheException : System.Exception {
	public CacheException() {
	}
	public CacheException(string message) : base(message) {
	}
	public CacheException(string message, System.Exception innerException) : base(message, innerException) {
	}
}
/// <summary>
/// Each numbered subclass only fixes its message by passing a StringTable id to the base
/// constructor; none adds fields.
/// </summary>
internal class CacheErrorOne : CacheException {
	public CacheErrorOne() : base(StringTable.GetString(265657)) {
	}
}
internal class CacheErrorTwo : CacheException {
	public CacheErrorTwo() : base(StringTable.GetString(265678)) {
	}
}
internal class CacheErrorThree : CacheException {
	public CacheErrorThree() : base(StringTable.GetString(265476)) {
	}
}
internal class CacheErrorFour : CacheException {
	public CacheErrorFour() : base(StringTable.GetString(265543)) {
	}
}
internal class CacheErrorFive : CacheException {
	public CacheErrorFive() : base(StringTable.GetString(266908)) {
	}
}
internal class CacheErrorSix : CacheException {
	public CacheErrorSix() : base(StringTable.GetString(266985)) {
	}
}
internal class CacheErrorSeven : CacheException {
	public CacheErrorSeven() : base(StringTable.GetString(266955)) {
	}
}
internal class CacheErrorEight : CacheException {
	public CacheErrorEight() : base(StringTable.GetString(266784)) {
	}
}
internal class CacheErrorNine : CacheException {
	public CacheErrorNine() : base(StringTable.GetString(266761)) {
	}
}
internal class CacheErrorTen : CacheException {
	public CacheErrorTen() : base(StringTable.GetString(266873)) {
	}
}
internal class CacheErrorEleven : CacheException {
	public CacheErrorEleven() : base(StringTable.GetString(266822)) {
	}
}
internal class CacheErrorTwelve : CacheException {
	public CacheErrorTwelve() : base(StringTable.GetString(267172)) {
	}
}
internal class CacheErrorThirteen : CacheException {
	public CacheErrorThirteen() : base(StringTable.GetString(267159)) {
	}
}
internal class CacheErrorFourteen : CacheException {
	public CacheErrorFourteen() : base(StringTable.GetString(267263)) {
	}
}
internal class CacheErrorFifteen : CacheException {
	public CacheErrorFifteen() : base(StringTable.GetString(267207)) {
	}
}
/// <summary>
/// Carries the KeyChecker in use when the error was raised, so a handler can query which keys are
/// available.
/// </summary>
internal class CacheAccessException : CacheException {
	private readonly KeyChecker accessor;
	public KeyChecker Accessor {
		get {
			return accessor;
		}
	}
	internal CacheAccessException(KeyChecker accessor) : base(StringTable.GetString(267068)) {
		this.accessor = accessor;
	}
}
/// <summary>
/// Exposes only the key query of an EncryptionInfo, delegating each call unchanged.
/// </summary>
internal class KeyChecker {
	private readonly EncryptionInfo encryptionInfo;
	internal KeyChecker(EncryptionInfo encryptionInfo) {
		this.encryptionInfo = encryptionInfo;
	}
	public bool HasKey(string key) {
		return encryptionInfo.HasKey(key);
	}
}
/// <summary>
/// Every property reads or writes one entry of the wrapped dictionary, keyed by a StringTable
/// string, so the dictionary itself is the record's only state.
/// </summary>
internal class RecordBase {
	private readonly PdfDictionary2 values;
	public string Name {
		get {
			// The `as` cast means a missing entry and an entry of another type both give an empty
			// name.
			PdfString text = values[StringTable.GetString(267020)] as PdfString;
			if (text == null) {
				return "";
			}
			byte[] bytes = text.GetBytes();
			// Encoding.Default depends on the runtime and platform, so the same bytes can decode
			// to different text on different machines.
			return System.Text.Encoding.Default.GetString(bytes);
		}
		internal set {
			values.Set(StringTable.GetString(267022), new PdfString(System.Text.Encoding.Default.GetBytes(value), false));
		}
	}
	internal FillKind Category {
		get {
			// A missing or non-name entry reads as FillKind.Unspecified rather than throwing.
			PdfName name = values[StringTable.GetString(267016)] as PdfName;
			if (name == null) {
				return FillKind.Unspecified;
			}
			return PdfEnumMapper.StringToFillKind(name.GetValue());
		}
		set {
			values.Set(StringTable.GetString(267019), new PdfName(PdfEnumMapper.FillKindToString(value)));
		}
	}
	internal string Label {
		get {
			PdfString text = values[StringTable.GetString(267014)] as PdfString;
			if (text == null) {
				return "";
			}
			return text.GetText();
		}
		set {
			// Text with non-Latin characters goes to the PdfString string constructor; anything
			// else is stored as Encoding.Default bytes under the same key.
			if (TextHelpers.ContainsNonLatin(value)) {
				values.Set(StringTable.GetString(267009), new PdfString(value, false));
				return;
			}
			values.Set(StringTable.GetString(267009), new PdfString(System.Text.Encoding.Default.GetBytes(value), false));
		}
	}
	internal PdfDictionary2 Properties {
		get {
			// Yields null when the entry is absent or is not a dictionary.
			return values[StringTable.GetString(267036)] as PdfDictionary2;
		}
		set {
			values.Set(StringTable.GetString(267039), value);
		}
	}
	internal PdfString Data {
		get {
			return values[StringTable.GetString(267034)] as PdfString;
		}
		set {
			values.Set(StringTable.GetString(267031), value);
		}
	}
	/// <summary>
	/// A new record starts with a single name-valued entry. The other constructor adds nothing and
	/// keeps the caller's dictionary, so later setters change that dictionary directly.
	/// </summary>
	internal RecordBase() {
		values = new PdfDictionary2();
		values.Set(StringTable.GetString(267116), new PdfName(StringTable.GetString(267113)));
	}
	internal RecordBase(PdfDictionary2 values) {
		this.values = values;
	}
	internal PdfDictionary2 GetValues() {
		return values;
	}
}
internal class FileRecord : RecordBase {
	internal FileRecord(string path) {
		System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
		// The file is opened read-only and the stream is disposed once Initialize returns; the
		// FileInfo is passed on for its timestamps.
		using (System.IO.FileStream stream = new System.IO.FileStream(fileInfo.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
			Initialize(stream, fileInfo.Name, fileInfo);
		}
	}
	internal FileRecord(System.IO.Stream stream, string fileName) {
		// With no FileInfo, both timestamps fall back to DateTime.Now.
		Initialize(stream, fileName, null);
	}
	private void Initialize(System.IO.Stream stream, string fileName, System.IO.FileInfo fileInfo = null) {
		// Name and Label both receive the file name.
		Name = Label = fileName;
		PdfDictionary2 files = new PdfDictionary2();
		PdfStream2 fileStream = new PdfStream2();
		// The buffer is sized from Length, so the stream must support Length; a non-seekable
		// stream throws NotSupportedException here.
		byte[] content = new byte[stream.Length];
		stream.Read(content, 0, content.Length);
		System.IO.MemoryStream data = fileStream.GetData();
		data.Write(content, 0, content.Length);
		// The byte count is recorded twice: here in the stream dictionary and again in the
		// parameters dictionary below.
		fileStream.Dictionary.Set(StringTable.GetString(267106), new PdfNumber(content.Length));
		fileStream.Dictionary.Set(StringTable.GetString(267133), new PdfName(MimeTypes.FromFileName(fileName)));
		PdfDictionary2 parameters = new PdfDictionary2();
		// An MD5 digest of the exact bytes written above is stored with the PdfString flag set to
		// true, unlike the other strings here.
		byte[] checksum = System.Security.Cryptography.MD5.Create().ComputeHash(content);
		parameters.Set(StringTable.GetString(267125), new PdfString(checksum, true));
		// Both timestamps are formatted by TextHelpers and stored as ASCII bytes.
		parameters.Set(StringTable.GetString(267086), new PdfString(System.Text.Encoding.ASCII.GetBytes(TextHelpers.FormatTimestamp(fileInfo?.CreationTime ?? System.DateTime.Now)), false));
		parameters.Set(StringTable.GetString(267075), new PdfString(System.Text.Encoding.ASCII.GetBytes(TextHelpers.FormatTimestamp(fileInfo?.LastWriteTime ?? System.DateTime.Now)), false));
		parameters.Set(StringTable.GetString(267099), new PdfNumber(content.Length));
		fileStream.Dictionary.Set(StringTable.GetString(267088), parameters);
		// The stream sits under one key of a fresh dictionary, which then becomes the record's
		// Properties.
		files.Set(StringTable.GetString(266415), fileStream);
		Properties = files;
	}
}
internal class CommonKeyFilter {
	/// <summary>
	/// Copies only those of the nine listed keys that are present, cloning each value; other keys
	/// are dropped and the source dictionary is not modified.
	/// </summary>
	internal static PdfDictionary2 Filter(PdfDictionary2 source) {
		PdfDictionary2 result = new PdfDictionary2();
		string[] keys = new[] {
			StringTable.GetString(266409),
			StringTable.GetString(266407),
			StringTable.GetString(266424),
			StringTable.GetString(266421),
			StringTable.GetString(266380),
			StringTable.GetString(266369),
			StringTable.GetString(266398),
			StringTable.GetString(266386),
			StringTable.GetString(266474)
		};
		for (int i = 0; i < keys.Length; i++) {
			PdfObject value = source[keys[i]];
			if (value != null) {
				result.Set(keys[i], value.Clone());
			}
		}
		return result;
	}
}
internal class ExtendedKeyFilter {
	internal static PdfDictionary2 Filter(PdfDictionary2 source) {
		PdfDictionary2 result = new PdfDictionary2();
		string[] keys = new[] {
			StringTable.GetString(266493),
			StringTable.GetString(266495),
			StringTable.GetString(266486)
		};
		for (int i = 0; i < keys.Length; i++) {
			PdfObject value = source[keys[i]];
			if (value != null) {
				result.Set(keys[i], value.Clone());
			}
		}
		// This entry is set without Clone, unlike the three above, so the result and the source
		// hold the same object.
		PdfObject extra = source[StringTable.GetString(266445)];
		if (extra != null) {
			result.Set(StringTable.GetString(266445), extra);
		}
		return result;
	}
}
internal class NamedRecord : RecordBase {
	/// <summary>
	/// The same string is used for Name and Label.
	/// </summary>
	public NamedRecord(string name) {
		Name = name;
		Label = name;
	}
}
internal class UriRecord : RecordBase {
	public UriRecord(System.Uri uri) {
		GetValues().Set(StringTable.GetString(266436), new PdfName(StringTable.GetString(266439)));
		// AbsoluteUri throws InvalidOperationException for a relative Uri, so only absolute URIs
		// can be stored.
		GetValues().Set(StringTable.GetString(266435), new PdfString(System.Text.Encoding.Default.GetBytes(uri.AbsoluteUri), false));
	}
}
internal class Ascii85Copier {
	/// <summary>
	/// Pulls decoded data in 4096-byte chunks until Read returns zero; the returned stream's
	/// position is left at its end.
	/// </summary>
	public static System.IO.MemoryStream ReadAll(System.IO.Stream source) {
		System.IO.MemoryStream result = new System.IO.MemoryStream();
		Ascii85Decoder decoder = new Ascii85Decoder(source);
		byte[] buffer = new byte[4096];
		int read;
		while ((read = decoder.Read(buffer, 0, buffer.Length)) > 0) {
			result.Write(buffer, 0, read);
		}
		return result;
	}
}
/// <summary>
/// Buffer holds four bytes, the output of one five-character group; ReadBuffer reports how many of
/// them one call filled.
/// </summary>
internal class Ascii85Decoder : DecoderBufferStream {
	private readonly System.IO.Stream stream;
	private bool finished;
	internal Ascii85Decoder(System.IO.Stream stream) {
		this.stream = stream;
		finished = false;
		Buffer = new byte[4];
	}
	protected override int ReadBuffer() {
		return DecodeGroup(Buffer);
	}
	private int DecodeGroup(byte[] output) {
		// Once the end has been reached, every later call reports zero bytes.
		if (finished) {
			return 0;
		}
		long value = 0L;
		int count = 0;
		while (true) {
			int current = stream.ReadByte();
			if (current < 0) {
				finished = true;
				break;
			}
			// Whitespace is skipped anywhere, even in the middle of a group.
			if (ObjectStreamReader.IsWhiteSpace(current)) {
				continue;
			}
			// A tilde (126) ends the data.
			if (current == 126) {
				finished = true;
				break;
			}
			// The z shorthand (122) stands for four zero bytes and returns at once.
			if (current == 122) {
				output[0] = 0;
				output[1] = 0;
				output[2] = 0;
				output[3] = 0;
				return 4;
			}
			// Any character outside '!' (33) to 'u' (117) stops decoding as if the data had ended.
			if (33 > current || current > 117) {
				finished = true;
				break;
			}
			count++;
			// Base-85 accumulation: "!!!!\"" gives digits 0,0,0,0,1, so value is 1 and the output
			// is 00 00 00 01. Five digits can reach 85^5 - 1, which exceeds 32 bits, hence a long.
			value = value * 85L + (current - 33);
			if (count == 5) {
				output[0] = (byte)(value >> 24 & 255L);
				output[1] = (byte)(value >> 16 & 255L);
				output[2] = (byte)(value >> 8 & 255L);
				output[3] = (byte)(value & 255L);
				return 4;
			}
		}
		// A short final group is scaled to a full group's weight: two digits are multiplied by
		// 85^3 (614125) and 16777215 is added. Only the leading bytes are kept after that.
		if (count == 2) {
			value = value * 614125L + 16777215L;
		} else if (count == 3) {
			value = value * 7225L + 65535L;
		} else if (count == 4) {
			value = value * 85L + 255L;
		}
		if (count >= 2) {
			output[0] = (byte)(value >> 24 & 255L);
		}
		if (count >= 3) {
			output[1] = (byte)(value >> 16 & 255L);
		}
		if (count >= 4) {
			output[2] = (byte)(value >> 8 & 255L);
		}
		// Two digits give one byte, three give two and four give three.
		return count - 1;
	}
}
internal class HexCopier {
	/// <summary>
	/// Same chunked drain as the ASCII85 copier, with the stream position left at the end.
	/// </summary>
	public static System.IO.MemoryStream ReadAll(System.IO.Stream source) {
		System.IO.MemoryStream result = new System.IO.MemoryStream();
		HexDecoder decoder = new HexDecoder(source);
		byte[] buffer = new byte[4096];
		int read;
		while ((read = decoder.Read(buffer, 0, buffer.Length)) > 0) {
			result.Write(buffer, 0, read);
		}
		return result;
	}
}
internal class HexDecoder : DecoderStream {
	private readonly System.IO.Stream stream;
	private bool finished;
	public HexDecoder(System.IO.Stream stream) {
		this.stream = stream;
		finished = false;
	}
	/// <summary>
	/// Fills up to count bytes one at a time and returns fewer as soon as the hex data ends.
	/// </summary>
	public override int Read(byte[] buffer, int offset, int count) {
		if (finished) {
			return 0;
		}
		for (int i = 0; i < count; i++) {
			int value = ReadByte();
			if (value == -1) {
				return i;
			}
			buffer[offset + i] = (byte)value;
		}
		return count;
	}
	public override int ReadByte() {
		if (finished) {
			return -1;
		}
		int high = ReadNibble();
		if (high == -1) {
			return -1;
		}
		int low = ReadNibble();
		if (low == -1) {
			// An odd final digit takes a zero low nibble, so "A>" decodes to 0xA0 (160).
			return high << 4;
		}
		return (high << 4) + low;
	}
	private int ReadNibble() {
		int current = stream.ReadByte();
		// Whitespace is skipped between digits, including between the two digits of a pair.
		while (ObjectStreamReader.IsWhiteSpace(current)) {
			current = stream.ReadByte();
		}
		// End of input or '>' (62) marks the end of the hex data.
		if (current == -1 || current == 62) {
			finished = true;
			return -1;
		}
		// Accepts '0'–'9', 'a'–'f' and 'A'–'F', so upper and lower case decode alike.
		if (current >= 48 && current <= 57) {
			return current - 48;
		}
		if (current >= 97 && current <= 102) {
			return current - 97 + 10;
		}
		if (current >= 65 && current <= 70) {
			return current - 65 + 10;
		}
		// Any other character ends decoding quietly, just as '>' does.
		finished = true;
		return -1;
	}
}
