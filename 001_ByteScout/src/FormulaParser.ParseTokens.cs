internal partial class FormulaParser
{
    /// <summary>
    /// Turns an infix formula into a token list in postfix order, scanning one character at a time.
    /// Operand text builds up in buffer until a delimiter arrives. It is then parsed into a token,
    /// and operators wait on operatorStack until precedence or a closing bracket releases them.
    /// Function calls keep a running argument count on argumentCounts. The workbook can be changed
    /// along the way: add-in names, external sheet entries and defined names are added when a
    /// called name is not built in. Unterminated constructs, operands that fail to parse and wrong
    /// argument counts throw SpreadsheetFormulaException.
    /// </summary>
    public static CloneableList ParseTokens(string formula, Workbook workbook)
    {
        // Only the first character of the locale's list separator is used, so the argument
        // separator follows the workbook's culture rather than being fixed.
        char listSeparator = workbook.Locale.TextInfo.ListSeparator[0];
        // The delimiter set is DelimiterChars with the list separator appended as its last
        // element, so the ContainsChar test in the scan loop also stops operand text at the
        // separator.
        char[] delimiters = new char[FormulaParser.DelimiterChars.Length + 1];

        FormulaParser.DelimiterChars.CopyTo(delimiters, 0);
        delimiters[FormulaParser.DelimiterChars.Length] = listSeparator;

        bool pendingUnion = false;
        // Set when a function call closes and the next character is a separator; it sends that
        // separator down the argument path instead of producing an OperandList.
        bool afterFunction = false;
        // Set whenever a kind-240 operator other than a ReferenceToken is pushed; like
        // afterFunction, it makes the next empty-buffer separator count as an argument.
        bool inGroup = false;
        // True at the start and after every non-space delimiter, false after any ordinary
        // character; the + and - cases read it to choose between a binary and a unary operator.
        bool expectOperand = true;
        FrameStack operatorStack = new FrameStack();
        CloneableList tokens = new CloneableList();
        new ByteBuffer2();
        new ByteBuffer2();
        // Holds one count per open function call, innermost on top. A call starts at 0 for
        // built-ins or 1 for other names, and rises by one for the first character of its first
        // argument and for each separator.
        ByteStack argumentCounts = new ByteStack();
        // True from the moment a call is opened until its first argument is counted, so only the
        // first operand of a call bumps the count; later arguments are counted by separators.
        bool argumentPending = false;
        System.Text.StringBuilder buffer = new System.Text.StringBuilder();
        int pos;
        char current;
        byte countAfterArray, glyphIndex;
        string glyph, candidate;
        SizedRecord op;
        char nextChar;
        byte countAfterSeparator;
        Token3 argumentToken, pendingToken;
        byte countAfterGroup;
        int tableIndex;
        string tableName;
        int index, depth, length, offset;
        string digits;
        ushort sheetNumber;
        string functionName;
        int functionIndex;
        bool isAddIn;
        Descriptor descriptor, addInDescriptor;
        int nameIndex, entryIndex, formulaIndex;
        Token3 operandToken;
        byte countAfterOperand;
        FunctionIndexToken functionToken;
        RelativeReferenceToken variableToken;
        byte countAfterText;
        Token3 lastToken;
        // Index for the final pass that rewrites the Kind of area and array tokens once the whole
        // list is known.
        int tokenIndex = 0;

        // pos is also moved inside the body by array constants, glyphs, quoted text, two-character
        // comparisons and bracket groups, so each iteration may consume several characters.
        for (pos = 0; pos < formula.Length; pos++)
        {
            current = formula[pos];

            if (current != '#')
            {
                // An array constant is legal only at the start of an operand and must have at
                // least one character after the opening brace.
                if (current == '{')
                {
                    if (buffer.Length > 0 || pos + 1 >= formula.Length)
                    {
                        throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 62161));
                    }

                    // Steps past the brace, then copies everything up to the matching closing
                    // brace into buffer; reaching the end first throws. For {1,2} the buffer ends
                    // up as 1,2.
                    pos++;

                    while (formula[pos] != '}')
                    {
                        buffer.Append(formula[pos]);
                        pos++;

                        if (pos >= formula.Length)
                        {
                            throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 62161));
                        }
                    }

                    // Leaves pos on the character after the closing brace, which the delimiter or
                    // ordinary-character code below handles in this same iteration.
                    pos++;
                    tokens.Add(new ArrayConstantToken(FormulaParser.ParseArrayConstant(buffer.ToString(), workbook)));

                    // An array constant that opens a call's argument list counts as that call's
                    // first argument.
                    if (argumentPending && argumentCounts.Count > 0)
                    {
                        countAfterArray = argumentCounts.Pop();
                        countAfterArray++;
                        argumentCounts.Push(countAfterArray);
                        argumentPending = false;
                    }

                    // Clears the array text so it is not parsed again as an ordinary operand.
                    buffer.Remove(0, buffer.Length);
                }
            }
            else
            {
                // A lone trailing # is rejected, because every glyph test below needs at least one
                // more character.
                if (pos + 1 >= formula.Length)
                {
                    throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 62161));
                }

                // Tries each glyph code from 0 up to DefaultIndex and takes the first whose text
                // matches at pos. The whole glyph goes into buffer and pos moves past it. If none
                // matches, pos stays on the # and it is handled as an ordinary character below.
                for (glyphIndex = 0; glyphIndex < ColorIndexCodes.DefaultIndex; glyphIndex++)
                {
                    glyph = ColorIndexCodes.GetIconGlyph(glyphIndex);

                    if (pos + glyph.Length <= formula.Length)
                    {
                        candidate = formula.Substring(pos, glyph.Length);

                        if (candidate == glyph)
                        {
                            if (candidate == ResourceStrings.DecodeString("", 60133))
                            {
                                // One particular glyph, when followed by a given text of glyph
                                // length plus one, is replaced by a different text. Both pieces
                                // are skipped, which is 2 * glyph.Length + 1 characters.
                                if (formula.Length > pos + 2 * glyph.Length && formula.Substring(pos + glyph.Length, glyph.Length + 1) == ResourceStrings.DecodeString("", 63394))
                                {
                                    buffer.Append(ResourceStrings.DecodeString("", 62034));
                                    pos += 2 * glyph.Length + 1;
                                    break;
                                }

                                buffer.Append(glyph);
                                pos += glyph.Length;
                                break;
                            }
                            else
                            {
                                buffer.Append(glyph);
                                pos += glyph.Length;
                                break;
                            }
                        }
                    }
                }
            }

            // pos can be past the end after an array constant or glyph at the end of the formula,
            // so the delimiter test is skipped then.
            if (pos < formula.Length)
            {
                // Delimiters end operand text. A colon also counts as one when the last token is
                // an AreaToken or AreaReferenceToken and buffer lacks a certain text. A bracket is
                // always examined here, so table and external-sheet syntax can be handled below.
                if (FormulaParser.ContainsChar(formula[pos], delimiters) || (formula[pos] == ':' && tokens != null && tokens.Count > 0 && ((tokens[tokens.Count - 1] is AreaToken || tokens[tokens.Count - 1] is AreaReferenceToken) && buffer.ToString().IndexOf(ResourceStrings.DecodeString("", 57852)) < 0) || formula[pos] == '['))
                {
                    // op stays null for separators and brackets that produce no operator, which
                    // lets the flush code below tell a function name from a plain operand.
                    op = null;

                    current = formula[pos];

                    switch (current)
                    {
                        case '+':
                            // Plus is binary when operand text is pending, the previous character
                            // closes a group, or an operand was just read. Otherwise it is unary.
                            // In 2+3 the buffer holds 2, so ConstantOp is used; in (+3) the buffer
                            // is empty after the bracket, so IdentityOperator is used.
                            if (buffer.Length > 0 || (pos > 0 && formula[pos - 1] == ')' || !expectOperand))
                            {
                                op = new ConstantOp();
                            }
                            else
                            {
                                op = new IdentityOperator();
                            }
                            break;
                        case '-':
                            // Same choice for minus, but a closing bracket followed by one space
                            // also counts as a preceding operand, so (A1) -B1 gives the binary
                            // IdentityOp.
                            if (buffer.Length > 0 || (pos > 1 && (formula[pos - 1] == ')' || formula[pos - 1] == ' ' && formula[pos - 2] == ')') || !expectOperand))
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
                        case '<':
                            // Looks one character ahead; for the two-character forms pos is
                            // advanced so the second character is not scanned again.
                            nextChar = formula[pos + 1];

                            switch (nextChar)
                            {
                                case '=':
                                    op = new GreaterOrEqualOp();
                                    pos++;
                                    break;
                                case '>':
                                    op = new NotEqualOp();
                                    pos++;
                                    break;
                                default:
                                    op = new GreaterThanOp();
                                    break;
                            }
                            break;

                        case '>':
                            // As with the previous case, the two-character form advances pos past
                            // its second character.
                            if (formula[pos + 1] == '=')
                            {
                                op = new LessOrEqualOp();
                                pos++;
                            }
                            else
                            {
                                op = new LessThanOp();
                            }
                            break;

                        case '%':
                            op = new PercentRecord3();
                            break;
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
                            // Only two characters reach this default: the list separator and an
                            // opening bracket.
                            if (formula[pos] == listSeparator)
                            {
                                // A separator with no pending operand text follows either a nested
                                // call's closing bracket or another separator.
                                if (buffer.Length == 0)
                                {
                                    // With no flag set, the separator becomes an OperandList
                                    // operator rather than an argument break.
                                    if (!pendingUnion && !afterFunction && !inGroup)
                                    {
                                        op = new OperandList();
                                    }
                                    else
                                    {
                                        // Emits every operator queued inside the current call,
                                        // down to its kind-240 entry, which stays on the stack.
                                        if (operatorStack.ContainsTarget((Key)240))
                                        {
                                            while (operatorStack.Peek().RecordKind != (Key)240)
                                            {
                                                tokens.Add(operatorStack.Pop());
                                            }
                                        }

                                        // Two separators in a row mean an empty argument, as in
                                        // F(1,,2), so a zero integer token fills its place.
                                        if (formula[pos - 1] == listSeparator)
                                        {
                                            tokens.Add(new IntegerToken(0));
                                        }

                                        pendingUnion = false;
                                        afterFunction = false;
                                        inGroup = false;

                                        if (argumentCounts.Count > 0)
                                        {
                                            countAfterSeparator = argumentCounts.Pop();
                                            countAfterSeparator++;
                                            argumentCounts.Push(countAfterSeparator);
                                        }
                                    }
                                }
                                else if (operatorStack.Count == 0)
                                {
                                    if (FormulaParser.TryParseOperand(buffer.ToString(), workbook, out argumentToken))
                                    {
                                        tokens.Add(argumentToken);
                                    }
                                    else
                                    {
                                        throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 60003));
                                    }

                                    buffer.Remove(0, buffer.Length);
                                }
                                else
                                {
                                    // Emits the operators down to the current call's kind-240
                                    // entry. Pending text is parsed first so the operand comes
                                    // before its operators. If the top is already that entry, the
                                    // text is flushed by the code below instead.
                                    while (operatorStack.Peek().RecordKind != (Key)240)
                                    {
                                        if (buffer.Length > 0)
                                        {
                                            if (FormulaParser.TryParseOperand(buffer.ToString(), workbook, out pendingToken))
                                            {
                                                tokens.Add(pendingToken);
                                            }
                                            else
                                            {
                                                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 60003));
                                            }

                                            buffer.Remove(0, buffer.Length);
                                        }

                                        tokens.Add(operatorStack.Pop());
                                    }

                                    // Counts the argument closed by this separator; a call marked
                                    // pending with no count to update is an error.
                                    if (argumentCounts.Count > 0)
                                    {
                                        countAfterGroup = argumentCounts.Pop();
                                        countAfterGroup++;
                                        argumentCounts.Push(countAfterGroup);
                                    }
                                    else if (argumentPending)
                                    {
                                        throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 62161));
                                    }
                                }
                            }
                            else if (formula[pos] == '[')
                            {
                                // When the workbook has cell format records, the text before the
                                // bracket is matched against their Formula values to detect a
                                // table reference.
                                if (workbook.CellFormatRecords != null && workbook.CellFormatRecords.Count > 0)
                                {
                                    tableIndex = -1;
                                    tableName = buffer.ToString();

                                    for (index = 0; index < workbook.CellFormatRecords.Count; index++)
                                    {
                                        if (tableName == workbook.CellFormatRecords[index].Formula)
                                        {
                                            tableIndex = index;
                                            break;
                                        }
                                    }

                                    if (tableIndex > -1)
                                    {
                                        // Scans forward, tracking nesting depth, until the bracket
                                        // opened at pos is closed; length includes both outer
                                        // brackets. For T[Col], length ends at 5 and the substring
                                        // is [Col].
                                        depth = 1;
                                        length = 1;

                                        while (depth > 0 && pos + length < formula.Length)
                                        {
                                            switch (formula[pos + length])
                                            {
                                                case '[':
                                                    depth++;
                                                    break;
                                                case ']':
                                                    depth--;
                                                    break;
                                            }

                                            length++;
                                        }

                                        // pos moves to the closing bracket and the loop increment
                                        // steps past it. If the brackets never balance, nothing is
                                        // consumed here.
                                        if (depth == 0)
                                        {
                                            tokens.Add(new TextPair(buffer.ToString(), formula.Substring(pos, length)));
                                            buffer.Remove(0, buffer.Length);
                                            pos += length - 1;
                                        }
                                    }
                                }
                                else
                                {
                                    // Without format records, a bracket that opens an operand in a
                                    // workbook with external sheets is read as a bracketed number.
                                    // The characters up to the closing bracket are collected into
                                    // digits.
                                    if (workbook.ExternalSheets != null && workbook.ExternalSheets.EntryCount > 0 && workbook.FunctionNames != null && buffer.Length == 0)
                                    {
                                        offset = 1;
                                        digits = "";

                                        while (pos + offset < formula.Length && formula[pos + offset] != ']')
                                        {
                                            string previous = digits;
                                            nextChar = formula[pos + offset];
                                            digits = string.Concat(previous, nextChar.ToString());
                                            offset++;
                                        }

                                        // A non-numeric or out-of-range value leaves the switch
                                        // without consuming anything, so the bracket group is not
                                        // rewritten.
                                        if (!ushort.TryParse(digits, out sheetNumber))
                                        {
                                            break;
                                        }

                                        // Rewrites the number with fixed text around it into
                                        // buffer. pos moves to the closing bracket and continue
                                        // skips the rest of the iteration; for [1]Sheet1!A1,
                                        // digits is 1 and offset is 2.
                                        buffer.Append(string.Concat(ResourceStrings.DecodeString("", 62756), digits, ResourceStrings.DecodeString("", 57804)));
                                        pos += offset;
                                        continue;
                                    }

                                    // Otherwise the bracket is kept as ordinary operand text and
                                    // scanning goes on.
                                    buffer.Append(formula[pos]);
                                    continue;
                                }
                            }

                            break;
                    }

                    // Pending text is resolved at every delimiter, before the operator that ended
                    // it is stacked.
                    if (buffer.Length > 0)
                    {
                        // Text directly followed by a kind-240 operator is a function name; names
                        // are compared in upper case.
                        if (op != null && op.RecordKind == (Key)240)
                        {
                            functionName = buffer.ToString().ToUpper();
                            functionIndex = FormulaParser.FindOperatorIndex(functionName);

                            if (functionIndex > -1)
                            {
                                // Built-ins whose two codes match get a FunctionIndexToken, whose
                                // argument count is checked against FirstCode at the closing
                                // bracket. The others get a RelativeReferenceToken that records
                                // the actual count.
                                if (BuiltInFunctions.Entries[functionIndex].FirstCode == BuiltInFunctions.Entries[functionIndex].SecondCode)
                                {
                                    operatorStack.Push(new FunctionIndexToken((ushort)functionIndex));
                                }
                                else
                                {
                                    operatorStack.Push(new RelativeReferenceToken((ushort)functionIndex));
                                }

                                // Starts the call's count at 0; the first character of the first
                                // argument will raise it to 1.
                                argumentCounts.Push(0);
                                argumentPending = true;
                            }
                            else
                            {
                                isAddIn = false;

                                // The name counts as an add-in if the table for the workbook's
                                // add-in locale lists it, or else the primary function table does.
                                if (FunctionRegistry.FunctionTablesByCode.ContainsKey(workbook.AddInLocaleCode))
                                {
                                    isAddIn = ((System.Collections.SortedList)FunctionRegistry.FunctionTablesByCode[workbook.AddInLocaleCode]).ContainsKey(functionName);
                                }

                                if (!isAddIn)
                                {
                                    isAddIn = FunctionRegistry.PrimaryFunctions.ContainsKey(functionName);
                                }

                                if (isAddIn)
                                {
                                    // The first add-in used in the workbook creates a descriptor
                                    // holding the name, registers it in FunctionNames and links it
                                    // through a new external sheet entry. AddInSheetIndex then
                                    // remembers that entry, and the name token uses position 1
                                    // because the name is the descriptor's only entry.
                                    if (workbook.AddInSheetIndex == -1)
                                    {
                                        descriptor = new Descriptor((CellKind2)4);
                                        descriptor.AddEntry(new TextRecord(functionName));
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
                                        // Later add-in calls reuse the existing descriptor. The
                                        // name's position is 1-based, and an unseen name is
                                        // appended, taking the last position.
                                        addInDescriptor = workbook.FunctionNames[workbook.ExternalSheets.GetFirstValue((ushort)workbook.AddInSheetIndex)];
                                        nameIndex = -1;

                                        for (entryIndex = 0; entryIndex < addInDescriptor.Entries.Count; entryIndex++)
                                        {
                                            if (addInDescriptor.Entries[entryIndex].Text == functionName)
                                            {
                                                nameIndex = entryIndex + 1;
                                                break;
                                            }
                                        }

                                        if (nameIndex == -1)
                                        {
                                            addInDescriptor.AddEntry(new TextRecord(buffer.ToString()));
                                            nameIndex = addInDescriptor.Entries.Count;
                                        }

                                        tokens.Add(new RangeRecord3((ushort)workbook.AddInSheetIndex, (ushort)nameIndex));
                                    }
                                }
                                else
                                {
                                    // A name that is neither built in nor an add-in is treated as
                                    // a defined name. It is created in workbook.Formulas when
                                    // absent and referenced by its 1-based index.
                                    formulaIndex = workbook.Formulas.IndexOfName(functionName);

                                    if (formulaIndex == -1)
                                    {
                                        workbook.Formulas.Add(new BiffNameRecord(functionName, workbook));
                                        formulaIndex = workbook.Formulas.Count - 1;
                                    }

                                    tokens.Add(new ShortRecord((ushort)(formulaIndex + 1)));
                                }

                                // The name token already emitted counts as one argument, so the
                                // count starts at 1. A call such as MYFN(A1) ends with a count of
                                // 2.
                                operatorStack.Push(new RelativeReferenceToken(255));
                                argumentCounts.Push(1);
                                argumentPending = true;
                            }
                        }
                        else
                        {
                            // Any other pending text must parse as an operand, such as a number,
                            // reference or string; otherwise the formula is rejected.
                            if (FormulaParser.TryParseOperand(buffer.ToString(), workbook, out operandToken))
                            {
                                tokens.Add(operandToken);
                            }
                            else
                            {
                                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 60003));
                            }

                            // This operand is the first argument of a call that has not yet
                            // counted one.
                            if (argumentPending && argumentCounts.Count > 0)
                            {
                                countAfterOperand = argumentCounts.Pop();
                                countAfterOperand++;
                                argumentCounts.Push(countAfterOperand);
                                argumentPending = false;
                            }
                        }

                        buffer.Remove(0, buffer.Length);
                    }

                    if (op != null)
                    {
                        // A kind-240 operator is stacked at once and releases nothing; it marks
                        // where later pops stop.
                        if (op.RecordKind == (Key)240)
                        {
                            operatorStack.Push(op);

                            if (!(operatorStack.Peek() is ReferenceToken))
                            {
                                inGroup = true;
                            }
                        }
                        else
                        {
                            // A kind-241 operator closes the innermost group; a separator just
                            // before it means the last argument is empty, so a zero is emitted.
                            if (op.RecordKind == (Key)241)
                            {
                                if (formula[pos - 1] == listSeparator)
                                {
                                    tokens.Add(new IntegerToken(0));
                                }

                                // Emits all operators queued inside the group, then discards the
                                // group's kind-240 entry.
                                while (operatorStack.Peek().RecordKind != (Key)240)
                                {
                                    tokens.Add(operatorStack.Pop());
                                }

                                operatorStack.Pop();

                                // A function token under the group means the group was an argument
                                // list, so the function is emitted after its arguments.
                                if (operatorStack.Count > 0 && operatorStack.Peek() is ReferenceToken)
                                {
                                    if (operatorStack.Peek() is FunctionIndexToken)
                                    {
                                        functionToken = operatorStack.Pop() as FunctionIndexToken;

                                        // Fixed-count built-ins must have exactly FirstCode
                                        // arguments. For example, a function whose FirstCode is 2
                                        // called as F(1,2) reaches a count of 2 and passes, while
                                        // F(1) throws.
                                        if (BuiltInFunctions.Entries[functionToken.Index].FirstCode == argumentCounts.Pop())
                                        {
                                            tokens.Add(functionToken);
                                            argumentPending = false;
                                        }
                                        else
                                        {
                                            throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 60678));
                                        }
                                    }
                                    else
                                    {
                                        // Functions that take a variable number of arguments carry
                                        // the counted number of arguments in Column instead of
                                        // being checked.
                                        variableToken = operatorStack.Pop() as RelativeReferenceToken;
                                        variableToken.Column = argumentCounts.Pop();
                                        tokens.Add(variableToken);
                                    }

                                    // A separator right after the closing bracket must be treated
                                    // as the next argument of the enclosing call.
                                    if (pos < formula.Length - 1 && formula[pos + 1] == listSeparator)
                                    {
                                        afterFunction = true;
                                    }
                                }
                                else
                                {
                                    // A group with no function before it emits an EndRecord2 after
                                    // its contents.
                                    tokens.Add(new EndRecord2());
                                }
                            }
                            else
                            {
                                // Pops operators whose precedence, held in tagValue, should apply
                                // first: binary ones with an equal or higher value, unary ones
                                // only with a strictly higher value. With equal values, 1-2-3
                                // becomes 1 2 - 3 -, grouping from the left.
                                while (operatorStack.Count > 0 && ((operatorStack.Peek() is BinaryOperatorToken && op.tagValue <= operatorStack.Peek().tagValue || operatorStack.Peek() is UnaryOperatorBase && op.tagValue < operatorStack.Peek().tagValue) && op.RecordKind != (Key)240))
                                {
                                    tokens.Add(operatorStack.Pop());
                                }

                                operatorStack.Push(op);
                            }
                        }
                    }

                    // A space leaves expectOperand as it was, so spacing alone does not turn a
                    // binary + or - into a unary one.
                    if (formula[pos] != ' ')
                    {
                        expectOperand = true;
                    }

                    // The delimiter is fully handled, so it never reaches the ordinary-character
                    // code below.
                    continue;
                }
            }

            if (pos < formula.Length)
            {
                // Ordinary characters build up operand text; quotes start a run copied without
                // delimiter checks.
                buffer.Append(formula[pos]);
                current = formula[pos];

                switch (current)
                {
                    case '"':
                        // Copies through the closing double quote, so separators and operators
                        // inside a string stay literal. A doubled quote, as in "a""b", ends this
                        // run and starts a new one on the next character, keeping all the text.
                        do
                        {
                            pos++;

                            if (pos >= formula.Length)
                            {
                                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 62161));
                            }

                            buffer.Append(formula[pos]);
                        } while (formula[pos] != '"');
                        break;
                    case '\'':
                        // Single-quoted text, such as a quoted sheet name, is copied the same way
                        // up to its closing quote.
                        do
                        {
                            pos++;

                            if (pos >= formula.Length)
                            {
                                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 62161));
                            }

                            buffer.Append(formula[pos]);
                        } while (formula[pos] != '\'');
                        break;
                }

                // The first character of an operand counts as the first argument of a call still
                // waiting for one.
                if (argumentPending && argumentCounts.Count > 0)
                {
                    countAfterText = argumentCounts.Pop();
                    countAfterText++;
                    argumentCounts.Push(countAfterText);
                    argumentPending = false;
                }

                // An operand is now being read, so a following + or - is taken as binary.
                expectOperand = false;
            }
        }

        // Text still pending when the formula ends is the final operand.
        if (buffer.Length > 0)
        {
            if (FormulaParser.TryParseOperand(buffer.ToString(), workbook, out lastToken))
            {
                tokens.Add(lastToken);
            }
            else
            {
                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 60003));
            }
        }

        // Remaining operators are emitted from the top of the stack down, so the most recently
        // stacked one comes first.
        while (operatorStack.Count > 0)
        {
            tokens.Add(operatorStack.Pop());
        }

        while (tokenIndex < tokens.Count)
        {
            // Area and array constant tokens get one Kind when they are the last token and another
            // when more tokens follow, so this runs only after the whole list is built.
            if (tokens[tokenIndex] is AreaToken)
            {
                if (tokenIndex == tokens.Count - 1)
                {
                    tokens[tokenIndex].Kind = (Key)69;
                }
                else
                {
                    tokens[tokenIndex].Kind = (Key)37;
                }
            }

            if (tokens[tokenIndex] is ArrayConstantToken)
            {
                if (tokenIndex == tokens.Count - 1)
                {
                    tokens[tokenIndex].Kind = (Key)64;
                }
                else
                {
                    tokens[tokenIndex].Kind = (Key)96;
                }
            }

            tokenIndex++;
        }

        return tokens;
    }
}
