using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ByteScout.DocumentParser
{
    public partial class DocumentParser
    {
        /// <summary>
        /// Expands the marks of an expression: @NAME@ by the template macro NAME and ≡...≡ by the
        /// number pattern inside with the separators of Culture.
        /// </summary>
        internal sealed class ExpressionContext
        {
            internal Dictionary<string, string> Macros;
            internal LogHandler Logger;
            internal CultureInfo Culture;

            internal string ReplaceMacro(Match match)
            {
                string name = match.Groups["GROUP"].Value;
                string value;
                if (Macros.TryGetValue(name.ToUpper(), out value))
                {
                    return value;
                }

                if (Logger != null)
                {
                    Logger("Macro \"" + name + "\" is not defined");
                }

                return match.Value;
            }

            /// <summary>
            /// The pattern inside the marks is written with "," as the group separator and "\." as
            /// the decimal separator; both are replaced by those of Culture. Commas inside {m,n}
            /// quantifiers are kept.
            /// </summary>
            internal string FormatNumberMacro(Match match)
            {
                string pattern = match.Groups["GROUP"].Value;
                NumberFormatInfo format = (Culture ?? CultureInfo.InvariantCulture).NumberFormat;
                string groupSeparator = Regex.Escape(format.NumberGroupSeparator);
                string decimalSeparator = Regex.Escape(format.NumberDecimalSeparator);
                StringBuilder builder = new StringBuilder(pattern.Length);
                bool inQuantifier = false;
                for (int i = 0; i < pattern.Length; i++)
                {
                    char c = pattern[i];
                    if (c == '\\' && i + 1 < pattern.Length)
                    {
                        if (pattern[i + 1] == '.')
                        {
                            builder.Append(decimalSeparator);
                        }
                        else
                        {
                            builder.Append(c).Append(pattern[i + 1]);
                        }
                        i++;
                        continue;
                    }
                    if (c == '{')
                    {
                        inQuantifier = true;
                    }
                    else if (c == '}')
                    {
                        inQuantifier = false;
                    }
                    if (c == ',' && !inQuantifier)
                    {
                        builder.Append(groupSeparator);
                    }
                    else
                    {
                        builder.Append(c);
                    }
                }
                return builder.ToString();
            }
        }
    }
}
