/*
 * Turns expression text into a tree of operands in two steps. Tokenize rewrites the text with a
 * regex and two substitutions, then splits it on whitespace. Parse consumes that token list into a
 * VariableReference: the list must open and close with marker tokens, each nested marker pair
 * recurses, and other tokens become operator nodes or numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

internal class ExpressionParser
{
	private static Regex tokenPattern = new Regex(ResourceStrings.DecodeString("", 58852), RegexOptions.Multiline | RegexOptions.Compiled);

	private const string OpenBrace = "{";

	private const string CloseBrace = "}";

	public static List<string> Tokenize(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return new List<string>();
		}
		// new char[1] holds one '\0', so this strips trailing NUL characters.
		text = text.TrimEnd(new char[1]);
		text = tokenPattern.Replace(text, ResourceStrings.DecodeString("", 62973));
		text = text.Replace(ResourceStrings.DecodeString("", 59875), ResourceStrings.DecodeString("", 62207));
		text = text.Replace(ResourceStrings.DecodeString("", 60717), ResourceStrings.DecodeString("", 61790));
		return new List<string>(text.Split(new char[5]
		{
			' ',
			'\n',
			'\t',
			'\f',
			'\r'
		}, StringSplitOptions.RemoveEmptyEntries));
	}

	/// <summary>
	/// Removes tokens from the list it is given as it goes, and an empty list yields an empty
	/// procedure. Example: [open, 1, open, 2, close, close] becomes a procedure holding integer 1
	/// and a nested procedure holding 2.
	/// </summary>
	public static VariableReference Parse(List<string> tokens)
	{
		VariableReference procedure = new VariableReference(new List<Operand>());
		if (tokens.Count == 0)
		{
			return procedure;
		}
		if (tokens.Count < 2 || tokens[0] != ResourceStrings.DecodeString("", 61217) || tokens[tokens.Count - 1] != ResourceStrings.DecodeString("", 63557))
		{
			throw new TokenException(ResourceStrings.DecodeString("", 60902));
		}
		tokens.RemoveAt(0);
		tokens.RemoveAt(tokens.Count - 1);
		while (tokens.Count != 0)
		{
			Operand operand = null;
			string text = tokens[0];
			tokens.RemoveAt(0);
			if (text == ResourceStrings.DecodeString("", 63557))
			{
				throw new TokenException(ResourceStrings.DecodeString("", 58744));
			}
			if (text == ResourceStrings.DecodeString("", 61217))
			{
				List<string> list = new List<string>();
				list.Add(text);
				// Gathers the nested body, both markers included, by counting depth; running out
				// of tokens first means a marker was never closed.
				int depth = 1;
				while (depth != 0)
				{
					if (tokens.Count == 0)
					{
						throw new TokenException(ResourceStrings.DecodeString("", 61902));
					}
					text = tokens[0];
					tokens.RemoveAt(0);
					list.Add(text);
					if (text == ResourceStrings.DecodeString("", 63557))
					{
						depth--;
					}
					else if (text == ResourceStrings.DecodeString("", 61217))
					{
						depth++;
					}
				}
				operand = Parse(list);
			}
			else if (OperatorRegistry.OperatorNames.Contains(text))
			{
				operand = new OperatorNode(text);
			}
			else
			{
				int result;
				double result2;
				// Integer parsing comes first, so "3" is flagged integer while "3.5" falls through
				// to double; both parses use the invariant culture.
				if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				{
					operand = new NumberOperand(result, true);
				}
				else if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result2))
				{
					operand = new NumberOperand(result2, false);
				}
				else
				{
					throw new TokenException(ResourceStrings.DecodeString("", 61555) + text);
				}
			}
			procedure.Items.Add(operand);
		}
		return procedure;
	}
}
