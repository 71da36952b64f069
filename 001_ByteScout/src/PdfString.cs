using System.IO;
using System.Text;

/// <summary>
/// Holds raw string bytes and a flag that selects hex or literal output. Accept optionally encrypts
/// the bytes into context.scratchBuffer, then writes them in the chosen form. GetText reads the
/// bytes back as text.
/// </summary>
internal class PdfString : PdfObject
{
    public int Depth
    {
        get
        {
            return -1;
        }
        set
        {
        }
    }

    public PdfString(byte[] data, bool hex)
    {
        this.data = data;
        this.hex = hex;
    }

    /// <summary>
    /// Stores the text as UTF-16 big-endian behind a two-byte byte-order mark, so "Hi" becomes 6
    /// bytes. hex stays false, so this string is written in literal form.
    /// </summary>
    public PdfString(string text)
    {
        this.data = new byte[text.Length * 2 + 2];
        this.data[0] = 254;
        this.data[1] = 255;
        Encoding.BigEndianUnicode.GetBytes(text, 0, text.Length, this.data, 2);
    }

    public void Accept(WriteContext context)
    {
        byte[] bytes = this.data;
        int length = this.data.Length;
        if (context.filter != null)
        {
            context.filter.ComputeObjectKey(context.parmOffset, context.parmLength, CryptScope.String);
            MemoryStream scratch = context.scratchBuffer;
            scratch.SetLength(0L);
            // The encrypted bytes go into the shared scratch buffer. Because GetBuffer can be
            // longer than the content, length is taken from the stream and not from the array.
            context.filter.DecryptBytes(this.data, 0, this.data.Length, scratch, CryptScope.String);
            length = (int)scratch.Length;
            bytes = scratch.GetBuffer();
        }

        if (this.hex)
        {
            this.WriteHex(context.output, bytes, 0, length);
            return;
        }
        this.WriteLiteral(context.output, bytes, 0, length);
    }

    public PdfObject Clone()
    {
        return new PdfString(this.data, this.hex);
    }

    public byte[] GetBytes()
    {
        return this.data;
    }

    public string GetText()
    {
        int length = this.data.Length;
        int minimum = 2;
        // Only data that starts with the byte-order mark written by the text constructor is
        // decoded as UTF-16. Anything else, including empty data, goes to AsciiHelper.
        if (length >= minimum && this.data[0] == 254 && this.data[1] == 255)
        {
            return Encoding.BigEndianUnicode.GetString(this.data, 2, this.data.Length - 2);
        }
        return AsciiHelper.ToAsciiString(this.data);
    }

    public override string ToString()
    {
        return this.GetText();
    }

    public void Visit(ResourceBuilder resources)
    {
    }

    /// <summary>
    /// Wraps the bytes in parentheses. Parentheses, backslash, CR and LF are each preceded by a
    /// backslash, and CR and LF are then written as the letters r and n instead of the raw byte.
    /// </summary>
    private void WriteLiteral(Stream stream, byte[] bytes, int offset, int end)
    {
        stream.WriteByte(40);
        while (offset < end)
        {
            bool flag = bytes[offset] == 40 || bytes[offset] == 41 || bytes[offset] == 92 || bytes[offset] == 13 || bytes[offset] == 10;
            if (flag)
            {
                stream.WriteByte(92);
            }
            bool flag2 = bytes[offset] == 13;
            if (flag2)
            {
                stream.WriteByte(114);
            }
            else
            {
                bool flag3 = bytes[offset] == 10;
                if (flag3)
                {
                    stream.WriteByte(110);
                }
                else
                {
                    stream.WriteByte(bytes[offset]);
                }
            }
            offset++;
        }
        stream.WriteByte(41);
    }

    /// <summary>
    /// Writes each byte as two uppercase hex digits inside angle brackets. For example, 171 gives
    /// high 10 and low 11, which are written as 'A' then 'B'.
    /// </summary>
    private void WriteHex(Stream stream, byte[] bytes, int offset, int end)
    {
        stream.WriteByte(60);
        while (offset < end)
        {
            byte high = (byte)(bytes[offset] / 16);
            byte low = (byte)(bytes[offset] - high * 16);
            bool flag = high >= 10;
            if (flag)
            {
                high = (byte)(55 + high);
            }
            else
            {
                high += 48;
            }
            bool flag2 = low >= 10;
            if (flag2)
            {
                low = (byte)(55 + low);
            }
            else
            {
                low += 48;
            }
            stream.WriteByte(high);
            stream.WriteByte(low);
            offset++;
        }
        stream.WriteByte(62);
    }

    private readonly byte[] data;

    private readonly bool hex;
}
