/*
 * Checks a dash-separated license key against a company name given in three parts and a numeric
 * Checksum, and supplies the table-driven CRC that this check relies on. Validate strips the
 * dashes and uses the last four hex digits as a repeating XOR mask over the rest. It then reads
 * fixed fields from the decoded digits: an 8-digit CRC of the company text, a level digit, two
 * option digits that become eight flags, a four-digit id compared with Checksum and, for longer
 * keys, an expiry date. KeyPartOne, KeyPartTwo, KeyPartThree, Checksum and LicenseKey must be set
 * before Validate is called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal class KeyValidator
{
    public KeyValidator()
    {
    }

    /// <summary>
    /// Option byte decoded from digits 9 and 10; each BitFlag field below copies one of its bits
    /// once a Validate call gets that far.
    /// </summary>
    private byte _options;
    public bool BitFlag0;
    public bool BitFlag1;
    public bool BitFlag2;
    public bool BitFlag3;
    public bool BitFlag4;
    public bool BitFlag5;
    public bool BitFlag6;
    public bool BitFlag7;

    private byte _level;
    private string _keyPartTwo;
    private string _keyPartThree;
    private string _keyPartOne;
    private Int16 _checksum;
    private string _licenseKey;

    public byte Level
    {
        get
        {
            return _level;
        }

        set
        {
            // Values above 15 are clamped to 15, the largest single hex digit. Validate writes
            // _level directly and skips this clamp, but it only ever stores one hex digit.
            _level = value < 16 ? value : (byte)15;
        }
    }

    public string KeyPartTwo
    {
        get
        {
            return _keyPartTwo;
        }

        set
        {
            _keyPartTwo = value;
        }
    }

    public string KeyPartThree
    {
        get
        {
            return _keyPartThree;
        }

        set
        {
            _keyPartThree = value;
        }
    }

    public string KeyPartOne
    {
        get
        {
            return _keyPartOne;
        }

        set
        {
            _keyPartOne = value;
        }
    }

    public Int16 Checksum
    {
        get
        {
            return _checksum;
        }

        set
        {
            _checksum = value;
        }
    }

    /// <summary>
    /// Validate replaces this value with the dash-free key, so after a call it no longer holds what
    /// the caller assigned.
    /// </summary>
    public string LicenseKey
    {
        get
        {
            return _licenseKey;
        }

        set
        {
            _licenseKey = value;
        }
    }

    /// <summary>
    /// Returns true only when decoded digits 0 to 7 equal the CRC of the company text and the
    /// decoded id equals Checksum. Any parse or range error is caught and yields false. isExpired
    /// and expirationDate are written only for the dated key form.
    /// </summary>
    public bool Validate(ref bool isExpired, ref DateTime expirationDate)
    {
        bool result = false;

        if (string.IsNullOrEmpty(LicenseKey))
            return result;

        // Lengths here are counted with dashes; any other length fails before any parsing.
        if (LicenseKey.Length != 23 && LicenseKey.Length != 33)
            return false;

        //  Prepearing...
        string sourceString = LicenseKey;
        // LicenseKey is rebuilt below from the non-dash characters of the original.
        LicenseKey = "";

        try
        {
            //  Deleting '-'
            for (int fors = 0; fors < sourceString.Length; fors++)
            {
                if (sourceString[fors] != '-')
                {
                    LicenseKey += sourceString[fors];
                }
            }

            //  Getting key length
            int keyLength = LicenseKey.Length;

            //  Getting key
            string mask = LicenseKey.Substring(LicenseKey.Length - 4);
            // The last four characters are the mask, and the remainder is decoded in place.
            sourceString = LicenseKey.Substring(0, LicenseKey.Length - 4);

            //  Prepearing for decrypting
            int i = 0;
            string sval = "";

            //  Decrypting
            while (i < sourceString.Length)
            {
                for (int j = 0; j < mask.Length; j++)
                {
                    // Each digit is XORed with the mask digit at its position modulo 4. For
                    // example, data 'A' (10) with mask '3' gives 9. Both values are at most 15, so
                    // the result is one hex digit, and Remove plus Insert keep the length and
                    // field offsets unchanged. A non-hex character makes int.Parse throw, and the
                    // key then fails.
                    int val = int.Parse(sourceString[i].ToString(), System.Globalization.NumberStyles.HexNumber);
                    int val1 = int.Parse(mask[j].ToString(), System.Globalization.NumberStyles.HexNumber);

                    sval = string.Format("{0:X0}", val ^ val1);

                    sourceString = sourceString.Remove(i, 1);
                    sourceString = sourceString.Insert(i, sval);

                    i++;

                    // Stops in the middle of the mask when the data length is not a multiple of
                    // four; the outer while then ends as well.
                    if (i >= sourceString.Length)
                        break;
                }
            }

            //  Getting control summ
            sval = sourceString.Substring(11, 4);

            //  Getting date
            if (keyLength == 27)
            {
                // Reached only when 27 characters remained after dash removal. That leaves 23
                // decoded digits, and digits 15 to 22 hold a yyyyMMdd date. ParseExact throws on
                // an invalid date, and the catch turns that into false.
                DateTime date = DateTime.ParseExact(sourceString.Substring(15, 8), "yyyyMMdd",
                    System.Globalization.CultureInfo.InvariantCulture);

                expirationDate = date;

                DateTime date1 = DateTime.ParseExact(BuildInfo.BuildDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);

                // A date earlier than the build date counts as expired and fails the key; an equal
                // date passes.
                if (date < date1)
                {
                    isExpired = true;
                    return false;
                }
            }

            //  Decoding ID.
            int k =    int.Parse(sval[0].ToString(), System.Globalization.NumberStyles.HexNumber) * 4096;
            // Digits 11 to 14 form a big-endian 16-bit value. For example, "1A2F" gives 1*4096 +
            // 10*256 + 2*16 + 15 = 6703.
            k += 256 * int.Parse(sval[1].ToString(), System.Globalization.NumberStyles.HexNumber);
            k += 16 * int.Parse(sval[2].ToString(), System.Globalization.NumberStyles.HexNumber);
            k += int.Parse(sval[3].ToString(), System.Globalization.NumberStyles.HexNumber);

            // The largest possible value is FFFF = 65535, so the cast loses nothing.
            ushort uintKITD = (ushort)k;

            //  Getting options.
            sval = sourceString.Substring(9, 2);

            _options = 0;
            // Digits 9 and 10 form the option byte. For example, "A5" is 165, binary 10100101,
            // which sets BitFlag7, BitFlag5, BitFlag2 and BitFlag0.
            _options = (byte)(16 * int.Parse(sval[0].ToString(), System.Globalization.NumberStyles.HexNumber));
            _options += (byte)(int.Parse(sval[1].ToString(), System.Globalization.NumberStyles.HexNumber));

            BitFlag7 = ((_options >> 7) & 1) == 1;
            BitFlag6 = ((_options >> 6) & 1) == 1;
            BitFlag5 = ((_options >> 5) & 1) == 1;
            BitFlag4 = ((_options >> 4) & 1) == 1;
            BitFlag3 = ((_options >> 3) & 1) == 1;
            BitFlag2 = ((_options >> 2) & 1) == 1;
            BitFlag1 = ((_options >> 1) & 1) == 1;
            BitFlag0 = (_options & 1) == 1;

            //  Getting product id.
            sval = sourceString.Substring(8, 1);
            _level = 0;
            // Digit 8 is a single hex digit, so the level read here is 0 to 15.
            _level = (byte)int.Parse(sval[0].ToString(), System.Globalization.NumberStyles.HexNumber);

            //  Prepearing for validate company id.
            string t = KeyPartOne + KeyPartTwo + KeyPartThree;

            sval = "";

            for (int j = 0; j < t.Length; j++)
            {
                // Spaces and control characters (code 32 and below) are dropped, so spacing in the
                // company parts does not change the CRC. A null part concatenates as an empty
                // string.
                if (t[j] <= 32)
                    continue;

                sval += t[j];
            }


            Crc323 crc = new Crc323();

            // The CRC fits in 32 bits, and X8 pads it to exactly eight uppercase hex digits to
            // line up with decoded digits 0 to 7.
            UInt32 crc32 = (UInt32)crc.ComputeString(sval);

            sval = string.Format("{0:X8}", crc32);

            //  Prepearing for validate all key.
            sourceString = sourceString.Remove(8, (sourceString.Length - 8));
            sourceString = sourceString.ToUpper();
            sval = sval.ToUpper();

            //  Validating.
            if (sval != sourceString || uintKITD != Checksum)
                result = false;
            else
                result = true;
        }

        catch
        {
            // Any exception, whether from parsing, substring ranges or CRC work, makes the key
            // invalid instead of propagating.
            result = false;
        }

        return result;
    }
}

/// <summary>
/// Table-driven CRC over bytes. Each step indexes the table with the low byte of the running value
/// XOR the input byte, then XORs that entry with the running value shifted right by 8. The running
/// value starts at 0xFFFFFFFF and is XORed with it again at the end. The Compute methods keep a
/// local running value, while Reset, Update and GetValue share the crcValue field.
/// </summary>
class Crc323
{
    public Crc323()
    {
    }
    

    private static readonly UInt64[] crcTable;
    private static readonly System.Text.Encoding encoding;
    private static readonly UInt64 initialValue;
    /// <summary>
    /// This instance initializer runs after the static constructor has set initialValue, so each
    /// new instance starts at 0xFFFFFFFF.
    /// </summary>
    private UInt64 crcValue = initialValue;

    public Int64 ComputeCrc(Stream stream)
    {
        // Needs a stream whose Length and Position are available, that is, a seekable one.
        return ComputeRange(stream, 0, stream.Length);
    }

    public Int64 ComputeRange(Stream stream, Int64 offset, Int64 count)
    {
        UInt64 crc = initialValue;

        // Only the end of the range is checked; it must lie within the stream.
        if (offset + count > stream.Length)
            throw new Exception("Error index!");

        // The caller's position is saved here and restored after reading, even when a read fails.
        long position = stream.Position;

        try
        {
            stream.Position = offset;

            byte value;
            //
            //  Проверяем
            var reader = new BinaryReader(stream);
            for (long i = offset; i < offset + count; i++)
            {
                value = Convert.ToByte(reader.ReadByte());
                crc = crcTable[(crc & 0xFF) ^ value] ^ (crc >> 8);
            }
        }
        catch (Exception e)
        {
            // A read failure is printed rather than rethrown, and the CRC of the bytes read so far
            // is returned.
            Console.WriteLine(e.ToString());
        }

        stream.Position = position;

        // Table entries and the initial value fit in 32 bits, so the result is never negative and
        // Convert.ToInt64 cannot overflow.
        return Convert.ToInt64(crc ^ initialValue);
    }

    public Int64 ComputeString(string text)
    {
        // Text is turned into bytes with code page 28591 before hashing, so the result depends on
        // that encoding as well as on the characters.
        byte[] bytes = encoding.GetBytes(text);

        return ComputeBytes(bytes);
    }

    public Int64 ComputeBytes(Byte[] data)
    {
        UInt64 crc = initialValue;

        for (Int64 index = 0; index < data.Length; index++)
        {
            crc = crcTable[(crc & 0xFF) ^ data[index]] ^ (crc >> 8);
        }

        return Convert.ToInt64(crc ^ initialValue);
    }

    public void Reset()
    {
        // Reset, then one Update per byte, then GetValue gives the same result that ComputeBytes
        // gives for those bytes.
        crcValue = initialValue;
    }

    public Int64 GetValue()
    {
        return Convert.ToInt64(crcValue ^ initialValue);
    }

    public void Update(byte value)
    {
        crcValue = crcTable[(crcValue & 0xFF) ^ value] ^ (crcValue >> 8);
    }

    /// <summary>
    /// Runs once before the class is first used, so encoding, initialValue and crcTable are set
    /// before any instance or method needs them.
    /// </summary>
    static Crc323()
    {
        encoding = System.Text.Encoding.GetEncoding(28591);
        initialValue = 0xFFFFFFFF;

        // 256 entries, one for each byte value 0 to 255 that the lookup index can take.
        crcTable = new UInt64[]
        {
            0x00000000, 0x77073096, 0xEE0E612C, 0x990951BA, 0x076DC419, 0x706AF48F, 0xE963A535, 0x9E6495A3,
            0x0EDB8832, 0x79DCB8A4, 0xE0D5E91E, 0x97D2D988, 0x09B64C2B, 0x7EB17CBD, 0xE7B82D07, 0x90BF1D91,
            0x1DB71064, 0x6AB020F2, 0xF3B97148, 0x84BE41DE, 0x1ADAD47D, 0x6DDDE4EB, 0xF4D4B551, 0x83D385C7,
            0x136C9856, 0x646BA8C0, 0xFD62F97A, 0x8A65C9EC, 0x14015C4F, 0x63066CD9, 0xFA0F3D63, 0x8D080DF5,
            0x3B6E20C8, 0x4C69105E, 0xD56041E4, 0xA2677172, 0x3C03E4D1, 0x4B04D447, 0xD20D85FD, 0xA50AB56B,
            0x35B5A8FA, 0x42B2986C, 0xDBBBC9D6, 0xACBCF940, 0x32D86CE3, 0x45DF5C75, 0xDCD60DCF, 0xABD13D59,
            0x26D930AC, 0x51DE003A, 0xC8D75180, 0xBFD06116, 0x21B4F4B5, 0x56B3C423, 0xCFBA9599, 0xB8BDA50F,
            0x2802B89E, 0x5F058808, 0xC60CD9B2, 0xB10BE924, 0x2F6F7C87, 0x58684C11, 0xC1611DAB, 0xB6662D3D,
            0x76DC4190, 0x01DB7106, 0x98D220BC, 0xEFD5102A, 0x71B18589, 0x06B6B51F, 0x9FBFE4A5, 0xE8B8D433,
            0x7807C9A2, 0x0F00F934, 0x9609A88E, 0xE10E9818, 0x7F6A0DBB, 0x086D3D2D, 0x91646C97, 0xE6635C01,
            0x6B6B51F4, 0x1C6C6162, 0x856530D8, 0xF262004E, 0x6C0695ED, 0x1B01A57B, 0x8208F4C1, 0xF50FC457,
            0x65B0D9C6, 0x12B7E950, 0x8BBEB8EA, 0xFCB9887C, 0x62DD1DDF, 0x15DA2D49, 0x8CD37CF3, 0xFBD44C65,
            0x4DB26158, 0x3AB551CE, 0xA3BC0074, 0xD4BB30E2, 0x4ADFA541, 0x3DD895D7, 0xA4D1C46D, 0xD3D6F4FB,
            0x4369E96A, 0x346ED9FC, 0xAD678846, 0xDA60B8D0, 0x44042D73, 0x33031DE5, 0xAA0A4C5F, 0xDD0D7CC9,
            0x5005713C, 0x270241AA, 0xBE0B1010, 0xC90C2086, 0x5768B525, 0x206F85B3, 0xB966D409, 0xCE61E49F,
            0x5EDEF90E, 0x29D9C998, 0xB0D09822, 0xC7D7A8B4, 0x59B33D17, 0x2EB40D81, 0xB7BD5C3B, 0xC0BA6CAD,
            0xEDB88320, 0x9ABFB3B6, 0x03B6E20C, 0x74B1D29A, 0xEAD54739, 0x9DD277AF, 0x04DB2615, 0x73DC1683,
            0xE3630B12, 0x94643B84, 0x0D6D6A3E, 0x7A6A5AA8, 0xE40ECF0B, 0x9309FF9D, 0x0A00AE27, 0x7D079EB1,
            0xF00F9344, 0x8708A3D2, 0x1E01F268, 0x6906C2FE, 0xF762575D, 0x806567CB, 0x196C3671, 0x6E6B06E7,
            0xFED41B76, 0x89D32BE0, 0x10DA7A5A, 0x67DD4ACC, 0xF9B9DF6F, 0x8EBEEFF9, 0x17B7BE43, 0x60B08ED5,
            0xD6D6A3E8, 0xA1D1937E, 0x38D8C2C4, 0x4FDFF252, 0xD1BB67F1, 0xA6BC5767, 0x3FB506DD, 0x48B2364B,
            0xD80D2BDA, 0xAF0A1B4C, 0x36034AF6, 0x41047A60, 0xDF60EFC3, 0xA867DF55, 0x316E8EEF, 0x4669BE79,
            0xCB61B38C, 0xBC66831A, 0x256FD2A0, 0x5268E236, 0xCC0C7795, 0xBB0B4703, 0x220216B9, 0x5505262F,
            0xC5BA3BBE, 0xB2BD0B28, 0x2BB45A92, 0x5CB36A04, 0xC2D7FFA7, 0xB5D0CF31, 0x2CD99E8B, 0x5BDEAE1D,
            0x9B64C2B0, 0xEC63F226, 0x756AA39C, 0x026D930A, 0x9C0906A9, 0xEB0E363F, 0x72076785, 0x05005713,
            0x95BF4A82, 0xE2B87A14, 0x7BB12BAE, 0x0CB61B38, 0x92D28E9B, 0xE5D5BE0D, 0x7CDCEFB7, 0x0BDBDF21,
            0x86D3D2D4, 0xF1D4E242, 0x68DDB3F8, 0x1FDA836E, 0x81BE16CD, 0xF6B9265B, 0x6FB077E1, 0x18B74777,
            0x88085AE6, 0xFF0F6A70, 0x66063BCA, 0x11010B5C, 0x8F659EFF, 0xF862AE69, 0x616BFFD3, 0x166CCF45,
            0xA00AE278, 0xD70DD2EE, 0x4E048354, 0x3903B3C2, 0xA7672661, 0xD06016F7, 0x4969474D, 0x3E6E77DB,
            0xAED16A4A, 0xD9D65ADC, 0x40DF0B66, 0x37D83BF0, 0xA9BCAE53, 0xDEBB9EC5, 0x47B2CF7F, 0x30B5FFE9,
            0xBDBDF21C, 0xCABAC28A, 0x53B39330, 0x24B4A3A6, 0xBAD03605, 0xCDD70693, 0x54DE5729, 0x23D967BF,
            0xB3667A2E, 0xC4614AB8, 0x5D681B02, 0x2A6F2B94, 0xB40BBE37, 0xC30C8EA1, 0x5A05DF1B, 0x2D02EF8D
        };
    }
}
