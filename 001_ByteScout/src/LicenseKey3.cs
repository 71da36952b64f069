/*
 * Checks a license key against the Company, ProductCode, CustomerName and Checksum properties,
 * which must be set before Validate is called. Validate removes dashes from Key and splits off the
 * last four characters. It transforms the rest using those four digits and reads fixed-offset
 * fields from the result: eight comparison characters, an edition digit, a flags byte, a 16-bit
 * value and, for one key length, an expiry date. The key is accepted only when a Crc324 checksum
 * of the joined identity strings equals the first eight characters and the 16-bit value equals
 * Checksum. Any exception during these steps makes Validate return false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

internal class LicenseKey3
{
    private byte flags;

    public bool FeatureFlag0;

    public bool FeatureFlag1;

    public bool FeatureFlag2;

    public bool FeatureFlag3;

    public bool FeatureFlag4;

    public bool FeatureFlag5;

    public bool FeatureFlag6;

    public bool FeatureFlag7;

    private byte edition;

    private string productCode;

    private string customerName;

    private string company;

    private short checksum;

    private string key;

    public byte Edition
    {
        get
        {
            return edition;
        }
        set
        {
            // Values of 16 and above are clamped to 15, so the edition always fits the single hex
            // digit that Validate reads.
            edition = ((value >= 16) ? ((byte)15) : value);
        }
    }

    public string ProductCode
    {
        get
        {
            return productCode;
        }
        set
        {
            productCode = value;
        }
    }

    public string CustomerName
    {
        get
        {
            return customerName;
        }
        set
        {
            customerName = value;
        }
    }

    public string Company
    {
        get
        {
            return company;
        }
        set
        {
            company = value;
        }
    }

    public short Checksum
    {
        get
        {
            return checksum;
        }
        set
        {
            checksum = value;
        }
    }

    public string Key
    {
        get
        {
            return key;
        }
        set
        {
            key = value;
        }
    }

    /// <summary>
    /// Returns true only when both final comparisons match. isOutdated and expirationDate are
    /// written only on the dated path and are otherwise left as passed in.
    /// </summary>
    public bool Validate(ref bool isOutdated, ref DateTime expirationDate)
    {
        if (string.IsNullOrEmpty(Key))
        {
            return false;
        }
        // Only the dash-free length decides whether the expiry date is read, further down.
        if (Key.Length != 33 && Key.Length != 23)
        {
            return false;
        }
        string text = Key;
        // Key is rebuilt without dashes and stays that way after the call, so a later Validate on
        // the same object can fail the length check.
        Key = "";
        try
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '-')
                {
                    Key += text[i];
                }
            }
            int length = Key.Length;
            // The last four characters of the dash-free key are set aside and are not part of the
            // text transformed below.
            string text2 = Key.Substring(Key.Length - 4, 4);
            text = Key.Substring(0, Key.Length - 4);
            int num = 0;
            string text3 = "";
            while (num < text.Length)
            {
                for (int j = 0; j < text2.Length; j++)
                {
                    int num2 = int.Parse(text[num].ToString(), NumberStyles.HexNumber);
                    int num3 = int.Parse(text2[j].ToString(), NumberStyles.HexNumber);
                    text3 = string.Format("{0:X4}", num2 ^ num3);
                    text = text.Remove(num, 1);
                    text = text.Insert(num, text3);
                    num++;
                    if (num >= text.Length)
                    {
                        break;
                    }
                }
            }
            // Fields are read at fixed offsets in the transformed text: 0–7 for the comparison, 8
            // for the edition, 9–10 for flags, 11–14 for the 16-bit value, and 15–22 for the date.
            text3 = text.Substring(11, 4);
            if (length == 27)
            {
                DateTime dateTime = DateTime.ParseExact(text.Substring(15, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
                expirationDate = dateTime;
                // The expiry date is compared with BuildInfo.BuildDate, not the current date. An
                // earlier date sets isOutdated and returns false.
                if (dateTime < DateTime.ParseExact(BuildInfo.BuildDate, "yyyyMMdd", CultureInfo.InvariantCulture))
                {
                    isOutdated = true;
                    return false;
                }
            }
            // The four hex digits are combined with the most significant digit first. "1A2F" gives
            // 1*4096 + 10*256 + 2*16 + 15 = 6703.
            int num4 = int.Parse(text3[0].ToString(), NumberStyles.HexNumber) * 4096;
            int num5 = num4 + int.Parse(text3[1].ToString(), NumberStyles.HexNumber) * 256;
            int num6 = num5 + int.Parse(text3[2].ToString(), NumberStyles.HexNumber) * 16;
            ushort num7 = (ushort)(num6 + int.Parse(text3[3].ToString(), NumberStyles.HexNumber));
            text3 = text.Substring(9, 2);
            // Two hex digits form one byte. "A5" is 165, binary 10100101, which sets FeatureFlag7,
            // FeatureFlag5, FeatureFlag2 and FeatureFlag0.
            flags = (byte)(int.Parse(text3[0].ToString(), NumberStyles.HexNumber) * 16 + int.Parse(text3[1].ToString(), NumberStyles.HexNumber));
            FeatureFlag7 = (flags >> 7 & 1) == 1;
            FeatureFlag6 = (flags >> 6 & 1) == 1;
            FeatureFlag5 = (flags >> 5 & 1) == 1;
            FeatureFlag4 = (flags >> 4 & 1) == 1;
            FeatureFlag3 = (flags >> 3 & 1) == 1;
            FeatureFlag2 = (flags >> 2 & 1) == 1;
            FeatureFlag1 = (flags >> 1 & 1) == 1;
            FeatureFlag0 = ((flags & 1) == 1);
            text3 = text.Substring(8, 1);
            // Written to the field directly. A single hex digit is always 0–15, the same range the
            // Edition setter allows.
            edition = (byte)int.Parse(text3[0].ToString(), NumberStyles.HexNumber);
            string input = Company + ProductCode + CustomerName;
            text3 = "";
            string text4 = input;
            foreach (char c in text4)
            {
                // Spaces and control characters are dropped, so "A B" and "AB" produce the same
                // checksum input.
                if (c > ' ')
                {
                    text3 += c;
                }
            }
            Crc324 crc = new Crc324();
            // The uint cast keeps the low 32 bits, which hold the whole Crc324 result. The {0:X8}
            // format then always gives eight hex digits.
            uint num8 = (uint)crc.ComputeString(text3);
            text3 = string.Format("{0:X8}", num8);
            // Keeps only the first eight characters of the transformed text for the comparison.
            text = text.Remove(8, text.Length - 8);
            text = text.ToUpper();
            text3 = text3.ToUpper();
            // Both checks are required: the identity checksum must match the key text, and the
            // 16-bit value from the key must equal the Checksum property.
            return text3 == text && num7 == Checksum;
        }
        catch
        {
            // Any parse, substring or date failure counts as an invalid key instead of reaching
            // the caller.
            return false;
        }
    }
}
