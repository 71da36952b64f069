/*
 * Evaluates compiled formula bytes for a cell and reduces the result to one value. EvaluateCell
 * picks the cell's own tokens or the shared array formula, calls EvaluateFormula, and reduces
 * array, area or reference results to a value by the cell's position. If evaluation throws and
 * changedHandler is set, the handler receives the exception and the cell's current value is
 * returned. EvaluateTokens is the postfix stack machine: operands push values or references,
 * operators and functions pop their inputs and push results, and control tokens may jump ahead in
 * the list. Names with their own token lists are evaluated by calling EvaluateTokens again with
 * the same cell.
 */
using System;
using System.Collections;
using System.Text;

/// <summary>
/// This class represents a parser which evaluates an expression after it has been tokenized.
/// </summary>
internal partial class FormulaParser
{
	/// <summary>
	/// This method performs evaluation of a token stream representation of an Excel formula.
	/// </summary>
	/// <param name="tokens">The tokenized representation of an Excel formula</param>
	/// <param name="cell">The formula evaluator which also provides context for the calculation</param>
	/// <returns>An object representing the calculated result of the formula</returns>
	public static object EvaluateCell(byte[] tokens, Cell cell)
	{
		byte[] formula;
		// Position 2 skips the two-byte length prefix that comes before the token bytes.
		ushort position = 2;
		bool shared = false;
		int rowOffset = 0, columnOffset = 0;
		object result;
		// A first token code of 1, when FormulaFlags bit 8 is clear, points to an array formula
		// kept under a key built from FirstIndex, a fixed separator and LastIndex. The offsets are
		// the cell's row minus FirstIndex and its column minus LastIndex. For example, an anchor
		// at (10,2) and a cell at (12,3) give offsets 2 and 1. If no entry exists, the result is
		// null.
		if (tokens[position] == 1 && (cell.FormulaFlags & 8) != 8)
		{
			RangeIndexToken rangeIndex = (RangeIndexToken)Token3.ParseToken(tokens, position);
			uint firstIndex = rangeIndex.FirstIndex, lastIndex = rangeIndex.LastIndex;
			if (cell.Worksheet.ArrayFormulas.ContainsKey(firstIndex.ToString() + ResourceStrings.DecodeString("", 58702) + lastIndex.ToString()))
			{
				formula = cell.Worksheet.ArrayFormulas[firstIndex.ToString() + ResourceStrings.DecodeString("", 58702) + lastIndex.ToString()].Payload;
				if (cell.Row - firstIndex != 0)
					rowOffset = (int)(cell.Row - firstIndex);
				else
					rowOffset = 0;
				if (cell.Column - lastIndex != 0)
					columnOffset = (int)(cell.Column - lastIndex);
				else
					columnOffset = 0;
				shared = true;
			}
			else return null;
		}
		else
		{
			formula = tokens;
		}
		try
		{
			result = EvaluateFormula(formula, cell);
		}
		catch (Exception error)
		{
			// When a handler is set, the error is reported to it instead of thrown, and the cell
			// keeps its current value.
			if (changedHandler != null)
			{
				changedHandler(cell, new ExceptionEventArgs(error));
				return cell.Value;
			}
			throw;
		}
		if (result == null) return 0;
		// A shared array formula takes the element at the cell's offsets. Any other array result
		// gives its top-left element.
		if (result is ArrayConstantToken)
		{
			if (shared)
			{
				ArrayConstantToken arrayToken = (ArrayConstantToken)result;
				Array values = (Array)arrayToken.GetValue();
				return values.GetValue(rowOffset, columnOffset);
			}
			else
			{
				ArrayConstantToken arrayToken = (ArrayConstantToken)result;
				Array values = (Array)arrayToken.GetValue();
				return values.GetValue(0, 0);
			}
		}
		else if (result is AreaToken)
		{
			AreaToken area = (AreaToken)result;
			// For a shared formula, the cell at the area's first corner plus the offsets is
			// returned. Otherwise a one-column area gives the value in the formula cell's row, and
			// a one-row area the value in its column. Any other shape gives a Value error. For
			// example, C1:C10 seen from row 4 gives C4.
			if (shared) return area.SourceSheet[(int)(area.RowFirst + rowOffset), (int)(area.ColumnFirst + columnOffset)];
			else
			{
				CellAddress address = cell.GetAddress();
				if (area.ColumnLast - area.ColumnFirst == 0 && address.Row >= area.RowFirst && address.Row <= area.RowLast)
					return cell.Worksheet[address.Row, (int)area.ColumnFirst].Value;
				else if (area.RowLast - area.RowFirst == 0 && address.Column >= area.ColumnFirst && address.Column <= area.ColumnLast)
					return cell.Worksheet[(int)area.RowFirst, address.Column].Value;
				else return FormulaError.Value;
			}
		}
		else if (result is AreaReferenceToken)
		{
			AreaReferenceToken reference = (AreaReferenceToken)result;
			// The ExternalSheets entry gives the book descriptor. A local book reads its sheet
			// from the entry's second value. For any kind other than local or external, the token
			// itself is returned.
			int bookIndex = cell.Worksheet.Workbook.ExternalSheets.GetFirstValue(reference.ExternalSheetIndex);
			if (cell.Worksheet.Workbook.FunctionNames[bookIndex].Kind == CellKind2.Local)
			{
				Worksheet sheet = cell.Worksheet.Workbook.Sheets[cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(reference.ExternalSheetIndex)];
				if (shared)
				{
					return sheet[(int)(reference.RowFirst + rowOffset), (int)(reference.ColumnFirst + columnOffset)];
				}
				else
				{
					CellAddress address = cell.GetAddress();
					if (reference.ColumnLast - reference.ColumnFirst == 0 && address.Row >= reference.RowFirst && address.Row <= reference.RowLast)
						return sheet[address.Row, (int)reference.ColumnFirst].Value;
					else if (reference.RowLast - reference.RowFirst == 0 && address.Column >= reference.ColumnFirst && address.Column <= reference.ColumnLast)
						return sheet[(int)reference.RowFirst, address.Column].Value;
					else return FormulaError.Value;
				}
			}
			else if (cell.Worksheet.Workbook.FunctionNames[bookIndex].Kind == CellKind2.External)
			{
				Descriptor book = cell.Worksheet.Workbook.FunctionNames[bookIndex];
				string fileName = book.ResolveText(cell.Worksheet.Workbook.SourceName);
				// Unless external links are allowed and the book exists, the cached values the reference holds are used.
				Worksheet sheet = reference.Parts[0];
				if (cell.Worksheet.Workbook.UpdateExternalReferences && System.IO.File.Exists(fileName))
				{
					CacheEvents loader = new CacheEvents();
					loader.PrimaryText = cell.Worksheet.Workbook.Cache.PrimaryText;
					loader.SecondaryText = cell.Worksheet.Workbook.Cache.SecondaryText;
					loader.LoadFile(fileName);
					sheet = loader.Items.Sheets[cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(reference.ExternalSheetIndex)];
				}
				if (shared)
				{
					return sheet[(int)(reference.RowFirst + rowOffset), (int)(reference.ColumnFirst + columnOffset)];
				}
				else
				{
					CellAddress address = cell.GetAddress();
					if (reference.ColumnLast - reference.ColumnFirst == 0 && address.Row >= reference.RowFirst && address.Row <= reference.RowLast)
						return sheet[address.Row, (int)reference.ColumnFirst].Value;
					else if (reference.RowLast - reference.RowFirst == 0 && address.Column >= reference.ColumnFirst && address.Column <= reference.ColumnLast)
						return sheet[(int)reference.RowFirst, address.Column].Value;
					else return FormulaError.Value;
				}
			}
			else return result;
		}
		else if (result is RangeEntry)
		{
			// A plain cell reference is read from the formula's own worksheet. An empty cell
			// becomes 0, as with a null result.
			result = cell.Worksheet[(int)((RangeEntry)result).Row, (int)((RangeEntry)result).Column].Value;
			if (result == null) return 0;
			return result;
		}
		else if (result is MultiRangeEntry)
		{
			result = ResolveReferenceValue((MultiRangeEntry)result, cell);
			if (result == null) return 0;
			return result;
		}
		else if (result is BaseRecord) return ((BaseRecord)result).GetValue();
		else return result;
	}

	/// <summary>
	/// Each token is handled by its ExtensionInfo group. The formula's value is whatever is left on
	/// top of the stack at the end. Some branches instead return an error at once for the whole
	/// formula.
	/// </summary>
	public static object EvaluateTokens(CloneableList tokens, Cell cell)
	{
		Stack stack = new Stack();
		Token3 token;
		for (int index = 0; index < tokens.Count; index++)
		{
			token = tokens[index];
			switch (token.ExtensionInfo)
			{
				case Priority.Unary:
					UnaryOperatorBase unary = (UnaryOperatorBase)token;
					object operand = stack.Pop();
					stack.Push(unary.Transform(operand));
					break;
				case Priority.Binary:
					BinaryOperatorToken binary = (BinaryOperatorToken)token;
					// The right operand comes off the stack first. An error in either operand is
					// passed on without calling the operator. If both are errors, the right one is
					// kept.
					object right = stack.Pop(), left = stack.Pop();
					if (right is FormulaError)
					{
						stack.Push(right);
						break;
					}
					if (left is FormulaError)
					{
						stack.Push(left);
						break;
					}
					stack.Push(EvaluateExpression(binary, stack, right, left, cell));
					break;
				// Fixed-argument functions are invoked by index. Variable-argument calls pass Row
				// and Column, where compilation stored the argument count. In both cases the
				// callee pops its own arguments from the stack.
				case Priority.Function:
					if (token.RecordKind == Key.Func || token.RecordKind == Key.FuncV || token.RecordKind == Key.FuncA)
					{
						FunctionIndexToken function = (FunctionIndexToken)token;
						stack.Push(BuiltInFunctions.InvokeBuiltinFunction(function.Index, stack, cell));
					}
					else if (token.RecordKind == Key.FuncVar || token.RecordKind == Key.FuncVarV || token.RecordKind == Key.FuncVarA)
					{
						RelativeReferenceToken call = (RelativeReferenceToken)token;
						stack.Push(BuiltInFunctions.EvaluateFunctionCall(call.Row, call.Column, stack, cell));
					}
					break;
				case Priority.Operand:
					if (token.RecordKind == Key.Name || token.RecordKind == Key.NameV || token.RecordKind == Key.NameA)
					{
						ShortRecord nameToken = (ShortRecord)token;
						BiffNameRecord nameRecord = cell.Worksheet.Workbook.Formulas[nameToken.ZeroBasedIndex];
						// A name that starts with an apostrophe pushes its text from index 6
						// onward. A name with its own tokens is evaluated recursively. Any other
						// name pushes its own text.
						if (nameRecord.Name.IndexOf("'") == 0)
						{
							stack.Push(nameRecord.Name.Substring(6));
							break;
						}
						if (nameRecord.FormulaTokens != null)
						{
							stack.Push(EvaluateTokens(nameRecord.FormulaTokens, cell));
							break;
						}
						stack.Push(nameRecord.Name);
					}
					else if (token.RecordKind == Key.NameX || token.RecordKind == Key.NameXV || token.RecordKind == Key.NameXA)
					{
						RangeRecord3 nameX = (RangeRecord3)token;
						Descriptor book = cell.Worksheet.Workbook.FunctionNames[cell.Worksheet.Workbook.ExternalSheets.GetFirstValue(nameX.StartIndex)];
						// For an add-in book, the text of the entry at EndIndex is pushed. If that
						// entry is not text, nothing is pushed.
						if (book.Kind == CellKind2.AddIn)
						{
							BiffRecord entry = book.GetEntry(nameX.EndIndex);
							if (entry != null && entry is TextRecord) stack.Push(((TextRecord)entry).Text);
							else break;
						}
						else if (book.Kind == CellKind2.OleLink)
						{
							string linkPath = book.RawText;
							// The link text is made uniform before splitting on '|'. If it has a
							// backslash, "||" becomes "\", and otherwise character 3 becomes '|'.
							// For example, "A|B" gives the file name "B".
							if (linkPath.LastIndexOf('\\') >= 0)
								linkPath = linkPath.Replace("||", @"\");
							else
								linkPath = linkPath.Replace('\u0003', '|');
							string[] parts = linkPath.Split('|');
							string fileName;
							if (parts.Length > 1 && parts[1] != null && parts[1] != "")
								fileName = parts[1];
							else
								fileName = linkPath;
							fileName = fileName.Trim('\'');
							BiffRecord entry = book.GetEntry(nameX.EndIndex);
							string sheetReference = "";
							if (entry != null && entry is TextRecord) sheetReference = ((TextRecord)entry).Text;
							sheetReference = sheetReference.Trim('!');
							if (fileName != null && fileName.Length > 0 && sheetReference.Length > 0)
							{
								if (cell.Worksheet.Workbook.UpdateExternalReferences && System.IO.File.Exists(fileName))
								{
									CacheEvents loader = new CacheEvents();
									loader.PrimaryText = cell.Worksheet.Workbook.Cache.PrimaryText;
									loader.SecondaryText = cell.Worksheet.Workbook.Cache.SecondaryText;
									loader.LoadFile(fileName);
									Workbook linkedBook = loader.Items;
									// After the outer '!' characters are trimmed, the reference is
									// split at its last '!' into a sheet part and a cell part.
									string sheetPart = sheetReference.Substring(0, sheetReference.LastIndexOf('!'));
									string cellPart = sheetReference.Substring(sheetReference.LastIndexOf('!') + 1);
									int colonIndex = sheetPart.IndexOf(':');
									Token3 linked = null;
									// A colon after any '[' in the sheet part, or a colon in the
									// cell part, means a range, which is parsed with the file name
									// in brackets. Anything else is resolved against the loaded
									// workbook.
									if ((colonIndex > -1 && colonIndex > sheetPart.IndexOf('[')) || cellPart.IndexOf(':') > -1)
									{
										linked = ParseRangeToken("[" + fileName + "]" + sheetPart, cellPart, cell.Worksheet.Workbook);
									}
									else
									{
										linked = ParseNamedReference(sheetPart, cellPart, linkedBook);
									}
									stack.Push(linked);
									break;
								}
								else
								{
									// Without an allowed update of an existing file, the cell's
									// current value stands in for the link.
									stack.Push(cell.Value);
									break;
								}
							}
							else
							{
								stack.Push(FormulaError.Name);
								break;
							}
						}
						else if (book.Kind == CellKind2.External)
						{
							StringBuilder path = new StringBuilder();
							// A book path ending in ".dll" throws when ThrowOnError or a handler
							// is set. Otherwise it ends the whole evaluation with a Name error.
							if (book.RawText.Substring(book.RawText.Length - 4).ToLower() == ".dll")
							{
								if (cell.Worksheet.Workbook.Cache.Info.ThrowOnError || changedHandler != null)
									throw new Bytescout.Spreadsheet.FormulaCalculationException("Unable to calculate formula.");
								else
									return FormulaError.Name;
							}
							// Builds a text reference. For raw text "Book", sheet "S" and entry
							// "N", the steps give "Book!", "[Book!", "[Book]!", "[Book]S!" and
							// then "[Book]S!N". The builder itself is pushed.
							path.Append(book.RawText);
							path.Append('!');
							TextRecord entry = book.GetEntry(nameX.EndIndex);
							if (entry != null)
							{
								int sheetIndex = entry.Index;
								if (sheetIndex > 0)
								{
									path.Insert(0, "[");
									path.Insert(path.Length - 1, "]");
									path.Insert(path.Length - 1, book.GetStringAt(sheetIndex - 1));
								}
								path.Append(entry.Text);
							}
							stack.Push(path);
							break;
						}
						else
						{
							break;
						}
					}
					else if (token.RecordKind == Key.Ref3d || token.RecordKind == Key.Ref3dV || token.RecordKind == Key.Ref3dA)
					{
						MultiRangeEntry reference = (MultiRangeEntry)token;
						try
						{
							int bookIndex = cell.Worksheet.Workbook.ExternalSheets.GetFirstValue(reference.Identifier);
							if (cell.Worksheet.Workbook.FunctionNames[bookIndex].Kind == CellKind2.Local)
							{
								WorksheetList sheets = new WorksheetList();
								// The sheets from the entry's second value through its third
								// value, inclusive, become the reference's Cells.
								for (int sheetIndex = cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(reference.Identifier), lastSheet = cell.Worksheet.Workbook.ExternalSheets.GetThirdValue(reference.Identifier); sheetIndex <= lastSheet; sheetIndex++)
								{
									sheets.Add(cell.Worksheet.Workbook.Sheets[sheetIndex]);
								}
								reference.Cells = sheets.ToArray();
							}
							else if (cell.Worksheet.Workbook.FunctionNames[bookIndex].Kind == CellKind2.External)
							{
								Descriptor book = cell.Worksheet.Workbook.FunctionNames[bookIndex];
								string fileName = book.ResolveText(cell.Worksheet.Workbook.SourceName);
								if (cell.Worksheet.Workbook.UpdateExternalReferences && System.IO.File.Exists(fileName))
								{
									CacheEvents loader = new CacheEvents();
									loader.PrimaryText = cell.Worksheet.Workbook.Cache.PrimaryText;
									loader.SecondaryText = cell.Worksheet.Workbook.Cache.SecondaryText;
									loader.LoadFile(fileName);
									WorksheetList loadedSheets = new WorksheetList();
									for (int sheetIndex = cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(reference.Identifier), lastSheet = cell.Worksheet.Workbook.ExternalSheets.GetThirdValue(reference.Identifier); sheetIndex <= lastSheet; sheetIndex++)
									{
										loadedSheets.Add(loader.Worksheets.Sheets[book.GetStringAt(sheetIndex)]);
									}
									reference.Cells = loadedSheets.ToArray();
								}
								else
								{
									// With no file to load, a placeholder sheet is made for each
									// name. Its cell at the reference is filled from the cached
									// records whose row equals the reference row and whose column
									// span DataOffset..ItemCount contains the reference column.
									WorksheetList sheets = new WorksheetList();
									for (int sheetIndex = cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(reference.Identifier), lastSheet = cell.Worksheet.Workbook.ExternalSheets.GetThirdValue(reference.Identifier); sheetIndex <= lastSheet; sheetIndex++)
									{
										sheets.Add(new Worksheet(book.GetStringAt(sheetIndex), cell.Worksheet.Workbook));
										RecordCollection records = book.Bindings[sheetIndex];
										for (int recordIndex = 0; recordIndex < records.Count; recordIndex++)
										{
											if (reference.Row == records[recordIndex].TotalLength2 && reference.Column >= records[recordIndex].DataOffset && reference.Column <= records[recordIndex].ItemCount)
											{
												sheets[sheets.Count - 1].GetCell((int)reference.Row, (int)reference.Column).Value =
														records[recordIndex].ReadValue((int)reference.Column);
											}
										}
									}
									reference.Cells = sheets.ToArray();
								}
							}
							// Only the first sheet is read. A formula cell there is recalculated
							// first, so the value stored on the token is current.
							Cell target = reference.Cells[0][(int)reference.Row, (int)reference.Column];
							if (target.Kind == CellKind.Formula) target.Calculate();
							reference.SetValue(target.Value);
							stack.Push(reference);
						}
						catch (IndexOutOfRangeException)
						{
							// A bad sheet or cell index becomes a Reference error value on the
							// stack instead of an exception.
							stack.Push(FormulaError.Reference);
						}
					}
					else if (token.RecordKind == Key.Area3d || token.RecordKind == Key.Area3dV || token.RecordKind == Key.Area3dA)
					{
						AreaReferenceToken area = (AreaReferenceToken)token;
						try
						{
							int bookIndex = cell.Worksheet.Workbook.ExternalSheets.GetFirstValue(area.ExternalSheetIndex);
							if (cell.Worksheet.Workbook.FunctionNames[bookIndex].Kind == CellKind2.Local)
							{
								WorksheetList sheets = new WorksheetList();
								for (int sheetIndex = cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(area.ExternalSheetIndex), lastSheet = cell.Worksheet.Workbook.ExternalSheets.GetThirdValue(area.ExternalSheetIndex); sheetIndex <= lastSheet; sheetIndex++)
								{
									sheets.Add(cell.Worksheet.Workbook.Sheets[sheetIndex]);
								}
								area.Parts = sheets.ToArray();
							}
							else if (cell.Worksheet.Workbook.FunctionNames[bookIndex].Kind == CellKind2.External)
							{
								Descriptor book = cell.Worksheet.Workbook.FunctionNames[bookIndex];
								string fileName = book.ResolveText(cell.Worksheet.Workbook.SourceName);
								if (cell.Worksheet.Workbook.UpdateExternalReferences && System.IO.File.Exists(fileName))
								{
									CacheEvents loader = new CacheEvents();
									loader.PrimaryText = cell.Worksheet.Workbook.Cache.PrimaryText;
									loader.SecondaryText = cell.Worksheet.Workbook.Cache.SecondaryText;
									loader.LoadFile(fileName);
									WorksheetList loadedSheets = new WorksheetList();
									for (int sheetIndex = cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(area.ExternalSheetIndex), lastSheet = cell.Worksheet.Workbook.ExternalSheets.GetThirdValue(area.ExternalSheetIndex); sheetIndex <= lastSheet; sheetIndex++)
									{
										loadedSheets.Add(loader.Worksheets.Sheets[book.GetStringAt(sheetIndex)]);
									}
									area.Parts = loadedSheets.ToArray();
								}
								else
								{
									WorksheetList sheets = new WorksheetList();
									for (int sheetIndex = cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(area.ExternalSheetIndex), lastSheet = cell.Worksheet.Workbook.ExternalSheets.GetThirdValue(area.ExternalSheetIndex); sheetIndex <= lastSheet; sheetIndex++)
									{
										sheets.Add(new Worksheet(book.GetStringAt(sheetIndex), cell.Worksheet.Workbook));
										RecordCollection records = book.Bindings[sheetIndex];
										for (int recordIndex = 0; recordIndex < records.Count; recordIndex++)
										{
											// Each cached record inside the area's rows has its
											// values copied for the columns that also fall inside
											// the area.
											if (area.RowFirst <= records[recordIndex].TotalLength2 && area.RowLast >= records[recordIndex].TotalLength2)
											{
												for (int column = records[recordIndex].DataOffset; column <= records[recordIndex].ItemCount; column++)
												{
													if (area.ColumnFirst <= column && area.ColumnLast >= column)
													{
														sheets[sheets.Count - 1].GetCell(records[recordIndex].TotalLength2, column).Value = records[recordIndex].ReadValue(column);
													}
												}
											}
										}
									}
									area.Parts = sheets.ToArray();
								}
							}
							stack.Push(area);
						}
						catch (IndexOutOfRangeException)
						{
							stack.Push(FormulaError.Reference);
						}
					}
					else if (token.RecordKind == Key.RefErr3d || token.RecordKind == Key.RefErr3dV || token.RecordKind == Key.RefErr3dA)
					{
						stack.Push(((LabelRecord2)token).GetValue());
					}
					else if (token.RecordKind == Key.AreaErr || token.RecordKind == Key.AreaErrV || token.RecordKind == Key.AreaErrA)
					{
						stack.Push(((NilToken)token).GetValue());
					}
					else if (token.RecordKind == Key.AreaErr3d || token.RecordKind == Key.AreaErr3dV || token.RecordKind == Key.AreaErr3dA)
					{
						stack.Push(((TableReferenceToken)token).GetValue());
					}
					else if (token.RecordKind == Key.Area || token.RecordKind == Key.AreaV || token.RecordKind == Key.AreaA)
					{
						// Plain areas and cell references are tied to the formula's worksheet. A
						// cell reference also stores that cell's value at this moment in
						// fallbackValue.
						AreaToken areaToken = (AreaToken)token;
						areaToken.SourceSheet = cell.Worksheet;
						stack.Push(areaToken);
					}
					else if (token.RecordKind == Key.RefErr || token.RecordKind == Key.RefErrV || token.RecordKind == Key.RefErrA)
					{
						// A 2D reference error token ends the whole evaluation with a Reference
						// error.
						return FormulaError.Reference;
					}
					else if (token.RecordKind == Key.Ref || token.RecordKind == Key.RefV || token.RecordKind == Key.RefA)
					{
						RangeEntry cellReference = (RangeEntry)token;
						cellReference.Table = cell.Worksheet;
						cellReference.fallbackValue = cell.Worksheet[(int)cellReference.Row, (int)cellReference.Column].Value;
						stack.Push(cellReference);
					}
					else if (token.RecordKind == Key.StructuredReference)
					{
						// The table is the first CellFormatRecords entry whose Formula equals the
						// first text. The second text is split on ','. A single part is the
						// column. With two parts, the first is a row specifier and the second is
						// the column.
						TextPair structured = ((TextPair)token);
						string tableName = structured.First;
						CellFormatRecord table = null;
						for (int tableIndex = 0; tableIndex < cell.Worksheet.Workbook.CellFormatRecords.Count; tableIndex++)
						{
							if (cell.Worksheet.Workbook.CellFormatRecords[tableIndex].Formula == tableName)
							{
								table = cell.Worksheet.Workbook.CellFormatRecords[tableIndex];
								break;
							}
						}
						if (table != null)
						{
							string[] col = structured.Second.Split(',');
							string rowSpecifier = ((col.Length == 1) ? "" : col[0].Trim('[', ']'));
							string columnSpecifier = ((col.Length == 1) ? col[0] : col[1]);

							int row = -1;

							// For example, "[#This Row],[Price]" trims to "#This Row" and
							// "[Price]". If the Price rule has Level 3, the result is the cell at
							// (cell.Row, 2).
							if (rowSpecifier == "#This Row")
							{
								row = cell.Row;
							}

							// A column range "[a]:[b]" becomes an area over columns Level-1 of
							// each name, using the row found above. That row is -1 when no "#This
							// Row" was given.
							if (columnSpecifier.IndexOf(':') > 0)
							{
								string[] columnNames = columnSpecifier.Split(':');
								string firstName = columnNames[0].Trim('[', ']');
								string lastName = columnNames[1].Trim('[', ']');
								int firstColumn = -1;
								int lastColumn = -1;

								for (int ruleIndex = 0; ruleIndex < table.Rules.Count; ruleIndex++)
								{
									if (firstName == table.Rules[ruleIndex].Text)
									{
										firstColumn = table.Rules[ruleIndex].Level;
									}
									if (lastName == table.Rules[ruleIndex].Text)
									{
										lastColumn = table.Rules[ruleIndex].Level;
									}
								}

								if (firstColumn > 0 && lastColumn > 0)
								{
									AreaToken columnArea = new AreaToken(new CellRange3(row, row, firstColumn - 1, lastColumn - 1));
									columnArea.SourceSheet = cell.Worksheet;
									stack.Push(columnArea);
									break;
								}
							}
							else
							{
								string columnName = columnSpecifier.Trim('[', ']');
								int columnIndex = -1;
								for (int ruleIndex = 0; ruleIndex < table.Rules.Count; ruleIndex++)
								{
									if (columnName == table.Rules[ruleIndex].Text)
									{
										columnIndex = table.Rules[ruleIndex].Level;
										break;
									}
								}

								if (columnIndex > 0 && row > -1)
								{
									RangeEntry rowCell = new RangeEntry(new CellAddress(row, columnIndex - 1));
									rowCell.Table = cell.Worksheet;
									rowCell.fallbackValue = cell.Worksheet[(int)rowCell.Row, (int)rowCell.Column].Value;
									stack.Push(rowCell);
									break;
								}
								else if (columnIndex > 0 && rowSpecifier == "")
								{
									// Without a row specifier, a single column covers rows 0
									// through cell.Row-1.
									AreaToken wholeColumn = new AreaToken(new CellRange3(0, cell.Row - 1, columnIndex - 1, columnIndex - 1));
									wholeColumn.SourceSheet = cell.Worksheet;
									stack.Push(wholeColumn);
									break;
								}
							}
						}
						// Any structured reference that could not be resolved ends the whole
						// evaluation with a Reference error.
						return FormulaError.Reference;
					}
					break;
				case Priority.Constant:
					if (token.RecordKind == Key.Array || token.RecordKind == Key.ArrayV || token.RecordKind == Key.ArrayA)
					{
						stack.Push((ArrayConstantToken)token);
					}
					else
					{
						stack.Push((ConstantToken)token);
					}
					break;
				case Priority.Control:
					if (token.RecordKind == Key.Attr)
					{
						ReferenceFlagsToken attribute = (ReferenceFlagsToken)token;
						switch (attribute.Flags)
						{
							case 2:
								object condition = stack.Pop();
								condition = condition is BaseRecord ? ((BaseRecord)condition).GetValue() : condition;
								if (!Convert.ToBoolean(condition))
								{
									// With flag 2, the popped value is the condition. When it is
									// false, index moves ahead by ExtraIndex. If the token there
									// is a variable call with Row 1, both false and 0 are pushed;
									// otherwise only false. A true condition pushes true.
									index += attribute.ExtraIndex;
									Token3 next = tokens[index];
									if (next is RelativeReferenceToken && ((RelativeReferenceToken)next).Row == 1)
									{
										stack.Push(false);
										stack.Push(0);
									}
									else
									{
										stack.Push(false);
									}
								}
								else
								{
									stack.Push(true);
								}
								break;
							// Flag 8 jumps ahead by ExtraIndex without touching the stack. Flag 16
							// runs built-in function 4 over the current stack.
							case 8:
								index += attribute.ExtraIndex;
								break;
							case 16:
								stack.Push(BuiltInFunctions.InvokeBuiltinFunction(4, stack, cell));
								break;
						}
					}
					break;
			}
		}
		// The top of the stack is the result. An empty stack makes Stack.Pop throw.
		return stack.Pop();
	}
}
