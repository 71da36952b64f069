/*
 * Converts a formula string into a list of tokens in postfix order, and turns such a list into
 * bytes. ParseFormula reads the characters once and collects operand text in a buffer. At each
 * delimiter it emits the buffered operand, then moves operators through a stack by precedence,
 * with parentheses marking either a function call or a grouping. A parallel stack of argument
 * counts, driven by the countPending flag, counts the arguments of each open call, and the flags
 * inList, afterFunction and inParenthesis decide how a list separator is read. Resolving a name
 * can add entries to the workbook's function names, external sheets and named formulas, so parsing
 * changes the workbook; SerializeTokens then writes the tokens behind a length prefix, followed by
 * the array constant data.
 */
using System;
using System.Collections;
using System.Text;

internal partial class FormulaParser
{
    /// <summary>
    /// Parses the formula string and creates a list of tokens
    /// </summary>
    /// <param name="formula">the formula to traverse</param>
    /// <param name="workbook">reference to the workbook</param>
    /// <returns>A list of tokens</returns>
    public static CloneableList ParseFormula(string formula, Workbook workbook)
    {
        // The list separator comes from the workbook's culture, so it is ',' in cultures such as
        // en-US and ';' in many European ones. Only its first character is used.
        char separator = workbook.Locale.TextInfo.ListSeparator[0];
        // The delimiter set is the fixed DelimiterChars plus the culture's separator, which is
        // appended as the last element.
        char[] delimiters = new char[DelimiterChars.Length + 1];
        DelimiterChars.CopyTo(delimiters, 0);
        delimiters[DelimiterChars.Length] = separator;
        // These three flags only matter when a separator arrives with an empty buffer. If all are
        // false, the separator becomes an OperandList operator; otherwise it ends an argument.
        bool inList = false;
        bool afterFunction = false;
        bool inParenthesis = false;
        // The stack holds operators and opening parentheses that have not yet been emitted, and
        // function tokens waiting for their closing parenthesis.
        FrameStack stack = new FrameStack();
        CloneableList tokens = new CloneableList();
        ByteBuffer2 arrayData = new ByteBuffer2();
        // There is one counter per open function call; the top counter belongs to the innermost
        // call.
        ByteStack argCounts = new ByteStack();
        // countPending is true right after a function's '(' has been seen. The first character of
        // its first argument then adds one to the count and clears the flag, so an empty call such
        // as F() keeps a count of 0.
        bool countPending = false;
        StringBuilder buffer = new StringBuilder();
        int pos;
        // Some branches advance pos themselves. They leave pos on the next unread character, which
        // is then handled later in the same iteration.
        for (pos = 0; pos < formula.Length; pos++)
        {
            char current = formula[pos];
            if ((current == '{'))
            {
                // An opening brace is rejected when operand text is already buffered or when the
                // brace is the last character.
                if (((buffer.Length > 0) || ((pos + 1) >= formula.Length)))
                {
                    throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 59949)));
                }
                //Array Formula
                pos++;
                // Everything up to the closing brace is collected raw, so delimiters inside the
                // braces are not split. A missing '}' throws.
                while ((formula[pos] != '}'))
                {
                    buffer.Append(formula[pos]);
                    pos++;
                    if ((pos >= formula.Length))
                    {
                        throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 59949)));
                    }
                }
                // This steps past '}'. The character after it is handled by the delimiter check
                // below in this same iteration.
                pos++;
                arrayData.AddRange(SerializeArrayConstant(buffer.ToString(), workbook));
                tokens.Add(new ArrayConstantToken());
                // An array constant can be the first argument of a call, so it takes the pending
                // first-argument count just as an operand's first character would.
                if ((countPending && (argCounts.Count > 0)))
                {
                    byte count = argCounts.Pop();
                    count++;
                    argCounts.Push(count);
                    countPending = false;
                }
                buffer.Remove(0, buffer.Length);
            }
            else if ((current == '#'))
            {
                // A '#' as the final character is rejected before any code is compared.
                if (((pos + 1) >= formula.Length))
                {
                    throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 59949)));
                }
                byte codeIndex;
                // Each code from ColorIndexCodes.GetIconGlyph below DefaultIndex is compared with
                // the text starting at pos, and the first match wins.
                for (codeIndex = 0; (codeIndex < ColorIndexCodes.DefaultIndex); codeIndex++)
                {
                    string code = ColorIndexCodes.GetIconGlyph(codeIndex);
                    if (((pos + code.Length) <= formula.Length))
                    {
                        string candidate = formula.Substring(pos, code.Length);
                        if ((candidate == code))
                        {
                            // One particular code gets extra handling: the code.Length + 1
                            // characters after it are compared with a second string.
                            if ((candidate == ResourceStrings.DecodeString("", 63183)))
                            {
                                // This bound keeps the Substring below in range. Reading
                                // code.Length + 1 characters starting at pos + code.Length needs
                                // Length > pos + 2 * code.Length.
                                if ((formula.Length > (pos + (2 * code.Length))))
                                {
                                    if ((formula.Substring((pos + code.Length), (code.Length + 1)) == ResourceStrings.DecodeString("", 62945)))
                                    {
                                        // When both strings match, a single replacement string
                                        // goes into the buffer, and pos skips the code plus the
                                        // code.Length + 1 characters compared after it.
                                        buffer.Append(ResourceStrings.DecodeString("", 60618));
                                        pos += (((2 * code.Length) 
                                                    + 1));
                                        break;
                                    }
                                    else
                                    {
                                        buffer.Append(code);
                                        // After any match, pos points just past the code, and that
                                        // character is processed below in this iteration. With no
                                        // match, the '#' itself falls through and is buffered.
                                        pos += code.Length;
                                        break;
                                    }
                                }
                                else
                                {
                                    buffer.Append(code);
                                    pos += code.Length;
                                    break;
                                }
                            }
                            else
                            {
                                buffer.Append(code);
                                pos += code.Length;
                                break;
                            }
                        }
                    }
                }
            }
            if ((pos < formula.Length))
            {
                // A ':' is treated as a delimiter only when the last token emitted is an AreaToken
                // or AreaReferenceToken and the buffer lacks a certain string. Otherwise it stays
                // part of the operand text, as in a cell range.
                if ((ContainsChar(formula[pos], delimiters) || ((((formula[pos] == ':') 
                                    && ((tokens != null) 
                                    && ((tokens.Count > 0) 
                                    && ((tokens[(tokens.Count - 1)] is AreaToken) || (tokens[(tokens.Count - 1)] is AreaReferenceToken)))))
                                    && (buffer.ToString().IndexOf(ResourceStrings.DecodeString("", 59290)) < 0)))))
                {
                    SizedRecord op = null;
                    char delimiter = formula[pos];
                    switch (delimiter)
                    {
                        case '+':
                            // Each sign has two forms. One is chosen when something precedes the
                            // sign: buffered text, or a ')' just before it. The other is chosen
                            // when nothing does, as in a leading "-A1" or after another operator.
                            if (((buffer.Length > 0)
                                        || ((pos > 0) && (formula[(pos - 1)] == ')'))))
                            {
                                op = new ConstantOp();
                            }
                            else
                            {
                                op = new IdentityOperator();
                            }
                            break;
                        case '-':
                            if (((buffer.Length > 0)
                                        || ((pos > 0) && (formula[(pos - 1)] == ')'))))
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
                            // Two-character operators are checked by looking one character ahead,
                            // and pos moves past the second character so it is not read again.
                            switch (formula[(pos + 1)])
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
                            if (formula[(pos + 1)] == '=')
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
                            // Only the culture's list separator reaches this default case, because
                            // every other delimiter has its own case.
                            if (formula[pos] == separator)
                            {
                                // With nothing buffered, the previous item was a closed call or a
                                // parenthesised group.
                                if ((buffer.Length == 0))
                                {
                                    if (((!inList && !afterFunction) 
                                                && !inParenthesis))
                                    {
                                        op = new OperandList();
                                    }
                                    else
                                    {
                                        // Pending operators down to the nearest '(' are flushed so
                                        // the argument just finished is complete in postfix form.
                                        // The flags are then reset, and the enclosing call's count
                                        // grows by one.
                                        if (stack.ContainsTarget(Key.OpenParen))
                                        {
                                            while ((stack.Peek().RecordKind != Key.OpenParen))
                                            {
                                                tokens.Add(stack.Pop());
                                            }
                                        }
                                        inList = false;
                                        afterFunction = false;
                                        inParenthesis = false;
                                        if ((argCounts.Count > 0))
                                        {
                                            byte count = argCounts.Pop();
                                            count++;
                                            argCounts.Push(count);
                                        }
                                    }
                                }
                                else
                                {
                                    // Outside any parentheses, the buffered text is emitted
                                    // directly as an operand. op stays null, so nothing is pushed
                                    // for the separator.
                                    if ((stack.Count == 0))
                                    {
                                        Token3 operand;
                                        if (TryParseOperand(buffer.ToString(), workbook, out operand))
                                        {
                                            tokens.Add(operand);
                                        }
                                        else
                                        {
                                            throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 62514)));
                                        }
                                        buffer.Remove(0, buffer.Length);
                                    }
                                    else
                                    {
                                        // Inside a call, the buffered operand is emitted before
                                        // the operators it follows. Operators are then popped down
                                        // to the call's '('. If '(' is already on top, the buffer
                                        // is left for the operand handling below.
                                        while ((stack.Peek().RecordKind != Key.OpenParen))
                                        {
                                            if ((buffer.Length > 0))
                                            {
                                                Token3 operand;
                                                if (TryParseOperand(buffer.ToString(), workbook, out operand))
                                                {
                                                    tokens.Add(operand);
                                                }
                                                else
                                                {
                                                    throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 62514)));
                                                }
                                                buffer.Remove(0, buffer.Length);
                                            }
                                            tokens.Add(stack.Pop());
                                        }
                                        // Worked example for F(A1,B1): 'A' sets the count to 1,
                                        // this comma raises it to 2, and the ')' then closes the
                                        // call with 2.
                                        if ((argCounts.Count > 0))
                                        {
                                            byte count = argCounts.Pop();
                                            count++;
                                            argCounts.Push(count);
                                        }
                                        else if (countPending)
                                        {
                                            throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 59949)));
                                        }
                                    }
                                }
                            }
                            break;
                    }
                    if ((buffer.Length > 0))
                    {
                        // A name followed by '(' is resolved as a function call. Other buffered
                        // text is parsed as an operand.
                        if (((op != null)
                                    && (op.RecordKind == Key.OpenParen)))
                        {
                            string name = buffer.ToString();
                            int functionIndex = FindOperatorIndex(name);
                            if ((functionIndex > -1))
                            {
                                // Built-in functions whose two codes are equal get a
                                // FunctionIndexToken, and their argument count is checked when the
                                // call closes. The others get a RelativeReferenceToken, which
                                // records whatever count is reached.
                                if ((BuiltInFunctions.Entries[functionIndex].FirstCode == BuiltInFunctions.Entries[functionIndex].SecondCode))
                                {
                                    stack.Push(new FunctionIndexToken(((ushort)(functionIndex))));
                                }
                                else
                                {
                                    stack.Push(new RelativeReferenceToken(((ushort)(functionIndex))));
                                }
                                // The count starts at 0 and countPending is set, so the first
                                // argument's first character will raise it to 1.
                                argCounts.Push(0);
                                countPending = true;
                            }
                            else
                            {
                                // check for defined functions
                                bool isDefined = false;
                                // Names are looked up first in the add-in table for the workbook's
                                // AddInLocaleCode, then in PrimaryFunctions.
                                if (FunctionRegistry.FunctionTablesByCode.ContainsKey(workbook.AddInLocaleCode))
                                {
                                    isDefined = ((SortedList)(FunctionRegistry.FunctionTablesByCode[workbook.AddInLocaleCode])).ContainsKey(name);
                                }
                                if ((isDefined == false))
                                {
                                    isDefined = FunctionRegistry.PrimaryFunctions.ContainsKey(name);
                                }
                                if ((isDefined == true))
                                {
                                    // The first add-in function creates a descriptor holding its
                                    // name and links it through an ExternalSheets entry.
                                    // ExternalSheets is created if it is missing. AddInSheetIndex
                                    // remembers that entry, and the name's index is 1 because it
                                    // is the descriptor's only entry.
                                    if ((workbook.AddInSheetIndex == -1))
                                    {
                                        Descriptor descriptor = new Descriptor(CellKind2.AddIn);
                                        descriptor.AddEntry(new TextRecord(name));
                                        workbook.FunctionNames.Add(descriptor);
                                        if ((workbook.ExternalSheets == null))
                                        {
                                            workbook.ExternalSheets = new LookupTableRecord();
                                        }
                                        workbook.ExternalSheets.InsertEntry(((ushort)((workbook.FunctionNames.Count - 1))), 65534, 65534);
                                        workbook.AddInSheetIndex = (workbook.ExternalSheets.EntryCount - 1);
                                        tokens.Add(new RangeRecord3(((ushort)(workbook.AddInSheetIndex)), 1));
                                    }
                                    else
                                    {
                                        Descriptor descriptor = workbook.FunctionNames[workbook.ExternalSheets.GetFirstValue(((ushort)(workbook.AddInSheetIndex)))];
                                        int nameIndex = -1;
                                        int entry;
                                        // Name positions are 1-based: a match at entry 0 gives
                                        // nameIndex 1. A name not found is appended and takes the
                                        // new count as its index.
                                        for (entry = 0; (entry < descriptor.Entries.Count); entry++)
                                        {
                                            if ((descriptor.Entries[entry].Text == name))
                                            {
                                                nameIndex = (entry + 1);
                                                break;
                                            }
                                        }
                                        if ((nameIndex == -1))
                                        {
                                            descriptor.AddEntry(new TextRecord(buffer.ToString()));
                                            nameIndex = descriptor.Entries.Count;
                                        }
                                        tokens.Add(new RangeRecord3(((ushort)(workbook.AddInSheetIndex)), ((ushort)(nameIndex))));
                                    }
                                }
                                else
                                {
                                    // An unknown name becomes a named formula in the workbook if
                                    // it is not already there. The token stores its 1-based
                                    // position.
                                    int formulaIndex = workbook.Formulas.IndexOfName(name);
                                    if ((formulaIndex == -1))
                                    {
                                        workbook.Formulas.Add(new BiffNameRecord(name, workbook));
                                        formulaIndex = (workbook.Formulas.Count - 1);
                                    }
                                    tokens.Add(new ShortRecord(((ushort)((formulaIndex + 1)))));
                                }
                                // The name token has already been emitted ahead of the arguments.
                                // The count therefore starts at 1: for MYFN(A1), the 'A' raises it
                                // to 2 and the call closes with 2.
                                stack.Push(new RelativeReferenceToken(255));
                                argCounts.Push(1);
                                countPending = true;
                            }
                        }
                        else
                        {
                            Token3 operand;
                            if (TryParseOperand(buffer.ToString(), workbook, out operand))
                            {
                                tokens.Add(operand);
                            }
                            else
                            {
                                throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 62514)));
                            }
                            // An operand that completes on a delimiter still satisfies a pending
                            // first-argument count. Normally its first character has already done
                            // so during buffering.
                            if ((countPending && (argCounts.Count > 0)))
                            {
                                byte count = argCounts.Pop();
                                count++;
                                argCounts.Push(count);
                                countPending = false;
                            }
                        }
                        buffer.Remove(0, buffer.Length);
                    }
                    // Delimiters themselves never enter the buffer, because every path through
                    // this block ends in continue.
                    if ((op != null))
                    {
                        if ((op.RecordKind == Key.OpenParen))
                        {
                            stack.Push(op);
                            // The top of the stack is the op just pushed, so this tests the type
                            // of that op. Only when it is not a ReferenceToken does inParenthesis
                            // become true.
                            if ((stack.Peek() is ReferenceToken))
                            {
                                continue;
                            }
                            else
                            {
                                inParenthesis = true;
                                continue;
                            }
                        }
                        // right parenthesis
                        else if ((op.RecordKind == Key.CloseParen))
                        {
                            // Everything above the matching '(' is emitted, and the '(' is then
                            // discarded. An unmatched ')' leaves no '(' for this loop to reach.
                            while ((stack.Peek().RecordKind != Key.OpenParen))
                            {
                                tokens.Add(stack.Pop());
                            }
                            stack.Pop();
                            if (((stack.Count > 0)
                                        && (stack.Peek() is ReferenceToken)))
                            {
                                // is it a function with a set number of arguments?
                                if ((stack.Peek() is FunctionIndexToken))
                                {
                                    FunctionIndexToken function = (stack.Pop() as FunctionIndexToken);
                                    // A function with a fixed argument count must receive exactly
                                    // that many arguments, otherwise parsing fails. Either way its
                                    // count is removed from argCounts.
                                    if ((BuiltInFunctions.Entries[function.Index].FirstCode == argCounts.Pop()))
                                    {
                                        tokens.Add(function);
                                        countPending = false;
                                    }
                                    else
                                    {
                                        throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 58311)));
                                    }
                                }
                                else
                                {
                                    RelativeReferenceToken function = (stack.Pop() as RelativeReferenceToken);
                                    // A function with a variable count stores the counted
                                    // arguments in Column.
                                    function.Column = argCounts.Pop();
                                    tokens.Add(function);
                                }
                                // A separator right after a closed call must be read as the end of
                                // an argument. afterFunction stops the empty-buffer branch from
                                // producing an OperandList for it.
                                if (((pos < (formula.Length - 1))
                                            && (formula[(pos + 1)] == separator)))
                                {
                                    afterFunction = true;
                                }
                            }
                            else
                            {
                                // A parenthesis with no function before it was a grouping, and
                                // EndRecord2 marks its end in the output.
                                tokens.Add(new EndRecord2());
                            }
                        }
                        else
                        {
                            // tagValue acts as the precedence here. Binary operators of equal or
                            // higher precedence are popped first, which makes equal-precedence
                            // operators left-associative. Unary operators are popped only when
                            // their precedence is strictly higher.
                            while (((stack.Count > 0) 
                                        && (((stack.Peek() is BinaryOperatorToken) 
                                        && (op.tagValue <= stack.Peek().tagValue)) 
                                        || ((stack.Peek() is UnaryOperatorBase) 
                                        && (op.tagValue < stack.Peek().tagValue))) 
                                        && (op.RecordKind != Key.OpenParen)))
                            {
                                tokens.Add(stack.Pop());
                            }
                            stack.Push(op);
                        }
                    }
                    continue;
                }
            }
            if ((pos < formula.Length))
            {
                // Ordinary characters are buffered. A quote starts a run copied through its
                // matching quote, so separators and operators inside quoted text or quoted sheet
                // names are not split. An unterminated quote throws.
                buffer.Append(formula[pos]);
                char quote = formula[pos];
                if ((quote == '"'))
                {
                    do
                    {
                        pos++;
                        if ((pos >= formula.Length))
                        {
                            throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 59949)));
                        }
                        buffer.Append(formula[pos]);
                    }
                    while ((formula[pos] != '"'));
                }
                else if ((quote == '\''))
                {
                    do
                    {
                        pos++;
                        if ((pos >= formula.Length))
                        {
                            throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 59949)));
                        }
                        buffer.Append(formula[pos]);
                    }
                    while ((formula[pos] != '\''));
                }
                // This is where an argument's first character usually satisfies the pending count.
                if ((countPending && (argCounts.Count > 0)))
                {
                    byte count = argCounts.Pop();
                    count++;
                    argCounts.Push(count);
                    countPending = false;
                }
            }
        }
        // The final operand has no delimiter after it, so it is emitted here.
        if ((buffer.Length > 0))
        {
            Token3 operand;
            if (TryParseOperand(buffer.ToString(), workbook, out operand))
            {
                tokens.Add(operand);
            }
            else
            {
                throw (new Bytescout.Spreadsheet.SpreadsheetFormulaException(ResourceStrings.DecodeString("", 62514)));
            }
        }
        // Operators still on the stack follow all operands in the output.
        while ((stack.Count > 0))
        {
            tokens.Add(stack.Pop());
        }
        int index;
        // An area or array constant that is the last token, and so the formula's whole result,
        // gets the V kind. Any earlier one gets Area or ArrayA.
        for (index = 0; (index < tokens.Count); index++)
        {
            if ((tokens[index] is AreaToken))
            {
                if ((index == (tokens.Count - 1)))
                {
                    tokens[index].Kind = Key.AreaV;
                }
                else
                {
                    tokens[index].Kind = Key.Area;
                }
            }
            if ((tokens[index] is ArrayConstantToken))
            {
                if ((index == (tokens.Count - 1)))
                {
                    tokens[index].Kind = Key.ArrayV;
                }
                else
                {
                    tokens[index].Kind = Key.ArrayA;
                }
            }
        }
        return tokens;
    }

    //
    // translate tokens to binary data
    //
    public static byte[] SerializeTokens(CloneableList tokens)
    {
        // Token bytes and array constant values are collected separately. The array values follow
        // all token bytes, in the same order as their tokens.
        ByteBuffer2 output = new ByteBuffer2();
        ByteBuffer2 arrays = new ByteBuffer2();
        byte[] header;
        int index;
        for (index = 0; index < tokens.Count; index++)
        {
            Key kind = tokens[index].Kind;
            switch (kind)
            {
                case Key.Array:
                case Key.ArrayV:
                case Key.ArrayA:
                    ArrayConstantToken arrayToken = (ArrayConstantToken)(tokens[index]);
                    output.AddBuffer(arrayToken.ToBuffer());
                    arrays.AddRange(SerializeArray(arrayToken.Values));
                    break;
                default:
                    output.AddBuffer(tokens[index].ToBuffer());
                    break;
            }
        }
        // The two-byte prefix holds the length of the token bytes only, in the machine's byte
        // order via BitConverter. For tokens of 3 and 5 bytes with 10 bytes of array data, the
        // result is the prefix 8, then 8 token bytes, then the 10 array bytes.
        header = new byte[2];
        BitConverter.GetBytes(((ushort)(output.Length))).CopyTo(header, 0);
        output.InsertRange(0, header);
        output.AddBuffer(arrays);
        return output.ToArray();
    }
}
