/*
 * Compresses byte streams into deflate output, optionally wrapped in a gzip header and trailer.
 * Callers pass input to SetInput, call Deflate with an output buffer until NeedsInput is true,
 * then call Finish. Deflate copies input into the SlidingWindow, which turns it into literal and
 * match tokens. BitOutput encodes those tokens as codes from DeflateTables. Pending bits stay in
 * BitOutput between calls, so each Deflate or Finish call continues the same bit stream in a new
 * buffer and returns the number of bytes it filled.
 */
using System;

/// <summary>
/// Deflater is an independent class which implements compression
/// of byte streams using the deflate algorithm.
/// </summary>
internal class DeflateEncoder
{
    /// <summary>
    /// Each header is written only on the first Deflate call.
    /// </summary>
    private bool headerWritten, gzipHeaderWritten;
    private bool gzip;
    /// <summary>
    /// CRC for the gzip trailer; it and totalIn are updated only when gzip is set.
    /// </summary>
    private uint checksum;
    private uint totalIn;
    private SlidingWindow window;
    private InputBuffer input;
    private BitOutput output;
    private MatchToken token;
    /// <summary>
    /// Set by Deflate; Finish writes the end symbol and trailer only after at least one Deflate
    /// call.
    /// </summary>
    private bool deflated;
    /// <summary>
    /// Creates a new deflater.
    /// If gzip is true, the output of the deflator is wrapped
    /// in a gzip header and trailer.
    /// </summary>
    public DeflateEncoder(bool gzip)
    {
        this.gzip = gzip;
        window = new SlidingWindow();
        input = new InputBuffer();
        output = new BitOutput();
        token = new MatchToken();
    }
    /// <summary>
    /// Sets the input, that should be compressed.
    /// </summary>
    public void SetInput(byte[] buffer, int offset, int count)
    {
        input.Buffer = buffer;
        input.Available = count;
        input.Offset = offset;
    }
    /// <summary>
    /// Returns true, if all input data is consumed.
    /// </summary>
    public bool NeedsInput()
    {
        return input.Available == 0 && window.Available == 0;
    }
    public int Deflate(byte[] buffer)
    {
        output.SetOutput(buffer);
        if (gzip && !gzipHeaderWritten)
        {
            // WriteTrailer emits the 10-byte gzip header; the level passed is not 10, so the
            // extra-flags byte is 4.
            output.WriteTrailer(3);
            gzipHeaderWritten = true;
        }
        if (!headerWritten)
        {
            headerWritten = true;
            // Copies the fixed header bytes and leaves 9 bits pending, so the first token's bits
            // are appended above them.
            output.WriteHeader();
        }
        do
        {
            int count;
            // Copies as much input as the window has room for; when the window is full, count is 0
            // and only the token loop below can free space.
            while ((count = window.Free < input.Available ? window.Free : input.Available) > 0)
            {
                window.Append(input.Buffer, input.Offset, count);
                if (gzip)
                {
                    checksum = GzipCrc32.Update(checksum, input.Buffer, input.Offset, count);
                    uint total = totalIn + (uint)count;
                    // A sum smaller than the old total means the 32-bit count wrapped; for
                    // example, 4294967295 + 2 gives 1. That case throws rather than record a wrong
                    // size.
                    if (total < totalIn)
                    {
                        throw new OutputOverflowException("Adler wrap");
                    }
                    totalIn = total;
                }
                input.Consume(count);
            }
            // HasSpace keeps more than 16 bytes free, and a token makes at most five WriteBits
            // calls of at most two bytes each, so one token cannot overrun the buffer.
            while (window.Available > 0 && output.HasSpace())
            {
                window.NextToken(token);
                if (token.Kind == Depth2.Literal)
                {
                    output.WriteLiteral(token.Literal);
                }
                else if (token.Kind == Depth2.Match)
                {
                    output.WriteMatch(token.Length, token.Distance);
                }
                else
                {
                    // The skipped byte comes before the longer match that starts one byte later.
                    output.WriteLiteral(token.Literal);
                    output.WriteMatch(token.Length, token.Distance);
                }
            }
        } while (output.HasSpace() && !this.NeedsInput());
        deflated = true;
        return output.Position;
    }
    public int Finish(byte[] buffer)
    {
        output.SetOutput(buffer);
        if (deflated)
        {
            // Symbol 256 is the deflate end-of-block code; each entry holds its bit count in the
            // low 5 bits and the code above them.
            uint code = DeflateTables.LiteralCodes[256];
            int bits = (int)code & 31;
            output.WriteBits(bits, code >> 5);
            // Pads the last partial byte with zero bits, so the gzip trailer starts on a byte
            // boundary.
            output.FlushBits();
            if (gzip)
            {
                output.WriteChecksum(checksum, totalIn);
            }
        }
        return output.Position;
    }
    /// <summary>
    /// This class is used to write pending bits to the output stream.
    /// </summary>
    internal class BitOutput
    {
        private byte[] buffer;
        private int position; /* next byte to write in buffer */
        private uint bitBuffer;   /* pending bits */
        private int bitCount;      /* number of bits in pending */
        /// <summary>
        /// Maps distances to distance codes.
        /// </summary>
        static byte[] distanceCodes;
        static BitOutput()
        {
            // Holds 512 entries: 256 for distances below 256, indexed directly, and 256 indexed by
            // distance >> 7.
            distanceCodes = new byte[512];
            InitTables();
        }
        internal static void InitTables()
        {
            int index = 0;
            int code;
            for (code = 0; code < 16; code++)
            {
                for (int i = 0; i < (1 << DeflateTables.DistanceExtraBits[code]); i++)
                    distanceCodes[index++] = (byte)code;
            }

            // index counts the entries filled by codes 0 to 15. Dividing by 128 gives the start in
            // the coarse half, where each entry covers 128 distances, hence the extra-bit count
            // minus 7.
            index >>= 7;
            for (; code < 30; code++)
            {
                for (int i = 0; i < (1 << (DeflateTables.DistanceExtraBits[code] - 7)); i++)
                    distanceCodes[256 + index++] = (byte)code;
            }
        }
        /// <summary>
        /// Reset internal state of Pending.
        /// </summary>
        internal void SetOutput(byte[] buffer)
        {
            // Only the byte position resets, so pending bits carry into the new buffer.
            this.buffer = buffer;
            position = 0;
        }
        /// <summary>
        /// Returns true if the output buffer has room for more symbols.
        /// </summary>
        internal bool HasSpace()
        {
            return (buffer.Length - position > 16);
        }
        /// <summary>
        /// The total bytes of output written.
        /// </summary>
        internal int Position
        {
            get
            {
                return position;
            }
        }
        /// <summary>
        /// Gets free space in output buffer.
        /// </summary>
        internal int Remaining
        {
            get
            {
                return buffer.Length - position;
            }
        }
        internal void WriteHeader()
        {
            System.Array.Copy(DeflateTables.HeaderBytes, 0, buffer, position, DeflateTables.HeaderBytes.Length);
            position += DeflateTables.HeaderBytes.Length;

            bitCount = 9;
            bitBuffer = 34;
        }
        internal void WriteMatch(int length, int distance)
        {
            // Length 3 reads entry 257 and length 258 reads entry 512. Codes longer than 16 bits
            // are split, so no single WriteBits call adds more than 16 bits.
            uint code = DeflateTables.LiteralCodes[(254 + length)];
            int bits = (int)code & 31;
            if (bits <= 16)
            {
                /* The bits fit into the short entry */
                WriteBits(bits, code >> 5);
            }
            else
            {
                WriteBits(16, (code >> 5) & 0xffff);
                WriteBits(bits - 16, code >> 21);
            }
            // Distance entries hold the code length in bits 0-3, the extra-bit count in bits 4-7
            // and the code from bit 8.
            code = DeflateTables.DistanceCodes[GetLengthCode(distance)];
            WriteBits((int)code & 15, code >> 8);
            int extraBits = (int)(code >> 4 & 15);
            if (extraBits > 0)
                WriteBits(extraBits, (uint)distance & DeflateTables.ExtraBitMasks[extraBits]);
        }
        internal void WriteChecksum(uint checksum, uint size)
        {
            // Writes the CRC and then the input size, each as four bytes, least significant first.
            buffer[position++] = (byte)(checksum & 0xff);
            buffer[position++] = (byte)((checksum >> 8) & 0xff);
            buffer[position++] = (byte)((checksum >> 16) & 0xff);
            buffer[position++] = (byte)((checksum >> 24) & 0xff);
            buffer[position++] = (byte)(size & 0xff);
            buffer[position++] = (byte)((size >> 8) & 0xff);
            buffer[position++] = (byte)((size >> 16) & 0xff);
            buffer[position++] = (byte)((size >> 24) & 0xff);
        }
        internal void WriteTrailer(int level)
        {
            buffer[position++] = 31;
            buffer[position++] = 139;
            buffer[position++] = 8;
            buffer[position++] = 0;
            buffer[position++] = 0;
            buffer[position++] = 0;
            buffer[position++] = 0;
            buffer[position++] = 0;
            if (level == 10)
                buffer[position++] = 2; /* XFL_MAX */
            else
                buffer[position++] = 4; /* XFL_FAST */
            buffer[position++] = 0;
        }
        internal void WriteLiteral(byte value)
        {
            uint code = DeflateTables.LiteralCodes[value];
            WriteBits((int)code & 31, code >> 5);
        }
        internal void WriteBits(int count, uint bits)
        {
            // New bits go above the pending ones. With fewer than 16 pending and count at most 16,
            // the total fits in 32 bits. At 16 or more pending bits, two bytes are written, low
            // byte first, and the rest is kept.
            bitBuffer |= bits << bitCount;
            bitCount += count;
            if (bitCount >= 16)
            {
                buffer[position++] = (byte)bitBuffer;
                buffer[position++] = (byte)(bitBuffer >> 8);
                bitBuffer >>= 16;
                bitCount -= 16;
            }
        }
        internal int GetLengthCode(int distance)
        {
            // For example, distance 1000 reads entry 256 + (1000 >> 7) = 263.
            return distanceCodes[distance < 256 ? distance : 256 + (distance >> 7)];
        }
        internal void FlushBits()
        {
            while (bitCount >= 8)
            {
                buffer[position++] = (byte)bitBuffer;
                bitBuffer >>= 8;
                bitCount -= 8;
            }
            if (bitCount > 0)
            {
                buffer[position++] = (byte)bitBuffer;
                bitCount = 0;
            }
        }
    }

}
