/*
 * Turns PDF content-stream bytes into operator objects, returning one operator for each call to
 * ReadOperation. Operand tokens such as numbers, literal strings, names, arrays and angle-bracket
 * objects are pushed onto a stack until a bare token appears. ParseOperator then matches that
 * token by its length and FNV-1a hash, checks the operator's flag in OperatorFlags, and calls a
 * Create method that pops and type-checks exactly the operands it needs. The stack is emptied
 * after every operator token, so leftover or rejected operands never reach the next operator.
 * Input is either one seekable Stream or a content object, which may be a stream or an array of
 * streams that OpenNextSource opens one after another. Inline images are read or skipped byte by
 * byte up to their end marker.
 */
using System.Collections.Generic;
using System.IO;

internal class ContentParser
{
	/// <summary>
	/// Holds one switch per operator kind. ParseOperator returns null for a recognised token whose
	/// switch is off, and ReadOperation then drops that token together with its operands.
	/// </summary>
	private struct OperatorFlags
	{
		public bool LineWidthEnabled, LineCapEnabled, LineJoinEnabled, MiterLimitEnabled, DashEnabled, NameOpEnabled, SingleNumberEnabled, StringEnabled, EmptyAEnabled, EmptyBEnabled;

		public bool SixNumberEnabled, TwoNumberEnabled, TwoNumberBEnabled, SixNumberBEnabled, FourNumberEnabled, FourNumberBEnabled, EmptyCEnabled, FourNumberCEnabled, EmptyDEnabled, EmptyEEnabled;

		public bool EmptyFEnabled, EmptyGEnabled, ReservedEnabled, EmptyHEnabled, EmptyJEnabled, EmptyKEnabled, EmptyLEnabled, EmptyMEnabled, EmptyNEnabled, EmptyOEnabled;

		public bool NoArgEnabled, SingleNumberBEnabled, SingleNumberCEnabled, SingleNumberDEnabled, SingleNumberEEnabled, NameNumberEnabled, IntEnabled, SingleNumberFEnabled, TwoNumberCEnabled, TwoNumberDEnabled;

		public bool SixNumberCEnabled, EmptyPEnabled, DictionaryEnabled, OperandArrayEnabled, DictionaryBEnabled, NumbersDictionaryEnabled, TwoNumberEEnabled, SixNumberDEnabled, NameBEnabled, NameCEnabled;

		public bool ArrayEnabled, ArrayNameEnabled, ArrayBEnabled, ArrayNameBEnabled, SingleNumberGEnabled, SingleNumberHEnabled, ThreeNumberAEnabled, ThreeNumberBEnabled, FourNumberDEnabled, FourNumberEEnabled;

		public bool NameDEnabled, InlineImageEnabled, NameEEnabled, NameFEnabled, NameObjectEnabled, NameGEnabled, NameObjectBEnabled, EmptyQEnabled, EmptyREnabled, EmptySEnabled;

		/// <summary>
		/// Starts with every switch off. Extended turns on only the subset in EnableTextOperators,
		/// and any other level, which here means Basic, turns on everything.
		/// </summary>
		public OperatorFlags(SupportLevel level)
		{
			// Assigning default first gives every field a definite value before the instance
			// methods below touch this, and it leaves every switch false.
			this = default(OperatorFlags);
			if (level == SupportLevel.Extended)
			{
				EnableTextOperators();
			}
			else
			{
				EnableAllOperators();
			}
		}

		/// <summary>
		/// Turns on 20 switches. Traced through ParseOperator, these are the text-object,
		/// text-positioning, text-state and text-showing operators, plus save and restore state,
		/// matrix concatenation and the XObject operator. Everything else stays off, including
		/// inline images, which are then skipped rather than read.
		/// </summary>
		private void EnableTextOperators()
		{
			SixNumberEnabled = true;
			EmptyAEnabled = true;
			EmptyBEnabled = true;
			EmptyOEnabled = true;
			NoArgEnabled = true;
			SixNumberCEnabled = true;
			NameNumberEnabled = true;
			TwoNumberCEnabled = true;
			SingleNumberEEnabled = true;
			EmptyPEnabled = true;
			TwoNumberDEnabled = true;
			DictionaryEnabled = true;
			OperandArrayEnabled = true;
			DictionaryBEnabled = true;
			NumbersDictionaryEnabled = true;
			SingleNumberBEnabled = true;
			SingleNumberCEnabled = true;
			SingleNumberDEnabled = true;
			SingleNumberFEnabled = true;
			NameEEnabled = true;
		}

		/// <summary>
		/// Turns on every switch, so each token that ParseOperator knows produces an operator
		/// object.
		/// </summary>
		private void EnableAllOperators()
		{
			LineWidthEnabled = true;
			LineCapEnabled = true;
			LineJoinEnabled = true;
			MiterLimitEnabled = true;
			DashEnabled = true;
			NameOpEnabled = true;
			SingleNumberEnabled = true;
			StringEnabled = true;
			EmptyAEnabled = true;
			EmptyBEnabled = true;
			SixNumberEnabled = true;
			TwoNumberEnabled = true;
			TwoNumberBEnabled = true;
			SixNumberBEnabled = true;
			FourNumberEnabled = true;
			FourNumberBEnabled = true;
			EmptyCEnabled = true;
			FourNumberCEnabled = true;
			EmptyDEnabled = true;
			EmptyEEnabled = true;
			EmptyFEnabled = true;
			EmptyGEnabled = true;
			ReservedEnabled = true;
			EmptyHEnabled = true;
			EmptyJEnabled = true;
			EmptyKEnabled = true;
			EmptyLEnabled = true;
			EmptyMEnabled = true;
			EmptyNEnabled = true;
			EmptyOEnabled = true;
			NoArgEnabled = true;
			SingleNumberBEnabled = true;
			SingleNumberCEnabled = true;
			SingleNumberDEnabled = true;
			SingleNumberEEnabled = true;
			NameNumberEnabled = true;
			IntEnabled = true;
			SingleNumberFEnabled = true;
			TwoNumberCEnabled = true;
			TwoNumberDEnabled = true;
			SixNumberCEnabled = true;
			EmptyPEnabled = true;
			DictionaryEnabled = true;
			OperandArrayEnabled = true;
			DictionaryBEnabled = true;
			NumbersDictionaryEnabled = true;
			TwoNumberEEnabled = true;
			SixNumberDEnabled = true;
			NameBEnabled = true;
			NameCEnabled = true;
			ArrayEnabled = true;
			ArrayNameEnabled = true;
			ArrayBEnabled = true;
			ArrayNameBEnabled = true;
			SingleNumberGEnabled = true;
			SingleNumberHEnabled = true;
			ThreeNumberAEnabled = true;
			ThreeNumberBEnabled = true;
			FourNumberDEnabled = true;
			FourNumberEEnabled = true;
			NameDEnabled = true;
			InlineImageEnabled = true;
			NameEEnabled = true;
			NameFEnabled = true;
			NameObjectEnabled = true;
			NameGEnabled = true;
			NameObjectBEnabled = true;
			EmptyQEnabled = true;
			EmptyREnabled = true;
			EmptySEnabled = true;
		}
	}

	/// <summary>
	/// Basic is the level both constructors use. It enables all operators, while Extended narrows
	/// them to the reduced set.
	/// </summary>
	internal enum SupportLevel
	{
		Basic,
		Extended
	}

	/// <summary>
	/// Operands seen since the last operator token, with the last written operand on top. For that
	/// reason each Create method pops the rightmost operand first.
	/// </summary>
	private Stack<PdfObject> operandStack;

	/// <summary>
	/// A single lexer serves every source. OpenNextSource points it at each new stream through
	/// ResetSource instead of creating a new lexer.
	/// </summary>
	private PdfLexer lexer;

	private OperatorFlags flags;

	/// <summary>
	/// The content object still to be opened, either a stream or an array of streams. It is null
	/// once nothing is left to open.
	/// </summary>
	private PdfObject pendingSource;

	/// <summary>
	/// Index of the next array element to look at when pendingSource is an array. It advances past
	/// elements that are not streams as well as past streams.
	/// </summary>
	private int arrayIndex;

	/// <summary>
	/// The lexer starts on the empty Stream.Null only so that it exists, and OpenNextSource
	/// immediately moves it to the first real stream. It must run after operandStack and lexer are
	/// assigned.
	/// </summary>
	internal ContentParser(PdfObject content)
	{
		flags = new OperatorFlags(SupportLevel.Basic);
		pendingSource = content;
		lexer = new PdfLexer(Stream.Null, null, null, 512);
		operandStack = new Stack<PdfObject>();
		OpenNextSource();
	}

	/// <summary>
	/// Rewinds the stream to its start, which needs a seekable stream. pendingSource stays null, so
	/// reaching the end of this stream ends parsing.
	/// </summary>
	internal ContentParser(Stream stream)
	{
		flags = new OperatorFlags(SupportLevel.Basic);
		stream.Position = 0L;
		lexer = new PdfLexer(stream, null, null, 512);
		operandStack = new Stack<PdfObject>();
	}

	/// <summary>
	/// Replaces every switch at once. It affects only tokens parsed after the call, and operands
	/// already on the stack are kept.
	/// </summary>
	internal void SetSupportLevel(SupportLevel level)
	{
		flags = new OperatorFlags(level);
	}

	/// <summary>
	/// Loops over tokens until it can return an operator, and returns null when every source is
	/// used up. Operand tokens only fill the stack. Any byte that cannot start an operand is handed
	/// to ParseOperator as the start of an operator token.
	/// </summary>
	internal IContentOperator ReadOperation()
	{
		do
		{
			// Whitespace is skipped first so that the switch below always looks at the first byte
			// of a token.
			if (PdfLexer.IsWhitespace(lexer.CurrentByte))
			{
				lexer.SkipWhitespace();
			}
			int current = lexer.CurrentByte;
			switch (current)
			{
			// -1 means the current source is exhausted. Parsing moves on to the next stream of an
			// array source, and the method returns null only when none remains.
			case -1:
				if (!OpenNextSource())
				{
					return null;
				}
				break;
			// 37 is the ASCII percent sign, and the comment it starts is skipped up to the end of
			// its line without touching the stack.
			case 37:
				lexer.SkipComment();
				break;
			case 40:
				PushString();
				break;
			// A sign, a decimal point or a digit starts a numeric operand, so an input such as -.5
			// or +3 is read as a number and not as an operator.
			case 43:
			case 45:
			case 46:
			case 48:
			case 49:
			case 50:
			case 51:
			case 52:
			case 53:
			case 54:
			case 55:
			case 56:
			case 57:
				PushNumber();
				break;
			case 47:
				PushName();
				break;
			case 60:
				PushAngleBracketObject();
				break;
			case 91:
				PushArray();
				break;
			// The stack is cleared even when ParseOperator returns null. For example, with 5 6 7
			// in front of an operator that takes one number, 7 is used and 5 and 6 are thrown
			// away. If the operands had the wrong type, all of them are discarded and the loop
			// goes on to the next token.
			default:
			{
				IContentOperator contentOperator = ParseOperator();
				operandStack.Clear();
				if (contentOperator != null)
				{
					return contentOperator;
				}
				break;
			}
			}
		}
		while (lexer.SourcePosition < lexer.SourceLength);
		// Reached when the lexer's position passes the source length without an operator being
		// built. The caller sees this the same way as the end of all input.
		return null;
	}

	/// <summary>
	/// Returns true once the lexer reads a newly decoded stream. For an array source it walks from
	/// arrayIndex, skipping elements that are not streams. For example, with [stream, number,
	/// stream] the first call opens element 0, the second skips element 1 and opens element 2, and
	/// the third finds the index equal to Count and returns false.
	/// </summary>
	private bool OpenNextSource()
	{
		while (pendingSource != null)
		{
			if (pendingSource is PdfStream pdfStream)
			{
				// Filters are applied before the content stream is taken, and the stream is
				// rewound so the lexer starts at its first byte.
				pdfStream.ApplyFilters();
				Stream stream = pdfStream.GetContentStream();
				stream.Position = 0L;
				lexer.ResetSource(stream);
				// Clearing pendingSource means the next time the source runs out this method
				// returns false, because a single stream has nothing after it.
				pendingSource = null;
				return true;
			}
			if (pendingSource is PdfArray array)
			{
				if (arrayIndex >= array.Count)
				{
					pendingSource = null;
					return false;
				}
				if (array[arrayIndex] is PdfStream pdfStream2)
				{
					pdfStream2.ApplyFilters();
					Stream stream2 = pdfStream2.GetContentStream();
					stream2.Position = 0L;
					lexer.ResetSource(stream2);
					arrayIndex++;
					return true;
				}
				// Elements that are not streams are stepped over by calling the method again with
				// the index already advanced.
				arrayIndex++;
				return OpenNextSource();
			}
			// Any other kind of object is dropped, which ends the loop and yields false.
			pendingSource = null;
		}
		return false;
	}

	private void PushNumber()
	{
		// The byte that triggered this call is passed to ReadNumber, so the number's first
		// character is not lost.
		operandStack.Push(lexer.ReadNumber(lexer.CurrentByte));
	}

	private void PushArray()
	{
		operandStack.Push(lexer.ReadArray(0, 0));
	}

	private void PushAngleBracketObject()
	{
		operandStack.Push(lexer.ReadAngleBracketObject(0, 0));
	}

	private void PushString()
	{
		// A null result is not pushed. The following operator then sees one operand fewer, fails
		// its count or type check, and returns null.
		PdfString text = lexer.ReadLiteralString(0, 0);
		if (text != null)
		{
			operandStack.Push(text);
		}
	}

	private void PushName()
	{
		operandStack.Push(lexer.ReadNameObject());
	}

	/// <summary>
	/// Like every Create method that takes operands, this one returns null when the stack holds too
	/// few operands or the popped operand has the wrong type. Partly popped operands are not
	/// restored, but ReadOperation clears the stack afterwards anyway.
	/// </summary>
	private IContentOperator CreateLineWidth()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new LineWidth((float)operand.GetValue());
	}

	private IContentOperator CreateLineCap()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		// The (int) cast truncates a fractional value, so 1.7 becomes 1. The enum conversion that
		// follows accepts any integer, including values that match no named member.
		return new LineCap2((LineCapStyle)(int)operand.GetValue());
	}

	private IContentOperator CreateLineJoin()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new LineJoin2((LineJoinStyle)(int)operand.GetValue());
	}

	private IContentOperator CreateMiterLimit()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new MiterLimit((float)operand.GetValue());
	}

	/// <summary>
	/// The phase is on top of the stack and is popped before the array. One non-numeric element
	/// rejects the whole operator, and an empty array gives a zero-length dash list.
	/// </summary>
	private IContentOperator CreateDashPattern()
	{
		if (operandStack.Count < 2)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber phase))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfArray array))
		{
			return null;
		}
		float[] dashes = new float[array.Count];
		for (int i = 0; i < dashes.Length; i++)
		{
			if (!(array[i] is PdfNumber item))
			{
				return null;
			}
			dashes[i] = (float)item.GetValue();
		}
		return new DashPattern2(new DashPattern(dashes, (float)phase.GetValue()));
	}

	private IContentOperator CreateRenderingIntent()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName name))
		{
			return null;
		}
		return new RenderingIntent(name.GetName());
	}

	private IContentOperator CreateFlatness()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new FlatnessTolerance((float)operand.GetValue());
	}

	private IContentOperator CreateGraphicsStateName()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName name))
		{
			return null;
		}
		return new GraphicsStateName(name.GetName());
	}

	/// <summary>
	/// Operators without operands ignore the stack. Anything pushed before them is cleared by
	/// ReadOperation.
	/// </summary>
	private IContentOperator CreateSaveState()
	{
		return new SaveState();
	}

	private IContentOperator CreateRestoreState()
	{
		return new RestoreState();
	}

	/// <summary>
	/// Pops six numbers in reverse and passes them back in written order. For 1 0 0 1 50 100,
	/// operand is 100 and operand6 is 1, so the constructor receives 1, 0, 0, 1, 50, 100.
	/// </summary>
	private IContentOperator CreateConcatMatrix()
	{
		if (operandStack.Count < 6)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand4))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand5))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand6))
		{
			return null;
		}
		return new ConcatMatrix((float)operand6.GetValue(), (float)operand5.GetValue(), (float)operand4.GetValue(), (float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	/// <summary>
	/// The y value is on top, so 10 20 gives operand 20 and operand2 10, and the object is built as
	/// x 10 and y 20.
	/// </summary>
	private IContentOperator CreateMoveTo()
	{
		if (operandStack.Count < 2)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		return new MoveTo((float)operand2.GetValue(), (float)operand.GetValue());
	}

	private IContentOperator CreateLineTo()
	{
		if (operandStack.Count < 2)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		return new LineTo((float)operand2.GetValue(), (float)operand.GetValue());
	}

	/// <summary>
	/// Same six-number reversal as CreateConcatMatrix, so the six coordinates reach the constructor
	/// in the order they were written.
	/// </summary>
	private IContentOperator CreateCurveTo()
	{
		if (operandStack.Count < 6)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand4))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand5))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand6))
		{
			return null;
		}
		return new CurveTo((float)operand6.GetValue(), (float)operand5.GetValue(), (float)operand4.GetValue(), (float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	/// <summary>
	/// Four numbers are popped last-first and passed in written order. Any non-number among them
	/// rejects the operator.
	/// </summary>
	private IContentOperator CreateCurveToV()
	{
		if (operandStack.Count < 4)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand4))
		{
			return null;
		}
		return new CurveToV((float)operand4.GetValue(), (float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	private IContentOperator CreateCurveToY()
	{
		if (operandStack.Count < 4)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand4))
		{
			return null;
		}
		return new CurveToY((float)operand4.GetValue(), (float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	private IContentOperator CreateClosePath()
	{
		return new ClosePath();
	}

	/// <summary>
	/// For 10 20 30 40 the constructor receives 10, 20, 30, 40 in that order, because operand4
	/// holds the first value written.
	/// </summary>
	private IContentOperator CreateRectangle()
	{
		if (operandStack.Count < 4)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand4))
		{
			return null;
		}
		return new Rectangle2((float)operand4.GetValue(), (float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	private IContentOperator CreateStroke()
	{
		return new Stroke2();
	}

	private IContentOperator CreateCloseStroke()
	{
		return new CloseStroke();
	}

	private IContentOperator CreateFill()
	{
		return new Fill();
	}

	private IContentOperator CreateFillEvenOdd()
	{
		return new FillEvenOdd();
	}

	private IContentOperator CreateFillStroke()
	{
		return new FillStroke();
	}

	private IContentOperator CreateFillStrokeEvenOdd()
	{
		return new FillStrokeEvenOdd();
	}

	private IContentOperator CreateCloseFillStroke()
	{
		return new CloseFillStroke();
	}

	private IContentOperator CreateClosePathFillStrokeEvenOdd()
	{
		return new ClosePathFillStrokeEvenOdd();
	}

	private IContentOperator CreateEndPath()
	{
		return new EndPath();
	}

	private IContentOperator CreateClipNonZero()
	{
		return new ClipNonZero();
	}

	private IContentOperator CreateClipEvenOdd()
	{
		return new ClipEvenOdd();
	}

	private IContentOperator CreateBeginText()
	{
		return new BeginText();
	}

	private IContentOperator CreateEndText()
	{
		return new EndText();
	}

	private IContentOperator CreateCharacterSpacing()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new SetCharacterSpacing((float)operand.GetValue());
	}

	private IContentOperator CreateWordSpacing()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new SetWordSpacing((float)operand.GetValue());
	}

	private IContentOperator CreateHorizontalScaling()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new SetHorizontalScaling((float)operand.GetValue());
	}

	private IContentOperator CreateTextLeading()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new SetTextLeading((float)operand.GetValue());
	}

	/// <summary>
	/// The size is on top and the font name below it. Reversing them, as in 12 /F1, fails the
	/// number check on the name and returns null.
	/// </summary>
	private IContentOperator CreateFontAndSize()
	{
		if (operandStack.Count < 2)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName name))
		{
			return null;
		}
		return new SetFontAndSize(name.GetName(), (float)operand.GetValue());
	}

	/// <summary>
	/// The (int) cast truncates, so a written value of 2.9 gives mode 2.
	/// </summary>
	private IContentOperator CreateTextRenderMode()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new SetTextRenderMode((int)operand.GetValue());
	}

	private IContentOperator CreateTextRise()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new SetTextRise((float)operand.GetValue());
	}

	private IContentOperator CreateMoveTextPosition()
	{
		if (operandStack.Count < 2)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		return new MoveTextPosition((float)operand2.GetValue(), (float)operand.GetValue());
	}

	private IContentOperator CreateMoveTextPositionAndSetLeading()
	{
		if (operandStack.Count < 2)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		return new MoveTextPositionAndSetLeading((float)operand2.GetValue(), (float)operand.GetValue());
	}

	/// <summary>
	/// Same six-number reversal as CreateConcatMatrix.
	/// </summary>
	private IContentOperator CreateTextMatrix()
	{
		if (operandStack.Count < 6)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand4))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand5))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand6))
		{
			return null;
		}
		return new SetTextMatrix((float)operand6.GetValue(), (float)operand5.GetValue(), (float)operand4.GetValue(), (float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	private IContentOperator CreateNextLine()
	{
		return new NextLine();
	}

	private IContentOperator CreateShowText()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfString text))
		{
			return null;
		}
		return new ShowTextObject(text);
	}

	/// <summary>
	/// Keeps the array's order. Numbers become boxed floats and strings stay string objects, so the
	/// consumer must check each item's type. Any other element type, such as a nested array,
	/// rejects the whole operator.
	/// </summary>
	private IContentOperator CreateShowTextArray()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfArray array))
		{
			return null;
		}
		object[] items = new object[array.Count];
		for (int i = 0; i < items.Length; i++)
		{
			PdfObject item = array[i];
			if (item is PdfNumber)
			{
				items[i] = (float)(item as PdfNumber).GetValue();
				continue;
			}
			if (item is PdfString)
			{
				items[i] = item;
				continue;
			}
			return null;
		}
		return new ShowTextArray(items);
	}

	private IContentOperator CreateNextLineShowText()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfString text))
		{
			return null;
		}
		return new NextLineShowTextObject(text);
	}

	/// <summary>
	/// The string is on top, followed by the second number, then the first. For 1 2 (x), operand2
	/// is 1 and operand is 2.
	/// </summary>
	private IContentOperator CreateSpacingNextLineShowText()
	{
		if (operandStack.Count < 3)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfString text))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		return new SetSpacingNextLineShowTextObject((float)operand2.GetValue(), (float)operand.GetValue(), text);
	}

	/// <summary>
	/// The second number written is on top, so operand2 holds the first value and is passed first.
	/// </summary>
	private IContentOperator CreateType3GlyphWidth()
	{
		if (operandStack.Count < 2)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		return new SetType3GlyphWidth((float)operand2.GetValue(), (float)operand.GetValue());
	}

	/// <summary>
	/// Same six-number reversal as CreateConcatMatrix.
	/// </summary>
	private IContentOperator CreateType3GlyphBounds()
	{
		if (operandStack.Count < 6)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand4))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand5))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand6))
		{
			return null;
		}
		return new SetType3GlyphBounds((float)operand6.GetValue(), (float)operand5.GetValue(), (float)operand4.GetValue(), (float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	private IContentOperator CreateStrokeColorSpace()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName name))
		{
			return null;
		}
		return new SetStrokeColorSpace(name.GetName());
	}

	private IContentOperator CreateFillColorSpace()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName name))
		{
			return null;
		}
		return new SetFillColorSpace(name.GetName());
	}

	/// <summary>
	/// Takes whatever is on the stack, from zero to four numbers, with no minimum, so an empty
	/// stack yields an empty array. The array is filled from its last slot backwards, so 0.1 0.2
	/// 0.3 is stored as [0.1, 0.2, 0.3]. Five or more operands return null.
	/// </summary>
	private IContentOperator CreateStrokeColor()
	{
		if (operandStack.Count > 4)
		{
			return null;
		}
		float[] array = new float[operandStack.Count];
		int num = array.Length - 1;
		while (num >= 0)
		{
			if (!(operandStack.Pop() is PdfNumber operand))
			{
				return null;
			}
			array[num] = (float)operand.GetValue();
			num--;
		}
		return new SetStrokeColor(array);
	}

	private IContentOperator CreateStrokeColorNamed()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (operandStack.Count > 5)
		{
			return null;
		}
		string name = null;
		// An optional name on top is taken off first. Otherwise the name is set to the empty
		// string rather than null, and all the operands are treated as numbers.
		PdfObject top = operandStack.Peek();
		if (top is PdfName pdfName)
		{
			name = pdfName.GetName();
			operandStack.Pop();
		}
		else
		{
			name = "";
		}
		// Sized after the optional pop. So 0.5 /P1 gives [0.5] with name P1, /P1 alone gives an
		// empty array, and with no name up to five numbers are accepted.
		float[] array = new float[operandStack.Count];
		for (int num = array.Length - 1; num >= 0; num--)
		{
			if (!(operandStack.Pop() is PdfNumber operand))
			{
				return null;
			}
			array[num] = (float)operand.GetValue();
		}
		return new SetStrokeColorNamed(array, name);
	}

	/// <summary>
	/// Follows the same rules as CreateStrokeColor: zero to four numbers, kept in written order.
	/// </summary>
	private IContentOperator CreateFillColor()
	{
		if (operandStack.Count > 4)
		{
			return null;
		}
		float[] array = new float[operandStack.Count];
		int num = array.Length - 1;
		while (num >= 0)
		{
			if (!(operandStack.Pop() is PdfNumber operand))
			{
				return null;
			}
			array[num] = (float)operand.GetValue();
			num--;
		}
		return new SetFillColor(array);
	}

	/// <summary>
	/// Follows the same rules as CreateStrokeColorNamed: an optional name on top, then numbers in
	/// written order.
	/// </summary>
	private IContentOperator CreateFillColorNamed()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (operandStack.Count > 5)
		{
			return null;
		}
		string name = null;
		PdfObject top = operandStack.Peek();
		if (top is PdfName pdfName)
		{
			name = pdfName.GetName();
			operandStack.Pop();
		}
		else
		{
			name = "";
		}
		float[] array = new float[operandStack.Count];
		for (int num = array.Length - 1; num >= 0; num--)
		{
			if (!(operandStack.Pop() is PdfNumber operand))
			{
				return null;
			}
			array[num] = (float)operand.GetValue();
		}
		return new SetFillColorNamed(array, name);
	}

	private IContentOperator CreateStrokeGray()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new SetStrokeGray((float)operand.GetValue());
	}

	private IContentOperator CreateFillGray()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		return new SetFillGray((float)operand.GetValue());
	}

	/// <summary>
	/// The three numbers are popped last-first, so for 1 0.5 0 the first argument is 1 and the last
	/// is 0.
	/// </summary>
	private IContentOperator CreateStrokeRgb()
	{
		if (operandStack.Count < 3)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		return new SetStrokeRgb((float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	private IContentOperator CreateFillRgb()
	{
		if (operandStack.Count < 3)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		return new SetFillRgb((float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	/// <summary>
	/// The four numbers are popped last-first and passed in written order, like CreateRectangle.
	/// </summary>
	private IContentOperator CreateStrokeCmyk()
	{
		if (operandStack.Count < 4)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand4))
		{
			return null;
		}
		return new CmykStrokeColor((float)operand4.GetValue(), (float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	private IContentOperator CreateFillCmyk()
	{
		if (operandStack.Count < 4)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand3))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfNumber operand4))
		{
			return null;
		}
		return new CmykFillColor((float)operand4.GetValue(), (float)operand3.GetValue(), (float)operand2.GetValue(), (float)operand.GetValue());
	}

	private IContentOperator CreateNamedPathOperator()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName name))
		{
			return null;
		}
		return new NamedPathOperator(name.GetName());
	}

	/// <summary>
	/// Reads the image's key and value pairs up to the data keyword, then copies the raw bytes up
	/// to the end marker into a MemoryStream. It returns null if a key is not a name, a value
	/// cannot be read, the keyword is malformed, or the source ends before the marker.
	/// </summary>
	private IContentOperator ReadInlineImage()
	{
		PdfDictionary2 parameters = new PdfDictionary2();
		while (true)
		{
			if (PdfLexer.IsWhitespace(lexer.CurrentByte))
			{
				lexer.SkipWhitespace();
			}
			// 73 is the ASCII letter I. Here it is taken as the start of the keyword that ends the
			// dictionary, since every key must start with a slash.
			if (lexer.CurrentByte == 73)
			{
				break;
			}
			if (lexer.CurrentByte != 47)
			{
				return null;
			}
			PdfName name = lexer.ReadNameObject();
			if (name == null)
			{
				return null;
			}
			PdfObject value = lexer.ReadCurrentObject();
			if (value == null)
			{
				return null;
			}
			parameters.Set(name.GetName(), value);
		}
		if (lexer.ReadRawByte() != 68)
		{
			return null;
		}
		lexer.ReadRawByte();
		MemoryStream memoryStream = new MemoryStream();
		int num;
		int num2;
		// Data in this encoding ends with its own ~> marker. It is scanned for that marker instead
		// of E and I, because those letters can appear inside the encoded text.
		if (UsesAscii85Filter(parameters))
		{
			num = lexer.ReadRawByte();
			num2 = lexer.ReadRawByte();
			if (num == -1 || num2 == -1)
			{
				return null;
			}
			// A two-byte window slides over the data. For ab~>, a and b are written, the window
			// reaches ~ and >, and the loop stops. The two writes after the loop then add ~ and >,
			// so the stored data keeps its terminator.
			while (num != 126 || num2 != 62)
			{
				memoryStream.WriteByte((byte)num);
				num = num2;
				num2 = lexer.ReadRawByte();
				if (num2 == -1)
				{
					return null;
				}
			}
			memoryStream.WriteByte((byte)num);
			memoryStream.WriteByte((byte)num2);
			// After the marker the next token must be EI. Otherwise the image is rejected,
			// although its bytes have already been consumed.
			lexer.ReadToken();
			if (!lexer.BufferEquals("EI"))
			{
				return null;
			}
		}
		else
		{
			num = lexer.ReadRawByte();
			num2 = lexer.ReadRawByte();
			int num3 = lexer.ReadRawByte();
			// Only the first two bytes must exist. A -1 in the third is accepted as EI sitting at
			// the very end of the source.
			if (num == -1 || num2 == -1)
			{
				return null;
			}
			while (num != 69 || num2 != 73 || (!PdfLexer.IsWhitespace(num3) && num3 != -1))
			{
				memoryStream.WriteByte((byte)num);
				num = num2;
				num2 = num3;
				num3 = lexer.ReadRawByte();
				// The -1 check runs after the shift, so running out of input before the marker
				// returns null instead of writing a -1 byte.
				if (num2 == -1)
				{
					return null;
				}
			}
		}
		// Loads the byte after the end marker as the current byte, so ReadOperation resumes right
		// after the image.
		lexer.CurrentByte = lexer.ReadRawByte();
		return new InlineImage(parameters, memoryStream);
	}

	private IContentOperator CreateXObject()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName name))
		{
			return null;
		}
		return new XObjectOperator(name.GetName());
	}

	private IContentOperator CreateMarkedPoint()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName name))
		{
			return null;
		}
		return new MarkedPointOperator(name.GetName());
	}

	private IContentOperator CreateMarkedPointWithProperties()
	{
		if (operandStack.Count < 2)
		{
			return null;
		}
		// The properties operand may be a name or an inline dictionary. It is checked before the
		// tag name beneath it is popped.
		PdfObject properties = operandStack.Pop();
		if (!(properties is PdfName) && !(properties is PdfDictionary2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName tag))
		{
			return null;
		}
		return new MarkedPointWithPropertiesOperator(tag.GetName(), properties);
	}

	private IContentOperator CreateBeginMarkedContent()
	{
		if (operandStack.Count < 1)
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName name))
		{
			return null;
		}
		return new BeginMarkedContentOperator(name.GetName());
	}

	private IContentOperator CreateBeginMarkedContentWithProperties()
	{
		if (operandStack.Count < 2)
		{
			return null;
		}
		PdfObject properties = operandStack.Pop();
		if (!(properties is PdfName) && !(properties is PdfDictionary2))
		{
			return null;
		}
		if (!(operandStack.Pop() is PdfName tag))
		{
			return null;
		}
		return new BeginMarkedContentWithPropertiesOperator(tag.GetName(), properties);
	}

	private IContentOperator CreateEndMarkedContent()
	{
		return new EndMarkedContentOperator();
	}

	private IContentOperator CreateBeginCompatibility()
	{
		return new BeginCompatibilityOperator();
	}

	private IContentOperator CreateEndCompatibility()
	{
		return new EndCompatibilityOperator();
	}

	/// <summary>
	/// Reads the token that starts at the current byte and picks a branch by its length, then by
	/// its FNV-1a hash. Each case also compares the full text, so a hash collision cannot pick the
	/// wrong operator. Unknown tokens, tokens longer than three characters, and known tokens whose
	/// switch is off all return null.
	/// </summary>
	private IContentOperator ParseOperator()
	{
		lexer.ReadTokenFromCurrent();
		string text = lexer.BufferAsAscii();
		switch (text.Length)
		{
		case 1:
			switch (Fnv1aHasher.ComputeHash(text))
			{
			case 571247302u:
				if (text == ResourceStrings.DecodeString("", 62050) && flags.DictionaryBEnabled)
				{
					return CreateNextLineShowText();
				}
				return null;
			case 655135397u:
				if (text == ResourceStrings.DecodeString("", 62089) && flags.NumbersDictionaryEnabled)
				{
					return CreateSpacingNextLineShowText();
				}
				return null;
			case 3255563174u:
				if (text == ResourceStrings.DecodeString("", 62025) && flags.SingleNumberGEnabled)
				{
					return CreateStrokeGray();
				}
				return null;
			case 3272340793u:
				// This token and the one checked further down both build the same Fill object and
				// share the EmptyFEnabled switch.
				if (text == ResourceStrings.DecodeString("", 63370) && flags.EmptyFEnabled)
				{
					return CreateFill();
				}
				return null;
			case 3339451269u:
				// The only token here compared with a plain literal; all the others are compared
				// with strings decoded through ResourceStrings.
				if (text == "B" && flags.ReservedEnabled)
				{
					return CreateFillStroke();
				}
				return null;
			case 3356228888u:
				if (text == ResourceStrings.DecodeString("", 60154) && flags.MiterLimitEnabled)
				{
					return CreateMiterLimit();
				}
				return null;
			case 3456894602u:
				if (text == ResourceStrings.DecodeString("", 61941) && flags.FourNumberDEnabled)
				{
					return CreateStrokeCmyk();
				}
				return null;
			case 3473672221u:
				if (text == ResourceStrings.DecodeString("", 58276) && flags.LineCapEnabled)
				{
					return CreateLineCap();
				}
				return null;
			case 3524005078u:
				if (text == ResourceStrings.DecodeString("", 61100) && flags.EmptyMEnabled)
				{
					return CreateClipNonZero();
				}
				return null;
			case 3557560316u:
				if (text == ResourceStrings.DecodeString("", 59233) && flags.EmptyBEnabled)
				{
					return CreateRestoreState();
				}
				return null;
			case 3591115554u:
				if (text == ResourceStrings.DecodeString("", 57675) && flags.EmptyDEnabled)
				{
					return CreateStroke();
				}
				return null;
			case 3775669363u:
				if (text == ResourceStrings.DecodeString("", 61906) && flags.DashEnabled)
				{
					return CreateDashPattern();
				}
				return null;
			case 3792446982u:
				if (text == ResourceStrings.DecodeString("", 59675) && flags.SingleNumberHEnabled)
				{
					return CreateFillGray();
				}
				return null;
			case 3809224601u:
				if (text == ResourceStrings.DecodeString("", 62721) && flags.EmptyFEnabled)
				{
					return CreateFill();
				}
				return null;
			case 3859557458u:
				if (text == ResourceStrings.DecodeString("", 61426) && flags.SixNumberBEnabled)
				{
					return CreateCurveTo();
				}
				return null;
			case 3876335077u:
				if (text == ResourceStrings.DecodeString("", 59161) && flags.EmptyJEnabled)
				{
					return CreateCloseFillStroke();
				}
				return null;
			case 3893112696u:
				if (text == ResourceStrings.DecodeString("", 58286) && flags.TwoNumberEnabled)
				{
					return CreateMoveTo();
				}
				return null;
			case 3909890315u:
				if (text == ResourceStrings.DecodeString("", 62087) && flags.TwoNumberBEnabled)
				{
					return CreateLineTo();
				}
				return null;
			case 3943445553u:
				if (text == ResourceStrings.DecodeString("", 63493) && flags.EmptyLEnabled)
				{
					return CreateEndPath();
				}
				return null;
			case 3960223172u:
				if (text == ResourceStrings.DecodeString("", 62290) && flags.SingleNumberEnabled)
				{
					return CreateFlatness();
				}
				return null;
			case 3977000791u:
				if (text == ResourceStrings.DecodeString("", 57940) && flags.EmptyCEnabled)
				{
					return CreateClosePath();
				}
				return null;
			case 3993778410u:
				if (text == ResourceStrings.DecodeString("", 57872) && flags.FourNumberEEnabled)
				{
					return CreateFillCmyk();
				}
				return null;
			case 4010556029u:
				if (text == ResourceStrings.DecodeString("", 57948) && flags.LineJoinEnabled)
				{
					return CreateLineJoin();
				}
				return null;
			case 4060888886u:
				if (text == ResourceStrings.DecodeString("", 60852) && flags.LineWidthEnabled)
				{
					return CreateLineWidth();
				}
				return null;
			case 4077666505u:
				if (text == ResourceStrings.DecodeString("", 58500) && flags.FourNumberEnabled)
				{
					return CreateCurveToV();
				}
				return null;
			case 4094444124u:
				if (text == ResourceStrings.DecodeString("", 63479) && flags.EmptyAEnabled)
				{
					return CreateSaveState();
				}
				return null;
			case 4127999362u:
				if (text == ResourceStrings.DecodeString("", 60565) && flags.EmptyEEnabled)
				{
					return CreateCloseStroke();
				}
				return null;
			case 4228665076u:
				if (text == ResourceStrings.DecodeString("", 61327) && flags.FourNumberBEnabled)
				{
					return CreateCurveToY();
				}
				return null;
			}
			return null;
		case 2:
			switch (Fnv1aHasher.ComputeHash(text))
			{
			case 115160189u:
				if (text == ResourceStrings.DecodeString("", 62659) && flags.EmptyHEnabled)
				{
					return CreateFillStrokeEvenOdd();
				}
				return null;
			case 485841925u:
				if (text == ResourceStrings.DecodeString("", 57484) && flags.TwoNumberDEnabled)
				{
					return CreateMoveTextPositionAndSetLeading();
				}
				return null;
			case 519397163u:
				if (text == ResourceStrings.DecodeString("", 62742) && flags.OperandArrayEnabled)
				{
					return CreateShowTextArray();
				}
				return null;
			case 522354377u:
				if (text == ResourceStrings.DecodeString("", 59978) && flags.EmptyGEnabled)
				{
					return CreateFillEvenOdd();
				}
				return null;
			// The inline-image token is consumed even when its switch is off. SkipInlineImage
			// moves the lexer past the binary data, so those bytes are not parsed as operands or
			// operators.
			case 601711140u:
				if (text == ResourceStrings.DecodeString("", 59986))
				{
					if (flags.InlineImageEnabled)
					{
						return ReadInlineImage();
					}
					SkipInlineImage();
				}
				return null;
			case 620062877u:
				if (text == ResourceStrings.DecodeString("", 61525) && flags.SingleNumberEEnabled)
				{
					return CreateTextLeading();
				}
				return null;
			case 650911164u:
				if (text == ResourceStrings.DecodeString("", 62854) && flags.NoArgEnabled)
				{
					return CreateEndText();
				}
				return null;
			case 684613497u:
				if (text == ResourceStrings.DecodeString("", 63565) && flags.NameObjectEnabled)
				{
					return CreateMarkedPointWithProperties();
				}
				return null;
			case 685599235u:
				if (text == ResourceStrings.DecodeString("", 62791) && flags.EmptyOEnabled)
				{
					return CreateBeginText();
				}
				return null;
			case 718021640u:
				if (text == ResourceStrings.DecodeString("", 60162) && flags.EmptySEnabled)
				{
					return CreateEndCompatibility();
				}
				return null;
			case 853522520u:
				if (text == ResourceStrings.DecodeString("", 59484) && flags.NameFEnabled)
				{
					return CreateMarkedPoint();
				}
				return null;
			case 886930663u:
				if (text == ResourceStrings.DecodeString("", 60604) && flags.EmptyREnabled)
				{
					return CreateBeginCompatibility();
				}
				return null;
			case 905282400u:
				if (text == ResourceStrings.DecodeString("", 61452) && flags.SingleNumberBEnabled)
				{
					return CreateCharacterSpacing();
				}
				return null;
			case 911343923u:
				if (text == ResourceStrings.DecodeString("", 61536) && flags.ArrayBEnabled)
				{
					return CreateFillColor();
				}
				return null;
			case 989170495u:
				if (text == ResourceStrings.DecodeString("", 60365) && flags.NameNumberEnabled)
				{
					return CreateFontAndSize();
				}
				return null;
			case 1022725733u:
				if (text == ResourceStrings.DecodeString("", 61916) && flags.TwoNumberCEnabled)
				{
					return CreateMoveTextPosition();
				}
				return null;
			case 1056280971u:
				if (text == ResourceStrings.DecodeString("", 62820) && flags.DictionaryEnabled)
				{
					return CreateShowText();
				}
				return null;
			case 1062342494u:
				if (text == ResourceStrings.DecodeString("", 57348) && flags.NameDEnabled)
				{
					return CreateNamedPathOperator();
				}
				return null;
			case 1140169066u:
				if (text == ResourceStrings.DecodeString("", 59157) && flags.SixNumberCEnabled)
				{
					return CreateTextMatrix();
				}
				return null;
			case 1173724304u:
				if (text == ResourceStrings.DecodeString("", 59328) && flags.SingleNumberFEnabled)
				{
					return CreateTextRise();
				}
				return null;
			case 1177122803u:
				if (text == ResourceStrings.DecodeString("", 61222) && flags.NameCEnabled)
				{
					return CreateFillColorSpace();
				}
				return null;
			case 1190501923u:
				if (text == ResourceStrings.DecodeString("", 58561) && flags.IntEnabled)
				{
					return CreateTextRenderMode();
				}
				return null;
			case 1240834780u:
				if (text == ResourceStrings.DecodeString("", 60486) && flags.SingleNumberCEnabled)
				{
					return CreateWordSpacing();
				}
				return null;
			case 1310755375u:
				if (text == ResourceStrings.DecodeString("", 59639) && flags.StringEnabled)
				{
					return CreateGraphicsStateName();
				}
				return null;
			case 1324722875u:
				if (text == ResourceStrings.DecodeString("", 62701) && flags.SingleNumberDEnabled)
				{
					return CreateHorizontalScaling();
				}
				return null;
			case 1443004851u:
				if (text == ResourceStrings.DecodeString("", 62390) && flags.ArrayEnabled)
				{
					return CreateStrokeColor();
				}
				return null;
			case 1481930064u:
				if (text == ResourceStrings.DecodeString("", 63597) && flags.FourNumberCEnabled)
				{
					return CreateRectangle();
				}
				return null;
			case 1515485302u:
				if (text == ResourceStrings.DecodeString("", 61659) && flags.ThreeNumberBEnabled)
				{
					return CreateFillRgb();
				}
				return null;
			case 1640937780u:
				if (text == ResourceStrings.DecodeString("", 62223) && flags.NameEEnabled)
				{
					return CreateXObject();
				}
				return null;
			case 1680451373u:
				if (text == ResourceStrings.DecodeString("", 57834) && flags.SixNumberEnabled)
				{
					return CreateConcatMatrix();
				}
				return null;
			case 1683261492u:
				if (text == ResourceStrings.DecodeString("", 62693) && flags.NameOpEnabled)
				{
					return CreateRenderingIntent();
				}
				return null;
			case 1708783731u:
				if (text == ResourceStrings.DecodeString("", 63009) && flags.NameBEnabled)
				{
					return CreateStrokeColorSpace();
				}
				return null;
			case 2047146230u:
				if (text == ResourceStrings.DecodeString("", 60598) && flags.ThreeNumberAEnabled)
				{
					return CreateStrokeRgb();
				}
				return null;
			case 2130048587u:
				if (text == ResourceStrings.DecodeString("", 61926) && flags.EmptyPEnabled)
				{
					return CreateNextLine();
				}
				return null;
			case 2267815133u:
				if (text == ResourceStrings.DecodeString("", 63019) && flags.EmptyKEnabled)
				{
					return CreateClosePathFillStrokeEvenOdd();
				}
				return null;
			case 2283607014u:
				if (text == ResourceStrings.DecodeString("", 59144) && flags.SixNumberDEnabled)
				{
					return CreateType3GlyphBounds();
				}
				return null;
			case 2300384633u:
				if (text == ResourceStrings.DecodeString("", 63076) && flags.TwoNumberEEnabled)
				{
					return CreateType3GlyphWidth();
				}
				return null;
			case 2767745204u:
				if (text == ResourceStrings.DecodeString("", 61154) && flags.EmptyNEnabled)
				{
					return CreateClipEvenOdd();
				}
				return null;
			}
			return null;
		// Three-character tokens are few, so they are compared directly without hashing.
		case 3:
			if (text == ResourceStrings.DecodeString("", 63480))
			{
				if (flags.ArrayNameEnabled)
				{
					return CreateStrokeColorNamed();
				}
				return null;
			}
			if (text == ResourceStrings.DecodeString("", 58043))
			{
				if (flags.ArrayNameBEnabled)
				{
					return CreateFillColorNamed();
				}
				return null;
			}
			if (text == ResourceStrings.DecodeString("", 61153))
			{
				if (flags.NameGEnabled)
				{
					return CreateBeginMarkedContent();
				}
				return null;
			}
			if (text == ResourceStrings.DecodeString("", 59973))
			{
				if (flags.NameObjectBEnabled)
				{
					return CreateBeginMarkedContentWithProperties();
				}
				return null;
			}
			if (text == ResourceStrings.DecodeString("", 62221))
			{
				if (flags.EmptyQEnabled)
				{
					return CreateEndMarkedContent();
				}
				return null;
			}
			return null;
		default:
			return null;
		}
	}

	/// <summary>
	/// Looks up the filter entry in the image parameters and compares it with one decoded filter
	/// name. For an array of filters only the first entry is checked, because it is the first
	/// decoding step and so fixes how the raw bytes are encoded.
	/// </summary>
	private bool UsesAscii85Filter(PdfDictionary2 parameters)
	{
		PdfObject filter = parameters[ResourceStrings.DecodeString("", 59234)];
		if (filter == null)
		{
			return false;
		}
		if (filter is PdfName name)
		{
			return name.GetName() == ResourceStrings.DecodeString("", 62944);
		}
		if (!(filter is PdfArray array))
		{
			return false;
		}
		// Assumes the array has at least one element when it indexes element 0.
		if (array[0] is PdfName first && first.GetName() == ResourceStrings.DecodeString("", 62944))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs the same dictionary read and end-marker scan as ReadInlineImage but stores nothing. On
	/// malformed input it simply returns, leaving the lexer wherever the scan stopped.
	/// </summary>
	private void SkipInlineImage()
	{
		PdfDictionary2 parameters = new PdfDictionary2();
		while (true)
		{
			if (PdfLexer.IsWhitespace(lexer.CurrentByte))
			{
				lexer.SkipWhitespace();
			}
			if (lexer.CurrentByte == 73)
			{
				break;
			}
			if (lexer.CurrentByte != 47)
			{
				return;
			}
			PdfName name = lexer.ReadNameObject();
			if (name == null)
			{
				return;
			}
			PdfObject value = lexer.ReadCurrentObject();
			if (value == null)
			{
				return;
			}
			parameters.Set(name.GetName(), value);
		}
		if (lexer.ReadRawByte() != 68)
		{
			return;
		}
		lexer.ReadRawByte();
		if (UsesAscii85Filter(parameters))
		{
			int num = lexer.ReadRawByte();
			int num2 = lexer.ReadRawByte();
			if (num == -1 || num2 == -1)
			{
				return;
			}
			// The same two-byte window as ReadInlineImage, stopping once the window holds ~
			// followed by >.
			while (num != 126 || num2 != 62)
			{
				num = num2;
				num2 = lexer.ReadRawByte();
				if (num2 == -1)
				{
					return;
				}
			}
			lexer.ReadToken();
			if (!lexer.BufferEquals(ResourceStrings.DecodeString("", 62254)))
			{
				return;
			}
		}
		else
		{
			int num = lexer.ReadRawByte();
			int num2 = lexer.ReadRawByte();
			int num3 = lexer.ReadRawByte();
			if (num == -1 || num2 == -1)
			{
				return;
			}
			while (num != 69 || num2 != 73 || (!PdfLexer.IsWhitespace(num3) && num3 != -1))
			{
				num = num2;
				num2 = num3;
				num3 = lexer.ReadRawByte();
				if (num2 == -1)
				{
					return;
				}
			}
		}
		// As in ReadInlineImage, the byte after the marker becomes the current byte, so token
		// parsing continues after the skipped image.
		lexer.CurrentByte = lexer.ReadRawByte();
	}
}
