/*
 * Turns script text into a tree of operands in two steps. Tokenize strips comments and splits on
 * whitespace, keeping braces as separate tokens. Parse turns that token list into a Script,
 * recursing into each nested brace block. Each token is read as an operator name, then as an
 * integer, then as a double; anything else is a syntax error.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

class TokenParser
{
    const string OpenBrace = "{";
    const string CloseBrace = "}";

    /// <summary>
    /// Matches from '#' to the end of a line; at least one character must follow the '#' for a
    /// match.
    /// </summary>
    static Regex CommentRegex = new Regex(@"(#.+?)$", RegexOptions.Compiled | RegexOptions.Multiline);

    public static List<string> Tokenize(string text)
    {
        if (String.IsNullOrEmpty(text) == true)
        {
            return new List<string>();
        }

        // Trailing NUL characters are removed, so a zero-padded buffer tokenizes like the text
        // before the padding.
        text = text.TrimEnd(new Char[] { '\0' });

        text = CommentRegex.Replace(text, "");

        // Padding braces with spaces splits "{1 2}" into "{", "1", "2" and "}".
        text = text.Replace("{", " { ");
        text = text.Replace("}", " } ");

        return new List<string>(text.Split(new Char[] { ' ', '\n', '\t', '\f', '\r' }, StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// Parse consumes the list it is given, removing tokens as it reads them.
    /// </summary>
    public static Script Parse(List<string> tokens)
    {
        Script script = new Script(new List<Operand>());

        if (tokens.Count == 0)
        {
            return script;
        }

        // The list must begin with "{" and end with "}"; "{ 1 } { 2 }" passes this check, but the
        // stray "}" left after stripping the outer pair throws below.
        if (tokens.Count < 2 || tokens[0] != "{" || tokens[tokens.Count - 1] != "}")
        {
            throw new SyntaxException("Missing closing brace.");
        }

        tokens.RemoveAt(0);
        tokens.RemoveAt(tokens.Count - 1);

        while (tokens.Count > 0)
        {
            Operand item = null;
            String token = tokens[0];
            tokens.RemoveAt(0);

            if (token == "}")
            {
                throw new SyntaxException("Misplaced closing brace.");
            }

            else if (token == "{")
            {
                List<String> nested = new List<String>();
                nested.Add(token);

                // Depth counting ends the nested block at its matching brace; the collected tokens
                // keep both braces, so the recursive Parse accepts them.
                int depth = 1;
                while (depth != 0)
                {
                    if (tokens.Count == 0)
                    {
                        throw new SyntaxException("No mathcing closing brace.");
                    }

                    token = tokens[0];
                    tokens.RemoveAt(0);
                    nested.Add(token);

                    if (token == "}")
                    {
                        --depth;
                    }

                    else if (token == "{")
                    {
                        ++depth;
                    }
                }

                item = Parse(nested);
            }

            else if (OperatorTable.OperatorNames.Contains(token) == true)
            {
                item = new SymbolNode(token);
            }

            else
            {
                Int32 intValue;
                // Integers are tried first with invariant culture, so "3" becomes an integer
                // operand, while "2.5", "1e3" or a value beyond Int32 falls through to the Double
                // parse.
                if (Int32.TryParse(token, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out intValue) == true)
                {
                    item = new NumberOperand(intValue, true);
                }

                else
                {
                    Double doubleValue;
                    if (Double.TryParse(token, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out doubleValue) == true)
                    {
                        item = new NumberOperand(doubleValue, false);
                    }

                    else
                    {
                        throw new SyntaxException("Unexpected token " + token);
                    }
                }
            }

            script.Children.Add(item);
        }

        return script;
    }
}
