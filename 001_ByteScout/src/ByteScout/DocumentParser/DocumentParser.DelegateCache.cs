using System;
using System.Text.RegularExpressions;

namespace ByteScout.DocumentParser
{
    public partial class DocumentParser
    {
        /// <summary>
        /// Cached delegates of the parser's methods that need no state of their own.
        /// </summary>
        internal sealed class DelegateCache
        {
            internal static readonly DelegateCache Instance = new DelegateCache();

            internal static Predicate<bool> BoolPredicateE;
            internal static Predicate<bool> BoolPredicateG;
            internal static Converter<float, double> FloatConverter;
            internal static MatchEvaluator ReplaceEvaluator;

            // a row is kept when one of its cells passed a "keep" filter
            internal bool IsTrueTest(bool keep)
            {
                return keep;
            }

            internal bool IsTrueProbe(bool keep)
            {
                return keep;
            }

            internal double AsDouble(float value)
            {
                return value;
            }

            /// <summary>
            /// Replaces a %NAME% mark with the regular expression of the global macro NAME; an
            /// unknown name is left as it is.
            /// </summary>
            internal string ReplaceMatch(Match match)
            {
                MacroInfo macro;
                if (MacroInfos.TryGetValue(match.Groups["GROUP"].Value, out macro) && macro.Regex != null)
                {
                    return macro.Regex;
                }

                return match.Value;
            }
        }
    }
}
