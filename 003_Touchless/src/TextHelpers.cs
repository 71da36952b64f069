/*
 * Helpers that write and parse numeric, hex and timestamp text, and that rewrite a
 * marker-delimited section of a decoded stream. RewriteStreamContent applies ReplaceNumber and
 * then ReplaceArgument to the stream text and writes the result back into the same stream. Both
 * helpers return null only when BEGIN:VMOTION is missing, which aborts the rewrite.
 * FormatTimestamp emits the D:-prefixed form that NormalizeTimeSpan and TryParseDate read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;
using System.IO;

internal static class TextHelpers
{
    /// <summary>
    /// Reads one ASCII line from the current position and includes its terminator (LF, CR or CR LF)
    /// in the result. If a CR is followed by some other byte, the stream steps back so that byte
    /// starts the next line. Returns null at end of stream. The stream must support seeking,
    /// because the span is reread from the saved position.
    /// </summary>
    public static string ReadAsciiLine(Stream str)
    {
        long pos = str.Position;
        while (str.Position < str.Length)
        {
            int b = str.ReadByte();
            if (b == 10) break;
            if (b == 13)
            {
                b = str.ReadByte();
                if (b != 10) str.Seek(-1, SeekOrigin.Current);
                break;
            }
        }
        int len = (int)(str.Position - pos);
        if (len == 0) return null;
        byte[] arr = new byte[len];
        str.Seek(pos, SeekOrigin.Begin);
        str.Read(arr, 0, len);
        return Encoding.ASCII.GetString(arr, 0, len);
    }
    /// <summary>
    /// Writes num as ASCII digits with no exponent and at most eight decimal places, truncating
    /// rather than rounding and dropping trailing zeros. Example: -3.25 gives whole part -3 and rem
    /// -25000000, so '-', '3' and '.' are written. The fraction digits are stored lowest first as
    /// 0,0,0,0,0,0,5,2; six trailing zeros are skipped, and n[7], n[6] give "25".
    /// </summary>
    public static void WriteNumber(double num, Stream strm)
    {
        //handle negatives
        long wholenum = (long)num;
        int rem = (int)((num - wholenum) * 100000000);
        if (wholenum == 0 && rem == 0)
        {
            strm.WriteByte((byte)'0');
            return;
        }
        //handle the whole part
        long q = Abs(wholenum);
        byte[] n = new byte[16];
        int iter = 0;
        if (num < 0)
        {
            strm.WriteByte((byte)'-');
        }
        // A value between -1 and 0 has no whole digits, so this explicit 0 makes -0.5 print as
        // -0.5 rather than -.5.
        if (wholenum == 0)
        {
            strm.WriteByte((byte)'0');
        }
        while (q != 0)
        {
            n[iter] = (byte)((q % 10) + '0');
            q /= 10;
            iter++;
        }
        for (int i = 0; i < iter; i++)
        {
            strm.WriteByte(n[iter - i - 1]);
        }
        if (rem == 0) return;
        //do the decimal
        strm.WriteByte((byte)'.');
        rem = Abs(rem);
        // Exactly eight digits are expanded so that leading fraction zeros survive: 0.05 gives rem
        // 5000000 and prints .05.
        for (int i = 0; i < 8; i++)
        {
            n[i] = (byte)((rem % 10) + '0');
            rem /= 10;
        }
        int tail = 0;
        for (int i = 0; i < 8; i++)
        {
            if (n[i] != '0') break;
            tail++;
        }
        for (int j = 0; j < (8 - tail); j++)
        {
            strm.WriteByte(n[7 - j]);
        }
    }
    /// <summary>
    /// Uses a dot separator whatever the current culture; unlike WriteNumber it rounds and keeps
    /// trailing zeros, so 1.5 gives 1.50000000.
    /// </summary>
    public static string FormatDecimal(double a)
    {
        NumberFormatInfo provider = new NumberFormatInfo();
        provider.NumberDecimalSeparator = ".";
        return a.ToString("F8", provider);
    }
    /// <summary>
    /// High byte first, each byte padded to two uppercase hex digits: 0x0A3F gives "0A" then "3F".
    /// </summary>
    public static string FormatHexWord(ushort a)
    {
        byte zero = (byte)(a / 256);
        byte one = (byte)(a - (zero * 256));
        string str = "";

        // first pair
        string str1 = zero.ToString("X");
        if (str1.Length == 1)
        {
            str += "0" + str1;
        }
        else
        {
            str += str1;
        }

        // second pair
        str1 = one.ToString("X");
        if (str1.Length == 1)
        {
            str += "0" + str1;
        }
        else
        {
            str += str1;
        }

        return str;
    }
    /// <summary>
    /// Text that NormalizeTimeSpan cannot match becomes null, which DateTime.Parse rejects; the
    /// catch turns that and any other parse failure into DateTime.MinValue.
    /// </summary>
    public static DateTime TryParseDate(string Timestamp)
    {
        DateTime result = DateTime.MinValue;

        try
        {
            result = DateTime.Parse(TextHelpers.NormalizeTimeSpan(Timestamp));
        }
        catch
        {
            return result;
        }

        return result;
    }

    /// <summary>
    /// Appends the unpadded year, then two-digit month, day, hour, minute and second, then the
    /// local UTC offset as +HH'mm' or -HH'mm'; a zero offset adds nothing.
    /// </summary>
    public static string FormatTimestamp(DateTime date)
    {
        StringBuilder workspace = new StringBuilder("D:");
        workspace.Append(date.Year.ToString());
        if (date.Month < 10)
            workspace.Append('0');
        workspace.Append(date.Month.ToString());
        if (date.Day < 10)
            workspace.Append('0');
        workspace.Append(date.Day.ToString());
        if (date.Hour < 10)
            workspace.Append('0');
        workspace.Append(date.Hour.ToString());
        if (date.Minute < 10)
            workspace.Append('0');
        workspace.Append(date.Minute.ToString());
        if (date.Second < 10)
            workspace.Append('0');
        workspace.Append(date.Second.ToString());

        TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(date);

        if (offset != TimeSpan.Zero)
        {
            workspace.Append((offset > TimeSpan.Zero) ? '+' : '-');
            // Hours and Minutes carry the offset's sign, so absolute values are taken after the
            // sign is written: an offset of -5:30 gives -05'30'.
            if (Math.Abs(offset.Hours) < 10)
                workspace.Append('0');
            workspace.Append(Math.Abs(offset.Hours).ToString());
            workspace.Append('\'');
            if (Math.Abs(offset.Minutes) < 10)
                workspace.Append('0');
            workspace.Append(Math.Abs(offset.Minutes).ToString());
            workspace.Append('\'');
        }
        return workspace.ToString();
    }
    /// <summary>
    /// Converts the D:-prefixed form into ISO-like text that DateTime.Parse accepts, or returns
    /// null when the pattern does not match.
    /// </summary>
    internal static string NormalizeTimeSpan(string original)
    {
        string ret = null;

        // Year takes four digits, and each optional two-digit group only matches when enough digits
        // remain; missing parts default to month/day 1 and time 0.
        const string ptn = @"D:(\d{4})(\d{2})?(\d{2})?(\d{2})?(\d{2})?(\d{2})?(Z|[+-](\d{2}))?'?(\d{2})?";
        var m = System.Text.RegularExpressions.Regex.Match(original, ptn);
        if (m.Success)
        {
            var yearGrp = m.Groups[1];
            int year = yearGrp.Success ? int.Parse(yearGrp.Value) : 1;
            var monthGrp = m.Groups[2];
            int month = monthGrp.Success ? int.Parse(monthGrp.Value) : 1;
            var dayGrp = m.Groups[3];
            int day = dayGrp.Success ? int.Parse(dayGrp.Value) : 1;
            var hrGrp = m.Groups[4];
            int hr = hrGrp.Success ? int.Parse(hrGrp.Value) : 0;
            var minGrp = m.Groups[5];
            int min = minGrp.Success ? int.Parse(minGrp.Value) : 0;
            var secGrp = m.Groups[6];
            int sec = secGrp.Success ? int.Parse(secGrp.Value) : 0;
            var zoneGrp = m.Groups[7];
            string zone = zoneGrp.Success ? zoneGrp.Value : "";
            var zonehrGrp = m.Groups[8];
            string zonehr = zonehrGrp.Success ? zonehrGrp.Value : "";
            var zonemnGrp = m.Groups[9];
            string zonemn = zonemnGrp.Success ? zonemnGrp.Value : "";

            ret = String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0000}-{1:00}-{2:00}T{3:00}:{4:00}:{5:00}", year, month, day, hr, min, sec);
            // Group 7 already holds the sign and hours, for example +05, so appending ':' and the
            // minutes yields +05:30; Z is copied as is.
            if (zone != "") ret += zone == "Z" ? "Z" : String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}:{1}", zone, zonemn);
        }

        return ret;
    }
    private static int Abs(int num)
    {
        if (num < 0) return -num;
        return num;
    }
    private static long Abs(long num)
    {
        if (num < 0) return -num;
        return num;
    }
    /// <summary>
    /// Rewrites the decoded data in place using Encoding.Default. A zero value skips the number
    /// step. If either replacement returns null, the stream is left untouched and false is
    /// returned. A section with nothing to replace is still written back and returns true.
    /// </summary>
    public static bool RewriteStreamContent(PdfStream2 dc, string name, float value, float max = -1)
    {

        dc.Decode();
        var strm = dc.GetData();
        var s = System.Text.Encoding.Default.GetString(strm.ToArray());

        string str2 = s;
        if (str2 == "") return false;

        if (value != 0)
        {
            str2 = ReplaceNumber(str2, value);
            if (str2 == null) return false;
        }

        str2 = ReplaceArgument(str2, name, max);
        if (str2 == null) return false;

        byte[] arr1 = System.Text.Encoding.Default.GetBytes(str2);
        // Truncating first ensures that a shorter result leaves none of the old bytes behind.
        strm.Position = 0;
        strm.SetLength(0);
        strm.Write(arr1, 0, arr1.Length);

        return true;
    }

    /// <summary>
    /// Works on the first BEGIN:VMOTION to END:VMOTION section. If ATTTYPE occurs there, value
    /// replaces the text between the first '(' after BEGIN and the last ')' before ATTTYPE.
    /// Otherwise, the text inside the last [ ] before KMATINT becomes "KMATINT:" plus value plus
    /// ")". Returns the input unchanged when the end marker or the anchors are missing.
    /// </summary>
    public static string ReplaceArgument(string x, string value, float max = -1)
    {
        string z = x;

        const string start = "BEGIN:VMOTION";
        const string stop = "END:VMOTION";
        const string y = "KMATINT";
        const string w = y + ":";

        int b = z.IndexOf(start);

        if (b == -1) return null;

        int endind = z.IndexOf(stop, b);
        if (endind == -1) return x;
        int attStart = z.LastIndexOf("ATTTYPE", endind, endind - b);

        if (attStart > -1)
        {

            int startpt = z.IndexOf('(', b);
            int endpt = z.LastIndexOf(')', attStart);

            if (endind > -1 && attStart > -1 && startpt > -1 && endpt > -1 && endpt > startpt)
            {
                startpt++;
                z = z.Remove(startpt, endpt - startpt);
                z = z.Insert(startpt, value);

                // ATTMAX is looked for only between BEGIN and the opening parenthesis. When it is
                // absent, a new "max;ATTMAX" line is inserted at startpt-2, which is ahead of the
                // character just before '('.
                if (max > 0)
                {
                    int attMax = z.IndexOf("ATTMAX", b, startpt - b);
                    if (attMax == -1)
                    {
                        z = z.Insert(startpt - 2, System.Environment.NewLine + max.ToString(System.Globalization.CultureInfo.InvariantCulture) + ";ATTMAX" + System.Environment.NewLine);
                    }
                    else
                    {
                        // Walks back from ATTMAX past the separating space or semicolon, then over digits and
                        // dots, to locate the old maximum.
                        int f = attMax;
                        while (f > 0 && (Char.IsWhiteSpace(z[f - 1]) || z[f - 1] == ';')) f--;
                        // Example: for "12.5;ATTMAX" the loop leaves f on ';' and this step moves
                        // it to '5'. g then walks back past 5, ., 2 and 1 and forward one, so the
                        // four characters 12.5 are replaced by max.
                        f--;
                        int g = f;

                        for (; Char.IsDigit(z[g]) || z[g] == '.'; g--) ;
                        g++;

                        z = z.Remove(g, f - g + 1);
                        z = z.Insert(g, max.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    }
                }

                return z;
            }
            else return x;
        }
        int d = z.IndexOf(y, b, endind - b);

        if (d > -1)
        {
            int kstart = z.LastIndexOf('[', d);
            int kend = z.LastIndexOf(']', d);

            if (endind > -1 && d > -1 && kstart > -1 && kend > -1 && kend > kstart)
            {
                kstart++;
                z = z.Remove(kstart, kend - kstart);
                z = z.Insert(kstart, w + value + ")");
                return z;
            }
        }
        return x;
    }
    /// <summary>
    /// Replaces the space-delimited token just before KMATMANEUV inside the first VMOTION section:
    /// with value 7, "... 3.5 KMATMANEUV" becomes "... 7 KMATMANEUV". Returns the input unchanged
    /// when the end marker, KMATMANEUV or either bounding space is missing.
    /// </summary>
    public static string ReplaceNumber(string x, float value)
    {
        string z = x;

        const string start = "BEGIN:VMOTION";
        const string stop = "END:VMOTION";
        const string y = "KMATMANEUV";

        int b = z.IndexOf(start);

        if (b == -1) return null;

        int endind = z.IndexOf(stop, b);
        if (endind == -1) return x;
        int kmanst = z.IndexOf(y, b, endind - b);

        if (kmanst == -1) return x;

        // Takes the space-delimited token just before KMATMANEUV as the number to replace.
        // value is written with the invariant culture, matching the separator ATTMAX receives.
        int valEnd = z.LastIndexOf(' ', kmanst);
        int valStart = valEnd > 0 ? z.LastIndexOf(' ', valEnd - 1) : -1;

        if (b > -1 && endind > -1 && kmanst > -1 && valEnd > -1 && valStart > -1 && valEnd > valStart)
        {
            valStart++;
            z = z.Remove(valStart, valEnd - valStart);
            z = z.Insert(valStart, value.ToString(System.Globalization.CultureInfo.InvariantCulture));

            return z;
        }
        return x;
    }

    /// <summary>
    /// True when any character is above code 255, that is, outside the Latin-1 range; an empty
    /// string gives false.
    /// </summary>
    public static bool ContainsNonLatin(string str)
    {
        return str.Any(c => (c > 255));
    }

    public static int CountChar(string str, char c)
    {
        int i = 0;
        foreach (char a in str)
        {
            if (c == a) i++;
        }
        return i;
    }
}
