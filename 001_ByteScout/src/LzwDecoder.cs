/// <summary>
/// Decodes an LZW code stream one code at a time and hands each decoded string to the base class as
/// Buffer. Codes are read big-endian from a bit buffer, start at 9 bits and widen up to 12 bits as
/// the table grows. Code 256 clears the table, and code 257 or the end of input stops decoding.
/// Each new entry is the previous code's string plus the first byte of the current one, and
/// earlyChange moves each width switch one entry earlier.
/// </summary>
internal class LzwDecoder : BufferedDecodeStream
{
    private readonly System.IO.Stream _input;
    private int _earlyChange;
    /// <summary>
    /// Has 8192 slots, but AddToTable stops adding at 4096; slots 0 to 255 hold the single bytes
    /// and are never cleared.
    /// </summary>
    private byte[][] _table;
    private int _nextCode;
    private int _codeLength;
    private int _bitBuffer;
    private int _bitCount;
    private int _previousCode;
    private bool _finished;
    internal LzwDecoder(System.IO.Stream input, int earlyChange)
    {
        _input = input;
        _earlyChange = earlyChange;
        _table = new byte[8192][];
        for (int c = 0; c < 256; c++)
        {
            _table[c] = new byte[1];
            _table[c][0] = (byte)c;
        }
        // Codes 256 and 257 are reserved, so learned strings start at 258.
        _nextCode = 258;
        _codeLength = 9;
        _bitBuffer = 0;
        _bitCount = 0;
        _previousCode = 0;
        _finished = false;
    }
    protected override int DecodeNext()
    {
        if (_finished)
        {
            return 0;
        }
        int code = ReadCode();
        if (code == -1 || code == 257)
        {
            _finished = true;
            return 0;
        }
        if (code == 256)
        {
            ResetTable();
            code = ReadCode();
            if (code == -1)
            {
                _finished = true;
                return 0;
            }
            if (code == 257)
            {
                return 0;
            }
            // After a clear, the first code only outputs its string, and no entry is added because
            // there is no previous string to extend.
            _previousCode = code;
            if (_table[code] == null)
            {
                _finished = true;
                return 0;
            }
            return SetOutput(_table[code]);
        }
        byte[] entry;
        if (code < _nextCode)
        {
            entry = _table[code];
            if (entry == null)
            {
                _finished = true;
                return 0;
            }
            byte[] prefix = _table[_previousCode];
            if (prefix != null)
            {
                AddEntry(prefix, entry[0]);
            }
            _previousCode = code;
            return SetOutput(entry);
        }
        // A code at or past the next free slot is the one being defined by this step: its string
        // is the previous string plus that string's own first byte, e.g. previous "ab" gives
        // "aba".
        byte[] previous = _table[_previousCode];
        if (previous == null)
        {
            _finished = true;
            return 0;
        }
        previous = Append(previous, previous[0]);
        AddToTable(previous);
        _previousCode = code;
        return SetOutput(previous);
    }
    private void ResetTable()
    {
        _nextCode = 258;
        _codeLength = 9;
        for (int i = 256; i < _table.Length; i++)
        {
            _table[i] = null;
        }
    }
    private int SetOutput(byte[] data)
    {
        Buffer = data;
        return data.Length;
    }
    private void AddEntry(byte[] prefix, byte value)
    {
        byte[] entry = Append(prefix, value);
        AddToTable(entry);
    }
    private void AddToTable(byte[] entry)
    {
        if (_nextCode >= 1 << 12 || _nextCode >= _table.Length)
        {
            return;
        }
        _table[_nextCode++] = entry;
        // With earlyChange 1 the width grows to 10 bits once 511 codes are assigned; with 0 it
        // grows at 512.
        int next = _nextCode + _earlyChange;
        if (next == 512)
        {
            _codeLength = 10;
        }
        else if (next == 1024)
        {
            _codeLength = 11;
        }
        else if (next == 2048)
        {
            _codeLength = 12;
        }
    }
    private byte[] Append(byte[] data, byte value)
    {
        int length = data.Length;
        byte[] result = new byte[length + 1];
        System.Array.Copy(data, 0, result, 0, length);
        result[length] = value;
        return result;
    }
    private int ReadCode()
    {
        while (_bitCount < _codeLength)
        {
            int value = _input.ReadByte();
            if (value == -1)
            {
                return -1;
            }
            _bitBuffer = _bitBuffer << 8 | value & 255;
            _bitCount += 8;
        }
        // Takes the top _codeLength buffered bits; e.g. a 9-bit code from two fresh bytes is bits
        // 15 to 7, which leaves 7 bits for the next code.
        int code = _bitBuffer >> _bitCount - _codeLength & (1 << _codeLength) - 1;
        _bitCount -= _codeLength;
        return code;
    }
}
