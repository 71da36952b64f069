/*
 * Turns formula text into a length-prefixed postfix byte stream and moves relative references by a
 * row and column offset in three forms of a formula. CompileFormula reads the text once from left
 * to right. Operand characters collect in a StringBuilder, operators wait on a FrameStack, and
 * finished items go to a postfix token list. A per-call byte stack counts function arguments.
 * After the scan the tokens are serialized, a two-byte length is put in front, and the
 * array-constant data is added at the end. ShiftRelativeRefsBytes, ShiftFormulaRefs and
 * ShiftTokenRefs do the shifting for the byte form, the text form and a token list.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using Bytescout.Spreadsheet;

internal partial class FormulaParser
{
	// this class contains functions to interact with formulas

	public static byte[] CompileFormula(string formula, Workbook workbook)
	{
		// this function converts text representation of formula into internal byte representation

		// convert list separator
		char separator = workbook.Locale.TextInfo.ListSeparator[0];

		// create list separators array
		char[] delimiters = new char[FormulaParser.DelimiterChars.Length + 1];
		// The delimiter set is the static DelimiterChars plus the locale's list separator in the
		// last slot, so the argument separator ends an operand the same way an operator does.
		FormulaParser.DelimiterChars.CopyTo(delimiters, 0);
		delimiters[FormulaParser.DelimiterChars.Length] = separator;

		// init variables
		bool listPending = false;
		// afterCall is set when a ')' that closes a call is followed directly by the separator.
		// inGroup is set when an open parenthesis is pushed. If either is set when a separator
		// arrives with an empty buffer, the separator only closes the argument that is already
		// complete.
		bool afterCall = false;
		bool inGroup = false;
		FrameStack operators = new FrameStack();
		CloneableList tokens = new CloneableList();
		ByteBuffer2 output = new ByteBuffer2();
		ByteBuffer2 arrayData = new ByteBuffer2();
		// Holds one byte counter per open function call, innermost on top. It is raised on each
		// separator inside the call, and once more by the first operand after the call's '(' while
		// inFunction is true.
		ByteStack argCounts = new ByteStack();
		bool inFunction = false;
		StringBuilder buffer = new StringBuilder();

		// Several branches move i forward themselves, so after the switch i may equal
		// formula.Length. This is why the later steps check i < formula.Length.
		for (int i = 0; i < formula.Length; i++)
		{
			switch (formula[i])
			{
			case '#':
			{
				// error code
				if (i + 1 >= formula.Length)
				{
					throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ҕ᷒䎔㹒Թ䃔ޖࢦۖҵͲΖڶͲੋ", 61438));
				}
				// Tries each code from ColorIndexCodes.GetIconGlyph for indices below
				// DefaultIndex. The first code found at i goes into the buffer and i moves past
				// it. If no code matches, i is unchanged and the '#' is later added to the buffer
				// as an ordinary character.
				for (byte errorIndex = 0; errorIndex < ColorIndexCodes.DefaultIndex; errorIndex += 1)
				{
					string code = ColorIndexCodes.GetIconGlyph(errorIndex);
					if (i + code.Length <= formula.Length && formula.Substring(i, code.Length) == code)
					{
						// For this one code, if the next code.Length+1 characters equal a second
						// fixed string, a third fixed string goes into the buffer in their place
						// and all 2*code.Length+1 characters are skipped.
						if (code == ResourceStrings.DecodeString("䚕㶒暔䝒䮦穖⏲ጶ㵘Զ", 61646))
						{
							if (formula.Length > i + 2 * code.Length && formula.Substring(i + code.Length, code.Length + 1) == ResourceStrings.DecodeString("䚕㶒暔䝒ॖ磘⇲ӶӘӶӲЖ", 61694))
							{
								buffer.Append(ResourceStrings.DecodeString("ࠡ࡟ӑࡤڢതপਤѤℑԹОϥث", 59988));
								i += 2 * code.Length + 1;
								break;
							}
							buffer.Append(code);
							i += code.Length;
							break;
						}
						else
						{
							buffer.Append(code);
							i += code.Length;
							break;
						}
					}
				}
				break;
			}
			// An array constant must begin a new operand. Its text between the braces goes into
			// the buffer, and it throws if the text ends before '}'. Afterwards i points past the
			// closing brace.
			case '{':
				if (buffer.Length > 0 || i + 1 >= formula.Length)
				{
					throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ҕ᷒䎔㹒Թ䃔ޖࢦۖҵͲΖڶͲੋ", 61438));
				}
				i++;
				while (formula[i] != '}')
				{
					buffer.Append(formula[i]);
					i++;
					if (i >= formula.Length)
					{
						throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ҕ᷒䎔㹒Թ䃔ޖࢦۖҵͲΖڶͲੋ", 61438));
					}
				}
				i++;
				// The serialized array values go into arrayData, which is added after the whole
				// token stream. Only a placeholder ArrayConstantToken takes its place in the
				// postfix list.
				arrayData.AddRange(FormulaParser.SerializeArrayConstant(buffer.ToString(), workbook));
				tokens.Add(new ArrayConstantToken());
				// An array that is the first thing inside a call counts as that call's first
				// argument.
				if (inFunction && argCounts.Count > 0)
				{
					byte count = argCounts.Pop();
					count += 1;
					argCounts.Push(count);
					inFunction = false;
				}
				buffer.Remove(0, buffer.Length);
				break;
			}
			// A ':' also counts as an operator when the last token is an area, or a 3D area, and
			// the buffer does not contain a certain fixed substring. This lets ranges be joined to
			// other ranges.
			if (i < formula.Length && (FormulaParser.ContainsChar(formula[i], delimiters) || (formula[i] == ':' && tokens != null && tokens.Count > 0 && (tokens[tokens.Count - 1] is AreaToken || tokens[tokens.Count - 1] is AreaReferenceToken) && buffer.ToString().IndexOf(ResourceStrings.DecodeString("ԜҖᶘ䳚ᕜޞЖ㻚っ༞дԢ", 58976)) < 0)))
			{
				SizedRecord op = null;
				switch (formula[i])
				{
				// A sign is binary only when an operand is waiting in the buffer or the previous
				// character is ')'. For example, at the '+' in "A1+B1" the buffer holds "A1", so
				// it is binary, while a leading "+A1" is unary.
				case '+':
					if (buffer.Length > 0 || (i > 0 && formula[i - 1] == ')'))
					{
						op = new ConstantOp();
					}
					else
					{
						op = new IdentityOperator();
					}
					break;
				case '-':
					if (buffer.Length > 0 || (i > 0 && formula[i - 1] == ')'))
					{
						op = new IdentityOp();
					}
					else
					{
						op = new NegateOperator();
					}
					break;
				case '*':
					op = new ReferenceOp();
					break;
				case '/':
					op = new ArrayOp();
					break;
				case '^':
					op = new NegateOp();
					break;
				case '&':
					op = new ConcatOperatorToken();
					break;
				case '=':
					op = new EqualOp();
					break;
				// For a two-character comparison, i++ uses up the second character so it is not
				// read again as a new operator.
				case '<':
					switch (formula[i + 1])
					{
					case '=':
						op = new GreaterOrEqualOp();
						i++;
						break;
					case '>':
						op = new NotEqualOp();
						i++;
						break;
					default:
						op = new GreaterThanOp();
						break;
					}
					break;
				case '>':
					if (formula[i + 1] == '=')
					{
						op = new LessOrEqualOp();
						i++;
					}
					else
					{
						op = new LessThanOp();
					}
					break;
				case '%':
					op = new PercentRecord3();
					break;
				// The records for '(' and ')' are told apart later by their RecordKind,
				// Key.OpenParen and Key.CloseParen, which drive the stack handling below.
				case '(':
					op = new ShortPrefix();
					break;
				case ')':
					op = new ExtendedPrefix();
					break;
				case ':':
					op = new AggregateOperation();
					break;
				default:
					if (formula[i] == separator)
					{
						// With an empty buffer and no flag set, the separator between operands
						// becomes an OperandList operator rather than an argument break.
						if (buffer.Length == 0)
						{
							if (listPending || afterCall || inGroup)
							{
								// Moves every operator above the nearest open parenthesis to the
								// output, so the finished argument is complete before the count is
								// raised.
								if (operators.ContainsTarget(Key.OpenParen))
								{
									while (operators.Peek().RecordKind != Key.OpenParen)
									{
										tokens.Add(operators.Pop());
									}
								}
								listPending = false;
								afterCall = false;
								inGroup = false;
								if (argCounts.Count > 0)
								{
									byte count = argCounts.Pop();
									count += 1;
									argCounts.Push(count);
								}
							}
							else
							{
								op = new OperandList();
							}
						}
						else
						{
							// With no operators waiting, the text before the separator is simply
							// parsed as an operand. Text that cannot be parsed throws.
							if (operators.Count == 0)
							{
								Token3 operand;
								if (FormulaParser.TryParseOperand(buffer.ToString(), workbook, out operand))
								{
									tokens.Add(operand);
								}
								else
								{
									throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("", 58182));
								}
								buffer.Remove(0, buffer.Length);
							}
							else
							{
								// Before the first operator is moved out, the pending buffer is
								// parsed, so the operand comes before the operators in postfix
								// order. If the top is already an open parenthesis, the buffer is
								// left for the operand step below.
								while (operators.Peek().RecordKind != Key.OpenParen)
								{
									if (buffer.Length > 0)
									{
										Token3 operand;
										if (FormulaParser.TryParseOperand(buffer.ToString(), workbook, out operand))
										{
											tokens.Add(operand);
										}
										else
										{
											throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("", 58182));
										}
										buffer.Remove(0, buffer.Length);
									}
									tokens.Add(operators.Pop());
								}
								// Worked count for a call F(A1,B1). At ',' the count goes from 0
								// to 1, and the parse of A1 while inFunction is true brings it to
								// 2. B1 adds nothing, so the closing ')' sees 2.
								if (argCounts.Count > 0)
								{
									byte count = argCounts.Pop();
									count += 1;
									argCounts.Push(count);
								}
								else if (inFunction)
								{
									throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ҕ᷒䎔㹒Թ䃔ޖࢦۖҵͲΖڶͲੋ", 61438));
								}
							}
						}
					}
					break;
				}
				if (buffer.Length > 0)
				{
					// Text right before '(' is a function name. FindOperatorIndex looks it up
					// among the built-in functions.
					if (op != null && op.RecordKind == Key.OpenParen)
					{
						string name = buffer.ToString();
						int index = FormulaParser.FindOperatorIndex(name);
						if (index > -1)
						{
							// When FirstCode equals SecondCode, the built-in function takes a
							// fixed number of arguments and gets a FunctionIndexToken. Otherwise
							// it gets a variable-argument RelativeReferenceToken, whose count is
							// filled in at ')'.
							if (BuiltInFunctions.Entries[index].FirstCode == BuiltInFunctions.Entries[index].SecondCode)
							{
								operators.Push(new FunctionIndexToken((ushort)index));
							}
							else
							{
								operators.Push(new RelativeReferenceToken((ushort)index));
							}
							argCounts.Push(0);
							inFunction = true;
						}
						else
						{
							// An unknown name is looked up first in the add-in table for the
							// workbook's AddInLocaleCode, then in PrimaryFunctions.
							bool isAddIn = false;
							if (FunctionRegistry.FunctionTablesByCode.ContainsKey(workbook.AddInLocaleCode))
							{
								isAddIn = ((SortedList)FunctionRegistry.FunctionTablesByCode[workbook.AddInLocaleCode]).ContainsKey(name);
							}
							if (!isAddIn)
							{
								isAddIn = FunctionRegistry.PrimaryFunctions.ContainsKey(name);
							}
							if (isAddIn)
							{
								// On first use, one add-in descriptor is registered in
								// FunctionNames and in ExternalSheets with both sheet values set
								// to 65534. Its ExternalSheets index is kept in AddInSheetIndex so
								// later add-in names can reuse it.
								if (workbook.AddInSheetIndex == -1)
								{
									Descriptor descriptor = new Descriptor(CellKind2.AddIn);
									descriptor.AddEntry(new TextRecord(name));
									workbook.FunctionNames.Add(descriptor);
									if (workbook.ExternalSheets == null)
									{
										workbook.ExternalSheets = new LookupTableRecord();
									}
									workbook.ExternalSheets.InsertEntry((ushort)(workbook.FunctionNames.Count - 1), 65534, 65534);
									workbook.AddInSheetIndex = workbook.ExternalSheets.EntryCount - 1;
									tokens.Add(new RangeRecord3((ushort)workbook.AddInSheetIndex, 1));
								}
								else
								{
									// Finds the name in the existing add-in descriptor by its
									// 1-based position, and adds it at the end if it is not there.
									// For example, with two entries and a new name, the position
									// becomes 3.
									Descriptor descriptor = workbook.FunctionNames[workbook.ExternalSheets.GetFirstValue((ushort)workbook.AddInSheetIndex)];
									int position = -1;
									for (int j = 0; j < descriptor.Entries.Count; j++)
									{
										if (descriptor.Entries[j].Text == name)
										{
											position = j + 1;
											break;
										}
									}
									if (position == -1)
									{
										descriptor.AddEntry(new TextRecord(buffer.ToString()));
										position = descriptor.Entries.Count;
									}
									tokens.Add(new RangeRecord3((ushort)workbook.AddInSheetIndex, (ushort)position));
								}
							}
							else
							{
								// A name that is not an add-in is stored as a workbook name
								// record, added if missing. The token carries that record's
								// 1-based index.
								int nameIndex = workbook.Formulas.IndexOfName(name);
								if (nameIndex == -1)
								{
									workbook.Formulas.Add(new BiffNameRecord(name, workbook));
									nameIndex = workbook.Formulas.Count - 1;
								}
								tokens.Add(new ShortRecord((ushort)(nameIndex + 1)));
							}
							// The name token was already put in the output ahead of its arguments,
							// so this call starts its count at 1. It uses function index 255.
							operators.Push(new RelativeReferenceToken(255));
							argCounts.Push(1);
							inFunction = true;
						}
					}
					else
					{
						// An operand that is not a function name. If it is the first item inside a
						// call, it counts as that call's first argument.
						Token3 operand;
						if (FormulaParser.TryParseOperand(buffer.ToString(), workbook, out operand))
						{
							tokens.Add(operand);
						}
						else
						{
							throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("", 58182));
						}
						if (inFunction && argCounts.Count > 0)
						{
							byte count = argCounts.Pop();
							count += 1;
							argCounts.Push(count);
							inFunction = false;
						}
					}
					buffer.Remove(0, buffer.Length);
				}
				if (op == null)
				{
					continue;
				}
				// The open parenthesis only goes on the stack. It is never written to the output
				// itself.
				if (op.RecordKind == Key.OpenParen)
				{
					operators.Push(op);
					if (!(operators.Peek() is ReferenceToken))
					{
						inGroup = true;
					}
					continue;
				}
				if (op.RecordKind != Key.CloseParen)
				{
					// Shunting-yard step. A binary operator on the stack is moved out when the new
					// operator's tagValue is less than or equal to its own, and a unary one only
					// when it is strictly greater. Equal binary precedence therefore groups from
					// left to right.
					while (operators.Count > 0 && ((operators.Peek() is BinaryOperatorToken && op.tagValue <= operators.Peek().tagValue) || (operators.Peek() is UnaryOperatorBase && op.tagValue < operators.Peek().tagValue)) && op.RecordKind != Key.OpenParen)
					{
						tokens.Add(operators.Pop());
					}
					operators.Push(op);
					continue;
				}
				// At ')', everything down to the matching '(' is moved to the output, and the '('
				// is thrown away.
				while (operators.Peek().RecordKind != Key.OpenParen)
				{
					tokens.Add(operators.Pop());
				}
				operators.Pop();
				// If no call token lies under the parenthesis, it was only for grouping, and an
				// EndRecord2 is written to keep the parentheses in the stream.
				if (operators.Count <= 0 || !(operators.Peek() is ReferenceToken))
				{
					tokens.Add(new EndRecord2());
					continue;
				}
				if (operators.Peek() is FunctionIndexToken)
				{
					FunctionIndexToken function = operators.Pop() as FunctionIndexToken;
					// A fixed-argument function must receive exactly FirstCode arguments, or
					// compilation throws. For a variable-argument call, the counted total is
					// stored in Column.
					if (BuiltInFunctions.Entries[function.Index].FirstCode == argCounts.Pop())
					{
						tokens.Add(function);
						inFunction = false;
					}
					else
					{
						throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("㛎爺㹷暺䃀ᎊ佮ႺӴӦ࠺֕׸ࠎࠐӴѶରՆᶙ", 63052));
					}
				}
				else
				{
					RelativeReferenceToken call = operators.Pop() as RelativeReferenceToken;
					call.Column = argCounts.Pop();
					tokens.Add(call);
				}
				// Records that the call is directly followed by a separator, so that separator
				// closes the argument without adding an OperandList.
				if (i < formula.Length - 1 && formula[i + 1] == separator)
				{
					afterCall = true;
				}
				continue;
			}
			if (i < formula.Length)
			{
				buffer.Append(formula[i]);
				char current = formula[i];
				// String literals in double quotes and quoted names in single quotes are copied
				// whole, including any delimiters inside them. Compilation throws if the closing
				// quote is missing.
				if (current != '"')
				{
					if (current == '\'')
					{
						do
						{
							i++;
							if (i >= formula.Length)
							{
								throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ҕ᷒䎔㹒Թ䃔ޖࢦۖҵͲΖڶͲੋ", 61438));
							}
							buffer.Append(formula[i]);
						}
						while (formula[i] != '\'');
					}
				}
				else
				{
					do
					{
						i++;
						if (i >= formula.Length)
						{
							throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ҕ᷒䎔㹒Թ䃔ޖࢦۖҵͲΖڶͲੋ", 61438));
						}
						buffer.Append(formula[i]);
					}
					while (formula[i] != '"');
				}
				// The first character of an operand inside a call counts the argument and clears
				// inFunction, so later characters and the operand parse do not count it again.
				if (inFunction && argCounts.Count > 0)
				{
					byte count = argCounts.Pop();
					count += 1;
					argCounts.Push(count);
					inFunction = false;
				}
			}
		}

		// A trailing operand that no delimiter ended is parsed here. Then the operators still on
		// the stack are written out in order from the top.
		if (buffer.Length > 0)
		{
			Token3 lastOperand;
			if (FormulaParser.TryParseOperand(buffer.ToString(), workbook, out lastOperand))
			{
				tokens.Add(lastOperand);
			}
			else
			{
				throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("", 58182));
			}
		}
		while (operators.Count > 0)
		{
			tokens.Add(operators.Pop());
		}
		// An area or array token that is last in the stream gets the V kind, and any earlier one
		// gets Area or ArrayA.
		for (int j = 0; j < tokens.Count; j++)
		{
			if (tokens[j] is AreaToken)
			{
				if (j == tokens.Count - 1)
				{
					tokens[j].Kind = Key.AreaV;
				}
				else
				{
					tokens[j].Kind = Key.Area;
				}
			}
			if (tokens[j] is ArrayConstantToken)
			{
				if (j == tokens.Count - 1)
				{
					tokens[j].Kind = Key.ArrayV;
				}
				else
				{
					tokens[j].Kind = Key.ArrayA;
				}
			}
		}
		for (int j = 0; j < tokens.Count; j++)
		{
			output.AddBuffer(tokens[j].ToBuffer());
		}
		// Layout of the result is [token length as ushort, in BitConverter byte order][token
		// bytes][array data]. The length covers only the token bytes, not the array data.
		byte[] array = new byte[2];
		BitConverter.GetBytes((ushort)output.Length).CopyTo(array, 0);
		output.InsertRange(0, array);
		output.AddBuffer(arrayData);
		return output.ToArray();
	}

	/// <summary>
	/// Compiles under a fixed culture by swapping it into workbook.Locale for the call, which
	/// changes the list separator CompileFormula uses, then puts back the previous locale.
	/// </summary>
	public static byte[] CompileFormulaInvariant(string formula, Workbook workbook)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		CultureInfo locale = workbook.Locale;
		workbook.Locale = new CultureInfo(ResourceStrings.DecodeString("㟩䬫呭", 62588));
		buffer.AddRange(FormulaParser.CompileFormula(formula, workbook));
		workbook.Locale = locale;
		return buffer.ToArray();
	}

	/// <summary>
	/// Walks the token stream of a copy, starting after the two-byte length prefix and stopping at
	/// prefix + 2. It moves by each parsed token's Length.
	/// </summary>
	public static byte[] ShiftRelativeRefsBytes(byte[] data, uint rowOffset, uint columnOffset)
	{
		// this function changes all references in a formula
		byte[] result = (byte[])data.Clone();
		ushort end = (ushort)(BitConverter.ToUInt16(data, 0) + 2);
		ushort position = 2;
		while (position < end)
		{
			Token3 token = Token3.ParseToken(result, position);
			switch (token.RecordKind)
			{
			case Key.RefN:
			case Key.RefNV:
			case Key.RefNA:
			{
				PlainRangeEntry cell = (PlainRangeEntry)token;
				// Relative parts get the offsets added, then wrap once: rows past 65535 lose 65536
				// and columns past 255 lose 256. For example, row 65534 plus 3 is 65537, which
				// becomes 1.
				if (cell.RowRelative)
				{
					cell.Row += rowOffset;
					if (cell.Row > 65535u)
					{
						cell.Row -= 65536u;
					}
				}
				if (cell.ColumnRelative)
				{
					cell.Column += columnOffset;
					if (cell.Column > 255u)
					{
						cell.Column -= 256u;
					}
				}
				// The token's leading byte in the copy is overwritten with a fixed value chosen by
				// its kind.
				switch (token.RecordKind)
				{
				case Key.RefN:
					result[position] = 36;
					break;
				case Key.RefNV:
					result[position] = 68;
					break;
				case Key.RefNA:
					result[position] = 100;
					break;
				}
				break;
			}
			case Key.AreaN:
			case Key.AreaNV:
			case Key.AreaNA:
			{
				ValueAreaToken area = (ValueAreaToken)token;
				if (area.RowFirstRelative)
				{
					area.RowFirst += rowOffset;
					if (area.RowFirst > 65535u)
					{
						area.RowFirst -= 65536u;
					}
				}
				if (area.ColumnFirstRelative)
				{
					area.ColumnFirst += columnOffset;
					if (area.ColumnFirst > 255u)
					{
						area.ColumnFirst -= 256u;
					}
				}
				if (area.RowLastRelative)
				{
					area.RowLast += rowOffset;
					if (area.RowLast > 65535u)
					{
						area.RowLast -= 65536u;
					}
				}
				if (area.ColumnLastRelative)
				{
					area.ColumnLast += columnOffset;
					if (area.ColumnLast > 255u)
					{
						area.ColumnLast -= 256u;
					}
				}
				switch (token.RecordKind)
				{
				case Key.AreaN:
					result[position] = 37;
					break;
				case Key.AreaNV:
					result[position] = 69;
					break;
				case Key.AreaNA:
					result[position] = 101;
					break;
				}
				break;
			}
			}
			position += token.Length;
		}
		return result;
	}

	/// <summary>
	/// Text version of the shift. It first removes spaces outside quotes and always uses ',' as the
	/// separator, whatever the locale. Error codes, array constants and string literals are skipped
	/// and never shifted.
	/// </summary>
	public static string ShiftFormulaRefs(string formula, uint rowOffset, uint columnOffset)
	{
		// this function changes all references in a formula
		string text = FormulaParser.RemoveUnquotedSpaces(formula);
		char separator = ',';
		char[] delimiters = new char[FormulaParser.FormulaDelimiters.Length + 1];
		FormulaParser.FormulaDelimiters.CopyTo(delimiters, 0);
		delimiters[FormulaParser.FormulaDelimiters.Length] = separator;
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < text.Length; i++)
		{
			// A leading '+' is skipped before the first character is read.
			if (i == 0 && (text[0] == '+' || text[0] == '+'))
			{
				i++;
			}
			switch (text[i])
			{
			case '#':
				if (stringBuilder.Length > 0 || i + 1 >= text.Length)
				{
					throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ה෌䎎㹐窒儔ښढ౨ٚоಬ", 57352));
				}
				// Unlike CompileFormula, an unknown error code throws once the last index has been
				// tried without a match.
				for (byte errorIndex = 0; errorIndex < ColorIndexCodes.DefaultIndex; errorIndex += 1)
				{
					string code = ColorIndexCodes.GetIconGlyph(errorIndex);
					if (i + code.Length <= text.Length && code == text.Substring(i, code.Length))
					{
						i += code.Length;
						break;
					}
					if (errorIndex == ColorIndexCodes.DefaultIndex - 1)
					{
						throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ה෌䎎㹐窒儔ښढ౨ٚоಬ", 57352));
					}
				}
				stringBuilder.Remove(0, stringBuilder.Length);
				break;
			case '{':
				if (stringBuilder.Length > 0 || i + 1 >= text.Length)
				{
					throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ה෌䎎㹐窒儔ښढ౨ٚоಬ", 57352));
				}
				i++;
				while (text[i] != '}')
				{
					i++;
					if (i >= text.Length)
					{
						throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ה෌䎎㹐窒儔ښढ౨ٚоಬ", 57352));
					}
				}
				i++;
				stringBuilder.Remove(0, stringBuilder.Length);
				break;
			case '"':
				if (stringBuilder.Length > 0 || i + 1 >= text.Length)
				{
					throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ה෌䎎㹐窒儔ښढ౨ٚоಬ", 57352));
				}
				i++;
				while (text[i] != '"')
				{
					i++;
					if (i >= text.Length)
					{
						throw new SpreadsheetFormulaException(ResourceStrings.DecodeString("ה෌䎎㹐窒儔ښढ౨ٚоಬ", 57352));
					}
				}
				i++;
				stringBuilder.Remove(0, stringBuilder.Length);
				break;
			}
			// An operand ends at a delimiter. If that delimiter is '(', the operand is a function
			// name and is left as it is. Otherwise ClassifyLiteral decides whether it is a cell,
			// an area or something else.
			if (i < text.Length && FormulaParser.ContainsChar(text[i], delimiters) && stringBuilder.Length > 0)
			{
				object value;
				FormulaParser.OperandKind kind;
				if (i < text.Length && text[i] == '(')
				{
					kind = FormulaParser.OperandKind.Function;
					value = null;
				}
				else
				{
					kind = FormulaParser.ClassifyLiteral(stringBuilder.ToString(), out value);
				}
				switch (kind)
				{
				case FormulaParser.OperandKind.Area:
				{
					if (!(value is AreaToken))
					{
						break;
					}
					AreaToken area = (AreaToken)value;
					if (area.RowFirstRelative)
					{
						area.RowFirst += rowOffset;
					}
					if (area.ColumnFirstRelative)
					{
						area.ColumnFirst += columnOffset;
					}
					if (area.RowLastRelative)
					{
						area.RowLast += rowOffset;
					}
					if (area.ColumnLastRelative)
					{
						area.ColumnLast += columnOffset;
					}
					// The operand's text, which ends at i, is swapped for the shifted reference's
					// text. i then moves by the length difference so it points at the same
					// delimiter again. For example, "A9" replaced by a three-character reference
					// moves i one place to the right.
					text = text.Remove(i - stringBuilder.ToString().Length, stringBuilder.ToString().Length);
					text = text.Insert(i - stringBuilder.ToString().Length, area.ToString());
					i += area.ToString().Length - stringBuilder.ToString().Length;
					break;
				}
				case FormulaParser.OperandKind.Cell:
				{
					if (!(value is RangeEntry))
					{
						break;
					}
					RangeEntry cell = (RangeEntry)value;
					if (cell.RowRelative)
					{
						cell.Row += rowOffset;
					}
					if (cell.ColumnRelative)
					{
						cell.Column += columnOffset;
					}
					text = text.Remove(i - stringBuilder.ToString().Length, stringBuilder.ToString().Length);
					text = text.Insert(i - stringBuilder.ToString().Length, cell.ToString());
					i += cell.ToString().Length - stringBuilder.ToString().Length;
					break;
				}
				}
				// Steps over the second character of "<>", "<=" or ">=" so the pair is handled as
				// one delimiter.
				if (i < text.Length - 1)
				{
					if (text[i] == '<' && (text[i + 1] == '>' || text[i + 1] == '='))
					{
						i++;
					}
					else if (text[i] == '>' && text[i + 1] == '=')
					{
						i++;
					}
				}
				stringBuilder.Remove(0, stringBuilder.Length);
			}
			else if (i < text.Length)
			{
				// Delimiters that arrive while no operand is being collected are dropped, so only
				// operand characters reach the builder.
				if (stringBuilder.Length != 0 || !FormulaParser.ContainsChar(text[i], delimiters))
				{
					stringBuilder.Append(text[i]);
				}
			}
		}
		// A reference at the very end of the text has no delimiter after it, so it is shifted and
		// replaced at the end here.
		if (stringBuilder.Length > 0)
		{
			string tail = stringBuilder.ToString();
			object value;
			switch (FormulaParser.ClassifyLiteral(tail, out value))
			{
			case FormulaParser.OperandKind.Area:
				if (!(value is AreaToken))
				{
					break;
				}
				AreaToken area = (AreaToken)value;
				if (area.RowFirstRelative)
				{
					area.RowFirst += rowOffset;
				}
				if (area.ColumnFirstRelative)
				{
					area.ColumnFirst += columnOffset;
				}
				if (area.RowLastRelative)
				{
					area.RowLast += rowOffset;
				}
				if (area.ColumnLastRelative)
				{
					area.ColumnLast += columnOffset;
				}
				text = text.Remove(text.Length - tail.Length, tail.Length);
				if (text.Length > 0)
				{
					text = text.Insert(text.Length, area.ToString());
				}
				else
				{
					text = text.Insert(0, area.ToString());
				}
				break;
			case FormulaParser.OperandKind.Cell:
				if (!(value is RangeEntry))
				{
					break;
				}
				RangeEntry cell = (RangeEntry)value;
				if (cell.RowRelative)
				{
					cell.Row += rowOffset;
				}
				if (cell.ColumnRelative)
				{
					cell.Column += columnOffset;
				}
				text = text.Remove(text.Length - tail.Length, tail.Length);
				if (text.Length > 0)
				{
					text = text.Insert(text.Length, cell.ToString());
					break;
				}
				text = text.Insert(0, cell.ToString());
				break;
			}
		}
		return text;
	}

	/// <summary>
	/// Shifts the relative parts of 2D and 3D cell and area tokens in a cloned list. The offsets
	/// are signed and the sums are cast to uint with no wrapping. For example, row 5 with a row
	/// offset of -2 becomes 3.
	/// </summary>
	public static CloneableList ShiftTokenRefs(CloneableList tokens, int rowOffset, int columnOffset)
	{
		// this function changes all relative references in a token list
		CloneableList result = tokens.Clone();
		for (int i = 0; i < result.Count; i++)
		{
			Token3 token = result[i];
			switch (token.RecordKind)
			{
			case Key.Ref:
			case Key.RefV:
			case Key.RefA:
			{
				RangeEntry cell = (RangeEntry)token;
				if (cell.RowRelative)
				{
					cell.Row = (uint)(cell.Row + rowOffset);
				}
				if (cell.ColumnRelative)
				{
					cell.Column = (uint)(cell.Column + columnOffset);
				}
				break;
			}
			case Key.Area:
			case Key.AreaV:
			case Key.AreaA:
			{
				AreaToken area = (AreaToken)token;
				if (area.RowFirstRelative)
				{
					area.RowFirst = (uint)(area.RowFirst + rowOffset);
				}
				if (area.ColumnFirstRelative)
				{
					area.ColumnFirst = (uint)(area.ColumnFirst + columnOffset);
				}
				if (area.RowLastRelative)
				{
					area.RowLast = (uint)(area.RowLast + rowOffset);
				}
				if (area.ColumnLastRelative)
				{
					area.ColumnLast = (uint)(area.ColumnLast + columnOffset);
				}
				break;
			}
			case Key.Ref3d:
			case Key.Ref3dV:
			case Key.Ref3dA:
			{
				MultiRangeEntry cell = (MultiRangeEntry)token;
				if (cell.RowRelative)
				{
					cell.Row = (uint)(cell.Row + rowOffset);
				}
				if (cell.ColumnRelative)
				{
					cell.Column = (uint)(cell.Column + columnOffset);
				}
				break;
			}
			case Key.Area3d:
			case Key.Area3dV:
			case Key.Area3dA:
			{
				AreaReferenceToken area = (AreaReferenceToken)token;
				if (area.RowFirstRelative)
				{
					area.RowFirst = (uint)(area.RowFirst + rowOffset);
				}
				if (area.ColumnFirstRelative)
				{
					area.ColumnFirst = (uint)(area.ColumnFirst + columnOffset);
				}
				if (area.RowLastRelative)
				{
					area.RowLast = (uint)(area.RowLast + rowOffset);
				}
				if (area.ColumnLastRelative)
				{
					area.ColumnLast = (uint)(area.ColumnLast + columnOffset);
				}
				break;
			}
			}
		}
		return result;
	}
}
