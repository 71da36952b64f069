/*
 * Evaluates a formula stored as a length-prefixed token stream by running its tokens through a
 * stack, and turns textual sheet and cell references into tokens tied to the workbook's table of
 * sheet-span entries. EvaluateFormula walks the tokens in order. It pushes constants and resolved
 * references, lets operators and functions pop their operands and push results, and returns what
 * is left on top. External references are resolved either by loading the referenced file, when
 * UpdateExternalReferences is set and the file exists, or from values cached in a book
 * descriptor's bindings. ParseRangeToken and ParseNamedReference reuse a matching entry in
 * workbook.ExternalSheets or append one, and may add descriptors to workbook.FunctionNames, so
 * calling them changes the workbook.
 */
using System;
using System.Collections.Generic;

using Bytescout.Spreadsheet;

/// <summary>
/// Calculations needed for the Formula Calculation Engine
/// </summary>
internal partial class FormulaParser
{
	/// <summary>
	/// Calculates value of expression, needed by Formula Calculator Engine
	/// </summary>
	public static object EvaluateFormula(byte[] formula, Cell cell)
	{
		// Holds operands and intermediate results; tokens are in postfix order, so each operator
		// or function finds its inputs already on top.
		System.Collections.Stack stack = new System.Collections.Stack();

		// The first two bytes hold the token stream's length, so tokens start at offset 2 and end
		// marks the byte just past them; with a stored length of 10, tokens occupy bytes 2 to 11
		// and end is 12.
		ushort position = 2;
		ushort end = (ushort)(BitConverter.ToUInt16(formula, 0) + position);
		// Extra data for array constants follows the token stream; extraPosition starts there and
		// moves by each array's encoded size, so arrays must be read in the order their tokens
		// appear.
		ushort extraPosition = end;

		while (position < end)
		{
			// One token is parsed per iteration; position advances by token.Length at the bottom
			// of the loop, plus any jump added by control tokens.
			Token3 token = Token3.ParseToken(formula, position);

			Priority priority = token.ExtensionInfo;

			if (priority == Priority.Constant)
			{
				Key key = token.RecordKind;

				if (key == Key.Array || key == Key.ArrayV || key == Key.ArrayA)
				{
					ArrayConstantToken array = (ArrayConstantToken)token;
					// The array's values are decoded from the trailing data using the workbook
					// locale, and the size consumed moves extraPosition to the next array's data.
					array.ParseValues(extraPosition, cell.Worksheet.Workbook.Locale);
					extraPosition += array.EncodedSize;

					stack.Push(array);
				}
				else
					stack.Push((ConstantToken)token);
			}
			else if (priority == Priority.Operand)
			{
				Key key = token.RecordKind;
				Workbook workbook = cell.Worksheet.Workbook;

				if (key == Key.Name ||
					key == Key.NameV ||
					key == Key.NameA)
				{
					// The token's zero-based index selects the defined name; a name with tokens is
					// evaluated and its result pushed, while one without pushes the name text
					// itself.
					BiffNameRecord name = workbook.Formulas[((ShortRecord)token).ZeroBasedIndex];
					if (name.FormulaTokens != null)
					{
						stack.Push(EvaluateTokens(name.FormulaTokens, cell));
					}
					else stack.Push(name.Name);
				}
				else if (key == Key.NameX || key == Key.NameXV || key == Key.NameXA)
				{
					RangeRecord3 reference = (RangeRecord3)token;
					// StartIndex goes through ExternalSheets to a descriptor in FunctionNames, and
					// EndIndex picks an entry inside that descriptor.
					Descriptor book = workbook.FunctionNames[workbook.ExternalSheets.GetFirstValue(reference.StartIndex)];

					if (book.Kind == CellKind2.AddIn)
					{
						// For an add-in book the entry text is pushed; if the entry is missing or
						// not a TextRecord, nothing is pushed for this token.
						BiffRecord entry = book.GetEntry(reference.EndIndex);
						if (entry != null && entry is TextRecord)
							stack.Push(((TextRecord)entry).Text);
					}
					else if (book.Kind == CellKind2.OleLink)
					{
						string name = book.RawText;
						if (name.LastIndexOf('\\') >= 0)
							name = name.Replace("", "");
						else
							name = name.Replace('\u0003', '|');

						// The second '|'-separated part is used as the file path when it is
						// non-empty, otherwise the whole text is; surrounding single quotes are
						// then trimmed.
						string[] items = name.Split('|');
						string path;
						if (items[1] != null && items[1] != "")
							path = items[1];
						else
							path = name;

						path = path.Trim('\'');
						BiffRecord entry = book.GetEntry(reference.EndIndex);
						string range = "";
						if (entry != null && entry is TextRecord)
							range = ((TextRecord)entry).Text;

						// Leading and trailing '!' are stripped, so the remaining text is expected
						// to hold an inner '!' between the sheet part and the cell part.
						range = range.Trim('!');

						if (path != null && path.Length > 0 && range.Length > 0)
						{
							// The linked file is opened only when updating external references is
							// enabled and the path exists; otherwise the formula cell's current
							// value is pushed unchanged.
							if (workbook.UpdateExternalReferences && System.IO.File.Exists(path))
							{
								var external = new CacheEvents()
								{
									PrimaryText = workbook.Cache.PrimaryText,
									SecondaryText = workbook.Cache.SecondaryText
								};
								external.LoadFile(path);

								var externalWorkbook = external.Items;

								// Splits at the last '!': for Sheet1!A1:B2, range1 is Sheet1 and
								// range2 is A1:B2.
								string range1 = range.Substring(0, range.LastIndexOf('!'));
								string range2 = range.Substring(range.LastIndexOf('!') + 1);

								int colon = range1.IndexOf(':');
								// Since && binds tighter than ||, this is treated as an area when
								// range1 has a colon after its first '[' (or anywhere if there is
								// none), or when range2 has a colon; in the Sheet1!A1:B2 example
								// range2 decides, and ParseRangeToken receives [path]Sheet1.
								if (colon > -1 && colon > range1.IndexOf('[') || range2.IndexOf(':') > -1)
								{
									// if range has link in it 
									stack.Push(ParseRangeToken("[" + path + "]" + range1, range2, workbook));
								}
								else
								{
									// A single cell or name is resolved against the loaded
									// external workbook, not this one.
									stack.Push(ParseNamedReference(range1, range2, externalWorkbook));
								}
							}
							else
								stack.Push(cell.Value);
						}
						else
						{
							// An empty path or an empty range yields FormulaError.Name.
							stack.Push(FormulaError.Name);
						}
					}
					else if (book.Kind == CellKind2.External)
					{
						System.Text.StringBuilder text = new System.Text.StringBuilder();

						// The last four characters are compared with addin, ignoring case; a match
						// ends the whole evaluation here instead of pushing a value.
						if (book.RawText.Substring(book.RawText.Length - 4).ToLower() == "addin")
						{
							// if error handling is turned off we return #NAME? error as result
							if (workbook.Cache.Info.ThrowOnError && changedHandler == null)
							{
								throw new FormulaCalculationException("External functions are not supported (similar to Addin function) while parsing addin library");
							}
							else
								return FormulaError.Name;
						}

						// Builds a qualified text reference: with RawText Book, sheet string Sheet
						// at index - 1 and entry text Name it becomes [Book]Sheet!Name, and with
						// entry index 0 it stays Book!Name.
						text.Append(book.RawText);
						text.Append("!");
						TextRecord entry = book.GetEntry(reference.EndIndex);

						if (entry != null)
						{
							int index = entry.Index;

							if (index > 0)
							{
								// Each insertion at Length - 1 lands just before the trailing '!',
								// which is why the closing bracket goes in before the sheet
								// string.
								text.Insert(0, "[");
								text.Insert(text.Length - 1, "]");
								text.Insert(text.Length - 1, book.GetStringAt(index - 1));
							}

							text.Append(entry.Text);
						}

						// The StringBuilder itself is pushed, not a string.
						stack.Push(text);
					}
				}
				else if (key == Key.Ref3d || key == Key.Ref3dV || key == Key.Ref3dA)
				{
					var reference = (MultiRangeEntry)token;

					try
					{
						// Identifier maps through ExternalSheets to a book index, and to the first
						// and last sheet positions read with GetSecondValue and GetThirdValue,
						// both inclusive.
						int bookIndex = workbook.ExternalSheets.GetFirstValue(reference.Identifier);

						Cell target;

						if (workbook.FunctionNames[bookIndex].Kind == CellKind2.Local)
						{
							// A local book uses this workbook's own sheets, one per position from
							// first to last.
							WorksheetList sheets = new WorksheetList();

							// range
							for (int index = workbook.ExternalSheets.GetSecondValue(reference.Identifier); index <= workbook.ExternalSheets.GetThirdValue(reference.Identifier); index++)
							{
								sheets.Add(workbook.Sheets[index]);
							}

							reference.Cells = sheets.ToArray();
						}
						else if (workbook.FunctionNames[bookIndex].Kind == CellKind2.External)
						{
							Descriptor book = workbook.FunctionNames[bookIndex];
							// ResolveText turns the descriptor's text into a path using this
							// workbook's SourceName.
							string path = book.ResolveText(workbook.SourceName);

							if (workbook.UpdateExternalReferences && System.IO.File.Exists(path))
							{
								// external workbook
								CacheEvents external = new CacheEvents();
								external.PrimaryText = workbook.Cache.PrimaryText;
								external.SecondaryText = workbook.Cache.SecondaryText;
								external.LoadFile(path);

								WorksheetList sheets = new WorksheetList();

								// range
								for (int index = workbook.ExternalSheets.GetSecondValue(reference.Identifier); index <= workbook.ExternalSheets.GetThirdValue(reference.Identifier); index++)
								{
									// Sheets of the freshly loaded file are looked up by the names
									// the descriptor stores at the same positions.
									sheets.Add(external.Worksheets.Sheets[book.GetStringAt(index)]);
								}

								reference.Cells = sheets.ToArray();
							}
							else
							{
								// Without the file, placeholder worksheets are built and only the
								// referenced cell is filled from the descriptor's cached bindings.
								WorksheetList sheets = new WorksheetList();

								// range
								for (int index = workbook.ExternalSheets.GetSecondValue(reference.Identifier); index <= workbook.ExternalSheets.GetThirdValue(reference.Identifier); index++)
								{
									sheets.Add(new Worksheet(book.GetStringAt(index), workbook));

									RecordCollection records = book.Bindings.ValueAt(index);

									for (int item = 0; item < records.Count; item++)
									{
										// A cached record supplies the value when its TotalLength2
										// equals the row and the column lies between DataOffset
										// and ItemCount inclusive; a record for row 3, columns 1
										// to 4 covers a reference to row 3, column 2.
										if (reference.Row == records[item].TotalLength2 && reference.Column >= records[item].DataOffset && reference.Column <= records[item].ItemCount)
											sheets[sheets.Count - 1].GetCell((int)reference.Row, (int)reference.Column).Value = records[item].ReadValue((int)reference.Column);
									}
								}

								reference.Cells = sheets.ToArray();
							}
						}

						// Only the first sheet of the span supplies the value; a formula cell is
						// calculated first, so the value read is current.
						target = reference.Cells[0][(int)reference.Row, (int)reference.Column];

						if (target.Kind == CellKind.Formula)
							target.Calculate();

						// The pushed token carries both its sheets and the resolved value.
						reference.SetValue(target.Value);

						stack.Push(reference);
					}
					catch (IndexOutOfRangeException)
					{
						// Any out-of-range index while resolving sheets or the cell becomes a
						// FormulaError.Reference value instead of an exception.
						stack.Push(FormulaError.Reference);
					}
				}
				else if (key == Key.Area3d || key == Key.Area3dV || key == Key.Area3dA)
				{
					var reference = (AreaReferenceToken)token;

					try
					{
						int bookIndex = workbook.ExternalSheets.GetFirstValue(reference.ExternalSheetIndex);
						if (workbook.FunctionNames[bookIndex].Kind == CellKind2.Local)
						{
							WorksheetList sheets = new WorksheetList();

							// range
							for (int index = workbook.ExternalSheets.GetSecondValue(reference.ExternalSheetIndex); index <= workbook.ExternalSheets.GetThirdValue(reference.ExternalSheetIndex); index++)
							{
								sheets.Add(workbook.Sheets[index]);
							}

							// Parts holds the sheets the area spans; unlike the single-cell case,
							// no cell value is read or calculated here.
							reference.Parts = sheets.ToArray();
						}
						else if (workbook.FunctionNames[bookIndex].Kind == CellKind2.External)
						{
							Descriptor book = workbook.FunctionNames[bookIndex];
							string path = book.ResolveText(workbook.SourceName);

							if (workbook.UpdateExternalReferences && System.IO.File.Exists(path))
							{
								// external workbook
								CacheEvents external = new CacheEvents();
								external.PrimaryText = workbook.Cache.PrimaryText;
								external.SecondaryText = workbook.Cache.SecondaryText;
								external.LoadFile(path);

								WorksheetList sheets = new WorksheetList();

								// range
								for (int index = workbook.ExternalSheets.GetSecondValue(reference.ExternalSheetIndex); index <= workbook.ExternalSheets.GetThirdValue(reference.ExternalSheetIndex); index++)
								{
									sheets.Add(external.Worksheets.Sheets[book.GetStringAt(index)]);
								}

								reference.Parts = sheets.ToArray();
							}
							else
							{
								WorksheetList sheets = new WorksheetList();

								// range
								int first = workbook.ExternalSheets.GetSecondValue(reference.ExternalSheetIndex);
								for (int index = first; index <= workbook.ExternalSheets.GetThirdValue(reference.ExternalSheetIndex); index++)
								{
									sheets.Add(new Worksheet(book.GetStringAt(index), workbook));

									// Bindings are indexed relative to the first sheet here, so
									// the first sheet of the span reads binding 0.
									RecordCollection records = book.Bindings.ValueAt(index - first);

									for (int item = 0; item < records.Count; item++)
									{
										// Cached records are copied for rows inside
										// RowFirst..RowLast, and only for columns that also fall
										// in ColumnFirst..ColumnLast; a record for columns 0 to 5
										// against an area of columns 2 to 3 writes just columns 2
										// and 3.
										if (reference.RowFirst <= records[item].TotalLength2 && reference.RowLast >= records[item].TotalLength2)
										{
											for (int column = records[item].DataOffset; column <= records[item].ItemCount; column++)
											{
												if (reference.ColumnFirst <= column && reference.ColumnLast >= column)
													sheets[sheets.Count - 1].GetCell(records[item].TotalLength2, column).Value = records[item].ReadValue(column);
											}
										}
									}
								}

								reference.Parts = sheets.ToArray();
							}
						}

						stack.Push(reference);
					}
					catch (IndexOutOfRangeException)
					{
						stack.Push(FormulaError.Reference);
					}
				}
				else if (key == Key.RefErr3d ||
						 key == Key.RefErr3dV ||
						 key == Key.RefErr3dA)
				{
					// These error tokens push whatever value they carry, so evaluation continues
					// with it.
					var value = ((LabelRecord2)token).GetValue();
					stack.Push(value);
				}
				else if (key == Key.AreaErr ||
						 key == Key.AreaErrV ||
						 key == Key.AreaErrA)
				{
					var value = ((NilToken)token).GetValue();
					stack.Push(value);
				}
				else if (key == Key.AreaErr3d ||
						 key == Key.AreaErr3dV ||
						 key == Key.AreaErr3dA)
				{
					var value = ((TableReferenceToken)token).GetValue();
					stack.Push(value);
				}
				else if (key == Key.Area ||
					key == Key.AreaV ||
					key == Key.AreaA)
				{
					AreaToken area = (AreaToken)token;
					// The area is bound to the formula cell's sheet, so it is resolved against
					// that sheet later.
					area.SourceSheet = cell.Worksheet;
					stack.Push(area);
				}
				else if (key == Key.RefErr ||
						 key == Key.RefErrV ||
						 key == Key.RefErrA)
				{
					// A plain reference error ends evaluation at once with FormulaError.Reference;
					// anything else on the stack is discarded.
					return FormulaError.Reference;
				}
				else if (key == Key.Ref ||
						 key == Key.RefV ||
						 key == Key.RefA)
				{
					RangeEntry entry = (RangeEntry)token;
					entry.Table = cell.Worksheet;
					// Besides binding the sheet, the referenced cell's current value is captured
					// as fallbackValue at evaluation time.
					entry.fallbackValue = cell.Worksheet[(int)entry.Row, (int)entry.Column].Value;
					stack.Push(entry);
				}
			}
			else if (priority == Priority.Unary)
			{
				var unary = (UnaryOperatorBase)token;

				// Unary operators replace the top value with its transformed form.
				stack.Push(unary.Transform(stack.Pop()));
			}
			else if (priority == Priority.Function)
			{
				Key key = token.RecordKind;

				if (key == Key.Func ||
					key == Key.FuncV ||
					key == Key.FuncA)
				{
					var function = (FunctionIndexToken)token;
					// Fixed-argument functions are chosen by the token's Index and take their
					// operands from the stack inside InvokeBuiltinFunction.
					stack.Push(BuiltInFunctions.InvokeBuiltinFunction(function.Index, stack, cell));
				}
				else if (key == Key.FuncVar ||
						 key == Key.FuncVarV ||
						 key == Key.FuncVarA)
				{
					var function = (RelativeReferenceToken)token;
					// Variable-argument functions pass the token's Row and Column values along
					// with the stack.
					stack.Push(BuiltInFunctions.EvaluateFunctionCall(function.Row, function.Column, stack, cell));
				}
			}
			else if (priority == Priority.Binary)
			{
				var binary = (BinaryOperatorToken)token;

				// first is the operand pushed last, the right-hand one in postfix order, and
				// second is the one below it.
				var first = stack.Pop();
				var second = stack.Pop();

				// Errors short-circuit: if either operand is a FormulaError it is pushed as the
				// result, with the top operand taking precedence when both are errors.
				if (first is FormulaError)
				{
					stack.Push(first);
				}
				else if (second is FormulaError)
				{
					stack.Push(second);
				}
				else
					stack.Push(EvaluateExpression(binary, stack, first, second, cell));
			}
			else if (priority == Priority.Control)
			{
				if (token.RecordKind == Key.Attr)
				{
					var attribute = (ReferenceFlagsToken)token;

					object condition = null;
					byte flags = attribute.Flags;

					// With flag value 2 the condition is popped and unwrapped from a BaseRecord if
					// needed; when it is false, position jumps forward by the 16-bit offset stored
					// at byte 2 of the token.
					if (flags == 2)
					{
						condition = stack.Pop();
						condition = condition is BaseRecord ? ((BaseRecord)condition).GetValue() : condition;

						if (!Convert.ToBoolean(condition))
						{
							position += attribute.UInt16At(2);
							// The token after the jump target is peeked; when it is a
							// RelativeReferenceToken with Row 1, false and then 0 are pushed
							// before that token runs.
							Token3 next = Token3.ParseToken(formula, (ushort)(position + token.Length));
							if (next is RelativeReferenceToken && ((RelativeReferenceToken)next).Row == 1)
							{
								stack.Push(false);
								stack.Push(0);
							}
						}
					}
					else if (flags == 8)
					{
						// Flag 8 skips forward by the stored offset plus one; the usual
						// token.Length is still added below.
						position += (ushort)(attribute.UInt16At(2) + 1);
					}
					else if (flags == 16)
					{
						// Flag 16 calls built-in function 4 with the current stack.
						stack.Push(BuiltInFunctions.InvokeBuiltinFunction(4, stack, cell));
					}
				}
			}

			// Any jump added above comes on top of this step past the current token.
			position += token.Length;
		}

		// The value left on top is the formula's result.
		return stack.Pop();
	}
	/// <summary>
	/// Linear scan of chars for value; an empty array gives false.
	/// </summary>
	static bool ContainsChar(char value, char[] chars)
	{
		for (int i = 0; i < chars.Length; i++)
		{
			if (value == chars[i])
				return true;
		}

		return false;
	}
	/// <summary>
	/// Looks for a local book descriptor and an ExternalSheets entry pointing to it with exactly
	/// firstSheet and lastSheet. On a match both indices are set; otherwise nameIndex stays -1 and
	/// bookIndex is the last local descriptor seen, or -1 if there is none. Callers use this to
	/// choose between reusing an entry, appending one, or adding a descriptor.
	/// </summary>
	static void FindSheetRange(ushort firstSheet, ushort lastSheet, Workbook workbook, out int nameIndex, out int bookIndex)
	{
		nameIndex = -1;
		bookIndex = -1;

		for (int index = 0; index < workbook.FunctionNames.Count; index++)
		{
			CellKind2 kind = workbook.FunctionNames[index].Kind;

			if (kind == CellKind2.Local)
			{
				bookIndex = index;
				for (ushort item = 0; item < workbook.ExternalSheets.EntryCount; item++)
				{
					if (workbook.ExternalSheets.GetFirstValue(item) == index &&
						workbook.ExternalSheets.GetSecondValue(item) == firstSheet)
					{
						if (workbook.ExternalSheets.GetThirdValue(item) == lastSheet)
						{
							nameIndex = item;
							return;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// external workbook
	/// </summary>
	static void ResolveSheetReference(string fileName, CellRange3 range, ushort firstSheet, ushort lastSheet, Workbook workbook, Workbook externalWorkbook, out int nameIndex, out int bookIndex)
	{
		// Finds the external book and matching entry first, then, when the book is known, merges
		// the requested cells into its cached bindings, even if an entry already exists.
		FindSheetByName(fileName, firstSheet, lastSheet, workbook, externalWorkbook, out nameIndex, out bookIndex);

		if (bookIndex > -1)
		{
			AddRangeCells(workbook.FunctionNames[bookIndex], firstSheet, lastSheet, range, externalWorkbook);
		}
	}
	/// <summary>
	/// external workbook
	/// </summary>
	static void FindSheetByName(string fileName, ushort firstSheet, ushort lastSheet, Workbook workbook, Workbook externalWorkbook, out int nameIndex, out int bookIndex)
	{
		// Descriptors match only when they are external and their RawText equals fileName exactly.
		// If a matching book has no entry for the sheet pair, the scan continues, so bookIndex
		// ends at the last matching book and nameIndex stays -1.
		nameIndex = -1;
		bookIndex = -1;

		for (int index = 0; index < workbook.FunctionNames.Count; index++)
		{
			CellKind2 kind = workbook.FunctionNames[index].Kind;

			if (kind == CellKind2.External)
			{
				if (workbook.FunctionNames[index].RawText == fileName)
				{
					bookIndex = index;
					for (ushort item = 0; item < workbook.ExternalSheets.EntryCount; item++)
					{
						if (workbook.ExternalSheets.GetFirstValue(item) == index &&
							workbook.ExternalSheets.GetSecondValue(item) == firstSheet &&
							workbook.ExternalSheets.GetThirdValue(item) == lastSheet)
						{
							nameIndex = item;
							return;
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// external workbook
	/// </summary>
	static void AddRangeCells(Descriptor book, ushort firstSheet, ushort lastSheet, CellRange3 range, Workbook externalWorkbook)
	{
		// this sheet isn't yet referenced
		for (int sheet = firstSheet; sheet <= lastSheet; sheet++)
		{
			// Each sheet in the span is handled separately; found records whether a binding for it
			// already exists.
			bool found = false;
			for (int index = 0; index < book.Bindings.Count; index++)
			{
				RecordCollection records = book.Bindings.ValueAt(index);
				// Header.Value identifies which sheet a binding caches.
				if (records.Header.Value != sheet)
					continue;

				found = true;
				// check existing item in table ...
				for (int row = range.FirstRow; row <= range.LastRow; row++)
				{
					bool exists = false;
					for (int item = 0; item < records.Count; item++)
					{
						ParameterRecord record = records[item];
						if (record.TotalLength2 == row)
						{
							exists = true;
							// A record that already covers the requested columns is kept as is.
							if (record.DataOffset <= range.FirstColumn && record.ItemCount >= range.LastColumn) break;

							// Otherwise the record is replaced by one spanning both: existing
							// columns 2 to 4 and requested 3 to 6 give a new record for 2 to 6,
							// re-read from the external sheet.
							int first = record.DataOffset < range.FirstColumn ? record.DataOffset : range.FirstColumn, last = record.ItemCount > range.LastColumn ? record.ItemCount : range.LastColumn;

							records.RemoveAt(item);
							records.Insert(item, new ParameterRecord((byte)first, (byte)last, (ushort)row, externalWorkbook.Sheets[sheet]));

							break;
						}
					}

					if (!exists)
					{
						// Rows with no record get one covering exactly the requested columns;
						// columns are cast to byte, so only values up to 255 are stored unchanged.
						records.Add(new ParameterRecord((byte)range.FirstColumn, (byte)range.LastColumn, (ushort)row, externalWorkbook.Sheets[sheet]));
					}
				}
				// Only the first binding for a sheet is updated.
				break;
			}

			if (!found)
			{
				// A new binding's header holds the row count, so rows 4 to 6 give 3, followed by
				// one record per row.
				book.RegisterBinding(new HeaderRecord3((short)(range.LastRow - range.FirstRow + 1), (ushort)sheet));

				for (int row = range.FirstRow; row <= range.LastRow; row++)
				{
					book.UpdateLastBinding(new ParameterRecord((byte)range.FirstColumn, (byte)range.LastColumn, (ushort)row, externalWorkbook.Sheets[sheet]));
				}
			}
		}
	}

	// external cells
	internal static Token3 ParseRangeToken(string reference, string range, Workbook workbook)
	{
		// A '[' marks a reference into another book, such as [2]Sheet1; the bracketed part is
		// either a 1-based index into FunctionNames or a file name.
		if (reference.IndexOf('[') > -1)
		{
			string sheet = reference.Substring(reference.IndexOf(']') + 1);
			if (sheet.IndexOf('\'') > -1)
			{
				// Only the first single quote is removed, and likewise for the file name below.
				sheet = sheet.Remove(sheet.IndexOf('\''), 1);
			}

			string fileName = reference.Substring(0, reference.IndexOf(']'));
			fileName = fileName.Remove(fileName.IndexOf('['), 1);

			if (fileName.IndexOf('\'') > -1)
			{
				fileName = fileName.Remove(fileName.IndexOf('\''), 1);
			}
			// I need number of it. Try first to parse it
			ushort firstSheet, lastSheet;
			int nameIndex;
			int bookNumber = 0;
			bool isNumber = false;
			try
			{
				// Any parse failure sends the text down the file-name path.
				bookNumber = int.Parse(fileName);
				isNumber = true;
			}
			catch
			{
				isNumber = false;
			}
			if (isNumber)
			{
				Descriptor book = workbook.FunctionNames[bookNumber - 1];
				// 65535 stays in place for a sheet whose name is not found among the book's
				// strings.
				firstSheet = 65535;
				lastSheet = 65535;
				nameIndex = -1;
				// Range name can be single or two area
				if (sheet.IndexOf(':') > -1)
				{
					string first = sheet.Substring(0, sheet.IndexOf(':'));
					string last = sheet.Substring(sheet.IndexOf(':') + 1);
					// All strings are scanned, so if a name occurs more than once, the last match
					// wins.
					for (ushort index = 0; index < book.EntryCount; index++)
					{
						if (first == book.GetStringAt(index))
						{
							firstSheet = index;
						}
						if (last == book.GetStringAt(index))
						{
							lastSheet = index;
						}
					}
				}
				else
				{
					for (ushort index = 0; index < book.EntryCount; index++)
					{
						if (sheet == book.GetStringAt(index))
						{
							firstSheet = index;
							lastSheet = index;
							break;
						}
					}
				}
				// find extern_name item

				if (workbook.ExternalSheets != null)
					for (ushort index = 0; index < workbook.ExternalSheets.EntryCount; index++)
					{
						// An existing entry for the same book and sheet span is reused.
						if (workbook.ExternalSheets.GetFirstValue(index) == bookNumber - 1 &&
							workbook.ExternalSheets.GetSecondValue(index) == firstSheet &&
							workbook.ExternalSheets.GetThirdValue(index) == lastSheet)
						{
							nameIndex = index;
							break;
						}
					}

				// if the item exists - we return its index
				if (nameIndex > -1)
				{
					return new AreaReferenceToken((ushort)nameIndex, CellRange3.ParseRange(range));
				}
				// we may add such extern name
				if (workbook.ExternalSheets == null) workbook.ExternalSheets = new LookupTableRecord();

				// Otherwise a new entry is inserted, and the returned token points at the last
				// entry, EntryCount - 1.
				workbook.ExternalSheets.InsertEntry((ushort)(bookNumber - 1), firstSheet, lastSheet);
				return new AreaReferenceToken((ushort)(workbook.ExternalSheets.EntryCount - 1), CellRange3.ParseRange(range));
			}

			// Lets found this file directly
			CacheEvents external = new CacheEvents();
			external.PrimaryText = workbook.Cache.PrimaryText;
			external.SecondaryText = workbook.Cache.SecondaryText;
			// A non-numeric name is treated as a path, and the file is loaded to turn sheet names
			// into positions.
			external.LoadFile(fileName);

			// Range name can be single or two area
			if (sheet.IndexOf(':') > -1)
			{
				firstSheet = external.Worksheets.Sheets.IndexOfWorksheet(sheet.Substring(0, sheet.IndexOf(':')));
				lastSheet = external.Worksheets.Sheets.IndexOfWorksheet(sheet.Substring(sheet.IndexOf(':') + 1));
			}
			else
			{
				firstSheet = external.Worksheets.Sheets.IndexOfWorksheet(sheet);
				lastSheet = firstSheet;
			}

			// find the workbook corresponding to filename
			int bookIndex;
			ResolveSheetReference(fileName, CellRange3.ParseRange(range), firstSheet, lastSheet, workbook, external.Worksheets, out nameIndex, out bookIndex);

			// Such record exist already, returning its index to shared item
			if (nameIndex > -1)
			{
				return new AreaReferenceToken((ushort)nameIndex, CellRange3.ParseRange(range));
			}

			// this file was reaferenced, but range is new. Lets add new extern name.
			if (bookIndex > -1)
			{
				workbook.ExternalSheets.InsertEntry((ushort)bookIndex, firstSheet, lastSheet);
				return new AreaReferenceToken((ushort)(workbook.ExternalSheets.EntryCount - 1), CellRange3.ParseRange(range));
			}

			// this external book store reference to this newly opened book
			// I need add this book to list of our extern_sheet
			Descriptor newBook = new Descriptor(fileName, external.Worksheets);
			CellRange3 cells = CellRange3.ParseRange(range);

			// refresh sheet content
			for (int index = firstSheet; index <= lastSheet; index++)
			{
				newBook.RegisterBinding(new HeaderRecord3((short)(cells.LastRow - cells.FirstRow + 1), (ushort)index));

				for (int row = cells.FirstRow; row <= cells.LastRow; row++)
				{
					newBook.UpdateLastBinding(new ParameterRecord((byte)cells.FirstColumn, (byte)cells.LastColumn, (ushort)row, external.Worksheets.Sheets[index]));
				}
			}
			workbook.FunctionNames.Add(newBook);

			// me must add new extern_name item.
			if (workbook.ExternalSheets == null) workbook.ExternalSheets = new LookupTableRecord();
			workbook.ExternalSheets.InsertEntry((ushort)(workbook.FunctionNames.Count - 1), firstSheet, lastSheet);
			return new AreaReferenceToken((ushort)(workbook.ExternalSheets.EntryCount - 1), CellRange3.ParseRange(range));
		}
		// internal cells
		ushort firstIndex, lastIndex;
		// For a local reference of the form First!Cell:Last, the sheet names come from before '!'
		// and after ':', and the cell text between them is merged into range when range has no
		// colon.
		int colon = reference.IndexOf(':');
		int exclamation = reference.IndexOf('!');
		int existingIndex, internalIndex;
		CellRange3 cellRange;
		if (colon > -1)
		{
			string first, last;
			if (exclamation > -1)
			{
				first = reference.Substring(0, exclamation);
				last = reference.Substring(colon + 1);
				string start = reference.Substring(exclamation + 1, colon - exclamation - 1);
				if (range.IndexOf(':') == -1)
				{
					range = start + "" + range;
				}
			}
			else
			{
				first = reference.Substring(0, colon);
				last = reference.Substring(colon + 1);
			}
			// Sheet names are turned into positions in this workbook.
			firstIndex = workbook.Sheets.IndexOfWorksheet(first);
			lastIndex = workbook.Sheets.IndexOfWorksheet(last);
		}
		else
		{
			firstIndex = workbook.Sheets.IndexOfWorksheet(reference);
			lastIndex = firstIndex;
		}
		// we must find is such external name is exists yet
		FindSheetRange(firstIndex, lastIndex, workbook, out existingIndex, out internalIndex);

		if (range.IndexOf(':') > -1)
		{
			cellRange = CellRange3.ParseRange(range);
		}
		else
		{
			cellRange = CellRange3.ParseRange(range + "" + range);
		}

		// such already name record exists yet -> return reference on it.
		if (existingIndex > -1)
		{
			return new AreaReferenceToken((ushort)existingIndex, cellRange);
		}

		//  such name wasn't added yet.
		if (internalIndex > -1)
		{
			workbook.ExternalSheets.InsertEntry((ushort)internalIndex, firstIndex, lastIndex);
			return new AreaReferenceToken((ushort)(workbook.ExternalSheets.EntryCount - 1), cellRange);
		}
		else
		{
			// With no local descriptor at all, one is created from the sheet count and an entry is
			// appended for it.
			workbook.FunctionNames.Add(new Descriptor((ushort)workbook.Sheets.Count));

			if (workbook.ExternalSheets == null) workbook.ExternalSheets = new LookupTableRecord();
			workbook.ExternalSheets.InsertEntry((ushort)(workbook.FunctionNames.Count - 1), firstIndex, lastIndex);
			return new AreaReferenceToken((ushort)(workbook.ExternalSheets.EntryCount - 1), cellRange);
		}
	}

	// external cells
	internal static Token3 ParseNamedReference(string reference, string address, Workbook workbook)
	{
		if (reference.IndexOf('[') > -1)
		{
			string sheet = reference.Substring(reference.IndexOf(']') + 1);
			if (sheet.IndexOf('\'') > -1)
			{
				sheet = sheet.Remove(sheet.IndexOf('\''), 1);
			}

			string fileName = reference.Substring(0, reference.IndexOf(']'));
			fileName = fileName.Remove(fileName.IndexOf('['), 1);

			if (fileName.IndexOf('\'') > -1)
			{
				fileName = fileName.Remove(fileName.IndexOf('\''), 1);
			}
			// I need number of it. Try first to parse it

			ushort firstSheet, lastSheet;
			int bookNumber = 0;
			bool isNumber = false;
			try
			{
				bookNumber = int.Parse(fileName);
				isNumber = true;
			}
			catch
			{
				isNumber = false;
			}
			int nameIndex;
			if (isNumber)
			{
				// Book number 0 means this workbook's defined names. Text that parses as a cell
				// address is rejected, and a found name is returned as a ShortRecord with its
				// 1-based index, so index 4 becomes 5.
				if (bookNumber == 0)
				{
					// Try to find name in defined names
					CellAddress parsed;
					if (!SpreadsheetConversions.TryParseReference(address, out parsed))
					{
						int definedIndex = workbook.Formulas.IndexOfName(address);
						if (definedIndex > -1)
						{
							return new ShortRecord((ushort)(definedIndex + 1));
						}
						throw new SpreadsheetReferenceException(string.Format((string)Res.ResManager.Strings[5612], address));
					}
					throw new FormulaReferenceException();
				}

				Descriptor book = workbook.FunctionNames[bookNumber - 1];
				firstSheet = 65535;
				lastSheet = 65535;
				nameIndex = -1;
				// With no sheet part, the address names a defined name in the external book, and
				// its entry position plus one goes into the RangeRecord3.
				if (sheet == "")
				{
					// Reference to external defined name
					for (ushort index = 0; index < book.Entries.Count; index++)
					{
						address = address.Trim('\'');

						if (book.GetEntry(index).Text == address)
						{
							if (workbook.ExternalSheets == null) workbook.ExternalSheets = new LookupTableRecord();
							for (ushort item = 0; item < workbook.ExternalSheets.EntryCount; item++)
							{
								// Entries for external names use 65534 as both sheet values, and
								// one such entry per book is reused.
								if (workbook.ExternalSheets.GetFirstValue(item) == bookNumber - 1 &&
									workbook.ExternalSheets.GetSecondValue(item) == 65534 &&
									workbook.ExternalSheets.GetThirdValue(item) == 65534)
								{
									nameIndex = item;
									break;
								}
							}

							// if the item exists - we return its index
							if (nameIndex > -1)
							{
								return new RangeRecord3((ushort)nameIndex, (ushort)(index + 1));
							}
							// we may add such extern name
							workbook.ExternalSheets.InsertEntry((ushort)(bookNumber - 1), 65534, 65534);
							return new RangeRecord3((ushort)(workbook.ExternalSheets.EntryCount - 1), (ushort)(index + 1));
						}
					}

					// If no entry text equals the address, FormulaReferenceException is thrown.
					throw new FormulaReferenceException();
				}
				// Range name can be single or two area
				if (sheet.IndexOf(':') > -1)
				{
					string first = sheet.Substring(0, sheet.IndexOf(':')),
							last = sheet.Substring(sheet.IndexOf(':') + 1);
					for (ushort index = 0; index < book.EntryCount; index++)
					{
						if (first == book.GetStringAt(index))
						{
							firstSheet = index;
						}
						if (last == book.GetStringAt(index))
						{
							lastSheet = index;
						}
					}
				}
				else
				{
					for (ushort index = 0; index < book.EntryCount; index++)
					{
						if (sheet == book.GetStringAt(index))
						{
							firstSheet = index;
							lastSheet = index;
							break;
						}
					}
				}
				// find extern name item
				if (workbook.ExternalSheets == null) workbook.ExternalSheets = new LookupTableRecord();
				for (ushort index = 0; index < workbook.ExternalSheets.EntryCount; index++)
				{
					if (workbook.ExternalSheets.GetFirstValue(index) == bookNumber - 1 &&
						workbook.ExternalSheets.GetSecondValue(index) == firstSheet &&
						workbook.ExternalSheets.GetThirdValue(index) == lastSheet)
					{
						nameIndex = index;
						break;
					}
				}

				// if the item exists - we return its index
				if (nameIndex > -1)
				{
					return new MultiRangeEntry((ushort)nameIndex, CellAddress.ParseA1(address));
				}
				// we may add such extern name
				workbook.ExternalSheets.InsertEntry((ushort)(bookNumber - 1), firstSheet, lastSheet);
				// The address for a new entry is tried as R1C1 first and falls back to A1, while
				// reused entries always parse it as A1.
				CellAddress position;

				try
				{
					position = CellAddress.ParseR1C1(address);
				}
				catch (Exception)
				{
					position = CellAddress.ParseA1(address);
				}

				return new MultiRangeEntry((ushort)(workbook.ExternalSheets.EntryCount - 1), position);
			}

			// this code handles external cells reference, when external file haven't record in
			// our table.
			CacheEvents external = new CacheEvents();
			external.PrimaryText = workbook.Cache.PrimaryText;
			external.SecondaryText = workbook.Cache.SecondaryText;
			external.LoadFile(fileName);

			// Range name can be single or two area
			if (sheet.IndexOf(':') > -1)
			{
				firstSheet = external.Worksheets.Sheets.IndexOfWorksheet(sheet.Substring(0, sheet.IndexOf(':')));
				lastSheet = external.Worksheets.Sheets.IndexOfWorksheet(sheet.Substring(sheet.IndexOf(':') + 1));
			}
			else
			{
				firstSheet = external.Worksheets.Sheets.IndexOfWorksheet(sheet);
				lastSheet = firstSheet;
			}

			// find the workbook corresponding to filename
			int bookIndex;
			ResolveSheetReference(fileName, CellRange3.ParseRange(address), firstSheet, lastSheet, workbook, external.Worksheets, out nameIndex, out bookIndex);

			// Such record exist already, returning its index to shared item
			if (nameIndex > -1)
			{
				return new MultiRangeEntry((ushort)nameIndex, CellAddress.ParseA1(address));
			}

			// this file was reaferenced, but range is new. Lets add new extern name.
			if (bookIndex > -1)
			{
				workbook.ExternalSheets.InsertEntry((ushort)bookIndex, firstSheet, lastSheet);
				return new MultiRangeEntry((ushort)(workbook.ExternalSheets.EntryCount - 1), CellAddress.ParseA1(address));
			}

			// this external book store reference to this newly opened book
			// I need add this book to list of our extern_sheet
			Descriptor newBook = new Descriptor(fileName, external.Worksheets);
			CellAddress topLeft = CellAddress.ParseA1(address);

			// refresh sheet content
			for (int index = firstSheet; index <= lastSheet; index++)
			{
				// Only the single cell is cached: each sheet's binding has a header count of 1 and
				// one record for that cell's row and column.
				newBook.RegisterBinding(new HeaderRecord3(1, (ushort)index));
				newBook.UpdateLastBinding(new ParameterRecord((byte)topLeft.Column, (byte)topLeft.Column, (ushort)topLeft.Row, external.Worksheets.Sheets[index]));
			}
			workbook.FunctionNames.Add(newBook);

			// me must add new extern_name item.
			if (workbook.ExternalSheets == null) workbook.ExternalSheets = new LookupTableRecord();
			workbook.ExternalSheets.InsertEntry((ushort)(workbook.FunctionNames.Count - 1), firstSheet, lastSheet);
			return new MultiRangeEntry((ushort)(workbook.ExternalSheets.EntryCount - 1), CellAddress.ParseA1(address));
		}
		// internal cells
		ushort sheetIndex = workbook.Sheets.IndexOfWorksheet(reference.Trim('\''));
		// Also can be defined name, so lets try to find it...
		CellAddress cellAddress;
		// The sheet name had its quotes trimmed above. An address that is not a cell reference is
		// looked up as a defined name and returned as a ShortRecord with a 1-based index;
		// otherwise DefinedNameException is thrown.
		if (!SpreadsheetConversions.TryParseReference(address, out cellAddress))
		{
			int formulaIndex = workbook.Formulas.IndexOfName(address);
			if (formulaIndex > -1)
			{
				return new ShortRecord((ushort)(formulaIndex + 1));
			}
			throw new DefinedNameException(string.Format((string)Res.ResManager.Strings[5612], address));
		}
		// we must find is such external name is exists yet
		int existingIndex, internalIndex;
		// Same reuse, append or create logic as in ParseRangeToken, with one sheet as both ends of
		// the span.
		FindSheetRange(sheetIndex, sheetIndex, workbook, out existingIndex, out internalIndex);

		// such already name record exists yet -> return reference on it.
		if (existingIndex > -1)
		{
			return new MultiRangeEntry((ushort)existingIndex, cellAddress);
		}
		//  such name wasn't added yet.
		if (internalIndex > -1)
		{
			workbook.ExternalSheets.InsertEntry((ushort)internalIndex, sheetIndex, sheetIndex);
			return new MultiRangeEntry((ushort)(workbook.ExternalSheets.EntryCount - 1), cellAddress);
		}
		else
		{
			// As in ParseRangeToken, a missing local descriptor is created before the entry is
			// appended.
			workbook.FunctionNames.Add(new Descriptor((ushort)workbook.Sheets.Count));

			if (workbook.ExternalSheets == null) workbook.ExternalSheets = new LookupTableRecord();
			workbook.ExternalSheets.InsertEntry((ushort)(workbook.FunctionNames.Count - 1), sheetIndex, sheetIndex);
			return new MultiRangeEntry((ushort)(workbook.ExternalSheets.EntryCount - 1), cellAddress);
		}
	}
}
