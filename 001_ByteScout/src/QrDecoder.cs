/*
 * Turns decoded data into DataValue arrays by two routes. DecodeSegments walks an int codeword
 * stream, handing runs to CodewordDecoder methods that advance a shared position, adding single
 * fixed values for some codewords and stopping at 129. DecodeBlocks unpacks a bit array into bytes
 * according to the Tag, checks them against a checksum computed by the nested Crc16, and wraps
 * them as one text value.
 */
using System;
using System.Collections;
using System.Text;

class QrDecoder
{
    class Crc16
    {
        /// <summary>
        /// Maps each supported Tag to a 16-bit prefix hashed ahead of the data; ComputeCrc expects
        /// its tag to be one of these six.
        /// </summary>
        private static readonly Hashtable prefixes;

        static Crc16()
        {
            prefixes = new Hashtable();
            prefixes.Add(Tag.QRCode, 256);
            prefixes.Add(Tag.DataMatrix, 512);
            prefixes.Add(Tag.UPCEAN, 768);
            prefixes.Add(Tag.OTHER, 1024);
            prefixes.Add(Tag.MicroQRCode, 1280);
            prefixes.Add(Tag.PDF417, 1536);
        }

        public static ushort ComputeCrc(Tag tag, byte[] data)
        {
            byte[] buffer = new byte[data.Length + 2];

            // The prefix is stored big-endian, e.g. 1280 for MicroQRCode becomes bytes 5 and 0.
            int y = (int)prefixes[tag];
            buffer[0] = (byte)(y / 256);
            buffer[1] = (byte)(y % 256);
            Array.Copy(data, 0, buffer, 2, data.Length);

            buffer = ArrayUtils.PackBits(buffer);

            // Bitwise CRC over the packed bytes, most significant bit first, polynomial 0x1021,
            // starting from zero. The register is not masked to 16 bits, but higher bits never
            // reach the 0x8000 test or the result, so they have no effect.
            uint register = 0;
            for (int k = 0; k < buffer.Length; k++)
            {
                uint leftbits = (uint)buffer[k] << 8;

                for (int j = 0; j < 8; j++)
                {
                    if (((register ^ leftbits) & 0x8000) != 0)
                    {
                        register = (register << 1) ^ 0x1021;
                    }
                    else
                    {
                        register = register << 1;
                    }
                    leftbits = leftbits << 1;
                }
            }

            // Returns the low 16 register bits in reversed order, e.g. a register ending in 0x0001
            // yields 0x8000.
            ushort result = 0;
            for (int m = 0; m < 16; m++)
            {
                if ((register & (1 << m)) != 0)
                {
                    result |= (ushort)(1 << (15 - m));
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Reads until the codewords run out or 129 appears. The ASCII branch leaves advancing position
    /// entirely to DecodeAscii, so each such call has to consume at least one codeword.
    /// </summary>
    public static DataValue[] DecodeSegments(int[] codewords, Encoding encoding)
    {
        int position = 0;
        ArrayList values = new ArrayList();
        bool finished = false;

        while (position < codewords.Length && !finished)
        {
            int c = codewords[position];

            // Values below 230 other than 129, plus 235, start an ASCII run without being skipped
            // here; the other branches step past their codeword before calling the sub-decoder.
            if ((c < 230 && c != 129) || c == 235)
            {
                DataValue[] ascii = CodewordDecoder.DecodeAscii(codewords, ref position);
                if (ascii.Length > 0)
                {
                    values.AddRange(ascii);
                }
                continue;
            }

            switch (c)
            {
                case 129:
                    finished = true;
                    break;
                case 230:
                    position++;
                    DataValue[] c40 = CodewordDecoder.DecodeTriples(codewords, ref position, CodewordDecoder.C40Set);
                    if (c40.Length > 0)
                    {
                        values.AddRange(c40);
                    }
                    break;
                case 231:
                    position++;
                    DataValue[] bytes = CodewordDecoder.DecodeBase256(codewords, ref position, encoding);
                    if (bytes.Length > 0)
                    {
                        values.AddRange(bytes);
                    }
                    break;
                case 238:
                    position++;
                    DataValue[] x12 = CodewordDecoder.DecodeX12(codewords, ref position);
                    if (x12.Length > 0)
                    {
                        values.AddRange(x12);
                    }
                    break;
                case 239:
                    position++;
                    DataValue[] text = CodewordDecoder.DecodeTriples(codewords, ref position, CodewordDecoder.TextSet);
                    if (text.Length > 0)
                    {
                        values.AddRange(text);
                    }
                    break;
                case 240:
                    position++;
                    DataValue[] edifact = CodewordDecoder.DecodeEdifact(codewords, ref position);
                    if (edifact.Length > 0)
                    {
                        values.AddRange(edifact);
                    }
                    break;
                case 242:
                    position++;
                    values.Add(CodewordDecoder.DecodeExtended(codewords, ref position));
                    break;
                case 232:
                    position++;
                    values.Add(new FixedValueOne());
                    break;
                case 233:
                    position++;
                    values.Add(CodewordDecoder.DecodeStructuredAppend(codewords, ref position));
                    break;
                case 234:
                    position++;
                    values.Add(new FixedValueFour());
                    break;
                case 236:
                    position++;
                    values.Add(new FixedValueTwo());
                    break;
                case 237:
                    position++;
                    values.Add(new FixedValueThree());
                    break;
                // Codewords with no branch, such as 241 or anything above 242, are skipped one at
                // a time.
                default:
                    position++;
                    break;
            }
        }

        DataValue[] result = new DataValue[values.Count];
        values.CopyTo(result);
        return result;
    }

    /// <summary>
    /// Splits the first count*width bits into count values of width bits, the first bit of each
    /// group least significant, e.g. width 7 with bits 1,0,1,0,0,0,0 gives 5; null when too few
    /// bits.
    /// </summary>
    private static byte[] UnpackBits(BitArray bits, int count, int width)
    {
        if (bits.Length < count * width)
        {
            return null;
        }

        byte[] output = new byte[count];
        for (int off = 0; off < count; off++)
        {
            int realoff = off * width;
            for (int nn = 0; nn < width; nn++)
            {
                if (bits[realoff++])
                {
                    output[off] = (byte) (output[off] | ((1 << nn)));
                }
            }
        }

        return output;
    }

    /// <summary>
    /// Returns null when unpacking yields null or the checksum over the bytes does not match;
    /// PDF417 uses 8-bit groups, MicroQRCode 7-bit groups, and four other tags go through
    /// ReadCodewords.
    /// </summary>
    public static DataValue[] DecodeBlocks(BitArray bits, int count, Tag tag, ushort checksum, Encoding encoding)
    {
        byte[] array;
        switch (tag)
        {
            case Tag.PDF417:
                array = UnpackBits(bits, count, 8);
                break;
            case Tag.MicroQRCode:
                array = UnpackBits(bits, count, 7);
                break;
            case Tag.QRCode:
            case Tag.DataMatrix:
            case Tag.UPCEAN:
            case Tag.OTHER:
                array = CodewordDecoder.ReadCodewords(bits, count, tag);
                break;
            default:
                array = new byte[0];
                break;
        }

        if (array == null)
        {
            return null;
        }

        if (Crc16.ComputeCrc(tag, array) != checksum)
        {
            return null;
        }

        // Only PDF417 bytes are wrapped together with the given Encoding; other tags use a
        // TextValue without it.
        if (tag == Tag.PDF417)
        {
            return new DataValue[] { new EncodedTextValue(array, encoding), };
        }

        return new DataValue[] { new TextValue(array)};
    }
}
