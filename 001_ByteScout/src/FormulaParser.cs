/*
 * Turns a formula's token stream into display text. ParseInstructions reads a length-prefixed byte
 * buffer into a CloneableList of typed tokens. Render walks that list in postfix order, pushing
 * operand text on a PendingTextStack and popping it again to build operator, function and
 * parenthesis text. RenderBytes does both steps in one pass straight from the bytes. Whitespace
 * attribute tokens set a prefix, a suffix or the stack's pendingText, and the next function or
 * parenthesis uses them up. Passing a WorkbookFile switches output to the invariant culture, fixed
 * separators and sheet names rewritten by QuoteTypeName.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

internal partial class FormulaParser
{
	/// <summary>
	/// Both accessors update changedHandler with a compare-exchange retry loop, so two threads
	/// subscribing or unsubscribing at once cannot overwrite each other's change.
	/// </summary>
	public static event ResultCallback Changed
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		add
		{
			// Takes a snapshot of the current invocation list; the loop below retries from
			// whatever value it actually finds.
			ResultCallback handler = FormulaParser.changedHandler;
			ResultCallback previous;
			do
			{
				previous = handler;
				ResultCallback combined = (ResultCallback)Delegate.Combine(previous, value);
				// CompareExchange stores the combined delegate only if the field still holds
				// previous, and it returns the value it found; if another thread changed the field
				// in between, handler differs from previous and the loop rebuilds from the newer
				// list.
				handler = Interlocked.CompareExchange<ResultCallback>(ref FormulaParser.changedHandler, combined, previous);
			}
			while (handler != previous);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		remove
		{
			// Same retry pattern as add. Delegate.Remove returns the list unchanged when value is
			// not in it, so the exchange then just succeeds without any effect.
			ResultCallback handler = FormulaParser.changedHandler;
			ResultCallback previous;
			do
			{
				previous = handler;
				ResultCallback combined = (ResultCallback)Delegate.Remove(previous, value);
				handler = Interlocked.CompareExchange<ResultCallback>(ref FormulaParser.changedHandler, combined, previous);
			}
			while (handler != previous);
		}
	}

	/// <summary>
	/// Linear search of BuiltInFunctions.Entries by exact, case-sensitive ordinal match on Text. It
	/// returns the first matching index, or -1 when no entry matches.
	/// </summary>
	private static int FindOperatorIndex(string name)
	{
		for (int i = 0; i < BuiltInFunctions.Entries.Length; i++)
		{
			if (name == BuiltInFunctions.Entries[i].Text)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The four Format methods pass a null WorkbookFile, so they always produce locale-formatted
	/// text from the workbook's Locale; the Cell overloads only supply the cell's Worksheet.
	/// </summary>
	public static string FormatFromContext(CloneableList instructions, Cell cell)
	{
		return FormulaParser.Render(instructions, cell.Worksheet, null);
	}

	public static string FormatBytesFromContext(byte[] data, Cell cell)
	{
		return FormulaParser.RenderBytes(data, cell.Worksheet, null);
	}

	public static string FormatInstructions(CloneableList instructions, Worksheet worksheet)
	{
		return FormulaParser.Render(instructions, worksheet, null);
	}

	public static string FormatBytes(byte[] data, Worksheet worksheet)
	{
		return FormulaParser.RenderBytes(data, worksheet, null);
	}

	/// <summary>
	/// Rebuilds formula text from a token list made by ParseInstructions. Table tokens must already
	/// be TableRecord instances, because the cast below relies on that. Operands become strings or
	/// StringBuilders on the stack; operators and functions pop their operands and push the
	/// combined text; whatever is left at the end is joined.
	/// </summary>
	public static string Render(CloneableList instructions, Worksheet worksheet, WorkbookFile workbookFile)
	{
		Workbook workbook = worksheet.Workbook;
		// A non-null workbookFile selects file-style output: invariant culture, fixed argument
		// separators, quoted sheet names, and some sheet prefixes dropped.
		bool flag = workbookFile != null;
		CultureInfo cultureInfo = (flag ? CultureInfo.InvariantCulture : workbook.Locale);
		PendingTextStack stack = new PendingTextStack();
		// prefix and suffix hold whitespace set by an Attr token; the next Func, FuncVar or Paren
		// token places it and resets it to empty, so each value is used only once.
		string prefix = "";
		string suffix = "";
		for (int i = 0; i < instructions.Count; i++)
		{
			Token3 token = instructions[i];
			if (token.ExtensionInfo == Priority.Operand || token.ExtensionInfo == Priority.Constant)
			{
				// All nine Mem token kinds fall through here and push nothing, so they add no text
				// of their own.
				if (token.RecordKind != Key.MemArea && token.RecordKind != Key.MemErr && token.RecordKind != Key.MemFunc && token.RecordKind != Key.MemAreaV && token.RecordKind != Key.MemErrV && token.RecordKind != Key.MemFuncV && token.RecordKind != Key.MemAreaA && token.RecordKind != Key.MemErrA && token.RecordKind != Key.MemFuncA)
				{
					if (token.RecordKind == Key.Extended)
					{
						DataRecord2 dataRecord = (DataRecord2)token;
						byte typeCode = dataRecord.TypeCode;
						// Type code 1 pushes a fixed glyph. Codes 2, 3 and 7 push the text of the
						// worksheet cell addressed by PayloadWord and LowByte. Any other code
						// pushes nothing.
						if (typeCode == 1)
						{
							stack.Push(ColorIndexCodes.GetBorderGlyph(29));
						}
						else if (typeCode == 2 || typeCode == 3 || typeCode == 7)
						{
							string cellText = worksheet[(int)dataRecord.PayloadWord, (int)dataRecord.LowByte].Text;
							stack.Push(cellText);
						}
						else if (typeCode == 13 || typeCode == 15)
						{
							// Joins the text of every cell listed in the table, with a separator
							// between entries but none after the last. A RecordCount of 0 pushes
							// an empty string.
							TableRecord table = (TableRecord)token;
							StringBuilder stringBuilder = new StringBuilder();
							for (ushort num = 0; num < table.RecordCount; num += 1)
							{
								stringBuilder.Append(worksheet[table.GetFirstValue(num), table.GetSecondValue(num)].Text);
								if (num < table.RecordCount - 1)
								{
									stringBuilder.Append(ResourceStrings.DecodeString("", 58521));
								}
							}
							stack.Push(stringBuilder.ToString());
						}
					}
					else if (token.RecordKind == Key.Name || token.RecordKind == Key.NameV || token.RecordKind == Key.NameA)
					{
						// The name index is zero-based into workbook.Formulas, so an index past
						// the end fails in the indexer.
						string nameText = workbook.Formulas[((ShortRecord)token).ZeroBasedIndex].Name;
						stack.Push(nameText);
					}
					else if (token.RecordKind == Key.Array || token.RecordKind == Key.ArrayV || token.RecordKind == Key.ArrayA)
					{
						// The array token itself is pushed. It is turned into text only when
						// popped: ToString() when an operator consumes it, and
						// ToString(cultureInfo) when it is left over at the end.
						stack.Push(token);
					}
					else if (token.RecordKind == Key.NameX || token.RecordKind == Key.NameXV || token.RecordKind == Key.NameXA)
					{
						StringBuilder stringBuilder2 = new StringBuilder();
						// The token's StartIndex goes through ExternalSheets to choose a
						// descriptor, and its EndIndex picks an entry within that descriptor. A
						// missing entry, or one that is not a TextRecord, just leaves that part
						// out.
						Descriptor descriptor = workbook.FunctionNames[workbook.ExternalSheets.GetFirstValue(((RangeRecord3)token).StartIndex)];
						if (descriptor.Kind == CellKind2.Local)
						{
							BiffRecord record = descriptor.GetEntry(((RangeRecord3)token).EndIndex);
							if (record != null && record is TextRecord)
							{
								stringBuilder2.Append(((TextRecord)record).Text);
							}
						}
						else if (descriptor.Kind == CellKind2.External)
						{
							// For external descriptors the raw text comes first, followed by a
							// separator. When the entry's Index is positive, one string is
							// inserted at the front, and then a second string and
							// GetStringAt(Index - 1) are each inserted just before the last
							// character built so far. Index is therefore one-based, and 0 skips
							// the insertions.
							stringBuilder2.Append(descriptor.RawText);
							stringBuilder2.Append(ResourceStrings.DecodeString("", 62978));
							BiffRecord record = descriptor.GetEntry(((RangeRecord3)token).EndIndex);
							if (record != null && record is TextRecord)
							{
								int index = ((TextRecord)record).Index;
								if (index > 0)
								{
									stringBuilder2.Insert(0, ResourceStrings.DecodeString("", 58287));
									stringBuilder2.Insert(stringBuilder2.Length - 1, ResourceStrings.DecodeString("", 60442));
									stringBuilder2.Insert(stringBuilder2.Length - 1, descriptor.GetStringAt(index - 1));
								}
								stringBuilder2.Append(((TextRecord)record).Text);
							}
						}
						else if (descriptor.Kind == CellKind2.AddIn)
						{
							// Uses the formula name one past StartIndex. For example, with 5
							// formulas a StartIndex of 3 gives Formulas[4], and a StartIndex of 4
							// or more pushes empty text.
							int num2 = ((RangeRecord3)token).StartIndex;
							if (num2 < workbook.Formulas.Count - 1)
							{
								stringBuilder2.Append(workbook.Formulas[num2 + 1].Name);
							}
							else
							{
								stringBuilder2.Append("");
							}
						}
						else
						{
							// Reached for OleLink and every other descriptor kind. Only OleLink
							// gets the source name; a backslash in it selects one rewrite, and
							// otherwise each U+0003 becomes '|'. Every kind here then wraps the
							// entry text between two copies of the same delimiter.
							if (descriptor.Kind == CellKind2.OleLink)
							{
								stringBuilder2.Append(descriptor.SourceName);
								if (stringBuilder2.ToString().LastIndexOf('\\') >= 0)
								{
									stringBuilder2.Replace(ResourceStrings.DecodeString("", 58860), ResourceStrings.DecodeString("", 61369));
									stringBuilder2.Append(ResourceStrings.DecodeString("", 60904));
								}
								else
								{
									stringBuilder2.Replace('\u0003', '|');
									stringBuilder2.Append(ResourceStrings.DecodeString("", 62978));
								}
							}
							stringBuilder2.Append(ResourceStrings.DecodeString("", 61246));
							BiffRecord record = descriptor.GetEntry(((RangeRecord3)token).EndIndex);
							if (record != null && record is TextRecord)
							{
								stringBuilder2.Append(((TextRecord)record).Text);
							}
							stringBuilder2.Append(ResourceStrings.DecodeString("", 61246));
						}
						stack.Push(stringBuilder2);
					}
					else if (token.RecordKind == Key.Ref3d || token.RecordKind == Key.Ref3dV || token.RecordKind == Key.Ref3dA)
					{
						StringBuilder stringBuilder3 = new StringBuilder();
						string text = workbook.FormatCellReference(((MultiRangeEntry)token).Identifier);
						// When the sheet text equals this marker, only the marker is pushed and
						// the token's own reference text is left off; this test applies in both
						// output modes.
						if (text == ResourceStrings.DecodeString("", 61251))
						{
							stack.Push(text);
						}
						else
						{
							if (flag)
							{
								stringBuilder3.Append(FormulaParser.QuoteTypeName(text, workbookFile));
							}
							else
							{
								stringBuilder3.Append(text);
							}
							stringBuilder3.Append(token.ToString());
							stack.Push(stringBuilder3);
						}
					}
					else if (token.RecordKind == Key.Area3d || token.RecordKind == Key.Area3dV || token.RecordKind == Key.Area3dA)
					{
						StringBuilder stringBuilder4 = new StringBuilder();
						string text2 = workbook.FormatCellReference(((AreaReferenceToken)token).ExternalSheetIndex);
						if (flag)
						{
							stringBuilder4.Append(FormulaParser.QuoteTypeName(text2, workbookFile));
						}
						else
						{
							stringBuilder4.Append(text2);
						}
						// Unlike Ref3d, the reference text is dropped only when the sheet text
						// equals the marker and file mode is on. The non-short-circuit & still
						// gives the plain logical AND here.
						if (!(text2 == ResourceStrings.DecodeString("", 61251) & flag))
						{
							stringBuilder4.Append(token.ToString());
						}
						stack.Push(stringBuilder4);
					}
					else if (token.RecordKind == Key.RefErr3d || token.RecordKind == Key.RefErr3dV || token.RecordKind == Key.RefErr3dA)
					{
						StringBuilder stringBuilder5 = new StringBuilder();
						// The sheet prefix is used as returned, with no quoting, in both modes.
						stringBuilder5.Append(workbook.FormatCellReference(((LabelRecord2)token).Number));
						stringBuilder5.Append(token.ToString());
						stack.Push(stringBuilder5);
					}
					else if (token.RecordKind == Key.AreaErr3d || token.RecordKind == Key.AreaErr3dV || token.RecordKind == Key.AreaErr3dA)
					{
						StringBuilder stringBuilder6 = new StringBuilder();
						// In file mode the sheet prefix is left out completely, and only the
						// token's own text is pushed.
						if (!flag)
						{
							stringBuilder6.Append(workbook.FormatCellReference(((TableReferenceToken)token).NameIndex));
						}
						stringBuilder6.Append(token.ToString());
						stack.Push(stringBuilder6);
					}
					else if (token.RecordKind == Key.Str)
					{
						// String constants ignore the culture, while every other operand below
						// goes through ToString(cultureInfo), so numbers follow the workbook
						// locale or the invariant culture.
						stack.Push(token.ToString());
					}
					else
					{
						stack.Push(token.ToString(cultureInfo));
					}
				}
			}
			else if (token.ExtensionInfo == Priority.Binary)
			{
				// Pushing the operator and popping it at once gives its text. Then the right
				// operand is appended and the left one is inserted in front. For the tokens 1, 2,
				// + the builder goes "+", then "+2", then "1+2".
				StringBuilder stringBuilder7 = new StringBuilder();
				stack.Push(token);
				stringBuilder7.Append(stack.Pop().ToString());
				stringBuilder7.Append(stack.Pop().ToString());
				stringBuilder7.Insert(0, stack.Pop().ToString());
				stack.Push(stringBuilder7);
			}
			else if (token.ExtensionInfo == Priority.Unary)
			{
				StringBuilder stringBuilder9 = new StringBuilder();
				// A percent token is written after its operand by pushing its text and popping it
				// ahead of the operand. Other unary operators go before the operand, and with an
				// empty stack only the operator text is pushed.
				if (token is PercentRecord3)
				{
					stack.Push(ResourceStrings.DecodeString("", 58000));
					stringBuilder9.Append(stack.Pop().ToString());
					stringBuilder9.Insert(0, stack.Pop().ToString());
				}
				else
				{
					stringBuilder9.Append(token.ToString());
					if (stack.Count > 0)
					{
						stringBuilder9.Append(stack.Pop().ToString());
					}
				}
				stack.Push(stringBuilder9);
			}
			else if (token.ExtensionInfo == Priority.Function)
			{
				if (token.RecordKind == Key.Func || token.RecordKind == Key.FuncV || token.RecordKind == Key.FuncA)
				{
					StringBuilder stringBuilder10 = new StringBuilder();
					// FirstCode of the function's entry is its fixed argument count. Popping and
					// inserting each argument at the front restores left-to-right order. The
					// separator goes between arguments only, so with arguments a and b the result
					// is "a", separator, "b"; a count of 0 gives just the name and delimiters.
					for (int j = 0; j < BuiltInFunctions.Entries[((FunctionIndexToken)token).Index].FirstCode; j++)
					{
						stringBuilder10.Insert(0, stack.Pop().ToString());
						if (j < BuiltInFunctions.Entries[((FunctionIndexToken)token).Index].FirstCode - 1)
						{
							stringBuilder10.Insert(0, ResourceStrings.DecodeString("", 59968));
						}
					}
					// Insertion order gives name, then prefix whitespace, then the opening
					// delimiter and arguments. The suffix goes after the last argument, before the
					// closing delimiter.
					stringBuilder10.Insert(0, ResourceStrings.DecodeString("", 61831));
					if (prefix != "")
					{
						stringBuilder10.Insert(0, prefix);
						prefix = "";
					}
					stringBuilder10.Insert(0, BuiltInFunctions.Entries[((FunctionIndexToken)token).Index].Text);
					if (suffix != "")
					{
						stringBuilder10.Append(suffix);
						suffix = "";
					}
					stringBuilder10.Append(ResourceStrings.DecodeString("", 60557));
					stack.Push(stringBuilder10);
				}
				else if (token.RecordKind == Key.FuncVar || token.RecordKind == Key.FuncVarV || token.RecordKind == Key.FuncVarA)
				{
					StringBuilder sb = new StringBuilder();
					RelativeReferenceToken funcVar = (RelativeReferenceToken)token;
					// Column holds the argument count and Row the function index. Row 255 means
					// the function name is itself on the stack below the arguments, so it is
					// counted in Column but popped separately. For example, Column 3 and Row 255
					// pop two arguments and then the name.
					int argCount = funcVar.Column;
					argCount -= ((funcVar.Row != 255) ? 0 : 1);
					for (int k = 0; k < argCount; k++)
					{
						sb.Insert(0, stack.Pop().ToString());
						if (k < argCount - 1)
						{
							// Variable-argument calls use the locale's list separator outside file
							// mode, while fixed-argument calls above always use the fixed
							// separator.
							if (flag)
							{
								sb.Insert(0, ResourceStrings.DecodeString("", 59968));
							}
							else
							{
								sb.Insert(0, workbook.Locale.TextInfo.ListSeparator);
							}
						}
					}
					sb.Insert(0, ResourceStrings.DecodeString("", 61831));
					if (prefix != "")
					{
						sb.Insert(0, prefix);
						prefix = "";
					}
					if (funcVar.Row == 255)
					{
						sb.Insert(0, stack.Pop().ToString());
					}
					else
					{
						sb.Insert(0, BuiltInFunctions.Entries[funcVar.Row].Text);
					}
					if (suffix != "")
					{
						sb.Append(suffix);
						suffix = "";
					}
					sb.Append(ResourceStrings.DecodeString("", 60557));
					stack.Push(sb);
				}
			}
			else if (token.ExtensionInfo == Priority.Control)
			{
				// Wraps the top stack item in parentheses delimiters. Any pending prefix goes
				// before the opening delimiter and any pending suffix before the closing one.
				if (token.RecordKind == Key.Paren)
				{
					StringBuilder stringBuilder11 = new StringBuilder();
					if (prefix != "")
					{
						stringBuilder11.Append(prefix);
						prefix = "";
					}
					stringBuilder11.Append(ResourceStrings.DecodeString("", 61831));
					stringBuilder11.Append(stack.Pop().ToString());
					if (suffix != "")
					{
						stringBuilder11.Append(suffix);
						suffix = "";
					}
					stringBuilder11.Append(ResourceStrings.DecodeString("", 60557));
					stack.Push(stringBuilder11);
				}
				else if (token.RecordKind == Key.Attr)
				{
					ReferenceFlagsToken attr = (ReferenceFlagsToken)token;
					byte flags = attr.Flags;
					// Flag 16 wraps the single top item in a fixed opening text and the closing
					// delimiter. Flags 64 and 65 record whitespace, and any other Attr flags
					// produce no text.
					if (flags == 16)
					{
						StringBuilder stringBuilder13 = new StringBuilder();
						stringBuilder13.Append(ResourceStrings.DecodeString("", 61823));
						stringBuilder13.Append(stack.Pop().ToString());
						stringBuilder13.Append(ResourceStrings.DecodeString("", 60557));
						stack.Push(stringBuilder13);
					}
					else if (flags == 64 || flags == 65)
					{
						// Byte 3 is a repeat count and byte 2 a kind: an even kind repeats spaces
						// and an odd kind repeats '\b'. Kinds 0–1 go to the stack's pendingText,
						// 2–3 to prefix and 4–5 to suffix; other kinds are ignored. For example,
						// count 3 with kind 2 sets prefix to three spaces, while count 0 yields an
						// empty string that is never applied.
						byte count = attr.ByteAt(3);
						char c = ((attr.ByteAt(2) % 2 == 0) ? ' ' : '\b');
						StringBuilder stringBuilder12 = new StringBuilder();
						for (int l = 0; l < count; l++)
						{
							stringBuilder12.Append(c);
						}
						byte attrType = attr.ByteAt(2);
						if (attrType == 0 || attrType == 1)
						{
							stack.pendingText = stringBuilder12.ToString();
						}
						else if (attrType == 2 || attrType == 3)
						{
							prefix = stringBuilder12.ToString();
						}
						else if (attrType == 4 || attrType == 5)
						{
							suffix = stringBuilder12.ToString();
						}
					}
				}
			}
		}
		// Leftover items are popped and each inserted at the front, so they join in bottom-to-top
		// order. Raw tokens among them are formatted with the chosen culture, and the whole result
		// gets a fixed leading text.
		if (stack.Count > 0)
		{
			StringBuilder stringBuilder14 = new StringBuilder();
			do
			{
				object obj = stack.Pop();
				if (obj is Token3)
				{
					Token3 stackedToken = (Token3)obj;
					stringBuilder14.Insert(0, stackedToken.ToString(cultureInfo));
				}
				else
				{
					stringBuilder14.Insert(0, obj.ToString());
				}
			}
			while (stack.Count > 0);
			return string.Concat(new object[]
			{
				ResourceStrings.DecodeString("", 60581),
				stringBuilder14.ToString()
			});
		}
		// An empty stack, such as from an empty token list, returns a fixed text in place of a
		// formula.
		return ResourceStrings.DecodeString("", 62470);
	}

	/// <summary>
	/// The first two bytes, read by BitConverter in machine byte order, give the length of the
	/// token area, which starts at offset 2. extraOffset begins right after that area and moves
	/// through trailing data in token order. For example, a length of 7 puts the tokens at bytes 2
	/// to 8 and the extra data from byte 9. All offsets are ushort, so positions wrap past 65535.
	/// </summary>
	public static CloneableList ParseInstructions(byte[] data, Workbook workbook, WorkbookFile workbookFile)
	{
		ushort offset = 2;
		ushort end = (ushort)(BitConverter.ToUInt16(data, 0) + offset);
		ushort extraOffset = end;
		CloneableList list = new CloneableList();
		while (offset < end)
		{
			Token3 token = Token3.ParseToken(data, offset);
			Priority tokenClass = token.ExtensionInfo;
			// The casts below require ParseToken to have returned the matching concrete type for
			// each kind; a mismatch throws InvalidCastException.
			if (tokenClass == Priority.Operand || tokenClass == Priority.Constant)
			{
				if (token.RecordKind != Key.MemFunc && token.RecordKind != Key.MemFuncV && token.RecordKind != Key.MemFuncA)
				{
					if (token.RecordKind == Key.Extended)
					{
						DataRecord2 dataRecord = (DataRecord2)token;
						byte typeCode = dataRecord.TypeCode;
						// Extended tokens whose type code is not 1–3, 7, 13 or 15 are dropped from
						// the list but still skipped over by their length.
						if ((typeCode >= 1 && typeCode <= 3) || typeCode == 7)
						{
							list.Add(dataRecord);
						}
						else if (typeCode == 13 || typeCode == 15)
						{
							// For table codes the parsed TableRecord replaces the original token
							// in the list and uses up its bytes from the extra data area.
							TableRecord table = new TableRecord(data, extraOffset);
							extraOffset += table.Length;
							list.Add(table);
						}
					}
					else if (token.RecordKind == Key.Name || token.RecordKind == Key.NameV || token.RecordKind == Key.NameA)
					{
						list.Add((ShortRecord)token);
					}
					else if (token.RecordKind == Key.Array || token.RecordKind == Key.ArrayV || token.RecordKind == Key.ArrayA)
					{
						((ArrayConstantToken)token).ParseValues(extraOffset, workbook.Locale);
						extraOffset += ((ArrayConstantToken)token).EncodedSize;
						list.Add((ArrayConstantToken)token);
					}
					else if (token.RecordKind == Key.MemArea || token.RecordKind == Key.MemAreaV || token.RecordKind == Key.MemAreaA)
					{
						((LinkRecord)token).DataOffset = extraOffset;
						extraOffset += ((LinkRecord)token).DataLength;
						list.Add((LinkRecord)token);
					}
					else if (token.RecordKind == Key.MemErr || token.RecordKind == Key.MemErrV || token.RecordKind == Key.MemErrA)
					{
						((CommandRecord)token).KindCode = extraOffset;
						extraOffset += ((CommandRecord)token).Length2;
						list.Add((CommandRecord)token);
					}
					else if (token.RecordKind == Key.NameX || token.RecordKind == Key.NameXV || token.RecordKind == Key.NameXA)
					{
						list.Add((RangeRecord3)token);
					}
					else if (token.RecordKind == Key.Ref3d || token.RecordKind == Key.Ref3dV || token.RecordKind == Key.Ref3dA)
					{
						list.Add((MultiRangeEntry)token);
					}
					else if (token.RecordKind == Key.Area3d || token.RecordKind == Key.Area3dV || token.RecordKind == Key.Area3dA)
					{
						list.Add((AreaReferenceToken)token);
					}
					else if (token.RecordKind == Key.RefErr3d || token.RecordKind == Key.RefErr3dV || token.RecordKind == Key.RefErr3dA)
					{
						list.Add((LabelRecord2)token);
					}
					else if (token.RecordKind == Key.AreaErr3d || token.RecordKind == Key.AreaErr3dV || token.RecordKind == Key.AreaErr3dA)
					{
						list.Add((TableReferenceToken)token);
					}
					else
					{
						list.Add(token);
					}
				}
			}
			else if (tokenClass == Priority.Binary || tokenClass == Priority.Unary)
			{
				list.Add(token);
			}
			else if (tokenClass == Priority.Function)
			{
				if (token.RecordKind == Key.Func || token.RecordKind == Key.FuncV || token.RecordKind == Key.FuncA)
				{
					list.Add((FunctionIndexToken)token);
				}
				else if (token.RecordKind == Key.FuncVar || token.RecordKind == Key.FuncVarV || token.RecordKind == Key.FuncVarA)
				{
					list.Add((RelativeReferenceToken)token);
				}
			}
			else if (tokenClass == Priority.Control)
			{
				// Among control tokens only Exp, Paren and Attr are kept; any other control token,
				// like function tokens of other kinds, is left out of the list.
				if (token.RecordKind == Key.Exp)
				{
					list.Add((RangeIndexToken)token);
				}
				else if (token.RecordKind == Key.Paren)
				{
					list.Add(token);
				}
				else if (token.RecordKind == Key.Attr)
				{
					list.Add((ReferenceFlagsToken)token);
				}
			}
			// Moves past the token whether or not it was added, so dropped tokens still use up
			// their bytes.
			offset += token.Length;
		}
		return list;
	}

	/// <summary>
	/// Does the work of ParseInstructions and Render in one pass over the bytes. num is the read
	/// position, num2 the extra-data position, and text and text2 hold the pending prefix and
	/// suffix. It has no AddIn branch, so AddIn descriptors take the generic delimited path. Ref3d
	/// has no marker test, and non-percent unary operators always pop an operand.
	/// </summary>
	public static string RenderBytes(byte[] data, Worksheet worksheet, WorkbookFile workbookFile)
	{
		Workbook workbook = worksheet.Workbook;
		bool flag = workbookFile != null;
		CultureInfo locale = (flag ? CultureInfo.InvariantCulture : workbook.Locale);
		PendingTextStack stack = new PendingTextStack();
		ushort num = 2;
		ushort end = (ushort)(BitConverter.ToUInt16(data, 0) + num);
		ushort num2 = end;
		string text = "";
		string text2 = "";
		while (num < end)
		{
			Token3 token = Token3.ParseToken(data, num);
			Priority tokenClass = token.ExtensionInfo;
			if (tokenClass != Priority.Operand && tokenClass != Priority.Constant)
			{
				if (tokenClass == Priority.Binary)
				{
					StringBuilder stringBuilder = new StringBuilder();
					stack.Push(token);
					stringBuilder.Append(stack.Pop().ToString());
					stringBuilder.Append(stack.Pop().ToString());
					stringBuilder.Insert(0, stack.Pop().ToString());
					stack.Push(stringBuilder);
				}
				else if (tokenClass == Priority.Unary)
				{
					StringBuilder stringBuilder3 = new StringBuilder();
					if (token is PercentRecord3)
					{
						stack.Push(ResourceStrings.DecodeString("", 59040));
						stringBuilder3.Append(stack.Pop().ToString());
						stringBuilder3.Insert(0, stack.Pop().ToString());
					}
					else
					{
						stringBuilder3.Append(token.ToString() + stack.Pop().ToString());
					}
					stack.Push(stringBuilder3);
				}
				else if (tokenClass == Priority.Function)
				{
					if (token.RecordKind == Key.Func || token.RecordKind == Key.FuncV || token.RecordKind == Key.FuncA)
					{
						StringBuilder stringBuilder4 = new StringBuilder();
						for (int i = 0; i < BuiltInFunctions.Entries[((FunctionIndexToken)token).Index].FirstCode; i++)
						{
							stringBuilder4.Insert(0, stack.Pop().ToString());
							if (i < BuiltInFunctions.Entries[((FunctionIndexToken)token).Index].FirstCode - 1)
							{
								stringBuilder4.Insert(0, ResourceStrings.DecodeString("", 62190));
							}
						}
						stringBuilder4.Insert(0, ResourceStrings.DecodeString("", 57910));
						if (text != "")
						{
							stringBuilder4.Insert(0, text);
							text = "";
						}
						stringBuilder4.Insert(0, BuiltInFunctions.Entries[((FunctionIndexToken)token).Index].Text);
						if (text2 != "")
						{
							stringBuilder4.Append(text2);
							text2 = "";
						}
						stringBuilder4.Append(ResourceStrings.DecodeString("", 57728));
						stack.Push(stringBuilder4);
					}
					else if (token.RecordKind == Key.FuncVar || token.RecordKind == Key.FuncVarV || token.RecordKind == Key.FuncVarA)
					{
						StringBuilder stringBuilder5 = new StringBuilder();
						RelativeReferenceToken funcVar = (RelativeReferenceToken)token;
						int argCount = funcVar.Column;
						argCount -= ((funcVar.Row != 255) ? 0 : 1);
						for (int j = 0; j < argCount; j++)
						{
							stringBuilder5.Insert(0, stack.Pop().ToString());
							if (j < argCount - 1)
							{
								if (flag)
								{
									stringBuilder5.Insert(0, ResourceStrings.DecodeString("", 62190));
								}
								else
								{
									stringBuilder5.Insert(0, workbook.Locale.TextInfo.ListSeparator);
								}
							}
						}
						stringBuilder5.Insert(0, ResourceStrings.DecodeString("", 57910));
						if (text != "")
						{
							stringBuilder5.Insert(0, text);
							text = "";
						}
						if (funcVar.Row == 255)
						{
							stringBuilder5.Insert(0, stack.Pop().ToString());
						}
						else
						{
							stringBuilder5.Insert(0, BuiltInFunctions.Entries[funcVar.Row].Text);
						}
						if (text2 != "")
						{
							stringBuilder5.Append(text2);
							text2 = "";
						}
						stringBuilder5.Append(ResourceStrings.DecodeString("", 57728));
						stack.Push(stringBuilder5);
					}
				}
				else if (tokenClass == Priority.Control)
				{
					if (token.RecordKind == Key.Paren)
					{
						StringBuilder stringBuilder6 = new StringBuilder();
						if (text != "")
						{
							stringBuilder6.Append(text);
							text = "";
						}
						stringBuilder6.Append(ResourceStrings.DecodeString("", 57910));
						stringBuilder6.Append(stack.Pop().ToString());
						if (text2 != "")
						{
							stringBuilder6.Append(text2);
							text2 = "";
						}
						stringBuilder6.Append(ResourceStrings.DecodeString("", 57728));
						stack.Push(stringBuilder6);
					}
					else if (token.RecordKind == Key.Attr)
					{
						ReferenceFlagsToken attr = (ReferenceFlagsToken)token;
						byte flags = attr.Flags;
						if (flags == 16)
						{
							StringBuilder stringBuilder8 = new StringBuilder();
							stringBuilder8.Append(ResourceStrings.DecodeString("", 58679));
							stringBuilder8.Append(stack.Pop().ToString());
							stringBuilder8.Append(ResourceStrings.DecodeString("", 57728));
							stack.Push(stringBuilder8);
						}
						else if (flags == 64 || flags == 65)
						{
							byte count = attr.ByteAt(3);
							char c = ((attr.ByteAt(2) % 2 == 0) ? ' ' : '\b');
							StringBuilder stringBuilder7 = new StringBuilder();
							for (int k = 0; k < count; k++)
							{
								stringBuilder7.Append(c);
							}
							byte attrType = attr.ByteAt(2);
							if (attrType == 0 || attrType == 1)
							{
								stack.pendingText = stringBuilder7.ToString();
							}
							else if (attrType == 2 || attrType == 3)
							{
								text = stringBuilder7.ToString();
							}
							else if (attrType == 4 || attrType == 5)
							{
								text2 = stringBuilder7.ToString();
							}
						}
					}
				}
			}
			else
			{
				if (token.RecordKind != Key.MemFunc && token.RecordKind != Key.MemFuncV && token.RecordKind != Key.MemFuncA)
				{
					if (token.RecordKind == Key.Extended)
					{
						DataRecord2 dataRecord = (DataRecord2)token;
						byte typeCode = dataRecord.TypeCode;
						if (typeCode == 1)
						{
							stack.Push(ColorIndexCodes.GetBorderGlyph(29));
						}
						else if (typeCode == 2 || typeCode == 3 || typeCode == 7)
						{
							string cellText = worksheet[(int)dataRecord.PayloadWord, (int)dataRecord.LowByte].Text;
							stack.Push(cellText);
						}
						else if (typeCode == 13 || typeCode == 15)
						{
							// Table data is read inline at the extra offset and its bytes are used
							// up, which keeps later extra data aligned.
							TableRecord table = new TableRecord(data, num2);
							num2 += table.Length;
							StringBuilder stringBuilder9 = new StringBuilder();
							for (ushort num3 = 0; num3 < table.RecordCount; num3 += 1)
							{
								stringBuilder9.Append(worksheet[table.GetFirstValue(num3), table.GetSecondValue(num3)].Text);
								if (num3 < table.RecordCount - 1)
								{
									stringBuilder9.Append(ResourceStrings.DecodeString("", 62618));
								}
							}
							stack.Push(stringBuilder9.ToString());
						}
					}
					else if (token.RecordKind == Key.Name || token.RecordKind == Key.NameV || token.RecordKind == Key.NameA)
					{
						string nameText = workbook.Formulas[((ShortRecord)token).ZeroBasedIndex].Name;
						stack.Push(nameText);
					}
					else if (token.RecordKind == Key.Array || token.RecordKind == Key.ArrayV || token.RecordKind == Key.ArrayA)
					{
						((ArrayConstantToken)token).ParseValues(num2, locale);
						num2 += ((ArrayConstantToken)token).EncodedSize;
						stack.Push(token);
					}
					else if (token.RecordKind == Key.MemArea || token.RecordKind == Key.MemAreaV || token.RecordKind == Key.MemAreaA)
					{
						((LinkRecord)token).DataOffset = num2;
						num2 += ((LinkRecord)token).DataLength;
					}
					else if (token.RecordKind == Key.MemErr || token.RecordKind == Key.MemErrV || token.RecordKind == Key.MemErrA)
					{
						((CommandRecord)token).KindCode = num2;
						num2 += ((CommandRecord)token).Length2;
					}
					else if (token.RecordKind == Key.NameX || token.RecordKind == Key.NameXV || token.RecordKind == Key.NameXA)
					{
						StringBuilder stringBuilder10 = new StringBuilder();
						Descriptor descriptor = workbook.FunctionNames[workbook.ExternalSheets.GetFirstValue(((RangeRecord3)token).StartIndex)];
						if (descriptor.Kind == CellKind2.Local)
						{
							BiffRecord record = descriptor.GetEntry(((RangeRecord3)token).EndIndex);
							if (record != null && record is TextRecord)
							{
								stringBuilder10.Append(((TextRecord)record).Text);
							}
						}
						else if (descriptor.Kind == CellKind2.External)
						{
							stringBuilder10.Append(descriptor.RawText);
							stringBuilder10.Append(ResourceStrings.DecodeString("", 60772));
							BiffRecord record = descriptor.GetEntry(((RangeRecord3)token).EndIndex);
							if (record != null && record is TextRecord)
							{
								int index = ((TextRecord)record).Index;
								if (index > 0)
								{
									stringBuilder10.Insert(0, ResourceStrings.DecodeString("", 61053));
									stringBuilder10.Insert(stringBuilder10.Length - 1, ResourceStrings.DecodeString("", 59432));
									stringBuilder10.Insert(stringBuilder10.Length - 1, descriptor.GetStringAt(index - 1));
								}
								stringBuilder10.Append(((TextRecord)record).Text);
							}
						}
						else
						{
							if (descriptor.Kind == CellKind2.OleLink)
							{
								stringBuilder10.Append(descriptor.SourceName);
								if (stringBuilder10.ToString().LastIndexOf('\\') >= 0)
								{
									stringBuilder10.Replace(ResourceStrings.DecodeString("", 58793), ResourceStrings.DecodeString("", 57904));
									stringBuilder10.Append(ResourceStrings.DecodeString("", 60934));
								}
								else
								{
									stringBuilder10.Replace('\u0003', '|');
									stringBuilder10.Append(ResourceStrings.DecodeString("", 60772));
								}
							}
							stringBuilder10.Append(ResourceStrings.DecodeString("", 57990));
							BiffRecord record = descriptor.GetEntry(((RangeRecord3)token).EndIndex);
							if (record != null && record is TextRecord)
							{
								stringBuilder10.Append(((TextRecord)record).Text);
							}
							stringBuilder10.Append(ResourceStrings.DecodeString("", 57990));
						}
						stack.Push(stringBuilder10);
					}
					else if (token.RecordKind == Key.Ref3d || token.RecordKind == Key.Ref3dV || token.RecordKind == Key.Ref3dA)
					{
						StringBuilder stringBuilder11 = new StringBuilder();
						string text3 = workbook.FormatCellReference(((MultiRangeEntry)token).Identifier);
						if (flag)
						{
							stringBuilder11.Append(FormulaParser.QuoteTypeName(text3, workbookFile));
						}
						else
						{
							stringBuilder11.Append(text3);
						}
						stringBuilder11.Append(token.ToString());
						stack.Push(stringBuilder11);
					}
					else if (token.RecordKind == Key.Area3d || token.RecordKind == Key.Area3dV || token.RecordKind == Key.Area3dA)
					{
						StringBuilder stringBuilder12 = new StringBuilder();
						string text4 = workbook.FormatCellReference(((AreaReferenceToken)token).ExternalSheetIndex);
						if (flag)
						{
							stringBuilder12.Append(FormulaParser.QuoteTypeName(text4, workbookFile));
						}
						else
						{
							stringBuilder12.Append(text4);
						}
						if (!(text4 == ResourceStrings.DecodeString("", 62941) & flag))
						{
							stringBuilder12.Append(token.ToString());
						}
						stack.Push(stringBuilder12);
					}
					else if (token.RecordKind == Key.RefErr3d || token.RecordKind == Key.RefErr3dV || token.RecordKind == Key.RefErr3dA)
					{
						StringBuilder stringBuilder13 = new StringBuilder();
						stringBuilder13.Append(workbook.FormatCellReference(((LabelRecord2)token).Number));
						stringBuilder13.Append(token.ToString());
						stack.Push(stringBuilder13);
					}
					else if (token.RecordKind == Key.AreaErr3d || token.RecordKind == Key.AreaErr3dV || token.RecordKind == Key.AreaErr3dA)
					{
						StringBuilder stringBuilder14 = new StringBuilder();
						if (!flag)
						{
							stringBuilder14.Append(workbook.FormatCellReference(((TableReferenceToken)token).NameIndex));
						}
						stringBuilder14.Append(token.ToString());
						stack.Push(stringBuilder14);
					}
					else
					{
						stack.Push(token.ToString(locale));
					}
				}
			}
			num += token.Length;
		}
		// Only the top stack item is returned, with a fixed leading text; any items below it are
		// not included.
		if (stack.Count > 0)
		{
			return ResourceStrings.DecodeString("", 61010) + stack.Pop().ToString();
		}
		return ResourceStrings.DecodeString("", 61299);
	}

	/// <summary>
	/// Rewrites a sheet reference for file output. It removes every copy of one marker string. If a
	/// ']' is present, it keeps the text after the last one and looks up the text before it as a
	/// workbook name. A found sheet id n is replaced by n + 1 between fixed texts, so id 0 becomes
	/// 1; otherwise the name is kept. A result with a space after its first character and a
	/// trailing '!' is wrapped with quote texts, with the '!' moved outside. Empty input gives an
	/// empty string.
	/// </summary>
	private static string QuoteTypeName(string typeName, WorkbookFile workbookFile)
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (typeName.Length > 0)
		{
			string str = typeName.Replace(ResourceStrings.DecodeString("", 59650), "");
			int num2 = str.LastIndexOf(']');
			if (num2 > -1)
			{
				stringBuilder.Append(str.Substring(num2 + 1));
				str = str.Substring(0, num2).Replace(ResourceStrings.DecodeString("", 63315), "");
				int num3 = workbookFile.GetDefinedNameSheetId(str);
				if (num3 > -1)
				{
					num3++;
					stringBuilder.Insert(0, ResourceStrings.DecodeString("", 63315) + num3.ToString() + ResourceStrings.DecodeString("", 60885));
				}
				else
				{
					stringBuilder.Insert(0, str);
				}
			}
			else
			{
				stringBuilder.Append(str);
			}
			string text2 = stringBuilder.ToString();
			if (text2.IndexOf(' ') > 0 && text2[text2.Length - 1] == '!')
			{
				text2 = ResourceStrings.DecodeString("", 59650) + text2.Substring(0, text2.Length - 1) + ResourceStrings.DecodeString("", 60564);
			}
			return text2;
		}
		return string.Empty;
	}

	private static bool IsEnabled = false;

	/// <summary>
	/// Backing delegate for Changed; it is written only through the compare-exchange loops in the
	/// event accessors.
	/// </summary>
	private static ResultCallback changedHandler;

	private static char[] FormulaDelimiters = new char[]
	{
		'\0'
	};

	private static char[] DelimiterChars = new char[]
	{
		'\0'
	};
}
