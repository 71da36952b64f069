/*
 * Converts between a small tag markup for rich text and font runs. EncodeToBytes and ParseMarkup
 * read the string one character at a time with the same three-state machine, and StripTags uses
 * that machine only to drop tags. RebuildMarkup goes the other way, wrapping slices of a string in
 * font tags built by _FontToTokens. The instance methods share the font list given to the
 * constructor: EncodeToBytes adds fonts to it through FontIndex, and RebuildMarkup reads fonts
 * from it by position. ParseMarkup and StripTags are static and touch no shared state.
 */
using System;
using System.Drawing;

using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Class for specifying unformatted text and defining formatted (rich) text.
/// </summary>
internal class TextMeasurer
{
	/// <summary>
	/// Font list shared by the instance methods. FontIndex looks fonts up in it or adds them, and
	/// RebuildMarkup indexes it with each fragment's LastIndex, so both work against the same
	/// positions.
	/// </summary>
	private UniqueItemList3 _fonts;

	public TextMeasurer(UniqueItemList3 fonts)
	{
		_fonts = fonts;
	}

	/// <summary>
	/// Parses the input string in the specified format and generates a rich text buffer accordingly.
	/// </summary>
	/// <param name="str">Input string.</param>
	/// <param name="defaultFont">The default font.</param>
	public byte[] EncodeToBytes(string str, Font2 defaultFont)
	{
		// The output holds only run records of four bytes each: a 2-byte offset into the
		// accumulated plain text where the run starts, then a 2-byte font index. The characters of
		// the text are never written.
		ByteBuffer2 res = new ByteBuffer2();
		ParseState state = ParseState.Text;
		Font2 lastFont;
		NodeStack stack = new NodeStack();


		lastFont = new Font2(defaultFont);
		// The bottom of the stack is a copy of the default font. After a closing tag pops the font
		// pushed by its matching opening tag, the entry below becomes current again.
		stack.Push(new Font2(lastFont));

		string text = "";

		// Set while inside a double-quoted value in a tag. Quotes toggle it and are not stored, so
		// spaces between them stay in the current token; for example, face="Times New Roman" gives
		// the single token face=Times New Roman.
		bool inStringConst = false;
		// Tokens of the tag being read, split on unquoted spaces. The '<' that opens a tag is not
		// stored, so <font color=red> gives the tokens font and color=red.
		StringList parts = new StringList();


		for (int i = 0; i < str.Length; i++) {
			switch (state) {
				case ParseState.Text:
					// A '<' only switches to tag reading. It and everything up to the next '>' are
					// kept out of text.
					if (str[i] == '<') {
						state = ParseState.InTag;
						parts.Clear();
					}
					else
						text += str.Substring(i, 1);
					break;

				case ParseState.InTag:
					// On '>' the collected tokens are acted on. The state becomes Content so the
					// next character can show whether another tag follows at once.
					if (str[i] == '>') {
						state = ParseState.Content;

						// Only the tag name is lowered. Attribute tokens keep their case, so
						// attribute names below are matched case-sensitively.
						parts[0] = parts[0].ToLower();

						// here we have just read a full token, we should process it now

						switch (parts[0]) {

							case "<b>":
								lastFont = new Font2(lastFont, lastFont.Font.Style | FontStyle.Bold);
								break;
							case "<i>":
								lastFont = new Font2(lastFont, lastFont.Font.Style | FontStyle.Italic);
								break;
							case "<s>":
								lastFont = new Font2(lastFont, lastFont.Font.Style | FontStyle.Strikeout);
								break;
							case "<u>":
								if (parts.Count > 1 && parts[1] == "double")
									lastFont = new Font2(lastFont, FontUnderlineStyle.Double);
								else
									lastFont = new Font2(lastFont, FontUnderlineStyle.Single);
								break;

							case "<sup>":
								lastFont = new Font2(lastFont, FontCharSet.Superscript);
								break;
							case "<sub>":
								lastFont = new Font2(lastFont, FontCharSet.Subscript);
								break;

							case "<font>":
								// A new Font2 is built from only the current name and size, and
								// each later attribute token refines it in order.
								lastFont = new Font2(lastFont.Name, lastFont.Size);
								for (int j = 1; j < parts.Count; j++) {
									// Each attribute token is split at '=' or ':'. Element 0 is
									// used as the name and element 1, when present, as the value,
									// so a name without a value changes nothing.
									string[] attribValue = SpreadsheetConversions.SplitStrings(parts[j], new char[] { '=', ':' }, true);
									switch (attribValue[0]) {
										case "face":
											if (attribValue.Length > 1)
												lastFont = new Font2(lastFont, attribValue[1]);
											break;

										case "color":
											if (attribValue.Length > 1) {
												Color c;
												// A value such as RGB(FF,80,00) is read as three hex
												// bytes: the four-character prefix and the last
												// character are cut off, leaving FF,80,00, which
												// gives 255, 128 and 0. Any other value goes to
												// FromHtmlColor.
												if (attribValue[1].Length > 4 && attribValue[1].Substring(0, 4) == "RGB(") {
													string[] cols = attribValue[1].Substring(4, attribValue[1].Length - 5).Split(',');
													int r = byte.Parse(cols[0], System.Globalization.NumberStyles.HexNumber);
													int g = byte.Parse(cols[1], System.Globalization.NumberStyles.HexNumber);
													int b = byte.Parse(cols[2], System.Globalization.NumberStyles.HexNumber);
													c = Color.FromArgb(r, g, b);
												}
												else
													c = SpreadsheetConversions.FromHtmlColor(attribValue[1]);
												lastFont = new Font2(lastFont, c);
											}
											break;

										case "type":
											if (attribValue.Length > 1) {
												string type;
												// A value ending in () has the two characters
												// removed, so cambria() gives cambria. Other values
												// go through the table below.
												if (attribValue[1].Length >= 2 && attribValue[1].Substring(attribValue[1].Length - 2, 2) == "()")
													type = attribValue[1].Substring(0, attribValue[1].Length - 2);
												else {
													switch (attribValue[1]) {
														case "arial": type = "Arial Unicode MS"; break;
														case "arialbold": type = "Arial Black"; break;
														case "arialitalic": type = "Arial Italic"; break;
														case "couriernew": type = "Courier New"; break;
														case "cambria": type = "Cambria"; break;
														case "meiryo": type = "Meiryo UI"; break;
														default: type = "cambria"; break;
													}
												}

												lastFont = new Font2(lastFont, (float)System.Convert.ToDouble(type));
											}
											break;

										default:
											// Any other attribute name is compared with a name
											// taken from the resource string table. On a match,
											// its value is converted to a byte and passed to
											// Font2.
											if (attribValue[0] == ResourceStrings.DecodeString("", 59504) && attribValue.Length > 1)
												lastFont = new Font2(lastFont, System.Convert.ToByte(attribValue[1]));
											break;
									}
								}
								break;
						}

						// done processing the token

						if ((parts[0])[0] == '/') {
							// closing tag found, need to pop in the stack
							stack.Pop();
							// After the pop, the top of the stack is the font from before the
							// matching opening tag, and a new Font2 is made from it.
							lastFont = new Font2(stack.Peek(), stack.Peek().Font.Style);
						}
						else {
							// Every tag not starting with '/' pushes the current font, including
							// tags whose names matched none of the cases.
							stack.Push(new Font2(lastFont, lastFont.Font.Style));
						}

					}
					else if (str[i] == '"')
						inStringConst = !inStringConst;
					else if (str[i] == ' ' && !inStringConst)
						parts.Add("");
					else {
						if (parts.Count == 0)
							parts.Add("");
						parts[parts.Count - 1] += str.Substring(i, 1);
					}
					break;

				case ParseState.Content:
					// A tag followed directly by another tag writes nothing. Consecutive tags
					// therefore yield one record, tags at the very end yield none, and text before
					// the first tag gets no record.
					if (str[i] == '<') {
						state = ParseState.InTag;
						parts.Clear();
					}
					else {
						byte[] buf;

						buf = new byte[2];

						// The offset is the plain-text length before this character, which is
						// where the run starts; for ab<b>cd the record offset is 2. The cast keeps
						// only the low 16 bits of the length.
						BitConverter.GetBytes((ushort)text.Length).CopyTo(buf, 0);
						res.AddRange(buf);

						// BitConverter writes both values in the machine's byte order.
						BitConverter.GetBytes(FontIndex(lastFont)).CopyTo(buf, 0);
						res.AddRange(buf);

						state = ParseState.Text;
						text += str.Substring(i, 1);
					}
					break;
			}
		}

		return res.ToArray();
	}

	/// <summary>
	/// Parses the input string in the specified format and generates rich text parts accordingly.
	/// </summary>
	/// <param name="str">Input string.</param>
	/// <param name="defaultFont">The default font.</param>
	/// <param name="strings">The (unformatted) strings.</param>
	/// <param name="styles">The fonts of the strings.</param>
	/// <remarks>
	///   <para>Upon completion of the method, <i>strings</i> contains a number of strings parts of the parsed input string; <i>styles</i> contains corresponding font styles that are applicable to respective parts.</para>
	/// </remarks>
	public static void ParseMarkup(string str, Font2 defaultFont, out StringList strings, out UniqueItemList3 styles)
	{
		// A run's font is added to styles when the run's first character is seen. Its text is
		// added to strings when the next tag begins or the input ends.
		strings = new StringList();
		styles = new UniqueItemList3();

		ParseState state = ParseState.Text;
		int pos = 0;
		Font2 lastFont;


		lastFont = new Font2(defaultFont);

		string text = "";

		bool inStringConst = false;
		StringList parts = new StringList();


		pos = 0;

		// Text before the first '<' becomes its own run in a copy of defaultFont; Hi<b>x gives Hi
		// with that font first. If the input starts with '<', the current font is a
		// default-constructed Font2 rather than defaultFont.
		while (pos < str.Length && str[pos] != '<')
			pos++;

		if (pos > 0) {
			styles.Add(new Font2(lastFont));
			strings.Add(str.Substring(0, pos));
		}
		else
			lastFont = new Font2();


		// Parsing resumes just past the first '<', already in tag state. With no '<' at all, pos
		// equals the length, the loop body never runs, and the whole input stays one run.
		state = ParseState.InTag;
		pos++;

		for (int i = pos; i < str.Length; i++) {
			switch (state) {
				case ParseState.Text:
					if (str[i] == '<') {
						state = ParseState.InTag;
						parts.Clear();
						strings.Add(text);
						text = "";
					}
					else
						text += str.Substring(i, 1);
					break;

				case ParseState.InTag:
					if (str[i] == '>') {
						state = ParseState.Content;

						parts[0] = parts[0].ToLower();

						// here we have just read a full token, we should process it now

						switch (parts[0]) {

							case "<b>":
								lastFont = new Font2(lastFont, lastFont.Font.Style | FontStyle.Bold);
								break;
							// Each closing case keeps only the other three style flags; here the
							// mask is Italic, Underline and Strikeout. EncodeToBytes instead
							// restores a stacked font.
							case "</b>":
								lastFont = new Font2(lastFont, lastFont.Font.Style & (FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout));
								break;
							case "<i>":
								lastFont = new Font2(lastFont, lastFont.Font.Style | FontStyle.Italic);
								break;
							case "</i>":
								lastFont = new Font2(lastFont, lastFont.Font.Style & (FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout));
								break;
							case "<s>":
								lastFont = new Font2(lastFont, lastFont.Font.Style | FontStyle.Strikeout);
								break;
							case "</s>":
								lastFont = new Font2(lastFont, lastFont.Font.Style & (FontStyle.Bold | FontStyle.Italic | FontStyle.Underline));
								break;

							case "<u>":
								if (parts.Count > 1 && parts[1] == "double")
									lastFont = new Font2(lastFont, FontUnderlineStyle.Double);
								else
									lastFont = new Font2(lastFont, FontUnderlineStyle.Single);
								break;

							case "</u>":
								lastFont = new Font2(lastFont, FontUnderlineStyle.None);
								break;

							case "<sup>":
								lastFont = new Font2(lastFont, FontCharSet.Superscript);
								break;
							case "</sup>":
								lastFont = new Font2(lastFont, FontCharSet.Normal);
								break;

							case "<sub>":
								lastFont = new Font2(lastFont, FontCharSet.Subscript);
								break;
							case "</sub>":
								lastFont = new Font2(lastFont, FontCharSet.Normal);
								break;

							// Takes the font of the second-to-last entry in styles, or defaultFont
							// when there is at most one entry. The current style, script position
							// and underline are kept.
							case "</font>":
								if (styles.Count > 1)
									lastFont = new Font2(styles[styles.Count - 2], lastFont.Style, lastFont.SuperSubScript, lastFont.UnderlineStyle);
								else
									lastFont = new Font2(defaultFont, lastFont.Style, lastFont.SuperSubScript, lastFont.UnderlineStyle);
								break;

							case "<font>":
								// A font tag with no attributes leaves the current font as it is,
								// whereas EncodeToBytes resets it to name and size.
								if (parts.Count > 1) {
									for (int j = 1; j < parts.Count; j++) {
										string[] attribValue = SpreadsheetConversions.SplitStrings(parts[j], new char[] { '=', ':' }, true);
										switch (attribValue[0]) {
											case "face":
												if (attribValue.Length > 1)
													lastFont = new Font2(lastFont, attribValue[1]);
												break;

											case "color":
												if (attribValue.Length > 1) {
													Color c;
													if (attribValue[1].Length > 4 && attribValue[1].Substring(0, 4) == "RGB(") {
														string[] cols = attribValue[1].Substring(4, attribValue[1].Length - 5).Split(',');
														int r = byte.Parse(cols[0], System.Globalization.NumberStyles.HexNumber);
														int g = byte.Parse(cols[1], System.Globalization.NumberStyles.HexNumber);
														int b = byte.Parse(cols[2], System.Globalization.NumberStyles.HexNumber);
														c = Color.FromArgb(r, g, b);
													}
													else
														c = SpreadsheetConversions.FromHtmlColor(attribValue[1]);
													lastFont = new Font2(lastFont, c);
												}
												break;

											case "type":
												if (attribValue.Length > 1) {
                                                    string type;
                                                    if (attribValue[1].Length >= 2 && attribValue[1].Substring(attribValue[1].Length - 2, 2) == "()")
                                                        type = attribValue[1].Substring(0, attribValue[1].Length - 2);
                                                    else {
                                                        switch (attribValue[1]) {
                                                            case "arial": type = "Arial Unicode MS"; break;
                                                            case "arialbold": type = "Arial Black"; break;
                                                            case "arialitalic": type = "Arial Italic"; break;
                                                            case "couriernew": type = "Courier New"; break;
                                                            case "cambria": type = "Cambria"; break;
                                                            case "meiryo": type = "Meiryo UI"; break;
                                                            default: type = "cambria"; break;
                                                        }
                                                    }

													lastFont = new Font2(lastFont, (float)System.Convert.ToDouble(type));
												}
												break;

											default:
												if (attribValue[0] == ResourceStrings.DecodeString("", 57788) && attribValue.Length > 1)
													lastFont = new Font2(lastFont, System.Convert.ToByte(attribValue[1]));
												break;
										}
									}
								}
								break;
						}
					}
					else if (str[i] == '"')
						inStringConst = !inStringConst;
					else if (str[i] == ' ' && !inStringConst)
						parts.Add("");
					else {
						if (parts.Count == 0)
							parts.Add("");
						parts[parts.Count - 1] += str.Substring(i, 1);
					}
					break;

				case ParseState.Content:
					// Only the first character after a tag records lastFont. Later characters
					// arrive in Text state and only grow text.
					if (str[i] == '<') {
						state = ParseState.InTag;
						parts.Clear();
					}
					else {
						styles.Add(lastFont);
						state = ParseState.Text;
						text += str.Substring(i, 1);
					}
					break;
			}
		}


		// Trailing text becomes the last run. If strings then has more entries than styles, the
		// current font is added so the last string has a font.
		if (text != "")
			strings.Add(text);
		if (styles.Count < strings.Count)
			styles.Add(lastFont);

		return;
	}

	/// <summary>
	/// Strips all formatting tags and returns plain text.
	/// </summary>
	/// <param name="str">Formatted string.</param>
	/// <returns>The string containing plain (unformatted) text.</returns>
	public static string StripTags(string str)
	{
		// Removes each '<' through the next '>' and keeps every other character, so a<b>c</b>d
		// gives acd. An unclosed '<' drops the rest of the input, and a '>' outside a tag is kept.
		string res = "";
		ParseState state = ParseState.Text;
		for (int i = 0; i < str.Length; i++) {
			switch (state) {
				case ParseState.Text:
					if (str[i] == '<') {
						state = ParseState.InTag;
					}
					else {
						res += str.Substring(i, 1);
					}
					break;
				case ParseState.InTag:
					if (str[i] == '>') {
						state = ParseState.Content;
					}
					break;
				case ParseState.Content:
					if (str[i] == '<') {
						state = ParseState.InTag;
					}
					else {
						state = ParseState.Text;
						res += str.Substring(i, 1);
					}
					break;
			}
		}
		return res;
	}

	/// <summary>
	/// Recreates the formatted string using the specified text ranges and their corresponding fonts.
	/// </summary>
	/// <param name="oldFormattedString">Original formatted string.</param>
	/// <param name="modifFragments">Text ranges, each giving its start index and its font index.</param>
	/// <param name="defaultFont">Default font style.</param>
	/// <returns>The recreated formatted text.</returns>
	public string RebuildMarkup(string oldFormattedString, IndexRange[] modifFragments, Font2 defaultFont)
	{
		string res = "";

		// Fragments must have ascending FirstIndex. Each one runs from its FirstIndex to the next
		// fragment's FirstIndex, or to the end for the last one, and a descending pair gives a
		// negative Substring length, which throws. With no fragments the result is an empty
		// string.
		int frag_count = modifFragments.Length;

		// deal with the first portion of the modified string

		if (frag_count != 0) {
			// Text before the first fragment is wrapped in default-font tags even when it is
			// empty. For Hello world with fragments (0, f1) and (6, f2), the result is an empty
			// default pair, then Hello in f1 tags, then world in f2 tags.
			StringList tags = _FontToTokens(defaultFont);
			res += tags[0];
			res += oldFormattedString.Substring(0, modifFragments[0].FirstIndex);
			res += tags[1];
		}


		// continue right with the rest of the string fragments

		for (int m = 0; m < modifFragments.Length; m++) {
			// LastIndex is used as a position in _fonts, the list FontIndex fills, and not as an
			// end offset.
			StringList tags = _FontToTokens(_fonts[modifFragments[m].LastIndex]);
			res += tags[0];
			if (m == modifFragments.Length - 1)
				res += oldFormattedString.Substring(modifFragments[m].FirstIndex);
			else
				res += oldFormattedString.Substring(modifFragments[m].FirstIndex, modifFragments[m + 1].FirstIndex - modifFragments[m].FirstIndex);
			res += tags[1];
		}

		return res;

	}

	/// <summary>
	/// Gets the font's position in the shared list through GetOrAddIndex. EncodeToBytes writes this
	/// value as a run's 2-byte font index.
	/// </summary>
	private ushort FontIndex(Font2 font)
	{
		return _fonts.GetOrAddIndex(font);
	}

	// Gets a 2-element list of tags that must be placed at the very beginning and the very end of the string that
	// has the given formatting

	private StringList _FontToTokens(Font2 font)
	{
		string[] res = new string[] { "", "" };

		// res[0] builds the opening tag from the size, the colour from ToHtmlColor and the face,
		// with fixed pieces taken from the resource table. res[1] starts as the font closer.
		res[0] = "<Font";
		res[1] = "</Font>";

		res[0] += ResourceStrings.DecodeString("", 60546) + font.Font.Size.ToString() + ResourceStrings.DecodeString("", 59249);
		res[0] += ResourceStrings.DecodeString("", 57952) + SpreadsheetConversions.ToHtmlColor(font.Color);
		res[0] += " face=" + font.Font.Name + ResourceStrings.DecodeString("", 60678);
		res[0] += ">";

		// Each set flag appends a word to res[0] and inserts its closer at the front of res[1].
		// The closers therefore come out in the reverse of the order in which the flags are
		// checked.
		if ((font.Font.Style & FontStyle.Bold) == FontStyle.Bold) {
			res[0] += " bold";
			res[1] = res[1].Insert(0, ResourceStrings.DecodeString("", 59188));
		}

		if ((font.Font.Style & FontStyle.Italic) == FontStyle.Italic) {
			res[0] += " italic";
			res[1] = res[1].Insert(0, ResourceStrings.DecodeString("", 60816));
		}

		if ((font.Font.Style & FontStyle.Strikeout) == FontStyle.Strikeout) {
			res[0] += " strike";
			res[1] = res[1].Insert(0, ResourceStrings.DecodeString("", 59603));
		}

		if (font.UnderlineStyle != FontUnderlineStyle.None) {
			// Double and DoubleAccounting both map to double, and every other style that is not
			// None maps to single.
			switch(font.UnderlineStyle) {
				case FontUnderlineStyle.Double:
				case FontUnderlineStyle.DoubleAccounting: 
					res[0] += " underline=double";
					break;
				default:
					res[0] += " underline=single";
					break;
			}
			res[1] = res[1].Insert(0, ResourceStrings.DecodeString("", 60353));
		}

		if (font.SuperSubScript != FontCharSet.Normal) {
			if (font.SuperSubScript == FontCharSet.Superscript) {
				res[0] += " superscript";
				res[1] = res[1].Insert(0, ResourceStrings.DecodeString("", 61185));
			}
			
			if (font.SuperSubScript == FontCharSet.Subscript) {
				res[0] += " subscript";
				res[1] = res[1].Insert(0, ResourceStrings.DecodeString("", 60815));
			}
		}

		// Element 0 is placed before the text and element 1 after it, as RebuildMarkup uses them.
		return new StringList { res[0], res[1] };
	}

	/// <summary>
	/// Content is the state right after a '&gt;'. The next character decides whether another tag
	/// follows or a run begins, which is where EncodeToBytes writes a record and ParseMarkup
	/// records a font.
	/// </summary>
	private enum ParseState : int
	{
		Text = 0,
		InTag = 1,
		Content = 2,
	}
}
