/*
 * Holds a whole input in one byte array and reads it through a shared cursor, so each read, skip
 * or token call starts where the previous one stopped. ReadBytes, Peek and the searches leave the
 * cursor unmoved, except LastIndexOfFromEnd, which first puts it on the last byte. ReadToken
 * copies nothing: it hands a start and length to the ByteSpanParser built over the same array.
 * Multi-byte integers are read big-endian.
 */
using System;
using System.IO;

internal class ByteScanner
{
    private byte[] data;

    private ByteSpanParser sink;

    // Index
    private int cursor;

    // Index property
    public int Cursor
    {
        get
        {
            return cursor;
        }
        set
        {
            // Clamps positions past the end to the last byte, so with Length 10, setting 15 gives
            // 9. Negative values are stored as given. On an empty buffer, any non-negative value
            // becomes -1.
            if (value >= Length)
            {
                cursor = Length - 1;
            }
            else
            {
                cursor = value;
            }
        }
    }



    // Length
    public int Length
    {
        get
        {
            return data.Length;
        }
    }



    public ByteSpanParser Sink
    {
        get
        {
            return sink;
        }
    }

    public ByteScanner(string filepath)
    {
        // Loads the entire file into memory and closes it. The sink is built over the same array.
        FileStream fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
        this.data = new byte[fileStream.Length];
        fileStream.Position = 0L;
        fileStream.Read(this.data, 0, this.data.Length);
        fileStream.Close();
        this.sink = new ByteSpanParser(this.data);
    }



    /// <summary>
    /// Copy initial data from the stream
    /// </summary>
    public ByteScanner(Stream stream)
    {
        // The stream must be seekable with a known Length because it is rewound to 0. It is not
        // closed here, so the caller still owns it.
        this.data = new byte[stream.Length];
        stream.Position = 0L;
        stream.Read(this.data, 0, this.data.Length);
        this.sink = new ByteSpanParser(this.data);
    }



    public ByteScanner(byte[] buffer)
    {
        // The caller's array is used directly rather than copied, so later writes to it show up in
        // both the scanner and the sink.
        this.data = buffer;
        this.sink = new ByteSpanParser(this.data);
    }

    public byte[] GetBuffer()
    {
        return this.data;
    }

    public int ReadBytes(byte[] write_data)
    {
        // Returns -1 when fewer than write_data.Length bytes remain from the cursor. Otherwise it
        // returns the total buffer length and leaves the cursor in place, so the caller advances
        // it.
        int num = this.cursor + write_data.Length;
        if (num > this.Length)
        {
            return -1;
        }
        Array.Copy(this.data, this.cursor, write_data, 0, write_data.Length);
        return this.data.Length;
    }


    public int ReadByte()
    {
        if (this.cursor > this.Length - 1)
        {
            return -1;
        }
        if (this.Length == 0)
        {
            return -1;
        }
        this.cursor++;
        return this.data[this.cursor - 1];
    }

    // Reads 16-bit unsigned
    public int ReadUInt16()
    {
        // Big-endian: bytes 0x01 0x02 give 2 + 256 * 1 = 258. If only one byte remained, it is
        // still consumed and 0 is returned.
        int num = this.ReadByte();
        int num2 = this.ReadByte();
        if (num2 != -1)
        {
            return num2 + 256 * num;
        }
        return 0;
    }


    public long ReadUInt32()
    {
        // Uses a long so that values up to 4294967295 stay positive, and bytes 0, 0, 1, 0 give
        // 256. A missing fourth byte yields 0 after the earlier bytes were consumed.
        int num = this.ReadByte();
        int num2 = this.ReadByte();
        int num3 = this.ReadByte();
        int num4 = this.ReadByte();
        if (num4 != -1)
        {
            return num4 + 256L * num3 + 65536L * num2 + 16777216L * num;
        }
        return 0L;
    }


    public long ReadUInt64()
    {
        byte[] array = new byte[8];
        for (int i = 0; i < array.Length; i++)
        {
            int j = this.ReadByte();
            if (j == -1)
            {
                return 0L;
            }
            array[i] = (byte)j;
        }
        // Weights run 1, 256, 65536 and so on from the last byte, so byte 0 is the most
        // significant. A set top bit makes the long negative, and running out mid-read returns 0.
        long num = 0L;
        long num2 = 1L;
        for (int k = array.Length - 1; k >= 0; k--)
        {
            num += array[k] * num2;
            num2 *= 256L;
        }
        return num;
    }



    /// <summary>
    /// Compares byte values with char codes, so only characters up to 255 can match. Returns the
    /// first start at or after pos whose match ends by lastpos, or -1.
    /// </summary>
    public int IndexOfInRange(string src, int pos, int lastpos)
    {
        if (src.Length == 0)
        {
            return -1;
        }
        if (this.Length < src.Length)
        {
            return -1;
        }
        if (lastpos < 0)
        {
            return -1;
        }
        if (pos < 0 || pos + src.Length > lastpos)
        {
            return -1;
        }
        int length2 = src.Length;
        // The last candidate start is min(Length, lastpos) minus the pattern length. For example,
        // pos 0, lastpos 10 and a 3-character pattern try starts 0 through 7.
        int num = (this.Length < lastpos ? this.Length : lastpos) - length2;
        for (int num3 = pos; num3 <= num; num3++)
        {
            if (this.data[num3] == src[0] && this.data[num3 + length2 - 1] == src[length2 - 1])
            {
                bool flag = true;
                long num4 = num3 + 1;
                long num5 = 1L;
                while (num4 < num3 + length2 - 2)
                {
                    if (this.data[num4] != src[(int)num5])
                    {
                        flag = false;
                        break;
                    }
                    num4 += 1L;
                    num5 += 1L;
                }
                if (flag)
                {
                    return num3;
                }
            }
        }
        return -1;
    }

    // Find next character position
    public int IndexOfFromCursor(string find_chars)
    {
        return this.IndexOfInRange(find_chars, this.cursor, this.Length);
    }

    // Find backward next character position
    public int LastIndexOfFromEnd(string find_chars)
    {
        this.Cursor = this.Length - 1;
        return this.LastIndexOf(find_chars);
    }



    public int LastIndexOf(string find_chars)
    {
        if (find_chars.Length == 0)
        {
            return -1;
        }
        if (this.Length < find_chars.Length)
        {
            return -1;
        }
        int length2 = find_chars.Length;
        // Each position stands for the pattern's last byte and moves backward from the cursor,
        // which must be a valid index. Candidates are tried only while the position exceeds the
        // pattern length.
        int position = this.cursor;
        while (position > length2)
        {
            if (this.data[position] == find_chars[length2 - 1] && this.data[position - length2 + 1] == find_chars[0])
            {
                bool flag = true;
                long num2 = position - length2 + 2;
                long num3 = 1L;
                while (num2 < position - 1)
                {
                    if (this.data[num2] != find_chars[(int)num3])
                    {
                        flag = false;
                        break;
                    }
                    num2 += 1L;
                    num3 += 1L;
                }
                if (flag)
                {
                    return position - length2;
                }
            }
            position--;
        }
        return -1;
    }

    /// <summary>
    /// Reads the next token into the sink
    /// </summary>
    public void ReadToken()
    {
        // The first byte after whitespace is always taken, even if it is a delimiter, so "[" alone
        // is a one-byte token. Scanning stops on the next whitespace or delimiter without
        // consuming it. For example, "  /Type " from 0 gives start 2 and length 5.
        this.SkipWhitespace();
        int num = this.cursor;
        int num2 = 0;
        while (true)
        {
            num2++;
            this.cursor++;
            if (this.cursor >= this.Length)
            {
                // At the end the cursor rests at Length. If scanning began already at Length, the
                // extra step is undone, giving a zero-length token.
                if (this.cursor > this.Length)
                {
                    num2--;
                    this.cursor--;
                }
                break;
            }
            byte b = this.data[this.cursor];
            if (ByteScanner.IsWhitespace(b))
            {
                break;
            }
            if (ByteScanner.IsDelimiter(b))
            {
                break;
            }
        }
        this.sink.SetRange(num, num2);
    }



    /// <summary>
    /// Skips to Next Line
    /// </summary>
    public void SkipLine()
    {
        // Consumes through the next LF, CR or CR LF pair. The loop runs only while the cursor is
        // before the last byte, so a final byte is never consumed.
        while (this.cursor < this.Length - 1)
        {
            int num = this.data[this.cursor];
            this.cursor++;
            if (num == 10)
            {
                break;
            }
            if (num == 13)
            {
                if (this.Peek() == 10)
                {
                    this.cursor++;
                }
                break;
            }
        }
    }



    public int Peek()
    {
        if (this.cursor <= this.Length - 1)
        {
            return this.data[this.cursor];
        }
        return -1;
    }

    /// <summary>
    /// Skip spaces
    /// </summary>
    public void SkipWhitespace()
    {
        // Stops at the last byte even when it is whitespace.
        while (this.cursor < this.Length - 1 && ByteScanner.IsWhitespace(this.data[this.cursor]))
        {
            this.cursor++;
        }
    }



    public static bool IsWhitespace(int c)
    {
        // NUL, tab, LF, FF, CR and space.
        if (c == 0 || c == 9 || c == 10 || c == 12 || c == 13)
        {
            return true;
        }
        if (c == 32)
        {
            return true;
        }
        return false;
    }



    private static bool IsDelimiter(int c)
    {
        switch (c)
        {
            // The delimiters are %, (, ), /, <, >, [, ], { and }.
            case 37:
            case 40:
            case 41:
            case 47:
            case 60:
            case 62:
            case 91:
            case 93:
            case 123:
            case 125:
                return true;
        }
        return false;
    }
}
