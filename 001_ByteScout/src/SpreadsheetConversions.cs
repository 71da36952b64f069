/*
 * Static helpers for a spreadsheet library: loose value conversion and comparison, Unicode code
 * point to string, A1 reference checks, mapping between numeric language codes and cultures,
 * string splitting, colour and unit conversion, text measurement, and translating column letters
 * to and from zero-based indexes. The methods share no state, so they can be called in any order
 * and from any thread that owns its arguments. Several round trips pair up: ColumnIndexToName and
 * ColumnNameToIndex invert each other for up to three letters, and GetCultureFromCode and
 * GetLanguageCode largely mirror one table. Invalid input is reported through exceptions, a false
 * result or a fallback value, depending on the method.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Text;
using Bytescout.Spreadsheet;

/// <summary>
/// Only static members are used, so the class is never instantiated for its work.
/// </summary>
internal class SpreadsheetConversions
{

    /// <summary>
    /// Tries a number first, then a date, then a general conversion; reports failure through the
    /// return value and never throws.
    /// </summary>
    public static bool TryConvertToDouble(object a, CultureInfo b, out double c)
    {
        try
        {
            if (a is string)
            {
                try
                {
                    // Parsing uses the culture passed in b, so with comma grouping and a dot
                    // decimal separator "1,234.5" yields 1234.5, while a culture with swapped
                    // separators reads the same text differently.
                    c = double.Parse((string)a, NumberStyles.Float | NumberStyles.AllowThousands, b);
                    return true;
                }
                catch (Exception)
                {
                    // A string that is not a number gets a second chance as a date. Its OLE
                    // Automation serial number becomes the result, so a date cell and its numeric
                    // value compare equal downstream.
                    DateTime dateTime1 = DateTime.Parse((string)a, b, DateTimeStyles.None);
                    c = dateTime1.ToOADate();
                    return true;
                }
            }
            // A non-string such as an int or decimal is widened here; a type with no numeric
            // conversion throws and lands in the outer catch.
            c = Convert.ToDouble(a);
            return true;
        }
        catch (Exception)
        {
            // The out value must be assigned on every path, so failure leaves 0 alongside the
            // false result.
            c = 0;
            return false;
        }
    }

    /// <summary>
    /// Orders two cell values. Numbers and DateTimes are compared as doubles, then bools as 0 and
    /// 1, and anything else by its ToString text; int.MinValue is returned when the two values fall
    /// into different groups.
    /// </summary>
    public static int CompareLoosely(object a, object b)
    {
        // NaN marks "not yet converted", so the later IsNaN tests can tell which operands matched
        // a group.
        double num = double.NaN;
        double num1 = double.NaN;
        if (a is byte || a is sbyte || a is short || a is ushort || a is int || a is uint || a is long || a is ulong || a is float || a is double || a is decimal)
        {
            num = Convert.ToDouble(a);
        }
        if (b is byte || b is sbyte || b is short || b is ushort || b is int || b is uint || b is long || b is ulong || b is float || b is double || b is decimal)
        {
            num1 = Convert.ToDouble(b);
        }
        // A DateTime becomes its OLE Automation date, so a date can be compared against a plain
        // number holding the same serial value.
        if (a is DateTime)
        {
            num = ((DateTime)a).ToOADate();
        }
        if (b is DateTime)
        {
            num1 = ((DateTime)b).ToOADate();
        }
        // Both sides numeric or dated: an ordinary numeric comparison, e.g. 3 against 2.5 gives a
        // positive result.
        if (!double.IsNaN(num) && !double.IsNaN(num1))
        {
            return Comparer.Default.Compare(num, num1);
        }
        // Exactly one side is numeric, for example 5 against "abc". The int.MinValue sentinel
        // reports that the values are of different kinds and stops before bool or text handling.
        if (!double.IsNaN(num) || !double.IsNaN(num1))
        {
            return int.MinValue;
        }
        // This point is reached only when neither side is a number or date; bools are mapped so
        // that false sorts before true.
        if (a is bool)
        {
            num = (!(bool)a ? 0 : 1);
        }
        if (b is bool)
        {
            num1 = (!(bool)b ? 0 : 1);
        }
        if (!double.IsNaN(num) && !double.IsNaN(num1))
        {
            return Comparer.Default.Compare(num, num1);
        }
        // One bool against a non-bool, such as true against "x", also yields the int.MinValue
        // sentinel.
        if (!double.IsNaN(num) || !double.IsNaN(num1))
        {
            return int.MinValue;
        }
        // Whatever remains is compared as text through Comparer.Default, which compares strings
        // with the current culture; a null operand reaching this step throws on ToString.
        string empty = a.ToString();
        string empty1 = b.ToString();
        return Comparer.Default.Compare(empty, empty1);
    }

    /// <summary>
    /// Recognises only the boxed built-in numeric types; numeric strings, bools and DateTime return
    /// false.
    /// </summary>
    public static bool IsNumeric(object a)
    {
        return a is double || a is float || a is decimal || a is int || a is uint
            || a is long || a is ulong || a is short || a is ushort || a is byte || a is sbyte;
    }

    /// <summary>
    /// For non-negative input, subtracts the floor and reports any positive remainder: 3.25 leaves
    /// 0.25 and gives true, while 3.0 leaves 0 and gives false.
    /// </summary>
    public static bool HasFractionalPart(double a)
    {
        double num2;
        if (a < 0)
        {
            num2 = Math.Floor(a) + 1;
        }
        else
        {
            num2 = Math.Floor(a);
        }
        double num4 = a - num2;
        // double.Epsilon is the smallest positive double, so any non-zero positive remainder
        // counts as fractional.
        return num4 > double.Epsilon;
    }

    /// <summary>
    /// Converts a Unicode code point to its UTF-16 string of one char or one surrogate pair.
    /// </summary>
    public static string CodePointToString(int a)
    {
        // The rejected values are those past U+10FFFF and the surrogate block D800 to DFFF, which
        // cannot stand alone as code points.
        if (a < 0 || a > 1114111 || (a >= 55296 && a <= 57343))
        {
            string obj = ResourceStrings.DecodeString("帮帖椔崦尀屌", 58032);
            string obj1 = ResourceStrings.DecodeString("師崼尝崈崕崍崙尖崈尝屁夠失夠巓愦弶帰媤幼尴媬尮尤", 61668);
            ArgumentOutOfRangeException argumentOutOfRangeException = new ArgumentOutOfRangeException(obj, obj1);
            throw argumentOutOfRangeException;
        }
        // Code points in the Basic Multilingual Plane fit in one char.
        if (a < 65536)
        {
            return char.ToString((char)a);
        }
        else
        {
            // Above the BMP the value is split into a surrogate pair. For 128512, subtracting
            // 65536 leaves 62976; 62976 / 1024 = 61 gives the high unit 55296 + 61 = 55357, and
            // the remainder 512 gives the low unit 56320 + 512 = 56832.
            a = a - 65536;
            return new string(new char[] { (char)(a / 1024 + 55296), (char)(a % 1024 + 56320) });
        }
    }

    /// <summary>
    /// Encodes two fixed characters and returns true only when the total is exactly two bytes.
    /// Under UTF-8 the second character takes two bytes, the total is three and the result is
    /// false; under UTF-16 the total is four, also false.
    /// </summary>
    public static bool IsDoubleByteEncoding(Encoding a)
    {
        if (!(a.GetByteCount(new char[2] { '\u0007', '\u00E3' }) == 2))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Treats any exception from CellAddress.ParseA1 as an invalid reference, so the caller gets a
    /// bool and never sees the parse error.
    /// </summary>
    public static bool IsValidReference(string a)
    {
        try
        {
            CellAddress.ParseA1(a);
            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Same parse as IsValidReference, but it also hands back the parsed address.
    /// </summary>
    public static bool TryParseReference(string a, out CellAddress b)
    {
        bool flag;
        try
        {
            b = CellAddress.ParseA1(a);
            flag = true;
        }
        catch
        {
            // On failure the out value is a freshly constructed CellAddress, so callers must check
            // the return value before using it.
            b = new CellAddress();
            b.IsUnset();
            flag = false;
        }
        return flag;
    }

    /// <summary>
    /// Maps a numeric language code to a CultureInfo built from a fixed LCID, returning a new
    /// instance on each call. The table is not one-to-one: codes 212 and 216 both give LCID 6145,
    /// and GetLanguageCode maps 6145 back to 216.
    /// </summary>
    public static CultureInfo GetCultureFromCode(ushort a)
    {
        switch (a)
        {
            case 1:
                return new CultureInfo(1033);
            case 2:
                return new CultureInfo(4105);
            case 3:
                return new CultureInfo(10);
            case 7:
                return new CultureInfo(1049);
            case 20:
                return new CultureInfo(3073);
            case 27:
                return new CultureInfo(7177);
            case 30:
                return new CultureInfo(1032);
            case 31:
                return new CultureInfo(1043);
            case 32:
                return new CultureInfo(2067);
            case 33:
                return new CultureInfo(1036);
            case 34:
                return new CultureInfo(3082);
            case 36:
                return new CultureInfo(1038);
            case 39:
                return new CultureInfo(1040);
            case 40:
                return new CultureInfo(1048);
            case 41:
                return new CultureInfo(2055);
            case 43:
                return new CultureInfo(3079);
            case 44:
                return new CultureInfo(2057);
            case 45:
                return new CultureInfo(1030);
            case 46:
                return new CultureInfo(1053);
            case 47:
                return new CultureInfo(2068);
            case 48:
                return new CultureInfo(1045);
            case 49:
                return new CultureInfo(1031);
            case 51:
                return new CultureInfo(10250);
            case 52:
                return new CultureInfo(2058);
            case 54:
                return new CultureInfo(11274);
            case 55:
                return new CultureInfo(1046);
            case 56:
                return new CultureInfo(13322);
            case 57:
                return new CultureInfo(9226);
            case 58:
                return new CultureInfo(8202);
            case 60:
                return new CultureInfo(1086);
            case 61:
                return new CultureInfo(3081);
            case 62:
                return new CultureInfo(1057);
            case 63:
                return new CultureInfo(13321);
            case 64:
                return new CultureInfo(5129);
            case 65:
                return new CultureInfo(4100);
            case 66:
                return new CultureInfo(1054);
            case 81:
                return new CultureInfo(1041);
            case 82:
                return new CultureInfo(1042);
            case 84:
                return new CultureInfo(1066);
            case 86:
                return new CultureInfo(2052);
            case 90:
                return new CultureInfo(1055);
            case 91:
                return new CultureInfo(1081);
            case 92:
                return new CultureInfo(1056);
            case 212:
                return new CultureInfo(6145);
            case 213:
                return new CultureInfo(5121);
            case 216:
                return new CultureInfo(6145);
            case 218:
                return new CultureInfo(4097);
            case 254:
                return new CultureInfo(1089);
            case 263:
                return new CultureInfo(12297);
            case 298:
                return new CultureInfo(1080);
            case 351:
                return new CultureInfo(2070);
            case 352:
                return new CultureInfo(5132);
            case 353:
                return new CultureInfo(6153);
            case 354:
                return new CultureInfo(1039);
            case 355:
                return new CultureInfo(1052);
            case 358:
                return new CultureInfo(1035);
            case 359:
                return new CultureInfo(1026);
            case 370:
                return new CultureInfo(1063);
            case 371:
                return new CultureInfo(1062);
            case 372:
                return new CultureInfo(1061);
            case 374:
                return new CultureInfo(1067);
            case 375:
                return new CultureInfo(1059);
            case 377:
                return new CultureInfo(6156);
            case 380:
                return new CultureInfo(1058);
            case 381:
                return new CultureInfo(3098);
            case 385:
                return new CultureInfo(1050);
            case 386:
                return new CultureInfo(1060);
            case 389:
                return new CultureInfo(1071);
            case 420:
                return new CultureInfo(1029);
            case 421:
                return new CultureInfo(1051);
            case 423:
                return new CultureInfo(5127);
            case 501:
                return new CultureInfo(10249);
            case 502:
                return new CultureInfo(4106);
            case 503:
                return new CultureInfo(17418);
            case 504:
                return new CultureInfo(18442);
            case 505:
                return new CultureInfo(19466);
            case 506:
                return new CultureInfo(5130);
            case 507:
                return new CultureInfo(6154);
            case 591:
                return new CultureInfo(16394);
            case 593:
                return new CultureInfo(12298);
            case 596:
                return new CultureInfo(15370);
            case 598:
                return new CultureInfo(14346);
            case 673:
                return new CultureInfo(2110);
            case 852:
                return new CultureInfo(3076);
            case 853:
                return new CultureInfo(5124);
            case 886:
                return new CultureInfo(1028);
            case 960:
                return new CultureInfo(1125);
            case 961:
                return new CultureInfo(12289);
            case 962:
                return new CultureInfo(11265);
            case 963:
                return new CultureInfo(1114);
            case 964:
                return new CultureInfo(2049);
            case 965:
                return new CultureInfo(13313);
            case 966:
                return new CultureInfo(1025);
            case 967:
                return new CultureInfo(9217);
            case 968:
                return new CultureInfo(8193);
            case 971:
                return new CultureInfo(14337);
            case 972:
                return new CultureInfo(1037);
            case 973:
                return new CultureInfo(15361);
            case 974:
                return new CultureInfo(16385);
            case 976:
                return new CultureInfo(1104);
            case 981:
                return new CultureInfo(1065);
            case 994:
                return new CultureInfo(1068);
            case 995:
                return new CultureInfo(1079);
            case 996:
                return new CultureInfo(1088);
            case 998:
                return new CultureInfo(2115);
            // Unknown codes fall back to the same culture as code 1, so the method never throws
            // for an unlisted code.
            default:
                return new CultureInfo(1033);
        }
    }

    /// <summary>
    /// Reverse of GetCultureFromCode: groups of LCIDs, often a short neutral id together with one
    /// or more specific ones, collapse to a single language code. For example, LCID 7 and LCID 1031
    /// both give 49, and GetCultureFromCode(49) returns LCID 1031.
    /// </summary>
    public static ushort GetLanguageCode(CultureInfo a)
    {
        int lCID = a.LCID;
        switch (lCID)
        {
            case 1:
            case 14337:
                return 971;
            case 2:
            case 1026:
                return 359;
            case 3:
            case 10:
            case 45:
            case 86:
            case 1027:
            case 1069:
            case 1110:
            case 3082:
                return 34;
            case 4:
            case 2052:
            case 31748:
                return 86;
            case 5:
            case 1029:
                return 420;
            case 6:
            case 1030:
                return 45;
            case 7:
            case 1031:
                return 49;
            case 8:
            case 1032:
                return 30;
            case 11:
            case 1035:
            case 2077:
                return 358;
            case 12:
            case 1036:
                return 33;
            case 13:
            case 1037:
                return 972;
            case 14:
            case 1038:
                return 36;
            case 15:
            case 1039:
                return 354;
            case 16:
            case 1040:
                return 39;
            case 17:
            case 1041:
                return 81;
            case 18:
            case 1042:
                return 82;
            case 19:
            case 1043:
                return 31;
            case 20:
            case 1044:
            case 2068:
                return 47;
            case 21:
            case 1045:
                return 48;
            case 22:
            case 2070:
                return 351;
            case 24:
            case 1048:
                return 40;
            case 25:
            case 63:
            case 68:
            case 1049:
            case 1087:
            case 1092:
                return 7;
            case 26:
            case 1050:
                return 385;
            case 27:
            case 1051:
                return 421;
            case 28:
            case 1052:
                return 355;
            case 29:
            case 1053:
                return 46;
            case 30:
            case 1054:
                return 66;
            case 31:
            case 1055:
                return 90;
            case 32:
            case 1056:
                return 92;
            case 33:
            case 1057:
                return 62;
            case 34:
            case 1058:
                return 380;
            case 35:
            case 1059:
                return 375;
            case 36:
            case 1060:
                return 386;
            case 37:
            case 1061:
                return 372;
            case 38:
            case 1062:
                return 371;
            case 39:
            case 1063:
                return 370;
            case 41:
            case 1065:
                return 981;
            case 42:
            case 1066:
                return 84;
            case 43:
            case 1067:
                return 374;
            case 44:
            case 1068:
            case 2092:
                return 994;
            case 47:
            case 1071:
                return 389;
            case 54:
            case 1078:
            case 7169:
            case 7177:
                return 27;
            case 55:
            case 1079:
                return 995;
            case 56:
            case 1080:
                return 298;
            case 57:
            case 70:
            case 71:
            case 73:
            case 74:
            case 75:
            case 78:
            case 79:
            case 87:
            case 1081:
            case 1094:
            case 1095:
            case 1097:
            case 1098:
            case 1099:
            case 1102:
            case 1103:
            case 1111:
                return 91;
            case 62:
            case 1086:
                return 60;
            case 64:
            case 1088:
                return 996;
            case 65:
            case 1089:
                return 254;
            case 67:
            case 1091:
            case 2115:
                return 998;
            case 80:
            case 1104:
                return 976;
            case 90:
            case 1114:
            case 10241:
                return 963;
            case 101:
            case 1125:
                return 960;
            case 1025:
                return 966;
            case 1028:
                return 886;
            case 1046:
                return 55;
            case 2049:
                return 964;
            case 2055:
            case 2064:
            case 4108:
                return 41;
            case 2057:
                return 44;
            case 2058:
                return 52;
            case 2060:
            case 2067:
                return 32;
            case 2074:
            case 3098:
                return 381;
            case 2110:
                return 673;
            case 3073:
                return 20;
            case 3076:
                return 852;
            case 3079:
                return 43;
            case 3081:
                return 61;
            case 3084:
            case 4105:
                return 2;
            case 4097:
                return 218;
            case 4100:
                return 65;
            case 4103:
            case 5132:
                return 352;
            case 4106:
                return 502;
            case 5121:
                return 213;
            case 5124:
                return 853;
            case 5127:
                return 423;
            case 5129:
                return 64;
            case 5130:
                return 506;
            case 6145:
                return 216;
            case 6153:
                return 353;
            case 6154:
                return 507;
            case 6156:
                return 377;
            case 7178:
            case 20490:
                return 3;
            case 8193:
                return 968;
            case 8202:
                return 58;
            case 9217:
                return 967;
            case 9226:
                return 57;
            case 10249:
                return 501;
            case 10250:
                return 51;
            case 11265:
                return 962;
            case 11274:
                return 54;
            case 12289:
                return 961;
            case 12297:
                return 263;
            case 12298:
                return 593;
            case 13313:
                return 965;
            case 13321:
                return 63;
            case 13322:
                return 56;
            case 14346:
                return 598;
            case 15361:
                return 973;
            case 15370:
                return 595;
            case 16385:
                return 974;
            case 16394:
                return 591;
            case 17418:
                return 503;
            case 18442:
                return 504;
            case 19466:
                return 505;
            // Any LCID missing from the table becomes code 1, the same code GetCultureFromCode
            // uses as its fallback.
            default:
                return 1;
        }
    }

    /// <summary>
    /// Splits on any of the given separator chars; when c is true, empty pieces are dropped.
    /// </summary>
    public static string[] SplitStrings(string a, char[] b, bool c)
    {
        string[] strArrays = a.Split(b);
        StringList num = new StringList();
        // With c false the pieces are copied unchanged, so "a,,b" split on ',' gives "a", "", "b";
        // with c true the same input gives "a", "b".
        if (!c)
        {
            string[] strArrays1 = strArrays;
            for (int i = 0; i < strArrays1.Length; i++)
            {
                string str = strArrays1[i];
                num.Add(str);
            }
        }
        else
        {
            string[] strArrays2 = strArrays;
            for (int i = 0; i < strArrays2.Length; i++)
            {
                string str1 = strArrays2[i];
                if (str1 != string.Empty)
                {
                    num.Add(str1);
                }
            }
        }
        return num.ToArray();
    }

    /// <summary>
    /// Formats a Color through ColorTranslator's HTML rules, which give a colour name or a
    /// "#RRGGBB" string.
    /// </summary>
    public static string ToHtmlColor(Color a)
    {
        return ColorTranslator.ToHtml(a);
    }

    /// <summary>
    /// Inverse of ToHtmlColor via ColorTranslator; text it cannot interpret raises that class's own
    /// exception.
    /// </summary>
    public static Color FromHtmlColor(string a)
    {
        return ColorTranslator.FromHtml(a);
    }

    /// <summary>
    /// Uses 72 points per inch, so 1.5 inches gives 108 points; PointsToInches divides by the same
    /// factor.
    /// </summary>
    public static double InchesToPoints(double a)
    {
        return a * 72;
    }

    public static double PointsToInches(double a)
    {
        return a / 72;
    }

    /// <summary>
    /// Byte-by-byte equality; the same reference, including both null, counts as equal.
    /// </summary>
    public static bool ArraysEqual(byte[] a, byte[] b)
    {
        byte[] numArray = a;
        byte[] numArray1 = b;
        if (numArray == numArray1)
        {
            return true;
        }
        // Exactly one null or differing lengths end the check before the loop reads any element.
        if (a == null || b == null || a.Length != b.Length)
        {
            return false;
        }
        for (int num = 0; num < a.Length; num++)
        {
            if (a[num] != b[num])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Measures rendered text width in whole pixels. The 1x1 bitmap exists only to supply a
    /// Graphics object, and both objects are disposed before returning.
    /// </summary>
    public static int MeasureTextWidthPixels(string a, Font b)
    {
        int width;
        using (Bitmap bitmap = new Bitmap(1, 1))
        {
            using (Graphics graphic = Graphics.FromImage(bitmap))
            {
                // PageUnit sets the unit of the size MeasureString returns, so this line is what
                // makes the result pixels.
                graphic.PageUnit = GraphicsUnit.Pixel;
                width = (int)Math.Round((double)graphic.MeasureString(a, b).Width);
            }
            return width;
        }
    }

    /// <summary>
    /// Measures the same way as MeasureTextWidthPixels, with PageUnit set to points.
    /// </summary>
    public static double MeasureTextWidthPoints(string a, Font b)
    {
        double width;
        using (Bitmap bitmap = new Bitmap(1, 1))
        {
            using (Graphics graphic = Graphics.FromImage(bitmap))
            {
                graphic.PageUnit = GraphicsUnit.Point;
                // The rounded width is cast to int before it is stored, so the double result is
                // always a whole number of points.
                width = (int)Math.Round((double)graphic.MeasureString(a, b).Width);
            }
            return width;
        }
    }

    /// <summary>
    /// Turns a zero-based column index into letters: 0 gives "A", 25 gives "Z", 26 gives "AA".
    /// Negative indexes throw a SpreadsheetReferenceException.
    /// </summary>
    public static string ColumnIndexToName(int a)
    {
        string empty;
        if (a < 0)
        {
            string obj = ResourceStrings.DecodeString("", 62818);
            SpreadsheetReferenceException spreadsheetReferenceException = new SpreadsheetReferenceException(obj);
            throw spreadsheetReferenceException;
        }
        // Moves to a one-based index so the count of names with fewer letters can be subtracted
        // directly.
        a = a + 1;
        empty = "";
        // Estimates the letter count minus one from a logarithm. For index 26, a becomes 27, and
        // log base 26 of 25 * 28 = 700 is about 2.01, which rounds to 2 and gives num = 1, meaning
        // two letters.
        int num = Convert.ToInt32(Math.Log(25 * (Convert.ToDouble(a) + 1)) / Math.Log(26)) - 1;
        while (num >= 0)
        {
            // num1 is 26 + 26^2 + ... + 26^num, the count of names shorter than num + 1 letters: 0
            // for num = 0, 26 for num = 1.
            int num1 = Convert.ToInt32(Math.Pow(26, num + 1) - 1) / 25 - 1;
            // A letter for this position is written only when a exceeds that count, so a short
            // name gets no leading letter.
            if (a > num1)
            {
                // Takes digit num of the offset in base 26. For index 27, a is 28: at num = 1, (28
                // - 26 - 1) / 26 = 0 gives 'A'; at num = 0, 27 % 26 = 1 gives 'B', so the name is
                // "AB".
                empty = empty + ((char)((a - num1 - 1) / Convert.ToInt32(Math.Pow(26, num)) % 26 + 65)).ToString();
            }
            num--;
        }
        return empty;
    }

    /// <summary>
    /// Turns a column name of one to three letters into a zero-based index, the inverse of
    /// ColumnIndexToName; "ZZZ" gives 18277, which fits in a ushort.
    /// </summary>
    public static ushort ColumnNameToIndex(string a)
    {
        // Names of four or more characters are rejected before any arithmetic. An empty string
        // passes this check but fails when its last character is read.
        if (a.Length >= 4)
        {
            string obj = ResourceStrings.DecodeString("", 60164);
            SpreadsheetReferenceException spreadsheetReferenceException = new SpreadsheetReferenceException(obj);
            throw spreadsheetReferenceException;
        }
        // Upper-casing first lets "ab" and "AB" give the same index.
        a = a.ToUpper();
        byte num = 64;
        // The last letter counts from zero ('A' is 0). The byte cast makes a character below 'A'
        // wrap to a large value, so it is caught by the check below.
        ushort num1 = (byte)((byte)a[a.Length - 1] - num - 1);
        if (num1 > 25)
        {
            string obj1 = ResourceStrings.DecodeString("銈集弚", 60164);
            SpreadsheetReferenceException spreadsheetReferenceException1 = new SpreadsheetReferenceException(obj1);
            throw spreadsheetReferenceException1;
        }
        // Earlier letters count from one ('A' is 1) and are weighted by 26 to the power of their
        // distance from the end. For "AB", 'B' gives 1 and 'A' adds 1 * 26, for a total of 27, the
        // index that ColumnIndexToName turns back into "AB".
        for (int i = a.Length - 1; i > 0; i--)
        {
            int num2 = (byte)a[i - 1] - num;
            if (num2 > 26)
            {
                string obj2 = ResourceStrings.DecodeString("銈集弚", 60164);
                SpreadsheetReferenceException spreadsheetReferenceException2 = new SpreadsheetReferenceException(obj2);
                throw spreadsheetReferenceException2;
            }
            else
            {
                num1 = (ushort)(num1 + (ushort)(num2 * Math.Pow(26, a.Length - i)));
            }
        }
        return num1;
    }
}
