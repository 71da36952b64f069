/*
 * Tests document text against a list of key phrases combined with AND or OR logic and reports
 * where the earliest found phrase begins. Plain phrases are found with a culture-invariant
 * substring search that honours the case setting. Phrases containing '@' or '~' are run as regular
 * expressions, with option letters taken from the last '@' onward. Classifier builds one instance
 * per rule and calls Match on each document's text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ByteScout.DocumentParser
{
    internal class KeywordRule
    {
        private readonly ByteScout.DocumentParser.ClassifierRuleLogic _logic;
        private readonly bool _caseSensitive;
        private readonly List<string> _keyPhrases = new List<string>();

        internal KeywordRule(ByteScout.DocumentParser.ClassifierRuleLogic logic, IEnumerable<string> keyPhrases, bool caseSensitive)
        {
            this._logic = logic;
            this._keyPhrases.AddRange(keyPhrases);
            this._caseSensitive = caseSensitive;
        }

        /// <summary>
        /// AND stops at the first missing phrase. OR keeps going through hits and stops at the
        /// first miss after any hit, so the offset is the smallest index among the phrases checked.
        /// For example, OR with phrases found at 40, then missing, then 10 stops at the second
        /// phrase and returns 40. On failure the offset is -1.
        /// </summary>
        internal bool Match(string pageText, out int documentOffset)
        {
            int occurences = 0;
            int mdIndex = int.MaxValue;
            int firstNegativeMdIndex = -1;

            foreach (string currentKeyPhrase in this._keyPhrases)
            {
                string trimmedKeyPhrase = currentKeyPhrase.Trim();
                // A phrase takes the regex path if '@' or '~' appears anywhere in it, not only at
                // the start.
                int kIndex = Regex.IsMatch(trimmedKeyPhrase, "[@~]") ? GetSpecialKeyphraseIndex(trimmedKeyPhrase, pageText) : GetKeyphraseIndex(trimmedKeyPhrase, pageText);
                if (kIndex > -1)
                {
                    occurences++;
                    mdIndex = Math.Min(kIndex, mdIndex);
                }

                if (kIndex == -1)
                {
                    if (this._logic == ByteScout.DocumentParser.ClassifierRuleLogic.AND)
                    {
                        break;
                    }
                    else if (this._logic == ByteScout.DocumentParser.ClassifierRuleLogic.OR && occurences > 0)
                    {
                        break;
                    }
                }
            }

            // AND counts hits against the full list. An empty list would pass with offset
            // int.MaxValue, but AddRule never stores one.
            if ((this._logic == ByteScout.DocumentParser.ClassifierRuleLogic.AND && occurences == this._keyPhrases.Count) || (this._logic == ByteScout.DocumentParser.ClassifierRuleLogic.OR && occurences > 0))
            {
                documentOffset = mdIndex;
                return true;
            }

            documentOffset = firstNegativeMdIndex;
            return false;
        }

        private int GetSpecialKeyphraseIndex( string keyPhrase, string pageText )
        {
            int lastSlashPos = keyPhrase.LastIndexOf("@", StringComparison.Ordinal);
            if( lastSlashPos == -1 )
            {
                // no options part: the whole phrase after its first character is the pattern
                lastSlashPos = keyPhrase.Length;
            }
            string specialKeyphrase = keyPhrase.Substring( lastSlashPos );

            // define optional options from special key phrase
            RegexOptions options = RegexOptions.None;
            // Option letters are searched anywhere from the last '@': 'm' adds Multiline, 'i' adds
            // IgnoreCase (also forced when the rule is case-insensitive), and '/' adds Singleline.
            if( specialKeyphrase.IndexOf( "m", StringComparison.Ordinal ) != -1 )
            {
                options = options | RegexOptions.Multiline;
            }
            if( specialKeyphrase.IndexOf( "i", StringComparison.Ordinal ) != -1 || this._caseSensitive == false )
            {
                options = options | RegexOptions.IgnoreCase;
            }

            int firstSlashPos = specialKeyphrase.IndexOf("/", StringComparison.Ordinal);
            if( firstSlashPos != -1 )
            {
                options = options | RegexOptions.Singleline;
            }
            // Drops the first character and everything from the last '@' onward. An invalid
            // pattern makes Regex.Match throw ArgumentException, which propagates out of Match.
            keyPhrase = keyPhrase.Substring( 1, lastSlashPos - 1 );

            Match match = Regex.Match(pageText, keyPhrase, options);
            if( match.Success )
            {
                return match.Index;
            }

            return -1;
        }

        private int GetKeyphraseIndex( string keyPhrase, string pageText )
        {
            // Uses culture-invariant rather than ordinal comparison. A phrase made only of
            // whitespace trims to empty and matches at index 0.
            return pageText.IndexOf( keyPhrase.Trim(), this._caseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase );
        }
    }
}
