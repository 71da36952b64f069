/// <summary>
/// Tokenizes and parses PDF-style object syntax straight from a seekable stream, keeping the byte
/// read just past the last token in currentByte so that each reader starts where the previous one
/// stopped. A single MemoryStream buffer collects the bytes of the current token, name or string,
/// and the BufferAs helpers reinterpret those bytes. The buffer's backing array also serves as the
/// search window for IndexOf and LastIndexOf. ReadObject dispatches on an object's first byte to
/// the readers for strings, numbers, names, dictionaries, arrays, null and booleans, which recurse
/// for nested values. Because an integer may begin an "n g R" reference, ReadNumberOrReference
/// reads ahead and parks one extra number in the pending fields, and the next ReadObject call
/// returns that number first. When an encryption object is set, strings and stream bodies are run
/// through it with a key computed from the object and generation numbers.
/// </summary>
internal class PdfLexer {
  private System.IO.Stream source;
  /// <summary>
  /// Holds the current token. Its backing array, whose length follows the buffer's capacity, is
  /// also the search window, so a search overwrites whatever token the buffer held.
  /// </summary>
  private System.IO.MemoryStream buffer;
  /// <summary>
  /// Cached here and in ResetSource; the searches and the stream-length checks use this value, not
  /// the live stream length.
  /// </summary>
  private long sourceLength;
  /// <summary>
  /// Set when ReadNumberOrReference has read one number beyond the value it returned. While it is
  /// set, ReadObject returns that number before reading anything new.
  /// </summary>
  private bool hasPendingNumber;
  /// <summary>
  /// Only a pending integer can still turn out to be the start of a reference; a pending real is
  /// always returned as a plain number.
  /// </summary>
  private bool pendingIsInteger;
  private double pendingValue;
  private ResourceBuilder resourceBuilder;
  private PdfEncryption encryption;
  internal long SourcePosition {
    get {
      return source.Position;
    }
    set {
      source.Position = value;
    }
  }
  internal long SourceLength {
    get {
      return sourceLength;
    }
  }
  /// <summary>
  /// Holds the byte that ended the last token, or -1 at end of stream. Readers that take a first
  /// byte are usually passed this value.
  /// </summary>
  internal int CurrentByte {
    get {
      return currentByte;
    }
    set {
      currentByte = value;
    }
  }
  private int currentByte = -1;
  internal PdfLexer(System.IO.Stream source, ResourceBuilder resourceBuilder, PdfEncryption encryption, int bufferCapacity) {
    this.source = source;
    buffer = new System.IO.MemoryStream(bufferCapacity);
    sourceLength = this.source.Length;
    this.resourceBuilder = resourceBuilder;
    this.encryption = encryption;
    // Zero counts as whitespace in IsWhitespace, so a reader given this value skips it and reads
    // the stream's next byte instead.
    currentByte = 0;
  }
  internal void ResetSource(System.IO.Stream newSource) {
    source = newSource;
    sourceLength = source.Length;
    currentByte = 0;
  }
  internal void SetDecryptor(PdfEncryption decryptor) {
    encryption = decryptor;
  }
  /// <summary>
  /// Reads the next token from the current stream position and parses it. ok is false unless the
  /// token is digits with an optional leading sign.
  /// </summary>
  internal int ReadInteger(out bool ok) {
    ReadToken();
    return ParseInteger(buffer.GetBuffer(), (int)buffer.Length, out ok);
  }
  /// <summary>
  /// SkipWhitespace always reads a fresh byte, so the byte held in currentByte is discarded. The
  /// token runs until whitespace, a delimiter or end of stream, and that stopping byte is left in
  /// currentByte. For example, "&lt;&lt;" yields the token "&lt;" with '&lt;' left in currentByte.
  /// </summary>
  internal void ReadToken() {
    buffer.SetLength(0);
    SkipWhitespace();
    int value = currentByte;
    do {
      buffer.WriteByte((byte)value);
      value = source.ReadByte();
    } while (!IsWhitespace(value) && !IsDelimiter(value) && value != -1);
    currentByte = value;
  }
  /// <summary>
  /// Same as ReadToken, but the token starts with the byte already in currentByte and no whitespace
  /// is skipped.
  /// </summary>
  internal void ReadTokenFromCurrent() {
    buffer.SetLength(0);
    int value = currentByte;
    do {
      buffer.WriteByte((byte)value);
      value = source.ReadByte();
    } while (!IsWhitespace(value) && !IsDelimiter(value) && value != -1);
    currentByte = value;
  }
  internal int ReadRawByte() {
    return source.ReadByte();
  }
  internal int ReadRawBytes(byte[] target, int offset, int count) {
    return source.Read(target, offset, count);
  }
  /// <summary>
  /// Compares each buffered byte with the character code at the same index, so a character above
  /// 255 never matches.
  /// </summary>
  internal bool BufferEquals(string text) {
    if (text.Length != buffer.Length) {
      return false;
    }
    byte[] data = buffer.GetBuffer();
    int count = (int)buffer.Length;
    for (int i = 0; i < count; i++) {
      if (data[i] != text[i]) {
        return false;
      }
    }
    return true;
  }
  internal int BufferAsInteger(out bool ok) {
    return ParseInteger(buffer.GetBuffer(), (int)buffer.Length, out ok);
  }
  internal double BufferAsReal(out bool ok) {
    return ParseReal(buffer.GetBuffer(), (int)buffer.Length, out ok);
  }
  internal string BufferAsAscii() {
    return System.Text.Encoding.ASCII.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
  }
  /// <summary>
  /// Scans backward from the end of the source, using windows the size of the buffer's backing
  /// array. It returns the absolute offset of the last occurrence, or -1. The search overwrites the
  /// buffer and moves the stream position.
  /// </summary>
  internal long LastIndexOf(string text) {
    byte[] window = buffer.GetBuffer();
    int windowSize = window.Length;
    long position;
    if (sourceLength >= windowSize) {
      position = sourceLength - windowSize;
    } else {
      position = 0;
    }
    while (true) {
      source.Position = position;
      int read = source.Read(window, 0, windowSize);
      int found = FindLast(window, read, text);
      if (found >= 0) {
        return position + found;
      }
      if (position == 0) {
        return -1;
      }
      // Consecutive windows overlap by text.Length - 1 bytes, so a match that straddles a boundary
      // is still found. With a length of 1000, a window of 256 and a 5-byte text, the windows
      // start at 744, 492 and then 240.
      position -= windowSize - text.Length + 1;
      if (position < 0) {
        // The next step from 240 would give -12. The window therefore shrinks to 244 bytes at
        // offset 0, ending 4 bytes into the previous window, which keeps the same overlap.
        windowSize += (int)position;
        position = 0;
      }
    }
  }
  /// <summary>
  /// Searches forward from start and returns the absolute offset of the first match, or -1. Like
  /// LastIndexOf, it reuses the buffer's backing array as the window.
  /// </summary>
  internal long IndexOf(string text, long start, long end) {
    if (start >= sourceLength) {
      return -1;
    }
    byte[] window = buffer.GetBuffer();
    int windowSize = window.Length;
    int textLength = text.Length;
    long position = start;
    do {
      source.Position = position;
      int read = source.Read(window, 0, windowSize);
      // A short read that holds fewer bytes than the text gets one more read, so a match can still
      // fit in the window.
      if (read < windowSize && read < textLength) {
        read += source.Read(window, read, window.Length - read);
      }
      int found = FindFirst(window, read, text);
      if (found >= 0) {
        return position + found;
      }
      // Advances so the next window repeats the last textLength - 1 bytes. With a 256-byte window
      // and a 9-byte text, the next window starts 248 bytes later.
      position += read - textLength + 1;
      // From the second window on, the window is cut to stop at end.
      if (position + windowSize > end) {
        windowSize = (int)(end - position);
      }
    } while (position + textLength - 1 < end);
    return -1;
  }
  /// <summary>
  /// Decodes hex digits after an already consumed '&lt;' up to '&gt;', skipping whitespace between
  /// digits. An odd final digit becomes a high nibble, so "&lt;ABC&gt;" gives AB C0. It returns the
  /// byte count, or 0 on a non-hex character.
  /// </summary>
  internal int ReadHexString() {
    buffer.SetLength(0);
    int high = source.ReadByte();
    while (true) {
      if (IsWhitespace(high)) {
        SkipWhitespace();
        high = currentByte;
      }
      if (high == '>') {
        break;
      }
      if (!IsHexDigit(high)) {
        return 0;
      }
      int low = source.ReadByte();
      if (IsWhitespace(low)) {
        SkipWhitespace();
        low = currentByte;
      }
      if (low == '>') {
        high = HexValue(high);
        buffer.WriteByte((byte)(high << 4));
        break;
      }
      if (!IsHexDigit(low)) {
        return 0;
      }
      high = HexValue(high);
      low = HexValue(low);
      buffer.WriteByte((byte)((high << 4) + low));
      high = source.ReadByte();
    }
    // Loads the byte after '>' so the next reader continues from there.
    currentByte = source.ReadByte();
    return (int)buffer.Length;
  }
  internal byte FirstByte() {
    return buffer.GetBuffer()[0];
  }
  /// <summary>
  /// Reads the first two bytes as a big-endian value; for example, 01 02 gives 258.
  /// </summary>
  internal int BufferAsUInt16() {
    byte[] data = buffer.GetBuffer();
    return data[0] * 256 + data[1];
  }
  /// <summary>
  /// Pairs the bytes into big-endian UTF-16 code units, so 00 41 gives "A". An odd trailing byte is
  /// dropped by the integer division.
  /// </summary>
  internal string BufferAsUtf16BE() {
    byte[] data = buffer.GetBuffer();
    int count = (int)(buffer.Length / 2);
    char[] chars = new char[count];
    for (int i = 0; i < count; i++) {
      chars[i] = (char)(data[2 * i] * 256 + data[2 * i + 1]);
    }
    return new string(chars);
  }
  /// <summary>
  /// First tries the given offset. There it expects the object number, then an integer generation
  /// whose value is not compared, then a fixed keyword. If any check fails, or the offset is
  /// negative, it searches the whole source for a header built around the object number and parses
  /// right after that header.
  /// </summary>
  internal PdfObject ReadIndirectObject(int objectNumber, int offset, int generation) {
    bool ok = false;
    if (offset >= 0) {
      source.Position = offset;
      int number = ReadInteger(out ok);
      if (ok) {
        ok = objectNumber == number;
        if (ok) {
          ReadInteger(out ok);
          if (ok) {
            ReadToken();
            if (!BufferEquals(ResourceStrings.DecodeString("", 62548))) {
              ok = false;
            }
          }
        }
      }
    }
    if (!ok) {
      string header = ResourceStrings.DecodeString("", 63704) + objectNumber.ToString() + ResourceStrings.DecodeString("", 63412);
      long position = IndexOf(header, 0, sourceLength);
      if (position < 0) {
        // An object that cannot be located is returned as PdfNull rather than null.
        return new PdfNull();
      }
      source.Position = position + header.Length;
      currentByte = source.ReadByte();
    }
    // After either path, currentByte holds the first byte after the header.
    PdfObject result = ReadObject(currentByte, objectNumber, generation);
    if (!(result is PdfDictionary2)) {
      return result;
    }
    if (IsWhitespace(currentByte)) {
      SkipWhitespace();
    }
    // Only 's' is checked here; ReadStreamBody checks the rest of the keyword and returns the bare
    // dictionary if it does not match.
    if (currentByte == 's') {
      return ReadStreamBody(result as PdfDictionary2, objectNumber, generation);
    }
    return result;
  }
  /// <summary>
  /// Reads, from the current position, an integer and then a fixed keyword token, then a dictionary
  /// whose type entry must be a name with a fixed value, and then a stream body. Any mismatch
  /// returns null. Object and generation 0 are passed for the key computation.
  /// </summary>
  internal PdfStream ReadXRefStream() {
    bool ok;
    ReadInteger(out ok);
    if (!ok) {
      return null;
    }
    ReadToken();
    if (!BufferEquals(ResourceStrings.DecodeString("", 60826))) {
      return null;
    }
    PdfDictionary2 dictionary = ReadObject(currentByte, 0, 0) as PdfDictionary2;
    if (dictionary == null) {
      return null;
    }
    PdfName type = dictionary[ResourceStrings.DecodeString("", 60876)] as PdfName;
    if (type == null || type.GetName() != ResourceStrings.DecodeString("", 58625)) {
      return null;
    }
    if (IsWhitespace(currentByte)) {
      SkipWhitespace();
    }
    if (currentByte != 's') {
      return null;
    }
    return ReadStreamBody(dictionary, 0, 0) as PdfStream;
  }
  /// <summary>
  /// Always consumes at least one byte and leaves the first non-whitespace byte, or -1, in
  /// currentByte.
  /// </summary>
  public void SkipWhitespace() {
    currentByte = source.ReadByte();
    while (IsWhitespace(currentByte)) {
      currentByte = source.ReadByte();
    }
  }
  /// <summary>
  /// Called with 's' in currentByte. It checks the next five bytes one by one and returns the
  /// dictionary alone at the first mismatch, leaving the stream past the bytes already read.
  /// </summary>
  private PdfObject ReadStreamBody(PdfDictionary2 dictionary, int objectNumber, int generation) {
    if (source.ReadByte() != 't') {
      return dictionary;
    }
    if (source.ReadByte() != 'r') {
      return dictionary;
    }
    if (source.ReadByte() != 'e') {
      return dictionary;
    }
    if (source.ReadByte() != 'a') {
      return dictionary;
    }
    if (source.ReadByte() != 'm') {
      return dictionary;
    }
    // Skips to the end of the keyword's line. Data starts after LF, after CR LF, or after a lone
    // CR; in the last case it backs up one byte, because the byte read after CR is already data.
    // End of stream gives null.
    int value = source.ReadByte();
    long start;
    while (true) {
      if (value == -1) {
        return null;
      }
      if (value == 10) {
        start = source.Position;
        break;
      }
      if (value == 13) {
        value = source.ReadByte();
        if (value == 10) {
          start = source.Position;
          break;
        }
        start = source.Position - 1;
        break;
      }
      value = source.ReadByte();
    }
    // Only a direct number entry is used. Any other value, such as a reference, makes the cast
    // null and forces a search for the end marker.
    PdfNumber lengthNumber = dictionary[ResourceStrings.DecodeString("", 60696)] as PdfNumber;
    bool searchEnd = false;
    if (lengthNumber == null) {
      searchEnd = true;
    }
    int length = 0;
    if (lengthNumber != null) {
      length = (int)lengthNumber.GetValue();
      if (length < 0) {
        searchEnd = true;
      }
      // A length that reaches or passes the source end cannot be trusted, so the end is searched
      // for instead.
      if (start + length >= sourceLength) {
        searchEnd = true;
      }
    }
    // Trusts the length only if the token right after the data matches the fixed end keyword.
    if (!searchEnd) {
      source.Position = start + length;
      ReadToken();
      if (!BufferEquals(ResourceStrings.DecodeString("", 59588))) {
        searchEnd = true;
      }
    }
    if (searchEnd) {
      long end = FindStreamEnd(start, sourceLength);
      if (end < 0) {
        return null;
      }
      // The searched end sets the length, so the data is cut at the marker found by FindStreamEnd.
      length = (int)(end - start);
    }
    System.IO.MemoryStream data = new System.IO.MemoryStream(length);
    // Without encryption the bytes are copied as they are into the memory stream; otherwise the
    // encryption object reads them from the source and writes its output into the stream.
    if (encryption == null) {
      data.SetLength(length);
      byte[] bytes = data.GetBuffer();
      source.Position = start;
      source.Read(bytes, 0, length);
    } else {
      encryption.ComputeObjectKey(objectNumber, generation, CryptScope.String);
      source.Position = start;
      encryption.EncryptStream(source, length, data, CryptScope.Stream);
    }
    return new PdfStream(dictionary, data);
  }
  /// <summary>
  /// Passing 0, which counts as whitespace, makes ReadObject start from a fresh byte.
  /// ReadCurrentObject instead starts from currentByte. Both drop any pending number.
  /// </summary>
  internal PdfObject ReadNextObject() {
    hasPendingNumber = false;
    return ReadObject(0, 0, 0);
  }
  internal PdfObject ReadCurrentObject() {
    hasPendingNumber = false;
    return ReadObject(currentByte, 0, 0);
  }
  /// <summary>
  /// Leaves CR, LF or -1 in currentByte. CR and LF count as whitespace, so the next ReadObject
  /// skips them.
  /// </summary>
  internal void SkipComment() {
    int value = source.ReadByte();
    while (value != 13 && value != 10 && value != -1) {
      value = source.ReadByte();
    }
    currentByte = value;
  }
  /// <summary>
  /// Used for tokens that start with '+', '-' or '.'. These are always parsed as reals, so they
  /// never start a reference.
  /// </summary>
  internal PdfNumber ReadNumber(int first) {
    ReadNumberToken(first);
    bool ok;
    double value = BufferAsReal(out ok);
    if (!ok) {
      return null;
    }
    return new PdfNumber(value);
  }
  /// <summary>
  /// Called after '[' has been consumed. Items are read until ']', and any item that fails to parse
  /// makes the whole array null.
  /// </summary>
  internal PdfArray ReadArray(int objectNumber, int generation) {
    PdfArray array = new PdfArray();
    int value = source.ReadByte();
    while (true) {
      if (IsWhitespace(value)) {
        SkipWhitespace();
        value = currentByte;
      }
      // A pending number must be returned before ']' ends the array. For "[1 2]", reading 1 parks
      // 2 and leaves ']' in currentByte, and without this check the 2 would be lost.
      if (!hasPendingNumber && value == ']') {
        break;
      }
      PdfObject item = ReadObject(value, objectNumber, generation);
      if (item == null) {
        return null;
      }
      array.Add(item);
      value = currentByte;
    }
    // Loads the byte after ']' for the next reader.
    currentByte = source.ReadByte();
    return array;
  }
  internal PdfName ReadNameObject() {
    return new PdfName(ReadName());
  }
  /// <summary>
  /// Called after '(' has been consumed. Passing true drops the closing ')'. The false flag marks
  /// the result as a literal rather than a hex string.
  /// </summary>
  public PdfString ReadLiteralString(int objectNumber, int generation) {
    buffer.SetLength(0);
    if (!ReadLiteralContent(true)) {
      return null;
    }
    if (encryption != null) {
      encryption.ComputeObjectKey(objectNumber, generation, CryptScope.String);
      byte[] data = buffer.GetBuffer();
      int count = (int)buffer.Length;
      buffer.SetLength(0);
      encryption.EncryptBytes(data, 0, count, buffer, CryptScope.String);
    }
    // Copies exactly Length bytes, because the backing array is usually longer than the content.
    byte[] bytes = new byte[buffer.Length];
    System.Array.Copy(buffer.GetBuffer(), bytes, bytes.Length);
    // ReadLiteralContent stops on the closing ')' without reading past it, so the next byte is
    // loaded here.
    currentByte = source.ReadByte();
    return new PdfString(bytes, false);
  }
  /// <summary>
  /// A second '&lt;' means a dictionary. Otherwise the byte just read is the first hex digit of a
  /// string.
  /// </summary>
  internal PdfObject ReadAngleBracketObject(int objectNumber, int generation) {
    int value = source.ReadByte();
    if (value == '<') {
      return ReadDictionary(objectNumber, generation);
    }
    return ReadHexStringObject(value, objectNumber, generation);
  }
  /// <summary>
  /// first is an object's first byte, or whitespace (including 0) to begin with a fresh byte. A
  /// pending number takes precedence over first.
  /// </summary>
  private PdfObject ReadObject(int first, int objectNumber, int generation) {
    if (hasPendingNumber) {
      return ReadNumberOrReference(currentByte);
    }
    if (IsWhitespace(first)) {
      SkipWhitespace();
      first = currentByte;
    }
    switch (first) {
      case '%':
        SkipComment();
        // Comments are skipped and parsing restarts on the line-ending byte, which counts as
        // whitespace.
        return ReadObject(currentByte, objectNumber, generation);
      case '(':
        return ReadLiteralString(objectNumber, generation);
      case '+':
      case '-':
      case '.':
        return ReadNumber(first);
      case '/':
        return ReadNameObject();
      case '<':
        return ReadAngleBracketObject(objectNumber, generation);
      case '[':
        return ReadArray(objectNumber, generation);
      case 'n':
        return ReadNull();
      case 't':
      case 'f':
        return ReadBoolean(first);
    }
    if (IsDigit(first)) {
      return ReadNumberOrReference(first);
    }
    // Any other byte, such as ']' or '>', gives null, and callers treat null as failure.
    return null;
  }
  /// <summary>
  /// Searches for a fixed marker. After each hit it reads the token nine bytes past the hit and
  /// accepts the hit only if that token matches another fixed string; otherwise the search resumes
  /// one byte later. It returns -1 if no hit is accepted.
  /// </summary>
  private long FindStreamEnd(long start, long end) {
    long position;
    while (true) {
      position = IndexOf(ResourceStrings.DecodeString("", 61229), start, end);
      if (position < 0) {
        return -1;
      }
      source.Position = position + 9;
      ReadToken();
      if (BufferEquals(ResourceStrings.DecodeString("", 57469))) {
        break;
      }
      start = position + 1;
    }
    // Excludes whitespace just before the marker from the data. Two nonzero whitespace bytes, such
    // as CR LF before a marker at P, give an end of P-2, a single one gives P-1, and otherwise the
    // end is P.
    source.Position = position - 2;
    int first = source.ReadByte();
    int second = source.ReadByte();
    if (IsWhitespace(first) && first != 0 && IsWhitespace(second) && second != 0) {
      return position - 2;
    }
    if (IsWhitespace(second) && second != 0) {
      return position - 1;
    }
    return position;
  }
  /// <summary>
  /// Matches the rest of "true" or "false" byte by byte and returns null at the first mismatch. On
  /// success, the following byte goes to currentByte.
  /// </summary>
  private PdfBoolean ReadBoolean(int first) {
    if (first == 't') {
      if (source.ReadByte() != 'r') {
        return null;
      }
      if (source.ReadByte() != 'u') {
        return null;
      }
      if (source.ReadByte() != 'e') {
        return null;
      }
      currentByte = source.ReadByte();
      return new PdfBoolean(true);
    }
    if (first != 'f') {
      return null;
    }
    if (source.ReadByte() != 'a') {
      return null;
    }
    if (source.ReadByte() != 'l') {
      return null;
    }
    if (source.ReadByte() != 's') {
      return null;
    }
    if (source.ReadByte() != 'e') {
      return null;
    }
    currentByte = source.ReadByte();
    return new PdfBoolean(false);
  }
  /// <summary>
  /// Called after 'n' has been consumed; it matches "ull" the same way ReadBoolean matches its
  /// words.
  /// </summary>
  private PdfNull ReadNull() {
    if (source.ReadByte() != 'u') {
      return null;
    }
    if (source.ReadByte() != 'l') {
      return null;
    }
    if (source.ReadByte() != 'l') {
      return null;
    }
    currentByte = source.ReadByte();
    return new PdfNull();
  }
  /// <summary>
  /// Works like ReadHexString, but takes the first digit from its caller and returns null on a bad
  /// character. The true flag marks the result as a hex string.
  /// </summary>
  private PdfString ReadHexStringObject(int first, int objectNumber, int generation) {
    buffer.SetLength(0);
    int high = first;
    while (true) {
      if (IsWhitespace(high)) {
        SkipWhitespace();
        high = currentByte;
      }
      if (high == '>') {
        break;
      }
      if (!IsHexDigit(high)) {
        return null;
      }
      int low = source.ReadByte();
      if (IsWhitespace(low)) {
        SkipWhitespace();
        low = currentByte;
      }
      if (low == '>') {
        high = HexValue(high);
        buffer.WriteByte((byte)(high << 4));
        break;
      }
      if (!IsHexDigit(low)) {
        return null;
      }
      high = HexValue(high);
      low = HexValue(low);
      buffer.WriteByte((byte)((high << 4) + low));
      high = source.ReadByte();
    }
    currentByte = source.ReadByte();
    // The bytes are decoded first and then passed through the encryption object.
    if (encryption != null) {
      encryption.ComputeObjectKey(objectNumber, generation, CryptScope.String);
      byte[] data = buffer.GetBuffer();
      int count = (int)buffer.Length;
      buffer.SetLength(0);
      encryption.EncryptBytes(data, 0, count, buffer, CryptScope.String);
    }
    byte[] bytes = new byte[buffer.Length];
    System.Array.Copy(buffer.GetBuffer(), bytes, bytes.Length);
    return new PdfString(bytes, true);
  }
  /// <summary>
  /// Called after "&lt;&lt;" has been consumed. Each entry must start with '/', comments between
  /// entries are skipped, and any failed value makes the whole dictionary null.
  /// </summary>
  private PdfDictionary2 ReadDictionary(int objectNumber, int generation) {
    PdfDictionary2 dictionary = new PdfDictionary2();
    int value = source.ReadByte();
    while (true) {
      if (IsWhitespace(value)) {
        SkipWhitespace();
        value = currentByte;
      }
      if (value == '%') {
        SkipComment();
        value = currentByte;
        continue;
      }
      if (value == '>') {
        break;
      }
      if (value != '/') {
        return null;
      }
      string key = ReadName();
      // The value reader starts from the byte that ended the name, which ReadName leaves in
      // currentByte.
      PdfObject item = ReadObject(currentByte, objectNumber, generation);
      value = currentByte;
      if (item == null) {
        return null;
      }
      dictionary.Set(key, item);
    }
    // Consumes the byte after the first '>' without checking it, then loads the byte after that.
    source.ReadByte();
    currentByte = source.ReadByte();
    return dictionary;
  }
  /// <summary>
  /// Recognizes "n g R" references by reading up to two numbers ahead. For "1 0 R" it returns a
  /// reference to object 1, and the generation is only checked to be an integer. For "1 2 3" it
  /// returns 1 and parks 2; the next call sees 3, which is not followed by R, so it returns 2 and
  /// parks 3.
  /// </summary>
  private PdfObject ReadNumberOrReference(int first) {
    bool ok;
    if (hasPendingNumber) {
      hasPendingNumber = false;
      if (!pendingIsInteger) {
        return new PdfNumber(pendingValue);
      }
      if (IsDigit(first)) {
        ReadNumberToken(first);
        if (IsWhitespace(currentByte)) {
          SkipWhitespace();
        }
        if (currentByte == 'R') {
          BufferAsInteger(out ok);
          if (!ok) {
            return null;
          }
          currentByte = source.ReadByte();
          return new PdfReference(resourceBuilder, (int)pendingValue);
        }
        PdfNumber pending = new PdfNumber(pendingValue);
        int nextInteger = BufferAsInteger(out ok);
        if (!ok) {
          double nextReal = BufferAsReal(out ok);
          if (!ok) {
            return null;
          }
          hasPendingNumber = true;
          pendingIsInteger = false;
          pendingValue = nextReal;
        } else {
          hasPendingNumber = true;
          pendingIsInteger = true;
          pendingValue = nextInteger;
        }
        return pending;
      }
      // A pending integer followed by a non-digit cannot start a reference, so it is returned as a
      // plain number.
      return new PdfNumber(pendingValue);
    }
    ReadNumberToken(first);
    if (IsWhitespace(currentByte)) {
      SkipWhitespace();
    }
    // A number not followed by a digit is parsed as a real, since no reference can follow.
    if (!IsDigit(currentByte)) {
      double real = BufferAsReal(out ok);
      if (!ok) {
        return null;
      }
      return new PdfNumber(real);
    }
    // A first token that is not an integer, such as 1.5, is returned at once. The following digit
    // stays in currentByte for the next read.
    int number = BufferAsInteger(out ok);
    if (!ok) {
      double real = BufferAsReal(out ok);
      if (!ok) {
        return null;
      }
      return new PdfNumber(real);
    }
    ReadNumberToken(currentByte);
    if (IsWhitespace(currentByte)) {
      SkipWhitespace();
    }
    if (currentByte == 'R') {
      BufferAsInteger(out ok);
      if (!ok) {
        return null;
      }
      currentByte = source.ReadByte();
      return new PdfReference(resourceBuilder, number);
    }
    // Not a reference, so the second number is parked, as an integer if it parses as one and as a
    // real otherwise, and the first number is returned.
    int second = BufferAsInteger(out ok);
    if (!ok) {
      double secondReal = BufferAsReal(out ok);
      if (!ok) {
        return null;
      }
      hasPendingNumber = true;
      pendingIsInteger = false;
      pendingValue = secondReal;
    } else {
      hasPendingNumber = true;
      pendingIsInteger = true;
      pendingValue = second;
    }
    return new PdfNumber(number);
  }
  /// <summary>
  /// Copies bytes until the ')' that balances the opening one, keeping nested parentheses and
  /// counting their depth. It returns false if the stream ends first.
  /// </summary>
  private bool ReadLiteralContent(bool outermost) {
    int depth = 0;
    int value = source.ReadByte();
    while (true) {
      if (value == '(') {
        buffer.WriteByte((byte)'(');
        depth++;
        value = source.ReadByte();
        continue;
      }
      if (value == ')') {
        if (depth > 0 || !outermost) {
          buffer.WriteByte((byte)')');
        }
        if (depth == 0) {
          return true;
        }
        depth--;
        value = source.ReadByte();
        continue;
      }
      if (value == '\\') {
        value = source.ReadByte();
        if (value == -1) {
          return false;
        }
        // Octal escapes take up to three digits; for example, "\101" gives 65. A non-octal byte
        // that ends a shorter escape is handled again as a new input byte.
        if (IsOctalDigit(value)) {
          int second = source.ReadByte();
          if (IsOctalDigit(second)) {
            int third = source.ReadByte();
            if (IsOctalDigit(third)) {
              int code = OctalValue(value, second, third);
              // A three-digit value above 255, such as "\777", uses only the first two digits
              // (63), and the third digit is handled again as a plain byte.
              if (code > 255) {
                buffer.WriteByte((byte)OctalValue(value, second, 0));
                value = third;
                continue;
              }
              buffer.WriteByte((byte)code);
              value = source.ReadByte();
              continue;
            }
            buffer.WriteByte((byte)OctalValue(value, second, 0));
            value = third;
            continue;
          }
          buffer.WriteByte((byte)OctalValue(value, 0, 0));
          value = second;
          continue;
        }
        switch (value) {
          // A backslash before CR or LF writes nothing for that byte.
          case 10:
          case 13:
            break;
          case 'b':
            buffer.WriteByte(8);
            break;
          case 'f':
            buffer.WriteByte(12);
            break;
          case 'n':
            buffer.WriteByte(10);
            break;
          case 'r':
            buffer.WriteByte(13);
            break;
          case 't':
            buffer.WriteByte(9);
            break;
          // Any other escaped byte is kept as it is; for example, "\(" gives '(' without changing
          // the depth.
          default:
            buffer.WriteByte((byte)value);
            break;
        }
        value = source.ReadByte();
        continue;
      }
      if (value == -1) {
        return false;
      }
      buffer.WriteByte((byte)value);
      value = source.ReadByte();
    }
  }
  /// <summary>
  /// Called after '/' has been consumed. #xx escapes are decoded, so "#20" gives a space, and a '#'
  /// followed by a terminator is kept as it is. The bytes are decoded as strict UTF-8, falling back
  /// to the system default encoding when they are not valid UTF-8.
  /// </summary>
  private string ReadName() {
    buffer.SetLength(0);
    int value = source.ReadByte();
    while (!IsWhitespace(value) && !IsDelimiter(value) && value != -1) {
      if (value == '#') {
        int high = source.ReadByte();
        if (IsWhitespace(high) || IsDelimiter(high) || high == -1) {
          buffer.WriteByte((byte)value);
          break;
        }
        if (!IsHexDigit(high)) {
          buffer.WriteByte((byte)value);
          value = high;
        } else {
          int low = source.ReadByte();
          if (IsWhitespace(low) || IsDelimiter(low) || low == -1) {
            buffer.WriteByte((byte)value);
            buffer.WriteByte((byte)high);
            break;
          }
          if (!IsHexDigit(high)) {
            buffer.WriteByte((byte)value);
            buffer.WriteByte((byte)high);
            value = low;
          } else {
            high = HexValue(high);
            low = HexValue(low);
            buffer.WriteByte((byte)((high << 4) + low));
            value = source.ReadByte();
            continue;
          }
        }
      }
      buffer.WriteByte((byte)value);
      value = source.ReadByte();
    }
    currentByte = value;
    byte[] data = buffer.GetBuffer();
    int count = (int)buffer.Length;
    try {
      return StrictUtf8.GetString(data, 0, count);
    } catch {
      return System.Text.Encoding.Default.GetString(data, 0, count);
    }
  }
  /// <summary>
  /// Works like ReadTokenFromCurrent, but starts from the given byte.
  /// </summary>
  private void ReadNumberToken(int first) {
    buffer.SetLength(0);
    int value = first;
    do {
      buffer.WriteByte((byte)value);
      value = source.ReadByte();
    } while (!IsWhitespace(value) && !IsDelimiter(value) && value != -1);
    currentByte = value;
  }
  /// <summary>
  /// Treats NUL, tab, LF, form feed, CR and space as whitespace; -1 is never whitespace.
  /// </summary>
  public static bool IsWhitespace(int value) {
    return value == 0 || value == 9 || value == 10 || value == 12 || value == 13 || value == 32;
  }
  public static bool IsDelimiter(int value) {
    switch (value) {
      case '/':
      case '[':
      case ']':
      case '%':
      case '}':
      case '<':
      case '>':
      case '(':
      case ')':
      case '{':
        return true;
    }
    return false;
  }
  private static bool IsOctalDigit(int value) {
    return value >= '0' && !(value > '7');
  }
  private static bool IsHexDigit(int value) {
    if (value >= '0' && value <= '9') {
      return true;
    }
    if (value >= 'a' && value <= 'f') {
      return true;
    }
    return value >= 'A' && value <= 'F';
  }
  /// <summary>
  /// Returns a non-hex input unchanged; callers check IsHexDigit first.
  /// </summary>
  private static int HexValue(int value) {
    if (value >= '0' && value <= '9') {
      return value - 48;
    }
    if (value >= 'a' && value <= 'f') {
      return value - 97 + 10;
    }
    if (value >= 'A' && value <= 'F') {
      return value - 65 + 10;
    }
    return value;
  }
  /// <summary>
  /// Uses 0 as a marker for a missing digit. Real digits arrive as character codes 48 to 55 and so
  /// are never 0.
  /// </summary>
  private static int OctalValue(int first, int second, int third) {
    if (second == 0) {
      return first - 48;
    }
    if (third == 0) {
      return (first - 48) * 8 + second - 48;
    }
    return (first - 48) * 64 + (second - 48) * 8 + third - 48;
  }
  private static bool IsDigit(int value) {
    return value >= '0' && value <= '9';
  }
  /// <summary>
  /// Scans candidate end positions from the back, checking the last and first characters before the
  /// middle ones. It returns the index within data where the last match starts.
  /// </summary>
  private static int FindLast(byte[] data, int count, string text) {
    int length = text.Length;
    for (int end = count - 1; end >= length - 1; end--) {
      if (data[end] != text[length - 1]) {
        continue;
      }
      if (data[end - length + 1] != text[0]) {
        continue;
      }
      bool match = true;
      int index = end - length + 2;
      for (int i = 1; i < length - 1; i++) {
        if (data[index] != text[i]) {
          match = false;
          break;
        }
        index++;
      }
      if (match) {
        return end - length + 1;
      }
    }
    return -1;
  }
  private static int FindFirst(byte[] data, int count, string text) {
    int length = text.Length;
    // A first character of 256 can never equal a byte, so here it acts as a wildcard that any
    // nonzero whitespace byte matches.
    if (text[0] == 256) {
      for (int start = 0; start <= count - length; start++) {
        if (!IsWhitespace(data[start])) {
          continue;
        }
        if (data[start] != 0 && data[start + length - 1] == text[length - 1]) {
          bool match = true;
          int index = start + 1;
          for (int i = 1; i < length - 1; i++) {
            if (data[index] != text[i]) {
              match = false;
              break;
            }
            index++;
          }
          if (match) {
            return start;
          }
        }
      }
      return -1;
    }
    for (int start = 0; start <= count - length; start++) {
      if (data[start] != text[0] || data[start + length - 1] != text[length - 1]) {
        continue;
      }
      bool match = true;
      int index = start + 1;
      for (int i = 1; i < length - 1; i++) {
        if (data[index] != text[i]) {
          match = false;
          break;
        }
        index++;
      }
      if (match) {
        return start;
      }
    }
    return -1;
  }
  /// <summary>
  /// Works from right to left, multiplying each digit by a growing power of ten. The first byte may
  /// be a digit or a sign, so "-12" gives -12 and "+" alone gives 0 with ok set to true.
  /// </summary>
  private static int ParseInteger(byte[] data, int count, out bool ok) {
    if (count == 0) {
      ok = false;
      return 0;
    }
    int result = 0;
    int factor = 1;
    for (int i = count - 1; i > 0; i--) {
      if (data[i] >= 48 && data[i] <= 57) {
        result += (data[i] - 48) * factor;
        factor *= 10;
      } else {
        ok = false;
        return 0;
      }
    }
    if (data[0] >= 48 && data[0] <= 57) {
      result += (data[0] - 48) * factor;
    } else if (data[0] == '-') {
      result = -result;
    } else if (data[0] != '+') {
      ok = false;
      return 0;
    }
    ok = true;
    return result;
  }
  /// <summary>
  /// Digits after the point build tail, with tailFactor tracking the power of ten, and digits
  /// before it build head. For "-3.25", tail is 25, tailFactor is 100, head is 3 and the sign is
  /// -1, giving -3.25; ".5" gives 0.5. Any other character, including an exponent, sets ok to
  /// false.
  /// </summary>
  private static double ParseReal(byte[] data, int count, out bool ok) {
    if (count == 0) {
      ok = false;
      return 0;
    }
    long tail = 0;
    long head = 0;
    long tailFactor = 1;
    long headFactor = 1;
    bool hasPoint = false;
    for (int i = count - 1; i > 0; i--) {
      if (data[i] >= 48 && data[i] <= 57) {
        tail += (data[i] - 48) * tailFactor;
        tailFactor *= 10;
      } else {
        if (data[i] == '.') {
          for (int j = i - 1; j > 0; j--) {
            if (data[j] >= 48 && data[j] <= 57) {
              head += (data[j] - 48) * headFactor;
              headFactor *= 10;
            } else {
              ok = false;
              return 0;
            }
          }
          hasPoint = true;
          break;
        }
        ok = false;
        return 0;
      }
    }
    sbyte sign = 1;
    if (data[0] >= 48 && data[0] <= 57) {
      if (hasPoint) {
        head += (data[0] - 48) * headFactor;
      } else {
        tail += (data[0] - 48) * tailFactor;
      }
    } else if (data[0] == '-') {
      sign = -1;
    } else if (data[0] == '.') {
      hasPoint = true;
    } else if (data[0] != '+') {
      ok = false;
      return 0;
    }
    ok = true;
    if (!hasPoint) {
      return tail * sign;
    }
    return (head + tail / (double)tailFactor) * sign;
  }
  /// <summary>
  /// This encoding throws on invalid bytes, which lets ReadName detect non-UTF-8 names and fall
  /// back to the default encoding.
  /// </summary>
  private static System.Text.Encoding StrictUtf8 = new System.Text.UTF8Encoding(false, true);
}
