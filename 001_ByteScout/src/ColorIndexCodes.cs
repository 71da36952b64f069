/*
 * Maps small byte codes to stored strings and maps stored strings back to codes. GetBorderGlyph
 * and GetIconGlyph pick a string per code from a switch, and any unlisted code gets a default.
 * ParseColorIndex and ParseColorIndexOrThrow hash the input, switch on the hash, and then compare
 * the text exactly against a stored string. Both share the same seven hash cases but compare
 * against different strings. One returns a byte code and the other a FormulaError. On no match the
 * first returns 255 and the second throws.
 */
using Bytescout.Spreadsheet;

internal class ColorIndexCodes
{
	/// <summary>
	/// Codes 0, 7, 15, 23, 29, 36 and 42 each have their own string, and these are exactly the
	/// codes ParseColorIndex can return. Any other code gets the default string, including the 255
	/// that ParseColorIndex gives for unknown text.
	/// </summary>
	public static string GetBorderGlyph(byte code)
	{
		switch (code)
		{
			case 0:
				{
					return ResourceStrings.DecodeString("\u00ecD\u001f", 57353);
				}
			case 7:
				{
					return ResourceStrings.DecodeString("\u00ec\u0097\u001f", 57591);
				}
			case 15:
				{
					return ResourceStrings.DecodeString("\u00ec\u00f5\u001f", 62741);
				}
			case 23:
				{
					return ResourceStrings.DecodeString("\u00ec\u00b1\u001f", 62217);
				}
			case 29:
				{
					return ResourceStrings.DecodeString("\u00ec|\u001f", 59316);
				}
			case 36:
				{
					return ResourceStrings.DecodeString("\u00ec\u00fa\u001f", 58294);
				}
			case 42:
				{
					return ResourceStrings.DecodeString("\u00ec\u00bd\u001f", 59141);
				}
			default:
				{
					return ResourceStrings.DecodeString("\u00ec\u00f1\u001f", 62353);
				}
		}
	}

	/// <summary>
	/// Codes 0 through 6 each have their own string. Any code of 7 or more falls to the default
	/// branch.
	/// </summary>
	public static string GetIconGlyph(byte code)
	{
		switch (code)
		{
			case 0:
				{
					return ResourceStrings.DecodeString("\u00ef\u0087\u001f", 60855);
				}
			case 1:
				{
					return ResourceStrings.DecodeString("\u00f2E\u001f", 62027);
				}
			case 2:
				{
					return ResourceStrings.DecodeString("\u00eao\u001f", 58694);
				}
			case 3:
				{
					return ResourceStrings.DecodeString("\u00e2P\u001f", 57763);
				}
			case 4:
				{
					return ResourceStrings.DecodeString("\u00f0T\u001f", 61521);
				}
			case 5:
				{
					return ResourceStrings.DecodeString("\u00f0\u00a6\u001f", 61382);
				}
			case 6:
				{
					return ResourceStrings.DecodeString("\u00f7\u00bc\u001f", 63492);
				}
			default:
				{
					return ResourceStrings.DecodeString("\u00f7C\u001f", 62603);
				}
		}
	}

	public static byte ParseColorIndex(string text)
	{
		// The hash only narrows the choice to one case. The exact string comparison inside each
		// case is still required, because an unrelated text with the same hash must not be
		// accepted. Such a text breaks out of the switch and ends at the no-match return.
		switch (Fnv1aHasher.ComputeHash(text))
		{
			case 3501968142u:
			{
				if (text == ResourceStrings.DecodeString("\u00f7C", 62353))
				{
					return 23;
				}
				break;
			}
			case 4169994998u:
			{
				if (text == ResourceStrings.DecodeString("\u00e8\u00e2", 58335))
				{
					return 0;
				}
				break;
			}
			case 1515420370u:
			{
				if (text == ResourceStrings.DecodeString("\u00ee\u00d3", 60975))
				{
					return 29;
				}
				break;
			}
			case 3646616352u:
			{
				if (text == ResourceStrings.DecodeString("\u00f4\u00a7", 62679))
				{
					return 42;
				}
				break;
			}
			case 4183348673u:
			{
				if (text == ResourceStrings.DecodeString("\u00f8Z", 63474))
				{
					return 36;
				}
				break;
			}
			case 630886577u:
			{
				if (text == ResourceStrings.DecodeString("\u00e1_", 58057))
				{
					return 7;
				}
				break;
			}
			case 479419726u:
			{
				if (text == ResourceStrings.DecodeString("\u00e1a", 58337))
				{
					return 15;
				}
				break;
			}
		}
		// 255 is the no-match result, and it lies outside the set of codes this method otherwise
		// returns. A caller that passes it on without checking gets GetBorderGlyph's default
		// string.
		return byte.MaxValue;
	}

	/// <summary>
	/// Uses the same hash cases as ParseColorIndex but checks each against a different stored
	/// string and maps the matches to FormulaError values. Unknown text throws instead of returning
	/// a sentinel, so callers need no result check.
	/// </summary>
	public static FormulaError ParseColorIndexOrThrow(string text)
	{
		switch (Fnv1aHasher.ComputeHash(text))
		{
			case 3501968142u:
			{
				if (text == ResourceStrings.DecodeString("\u00e0\u0080", 59689))
				{
					return FormulaError.Reference;
				}
				break;
			}
			case 4169994998u:
			{
				if (text == ResourceStrings.DecodeString("\u00eb\u008b", 63595))
				{
					return FormulaError.Null;
				}
				break;
			}
			case 1515420370u:
			{
				if (text == ResourceStrings.DecodeString("\u00ef\u00c0", 61344))
				{
					return FormulaError.Name;
				}
				break;
			}
			case 3646616352u:
			{
				if (text == ResourceStrings.DecodeString("\u00e0t", 57800))
				{
					return FormulaError.NotAvailable;
				}
				break;
			}
			case 4183348673u:
			{
				if (text == ResourceStrings.DecodeString("\u00f4\u0099", 57681))
				{
					return FormulaError.Number;
				}
				break;
			}
			case 630886577u:
			{
				if (text == ResourceStrings.DecodeString("\u00e8\u0081", 57852))
				{
					return FormulaError.DivisionByZero;
				}
				break;
			}
			case 479419726u:
			{
				if (text == ResourceStrings.DecodeString("\u00e9\u008b", 57610))
				{
					return FormulaError.Value;
				}
				break;
			}
		}
		// The exception message comes from formatting a stored pattern with the rejected text.
		throw new SpreadsheetException(string.Format(ResourceStrings.DecodeString("\u00ec\u00e8\u001f", 62987), text));
	}

	/// <summary>
	/// 7 is one of the codes ParseColorIndex returns and GetBorderGlyph has its own string for. The
	/// field is public and writable, so any code can change it at runtime.
	/// </summary>
	public static byte DefaultIndex = 7;
}
