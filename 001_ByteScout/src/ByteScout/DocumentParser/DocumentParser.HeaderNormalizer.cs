using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace ByteScout.DocumentParser
{
    public partial class DocumentParser
    {
        /// <summary>
        /// Expands the %NAME% marks in the values of a template's macros: NAME is a macro of the
        /// template defined before (Variables) or a global macro.
        /// </summary>
        internal sealed class HeaderNormalizer
        {
            internal OrderedDictionary Variables;
            internal DocumentParser Owner;
            internal MatchEvaluator Evaluator;

            internal string EvaluateVariable(Match match)
            {
                string name = match.Groups["GROUP"].Value;
                string key = name.ToUpper();
                if (Variables.Contains(key))
                {
                    return (string)Variables[key];
                }

                MacroInfo macro;
                if (MacroInfos.TryGetValue(name, out macro) && macro.Regex != null)
                {
                    return macro.Regex;
                }

                Owner.Log("Macro \"" + name + "\" is not defined");
                return match.Value;
            }
        }
    }
}
