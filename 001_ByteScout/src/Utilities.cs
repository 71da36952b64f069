/// <summary>
/// Static helpers for page handling and text cleanup. ParseRanges turns a comma-separated range
/// string into zero-based page indices, using ParseIndex for each bound and Swap to order reversed
/// bounds. NormalizeText and ApplyReplacements map Unicode spacing, dashes, ligatures and some
/// quotes to plain forms. ToByteArray and ToObjectArray convert between byte arrays and
/// object-typed arrays. The only shared state is the seed counter inside the nested RandomFactory.
/// </summary>
internal class Utilities {
    public static bool IsValidIndex(System.Collections.IList list, int index) {
        if (list == null) {
            throw new System.ArgumentException("List cannot be null.", "list");
        }
        // An index outside 0..Count-1 returns false instead of throwing; only a null list throws.
        if (index < 0 || index > list.Count - 1) {
            return false;
        }
        return true;
    }
    internal static void Swap(ref int first, ref int second) {
        // XOR swap without a temporary: with first=3 and second=5, num is 6, second becomes 3 and
        // first becomes 5.
        int num = first ^ second;
        second = second ^ num;
        first = num ^ second;
    }
    internal static int[] ParseRanges(string ranges, int pageCount) {
        ranges = ranges == null ? null : ranges.Trim();
        // A null, empty or blank string becomes "-", which selects every page.
        if (string.IsNullOrEmpty(ranges)) {
            ranges = "-";
        }
        System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
        string[] array = ranges.Split(new char[]{
                ','
            }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < array.Length; i++) {
            string[] array2 = array[i].Split(new char[]{
                    '-'
                }, System.StringSplitOptions.None);
            int num = ParseIndex(array2[0], pageCount);
            // With pageCount 10, "2-4" gives 2..4, "7" gives 7..7, "5-" gives 5..9, and "-" gives
            // 0..9 because an empty lower bound parses as 0.
            int num2 = array2.Length > 1 ? !string.IsNullOrEmpty(array2[1]) ? ParseIndex(array2[1], pageCount) : pageCount - 1 : num;
            // Reversed bounds such as "4-2" are swapped so that the loop below runs upward.
            if (num > num2) {
                Swap(ref num, ref num2);
            }
            // The bounds are checked after the swap, and any index below 0 or at or past pageCount
            // throws. Repeats across parts, as in "1,1", are kept.
            if (num < 0 || num2 >= pageCount) {
                throw new System.ArgumentException("Page range overflow.");
            }
            for (int j = num; j <= num2; j++) {
                list.Add(j);
            }
        }
        return list.ToArray();
    }
    internal static string NormalizeText(string text) {
        if (string.IsNullOrEmpty(text)) {
            return text;
        }
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        for (int i = 0; i < text.Length; i++) {
            char c = text[i];
            // Only whitespace and punctuation are checked by category. Space separators become a
            // plain space, line separators the environment newline, and dash punctuation a hyphen.
            // Anything else, such as a tab, passes through.
            if (char.IsWhiteSpace(c) || char.IsPunctuation(c)) {
                System.Globalization.UnicodeCategory unicodeCategory = char.GetUnicodeCategory(c);
                if (unicodeCategory == System.Globalization.UnicodeCategory.SpaceSeparator) {
                    stringBuilder.Append(' ');
                } else {
                    if (unicodeCategory == System.Globalization.UnicodeCategory.LineSeparator) {
                        stringBuilder.Append(System.Environment.NewLine);
                    } else {
                        if (unicodeCategory == System.Globalization.UnicodeCategory.DashPunctuation) {
                            stringBuilder.Append('-');
                        } else {
                            stringBuilder.Append(c);
                        }
                    }
                }
            } else {
                // The minus sign is a math symbol, not punctuation, so it is mapped to a hyphen in
                // this branch.
                if (c == '−') {
                    stringBuilder.Append('-');
                } else {
                    stringBuilder.Append(c);
                }
            }
        }
        return stringBuilder.ToString();
    }
    internal static string ApplyReplacements(string text) {
        // Ligatures become their separate letters, the bullet a hyphen, the low single quote a
        // comma, and the left double quote a straight quote. No replacement output contains
        // another pattern, so the order of the calls does not change the result.
        return new System.Text.StringBuilder(text).Replace("ﬀ", "ff").Replace("ﬁ", "fi").Replace("ﬂ", "fl").Replace("ﬃ", "ffi").Replace("ﬄ", "ffl").Replace("•", "-").Replace("‚", ",").Replace("“", "\"").ToString();
    }
    internal static byte[] ToByteArray(object value) {
        // Any System.Array is accepted, and each element goes through Convert.ToByte, which throws
        // for values outside 0..255.
        System.Array array = value as System.Array;
        if (array == null) {
            throw new System.Exception("The value passed in is not a marshalled array.");
        }
        int length = array.Length;
        if (length <= 0) {
            throw new System.Exception("The value passed in is not a marshalled array.");
        }
        byte[] array2 = new byte[array.Length];
        for (int i = 0; i < array.Length; i++) {
            array2[i] = System.Convert.ToByte(array.GetValue(i));
        }
        return array2;
    }
    internal static object ToObjectArray(byte[] bytes) {
        object[] array = new object[bytes.Length];
        // CopyTo boxes each byte into the object array.
        bytes.CopyTo(array, 0);
        return array;
    }
    public Utilities() {
    }
    internal static int ParseIndex(string text, int count) {
        text = text.Trim();
        if (text == "end") {
            throw new System.ArgumentException("Page must be an integer value.");
        }
        // A leading '.' counts from the end: with count 10, ".0" gives 9 and ".2" gives 7.
        bool flag = text.StartsWith(".", System.StringComparison.Ordinal);
        if (flag) {
            text = text.Substring(1);
        }
        int result;
        // Integer text parses directly. Otherwise a float such as "3.7" truncates to 3, and text
        // that parses as neither leaves result at 0.
        if (!int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out result)) {
            float value;
            if (float.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) {
                result = (int)value;
            }
        }
        if (flag) {
            return count - result - 1;
        }
        return result;
    }
    internal static class RandomFactory {
        private static int seed = System.Environment.TickCount;
        public static System.Random CreateRandom() {
            // The seed starts at the tick count, and Interlocked.Increment gives each call a
            // different seed, even across threads. This keeps Random instances created in quick
            // succession from sharing a sequence.
            return new System.Random(System.Threading.Interlocked.Increment(ref seed));
        }
    }
}
