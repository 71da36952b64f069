/*
 * Renders a value as text under a spreadsheet-style number format. FormatWithCulture cleans the
 * format code, handles a text placeholder and a leading bracketed locale or prefix group, then
 * sends doubles to FormatDate when date or time letters remain, otherwise to FormatNumber.
 * FormatNumber adds the general format, fractions and '?' padding on top of .NET custom numeric
 * strings. FormatDate turns a serial day number into a DateTime and rewrites the code into a .NET
 * date pattern.
 */
#region Using directives

using System;
using System.Text;
using System.Globalization;

#endregion

#pragma warning disable 1591

#region NumFormatEvaluator

internal partial class TextFormatter
{
#region Methods

    /// <summary>
    /// Characters that may sit inside one time group; FormatDate keeps its hour, month and second
    /// tracking across these and resets it on any other character.
    /// </summary>
    private static char[] separators =
    {
        '$', '-', '+', '/', '(' , ')' , ':', '!', '^', '&' , '\'', '~', '{',
                '}' , '<' , '>' , '='   , ' '
    };

    public static string FormatValue(object value, string format)
    {
        return FormatValueWith(value, format, false);
    }

    /// <summary>
    /// Uses a fixed culture named by a resource string; use1904 selects the 1904 date system for
    /// date formats.
    /// </summary>
    public static string FormatValueWith(object value, string format, bool use1904)
    {

        return FormatWithCulture(value, format, use1904, new CultureInfo(ResourceStrings.DecodeString("\x3", 57479)));
    }

    private static string FormatValueDefault(object value, string format)
    {
        return FormatValueDefaultWith(value, format, false);
    }

    private static string FormatValueDefaultWith(object value, string format, bool use1904)
    {
        return FormatWithCulture(value, format, use1904, new CultureInfo(ResourceStrings.DecodeString("\x5", 59754)));
    }

    /// <summary>
    /// The stages run in a fixed order because the bracket checks below test for their markers at
    /// index 0 only after earlier text has been stripped.
    /// </summary>
    private static string FormatWithCulture(object value, string format, bool use1904, CultureInfo culture)
    {
        CultureInfo formatCulture = new CultureInfo(culture.LCID);
        string[] removedTokens = new string[]{
            ResourceStrings.DecodeString("\xb", 60750),
            ResourceStrings.DecodeString("\xc", 61245),
            ResourceStrings.DecodeString("\xd", 59290),
            ResourceStrings.DecodeString("\xe", 62724),
            ResourceStrings.DecodeString("\x3f", 60405),
            ResourceStrings.DecodeString("\x40", 58565),
            ResourceStrings.DecodeString("\x41", 59507),
            ResourceStrings.DecodeString("\x42", 59177)};
        string lowered = format.ToLower(culture);
        int position = -1;
        int tokenIndex;

        // Each listed token is removed wherever it is found; the first hit is located in the
        // lowered copy, so it is case-insensitive, while later hits are searched in the format
        // itself.
        for (tokenIndex = 0; tokenIndex < removedTokens.Length; tokenIndex++)
        {
            position = lowered.IndexOf(removedTokens[tokenIndex]);

            while (position > -1)
            {
                format = format.Remove(position, removedTokens[tokenIndex].Length);
                position = format.IndexOf(removedTokens[tokenIndex]);
            }
        }
        StringBuilder stripped = new StringBuilder();

        for (int charIndex = 0; charIndex < format.Length; charIndex++)
        {
            // An underscore or asterisk is dropped together with the character after it, so '_)'
            // and '*-' add nothing; one in the last position simply ends the loop.
            if (format[charIndex] == '_' || format[charIndex] == '*')
            {
                charIndex++;
            }
            else
            {
                stripped.Append(format[charIndex]);
            }
        }
        format = stripped.ToString();
        position = format.IndexOf('@');

        // Only the first '@' is replaced by the value's ToString and the rest is copied literally,
        // so a text format returns here without number or date handling.
        if (position > -1)
        {
            StringBuilder text = new StringBuilder();

            text.Append(format.Substring(0, position));
            text.Append(value.ToString());
            text.Append(format.Substring(position + 1, format.Length - position - 1));
            return text.ToString();
        }
        string prefix = "";

        // When the format starts with this marker and only whitespace lies before the closing
        // marker, the whole leading group is dropped; a group with content is left for the next
        // check.
        if (format.IndexOf(ResourceStrings.DecodeString("\x43", 59143)) == 0)
        {
            position = format.IndexOf(ResourceStrings.DecodeString("\x10", 61686), 1);

            if (position > -1 && format.Substring(1, position - 1).Trim() == "")
            {
                format = format.Substring(position + 1);
            }
        }

        // Text from index 2 up to a '-' becomes a prefix placed before the result, and the hex
        // digits between '-' and ']' choose the culture. Without a '-' before ']', the text is
        // only a prefix; without a ']' past index 1, the format is rejected.
        if (format.IndexOf(ResourceStrings.DecodeString("\x4", 61448)) == 0)
        {
            position = format.IndexOf('-');
            int end = format.IndexOf(']');

            if (position > 1 && position < end)
            {
                prefix = format.Substring(2, position - 2);

                // Only the low 16 bits are kept and values below 256 get 0x400 added, so hex '7'
                // gives 0x407; 0x400, 0xF400 and 0xF800 keep the current culture, and non-hex text
                // makes Convert.ToInt32 throw.
                int locale = Convert.ToInt32(format.Substring(position + 1, end - position - 1),
                    16) & 0xFFFF;

                if (locale < 256)
                {
                    locale += 0x400;
                }
                switch (locale) {
                case 0xF400:
                case 0xF800:
                    break;

                default:

                    if (locale != 0x400)
                    {
                        formatCulture = new CultureInfo(locale);
                    }

                    break;
                }
                format = format.Substring(end + 1);
            }
            else if (end > 1)
            {
                prefix = format.Substring(2, end - 2);
                format = format.Substring(end + 1);
            }
            else
            {
                throw new Bytescout.Spreadsheet.SpreadsheetException(ResourceStrings.DecodeString("", 60566));
            }
        }

        // Non-double values, boxed integers included, skip the format entirely and are printed
        // with ToString after the prefix.
        if (value is double)
        {
            if (format.IndexOfAny(new char[]{'D', 'M', 'Y', 'd', 'm', 'y',
                'h', 's'}) > -1)
            {
                return prefix + FormatDate((double) value, format, use1904, formatCulture);
            }
            return prefix + FormatNumber((double) value, format, formatCulture);
        }
        return prefix + value.ToString();
    }

    /// <summary>
    /// Tries the general format, then a fraction form when the code has a '/', then a .NET custom
    /// numeric string; '?' is formatted as '0', and leading or trailing zeros in sections that held
    /// a '?' then become spaces.
    /// </summary>
    public static string FormatNumber(double value, string format, CultureInfo culture)
    {
        bool isGeneral = format.ToUpper() == ResourceStrings.DecodeString("\x1c", 57526);

        if (isGeneral)
        {
            double absolute = System.Math.Abs(value);

            // Non-zero values below 1e-12 or above 1e+12 in magnitude use the first format string,
            // all others the second; zero always takes the second.
            if (value != 0 && (absolute < 1e-12 || absolute > 1e+12))
            {
                return value.ToString(ResourceStrings.DecodeString("\x1f", 57520), culture);
            }
            return value.ToString(ResourceStrings.DecodeString("\xe", 61556), culture);
        }
        int slash = format.IndexOf('/');
        string numberFormat;

        if (slash > -1)
        {

            // Whole numbers skip the fraction and are printed with the current culture's ToString,
            // not the passed culture.
            if (!SpreadsheetConversions.HasFractionalPart(value))
            {
                return value.ToString();
            }
            slash++;

            if (slash < format.Length)
            {

                // With a fixed denominator, the whole part is the floor and the numerator is the
                // rounded remainder times the denominator: for 2.3 with '/8', 0.3 × 8 = 2.4 rounds
                // to 2, giving '2 2/8'.
                if (char.IsDigit(format[slash]))
                {
                    StringBuilder digits = new StringBuilder();

                    do
                    {
                        digits.Append(format[slash]);
                        slash++;
                    }
                    while (slash < format.Length && char.IsDigit(format[slash]));

                    int denominator = int.Parse(digits.ToString());
                    int whole = (int) System.Math.Floor(value);
                    int numerator = (int) System.Math.Round((value - whole) * denominator);
                    StringBuilder fraction = new StringBuilder();

                    fraction.Append(whole);
                    fraction.Append(' ');
                    fraction.Append(numerator);
                    fraction.Append('/');
                    fraction.Append(denominator);
                    return fraction.ToString();
                }

                if (format[slash] == '#' || format[slash] == '0' || format[slash] == '?')
                {
                    // Each placeholder after the slash multiplies the limit by ten, so one
                    // placeholder allows denominators up to 10 and two allow up to 100.
                    int limit = 1;

                    do
                    {
                        limit *= 10;
                        slash++;
                    }
                    while (slash < format.Length && (format[slash] == '#' || (format[slash] == '0'
                        || format[slash] == '?')));

                    int numerator = 0;
                    int bestNumerator = 0;
                    int denominator = 1;
                    int bestDenominator = 1;
                    double bestError = value;
                    double error;

                    // Raises the numerator while the fraction is below the value and the
                    // denominator otherwise, keeping the strictly closest fraction, and stops on
                    // an exact match or at the limit. For 0.5 with one placeholder, 1/1 only ties
                    // the starting error of 0.5, then 1/2 is exact, giving '0 1/2'.
                    do
                    {
                        if (numerator / (double) denominator < value)
                        {
                            numerator++;
                        }
                        else
                        {
                            denominator++;
                        }
                        error = System.Math.Abs(value - numerator / (double) denominator);

                        if (error < bestError)
                        {
                            bestError = error;
                            bestNumerator = numerator;
                            bestDenominator = denominator;
                        }
                    }
                    while (denominator < limit && error != 0);

                    // The best fraction may exceed 1, so it is split into a whole part and a
                    // proper remainder: 7/4 becomes '1 3/4'.
                    int whole = bestNumerator / bestDenominator;
                    int remainder = bestNumerator % bestDenominator;
                    StringBuilder fraction = new StringBuilder();

                    fraction.Append(whole);
                    fraction.Append(' ');
                    fraction.Append(remainder);
                    fraction.Append('/');
                    fraction.Append(bestDenominator);
                    return fraction.ToString();
                }
            }
        }

        // .NET custom strings have no '?' placeholder, so it is formatted as '0' and blanked
        // afterwards.
        if (format.IndexOf('?') > -1)
        {
            numberFormat = format.Replace('?', '0');
        }
        else
        {
            numberFormat = format;
        }
        int exponentPosition = format.IndexOfAny(new char[]{'E', 'e'});

        // After the exponent letter, the first '#' becomes '0' and further '#' are dropped, so
        // 'E+##' turns into 'E+0'. The position comes from the original format, which has the same
        // length as numberFormat because the '?' swap is one for one.
        if (exponentPosition > -1)
        {
            StringBuilder adjusted = new StringBuilder();
            bool firstDigit = true;

            for (int charIndex = 0; charIndex < numberFormat.Length; charIndex++)
            {
                if (charIndex < exponentPosition || numberFormat[charIndex] != '#')
                {
                    adjusted.Append(numberFormat[charIndex]);
                }
                else if (firstDigit)
                {
                    adjusted.Append('0');
                    firstDigit = false;
                }
            }
            numberFormat = adjusted.ToString();
        }
        string output = value.ToString(numberFormat, culture.NumberFormat);
        StringBuilder result = new StringBuilder();

        if (format.IndexOf('?') <= -1)
        {
            return output;
        }
        // Records which sections held a '?': the integer part before '.', the fraction between '.'
        // and the exponent, and the exponent after it. With neither '.' nor an exponent, the whole
        // code counts as the integer part.
        bool padInteger = false;
        bool padFraction = false;
        bool padExponent = false;
        int dot = format.IndexOf('.');
        int exponent = format.IndexOfAny(new char[]{'E', 'e'});

        if (dot > -1)
        {
            padInteger = format.IndexOf('?', 0, dot) > -1;

            if (exponent > -1)
            {
                padFraction = format.IndexOf('?', dot + 1, exponent - dot - 1) > -1;
                padExponent = format.IndexOf('?', exponent + 1) > -1;
            }
            else
            {
                padFraction = format.IndexOf('?', dot + 1) > -1;
            }
        }
        else if (exponent > -1)
        {
            padInteger = format.IndexOf('?', 0, exponent) > -1;
            padExponent = format.IndexOf('?', exponent + 1) > -1;
        }
        else
        {
            padInteger = true;
        }
        // Positions are looked up in the formatted output, using the passed culture's decimal
        // separator.
        int separator = output.IndexOf(culture.NumberFormat.NumberDecimalSeparator);
        int outputExponent = output.IndexOfAny(new char[]{'E', 'e'});
        char[] chars = output.ToCharArray();

        // From the first digit on, zeros become spaces until a non-zero character, so 0.5 under
        // '?.0' gives '0.5' and then ' .5'.
        if (padInteger)
        {
            int firstDigitPosition = output.IndexOfAny(new char[]{'0', '1', '2', '3', '4', '5',
                '6', '7', '8', '9'});

            if (firstDigitPosition > -1)
            {

                for (int charIndex = firstDigitPosition; charIndex < chars.Length; charIndex++)
                {

                    if (chars[charIndex] != '0')
                    {
                        break;
                    }
                    chars[charIndex] = ' ';
                }
            }
        }

        // Trailing zeros after the decimal separator, or before the exponent letter, become
        // spaces: 1.5 under '0.0?' gives '1.50' and then '1.5 '.
        if (padFraction && separator > -1)
        {

            for (int charIndex = outputExponent > -1 ? outputExponent - 1 : chars.Length - 1;
                charIndex > separator; charIndex--)
            {

                if (chars[charIndex] != '0')
                {
                    break;
                }
                chars[charIndex] = ' ';
            }
        }

        if (padExponent && outputExponent > -1)
        {

            // Zeros after the exponent letter become spaces up to the first other character, and
            // the last character is never changed, so at least one exponent digit stays visible.
            for (int charIndex = outputExponent + 1; charIndex < chars.Length - 1; charIndex++)
            {

                if (chars[charIndex] != '0')
                {
                    break;
                }
                chars[charIndex] = ' ';
            }
        }
        result.Append(chars);
        return result.ToString();
    }

    /// <summary>
    /// Converts the serial number to a DateTime, then rewrites the code step by step: month or
    /// minute for 'm', fixed token swaps, 12- or 24-hour 'h', elapsed-time fields, and upper-case
    /// day and year letters.
    /// </summary>
    public static string FormatDate(double value, string format, bool use1904, CultureInfo culture)
    {
        DateTime date;
        DateTimeFormatInfo formatInfo;
        string pattern;
        int index;

        try
        {
            // The 1904 system adds 1462 days, so serial 0 becomes 1904-01-01. In the 1900 system,
            // serials below 60 move one day later, so serial 1 becomes 1900-01-01 and serial 59
            // becomes 1900-02-28; serials from 60 on are used as they are.
            if (use1904)
            {
                date = DateTime.FromOADate(value + 1462);
            }
            else if (value < 60)
            {
                date = DateTime.FromOADate(value + 1);
            }
            else
            {
                date = DateTime.FromOADate(value);
            }
        }
        catch (ArgumentException ex)
        {
            // Serials outside the range FromOADate accepts surface as the library's date
            // exception, with the original kept as the inner exception.
            throw new Bytescout.Spreadsheet.IncorrectOLEAutomationDateException(ex.Message, ex);
        }
        formatInfo = culture.DateTimeFormat;
        // Every 'm' is made 'M' first; the scan below turns runs back into minutes where the same
        // group also has hours or seconds.
        pattern = format.Replace('m', 'M');
        index = pattern.IndexOf('M');

        if (index > -1)
        {
            bool hasHour = false;
            bool hasSecond = false;
            bool hasMonth = false;
            index = -1;
            int last = -1;

            // Tracks the first and last 'M' and whether 'h' or 's' was seen. On any other
            // character, a group with 'M' plus 'h' or 's' has its span set to 'm', and a character
            // outside the separators starts a new group. So 'mm:ss' becomes minutes, while
            // 'd/m/yy' keeps the month because 'd' and 'y' reset the tracking.
            for (int position = 0; position < pattern.Length; position++)
            {

                switch (pattern[position]) {
                case 'h':
                    hasHour = true;
                    continue;

                case 'M':
                    if (index == -1)
                    {
                        index = position;
                        last = position;
                    }
                    else
                    {
                        last = position;
                    }
                    hasMonth = true;
                    continue;

                case 's':
                    hasSecond = true;
                    continue;
                }

                if (hasHour & hasMonth && index != -1 || hasMonth & hasSecond && index != -1)
                {
                    StringBuilder minutes = new StringBuilder(pattern);

                    for (int charIndex = index; charIndex < last + 1; charIndex++)
                    {
                        minutes[charIndex] = 'm';
                    }
                    pattern = minutes.ToString();
                    hasHour = false;
                    hasMonth = false;
                    hasSecond = false;
                    index = -1;
                    last = -1;
                }

                if (pattern[position].ToString().LastIndexOfAny(separators) == -1)
                {
                    hasHour = false;
                    hasMonth = false;
                    hasSecond = false;
                    index = -1;
                    last = -1;
                }
            }

            // A group that reaches the end of the pattern, as in 'h:mm', gets the same rule here
            // because no later character triggers it.
            if (hasHour & hasMonth && index != -1 || hasMonth & hasSecond && index != -1)
            {
                StringBuilder minutes = new StringBuilder(pattern);

                for (int charIndex = index; charIndex < last + 1; charIndex++)
                {
                    minutes[charIndex] = 'm';
                }
                pattern = minutes.ToString();
            }
        }
        // Only the first of these three tokens found is replaced; the others are left unchanged.
        index = pattern.IndexOf(ResourceStrings.DecodeString("\x1d", 63060));

        if (index > -1)
        {
            pattern = pattern.Replace(ResourceStrings.DecodeString("\x1d", 63060), ResourceStrings.DecodeString("\x12", 61362));
        }
        else
        {
            index = pattern.IndexOf(ResourceStrings.DecodeString("\x1e", 62236));

            if (index > -1)
            {
                pattern = pattern.Replace(ResourceStrings.DecodeString("\x1e", 62236), ResourceStrings.DecodeString("\x13", 63013));
            }
            else
            {
                index = pattern.IndexOf(ResourceStrings.DecodeString("\x1", 63668));

                if (index > -1)
                {
                    pattern = pattern.Replace(ResourceStrings.DecodeString("\x1", 63668), ResourceStrings.DecodeString("\x14", 63701));
                }
            }
        }
        // When neither marker is present, every 'h' becomes the .NET 24-hour 'H'; otherwise the
        // marker found is replaced and 'h' stays 12-hour.
        index = pattern.IndexOf(ResourceStrings.DecodeString("\x3", 60933));

        if (index == -1)
        {
            index = pattern.IndexOf(ResourceStrings.DecodeString("\x21", 61889));

            if (index == -1)
            {
                pattern = pattern.Replace('h', 'H');
            }
            else
            {
                pattern = pattern.Replace(ResourceStrings.DecodeString("\x21", 61889), ResourceStrings.DecodeString("\x0", 63508));
            }
        }
        else
        {
            pattern = pattern.Replace(ResourceStrings.DecodeString("\x3", 60933), ResourceStrings.DecodeString("\x1", 62699));
        }
        index = pattern.IndexOf(ResourceStrings.DecodeString("\x20", 61248));

        // An elapsed-time field must leave at least three characters after the marker, and the
        // character after the marker picks hours, minutes or seconds. The width counts repeated
        // unit letters up to ']', and any other letter ends the search.
        if (index > -1 && index < pattern.Length - 3)
        {
            char unit = pattern[index + 1];

            if (unit == 'H' || unit == 'm' || unit == 's')
            {
                int width = 1;

                for (int position = index + 2; position < pattern.Length; position++)
                {

                    if (pattern[position] == ']')
                    {
                        StringBuilder elapsed = new StringBuilder();
                        string part;
                        // Elapsed amounts run from 1899-12-30, day zero of the OLE Automation
                        // scale, and are floored, so 1.5 days in a width-2 hour field prints 36.
                        DateTime origin = new DateTime(1899, 12, 30);
                        TimeSpan span = date.Subtract(origin);

                        switch (unit) {
                        case 'H':

                            // Text before the field is formatted as a date pattern, the count is
                            // zero-padded to the width, and text after ']' is formatted as well.
                            if (index > 0)
                            {
                                part = pattern.Substring(0, index);
                                elapsed.Append(date.ToString(part, formatInfo));
                            }
                            int hours = (int) System.Math.Floor(span.TotalHours);

                            elapsed.Append(hours.ToString(new string('0', width)));

                            if (index + width + 2 < pattern.Length)
                            {
                                part = pattern.Substring(index + width + 2);
                                elapsed.Append(date.ToString(part, formatInfo));
                            }
                            return elapsed.ToString();

                        case 'm':

                            // A minute field with an hour letter before it leaves the switch;
                            // since ']' differs from the unit the search then stops, and the
                            // pattern falls through to ordinary date formatting.
                            if (index > 0)
                            {
                                part = pattern.Substring(0, index);
                                int hourPosition = part.IndexOfAny(new char[]{'H', 'h'});

                                if (hourPosition > -1 && hourPosition < index)
                                {
                                    break;
                                }
                                elapsed.Append(date.ToString(part, formatInfo));
                            }
                            int minutes = (int) System.Math.Floor(span.TotalMinutes);

                            elapsed.Append(minutes.ToString(new string('0', width)));

                            if (index + width + 2 < pattern.Length)
                            {
                                part = pattern.Substring(index + width + 2);
                                elapsed.Append(date.ToString(part, formatInfo));
                            }
                            return elapsed.ToString();

                        case 's':

                            // A seconds field is handled the same way when an hour or minute
                            // letter precedes it, and on success no text after it is appended.
                            if (index > 0)
                            {
                                part = pattern.Substring(0, index);
                                int unitPosition = part.IndexOfAny(new char[]{'H', 'h', 'm'});

                                if (unitPosition > -1 && unitPosition < index)
                                {
                                    break;
                                }
                                elapsed.Append(date.ToString(part, formatInfo));
                            }
                            int seconds = (int) System.Math.Floor(span.TotalSeconds);

                            elapsed.Append(seconds.ToString(new string('0', width)));
                            return elapsed.ToString();
                        }
                    }

                    if (pattern[position] != unit)
                    {
                        break;
                    }
                    width++;
                }
            }
        }
        // Day and year letters are lowered to the .NET 'd' and 'y' specifiers before the final
        // formatting with the culture's date settings.
        pattern = pattern.Replace('D', 'd');
        pattern = pattern.Replace('Y', 'y');
        return date.ToString(pattern, formatInfo);
    }
#endregion
}
#endregion
