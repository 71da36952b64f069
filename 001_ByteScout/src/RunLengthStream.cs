/// <summary>
/// Decodes run-length data on demand. A header byte from 0 to 127 introduces that many plus one
/// literal bytes copied from the input. A header byte from 129 to 255 repeats the next byte 257
/// minus header times, and 128 or the end of input ends the data. The current run's remaining
/// length and kind persist between calls, so one run can span several Read or ReadByte calls.
/// </summary>
internal class RunLengthStream : ReadOnlyStreamBase
{
    private readonly System.IO.Stream _input;
    private bool _endOfData;
    private int _runLength;
    private byte _repeatValue;
    private bool _isRepeatRun;
    internal RunLengthStream(System.IO.Stream input)
    {
        _input = input;
        _endOfData = false;
        _runLength = 0;
        _repeatValue = 0;
        _isRepeatRun = false;
    }
    public override int Read(byte[] buffer, int offset, int count)
    {
        if (_endOfData)
        {
            return 0;
        }
        int total = 0;
        while (total < count)
        {
            if (IsRunFinished() && !ReadRunHeader())
            {
                return total;
            }
            // total is advanced by the whole run first; if that overshoots count, only the part
            // that fits is written below and the rest stays in _runLength.
            total += _runLength;
            if (total <= count)
            {
                if (_isRepeatRun)
                {
                    for (int i = 0; i < _runLength; i++)
                    {
                        buffer[offset + i] = _repeatValue;
                    }
                }
                else
                {
                    int read = _input.Read(buffer, offset, _runLength);
                    if (read != _runLength)
                    {
                        total = total - _runLength + read;
                        _endOfData = true;
                        return total;
                    }
                }
                offset += _runLength;
                _runLength = 0;
                continue;
            }
            // Equals the space left in the caller's range; e.g. count 10, 6 bytes written and a
            // 7-byte run give total 13, so 4 bytes are written and 3 remain for the next call.
            int needed = _runLength - total + count;
            if (_isRepeatRun)
            {
                for (int i = 0; i < needed; i++)
                {
                    buffer[offset + i] = _repeatValue;
                }
            }
            else
            {
                int read = _input.Read(buffer, offset, needed);
                if (read != needed)
                {
                    _endOfData = true;
                    return count - (needed - read);
                }
            }
            total = count;
            _runLength -= needed;
        }
        return total;
    }
    public override int ReadByte()
    {
        if (_endOfData)
        {
            return -1;
        }
        if (IsRunFinished() && !ReadRunHeader())
        {
            return -1;
        }
        _runLength--;
        if (_isRepeatRun)
        {
            return _repeatValue;
        }
        return _input.ReadByte();
    }
    private bool IsRunFinished()
    {
        return _runLength == 0;
    }
    private bool ReadRunHeader()
    {
        int header = _input.ReadByte();
        if (header == -1 || header == 128)
        {
            _endOfData = true;
            return false;
        }
        if (header < 128)
        {
            _runLength = header + 1;
            _isRepeatRun = false;
            return true;
        }
        // E.g. header 254 means 3 copies of the following byte.
        _runLength = 257 - header;
        int value = _input.ReadByte();
        if (value == -1)
        {
            _runLength = 0;
            return false;
        }
        _isRepeatRun = true;
        _repeatValue = (byte)value;
        return true;
    }
}
