/*
 * Extracts plain text from a PDF content stream and lays it out as monospaced lines.
 * CollectTextRuns walks the operators and tracks the current matrix, the text matrix and a
 * TextState, saved and restored together on a stack. It follows form XObjects recursively and
 * turns each show-text operator into a TextRun carrying its origin, width, height and index.
 * ArrangeRuns then sorts the runs into reading order. It estimates an average character width and
 * emits the text, inserting separator strings between lines and padding with spaces so horizontal
 * gaps become columns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

class PathRenderer
{
    /// <summary>
    /// Starts the walk with the identity matrix, so run positions are in the content stream's own
    /// user space, and returns the arranged string.
    /// </summary>
    public static string ExtractText(PdfObject content, FileOptions options)
    {
        List<TextRun> runs = new List<TextRun>();
        CollectTextRuns(runs, new float[]{1f, 0f, 0f, 1f, 0f, 0f}, content, options);
        return ArrangeRuns(runs);
    }

    /// <summary>
    /// Public entry point that seeds the recursion guard with an empty set, so a caller can supply
    /// its own base matrix and collect runs across several streams into one list.
    /// </summary>
    public static void CollectTextRuns(List<TextRun> runs, float[] matrix, PdfObject content, FileOptions options)
    {
        CollectTextRuns(runs, matrix, content, options, new HashSet<PdfObject>());
    }

    /// <summary>
    /// Matrices are six-element arrays [a b c d e f] in PDF row-vector form. renderMatrix is always
    /// textMatrix × ctm and is recomputed after any change to either one, because each added run
    /// takes its origin and scale from it. runIndex and continued are local to this call, so runs
    /// from a nested form start their indices at 0 again.
    /// </summary>
    private static void CollectTextRuns(List<TextRun> runs, float[] matrix, PdfObject content, FileOptions options, HashSet<PdfObject> activeForms)
    {
        ContentParser parser = new ContentParser(content);
        parser.SetSupportLevel(ContentParser.SupportLevel.Extended);
        Stack<float[]> matrixStack = new Stack<float[]>();
        Stack<float[]> textMatrixStack = new Stack<float[]>();
        Stack<TextState> stateStack = new Stack<TextState>();
        // Copied so that concatenations inside this stream never alter the caller's array, which
        // for a form is the formMatrix built by the parent call.
        float[] ctm = new float[]{matrix[0], matrix[1], matrix[2], matrix[3], matrix[4], matrix[5]};
        float[] textMatrix = new float[]{1f, 0f, 0f, 1f, 0f, 0f}, renderMatrix = new float[]{1f, 0f, 0f, 1f, 0f, 0f};
        int runIndex = 0;
        // True after a show operator, so a following show with no positioning in between is
        // appended to the last run instead of starting a new one.
        bool continued = false;
        TextState state = new TextState();
        IContentOperator operation;
        Multiply(textMatrix, ctm, ref renderMatrix);
        while ((operation = parser.ReadOperation()) != null) {
            switch (operation.Kind) {
                case OperatorKind.ConcatMatrix:
                    var concat = (ConcatMatrix)operation;
                    // Premultiplies the operand matrix onto ctm in place.
                    Concat(ref ctm, concat);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;

                case OperatorKind.SaveState:
                    // Pushes copies rather than references, because the text matrix and ctm are
                    // later mutated in place by the positioning helpers.
                    textMatrixStack.Push(new float[] { textMatrix[0], textMatrix[1], textMatrix[2], textMatrix[3], textMatrix[4], textMatrix[5] });
                    matrixStack.Push(new float[] { ctm[0], ctm[1], ctm[2], ctm[3], ctm[4], ctm[5] });
                    stateStack.Push(new TextState(state));
                    break;

                case OperatorKind.RestoreState:
                    // An unbalanced restore with an empty stack is ignored. Because this is a
                    // switch inside a while loop, continue moves on to the next operator.
                    if (textMatrixStack.Count == 0)
                        continue;
                    textMatrix = textMatrixStack.Pop();
                    ctm = matrixStack.Pop();
                    state = stateStack.Pop();
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;

                case OperatorKind.InvokeXObject:
                    var resource = options.Lookup(((XObjectOperator)operation).Name, ResourceKind.XObject);
                    var form = resource as PdfStream;
                    // Only streams whose dictionary holds, under one decoded key, a name equal to
                    // a second decoded name are followed. Any other resource is skipped.
                    if (form == null || !(form.Dictionary[ResourceStrings.DecodeString("", 59703)] is PdfName) || (form.Dictionary[ResourceStrings.DecodeString("", 59703)] as PdfName).GetName() != ResourceStrings.DecodeString("", 58236))
                        continue;
                    // Guards against a form that invokes itself directly or through other forms.
                    // The form is removed again in the finally block, so only nested re-entry is
                    // blocked and sibling invocations still run.
                    if (activeForms.Contains(form))
                        continue;
                    form.ApplyFilters();
                    float[] formMatrix = new float[]{1f, 0f, 0f, 1f, 0f, 0f};
                    // Up to six numeric entries of the array override the identity. Non-numeric
                    // entries leave the identity value at that position in place.
                    if (form.Dictionary[ResourceStrings.DecodeString("", 61674)] as PdfArray != null) {
                        var values = form.Dictionary[ResourceStrings.DecodeString("", 61674)] as PdfArray;
                        for (int position = 0; position < values.Count && position < 6; position++) {
                            if (values[position] is PdfNumber)
                                formMatrix[position] = (float)(values[position] as PdfNumber).GetValue();
                        }
                    }
                    // Multiply writes result[0] before reading left[0] for result[1], so the left
                    // operand must be a clone when the result is the same array. Afterwards
                    // formMatrix is form matrix × ctm.
                    Multiply((float[])formMatrix.Clone(), ctm, ref formMatrix);
                    activeForms.Add(form);
                    try {
                        // Recurses with resources taken from the form's own dictionary, so font
                        // and XObject names inside the form resolve against that dictionary rather
                        // than the page's.
                        CollectTextRuns(runs, formMatrix, form, new FileOptions(form.Dictionary[ResourceStrings.DecodeString("", 57355)] as PdfDictionary2, false), activeForms);
                    }
                    finally {
                        activeForms.Remove(form);
                    }
                    break;

                case OperatorKind.BeginText:
                    continued = false;
                    // Both begin and end of a text object reset the text matrix to identity and
                    // break run continuation.
                    ResetMatrix(ref textMatrix);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;

                case OperatorKind.EndText:
                    continued = false;
                    ResetMatrix(ref textMatrix);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;

                case OperatorKind.SetTextMatrix:
                    continued = false;
                    SetMatrix(ref textMatrix, ((SetTextMatrix)operation));
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;

                case OperatorKind.MoveTextPosition:
                    continued = false;
                    MoveText(ref textMatrix, ((MoveTextPosition)operation));
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;

                case OperatorKind.NextLine:
                    continued = false;
                    NextLine(ref textMatrix, state.Leading);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;

                case OperatorKind.MoveTextPositionAndSetLeading:
                    continued = false;
                    // The leading is the negated vertical operand. For example, an offset of (0,
                    // -14) sets Leading to 14, which NextLine later subtracts.
                    state.Leading = -(((MoveTextPositionAndSetLeading)operation).OffsetY);
                    MoveTextAndSetLeading(ref textMatrix, ((MoveTextPositionAndSetLeading)operation));
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    break;

                case OperatorKind.SetFontAndSize:
                    // Updates the size even when the font lookup fails. In that case the previous
                    // backend stays active.
                    SetFont(ref state, options, ((SetFontAndSize)operation));
                    break;

                case OperatorKind.SetTextLeading:
                    state.Leading = (((SetTextLeading)operation).Leading);
                    break;

                case OperatorKind.SetTextRise:
                    state.Rise = (((SetTextRise)operation).Rise);
                    break;

                case OperatorKind.SetWordSpacing:
                    // The word-spacing operand is stored in CharSpacing. GetWordSpacingWidth reads
                    // that property and multiplies it by the number of spaces.
                    state.CharSpacing = (((SetWordSpacing)operation).WordSpacing);
                    break;

                case OperatorKind.SetCharacterSpacing:
                    // The character-spacing operand is stored in WordSpacing. ApplyCharSpacing
                    // reads that property as per-character extra space.
                    state.WordSpacing = (((SetCharacterSpacing)operation).CharSpacing);
                    break;

                case OperatorKind.SetHorizontalScaling:
                    state.HorizontalScale = (((SetHorizontalScaling)operation).HorizontalScale);
                    break;

                case OperatorKind.ShowTextObject:
                    // Show operators are dropped until a font resource has resolved, because the
                    // helpers need the backend for decoding and measuring.
                    if (state.Font == null)
                        continue;
                    AddText(runs, renderMatrix, ref runIndex, state, continued, (ShowTextObject)operation);
                    continued = true;
                    break;

                case OperatorKind.ShowTextArray:
                    if (state.Font == null)
                        continue;
                    AddTextArray(runs, renderMatrix, ref runIndex, state, continued, (ShowTextArray)operation);
                    continued = true;
                    break;

                case OperatorKind.NextLineShowTextObject:
                    if (state.Font == null)
                        continue;
                    NextLine(ref textMatrix, state.Leading);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    // Always creates a new run after moving down one line. The helper takes the
                    // index by value, so the counter is advanced here.
                    AddNextLineText(runs, renderMatrix, runIndex, state, (NextLineShowTextObject)operation);
                    runIndex++;
                    continued = true;
                    break;

                case OperatorKind.SetSpacingNextLineShowTextObject:
                    if (state.Font == null)
                        continue;
                    // As in the separate spacing cases, the char-spacing operand goes to
                    // WordSpacing and the word-spacing operand to CharSpacing before the line
                    // move.
                    state.WordSpacing = ((SetSpacingNextLineShowTextObject)operation).CharSpacing;
                    state.CharSpacing = ((SetSpacingNextLineShowTextObject)operation).WordSpacing;
                    NextLine(ref textMatrix, state.Leading);
                    Multiply(textMatrix, ctm, ref renderMatrix);
                    AddSpacedNextLineText(runs, renderMatrix, runIndex, state, (SetSpacingNextLineShowTextObject)operation);
                    runIndex++;
                    continued = true;
                    break;

                case OperatorKind.SetTextRenderMode:
                    break;

            }
        }
    }

    /// <summary>
    /// Returns an empty string for no runs. Sorting modifies the caller's list in place.
    /// Run.FontSize is used throughout as the run's horizontal extent, because the Add helpers grow
    /// it by measured width when text is appended.
    /// </summary>
    public static string ArrangeRuns(List<TextRun> runs)
    {
        if (runs.Count == 0)
				return "";
        StringBuilder builder = new StringBuilder();
        runs.Sort(new RunComparer());
        float charWidth = 0, lineHeight = 0;
        int charCount = 0;
        // left ends as the smallest X of all runs and top as the largest Y, so padding is measured
        // from the leftmost run.
        float left, top = runs[0].Position.Y, lastY;
        left = runs[0].Position.X;
        top = runs[0].Position.Y;
        for (int index = 0; index < runs.Count; index++)
        {
            charWidth += runs[index].FontSize;
            charCount += runs[index].Text.Length;
            lineHeight += runs[index].Height;
            if (runs[index].Position.X < left)
                left = runs[index].Position.X;
            if (top < runs[index].Position.Y)
                top = runs[index].Position.Y;
        }
        // Initial average: total extent divided by total characters. For example, runs with
        // extents 60 and 40 and 10 characters each give 100 / 20 = 5.
        charWidth /= charCount;
        // Refines charWidth from a pair on one line that has a visible gap and whose extent is
        // below the estimate. If the next run starts inside the estimated span, the spacing
        // between the two starts is spread over the characters. For example, X 0, extent 30, 10
        // characters, estimate 5: a next run at X 40 satisfies 30 < 40 < 50, so charWidth becomes
        // 40 / 10 = 4.
        for (int index = 0; index < runs.Count - 1; index++)
        {
            if (runs[index].Position.X + runs[index].FontSize < runs[index + 1].Position.X && runs[index].FontSize < runs[index].Text.Length * charWidth && IsSeparated(runs[index], runs[index + 1]))
            {
                if (runs[index + 1].Position.X < runs[index].Position.X + runs[index].Text.Length * charWidth)
                {
                    if (Math.Abs(runs[index + 1].Position.X - runs[index].Position.X) != 0)
                        charWidth = Math.Abs(runs[index + 1].Position.X - runs[index].Position.X) / runs[index].Text.Length;
                }
            }
        }
        lineHeight /= runs.Count;
        lastY = top;
        var spaces = 0; int column = 0;
        // Indents the first run by its offset from the leftmost run, measured in character widths.
        if (runs[0].Position.X - left > 0)
            spaces = Round((runs[0].Position.X - left) / charWidth);
        builder.Append(' ', spaces);
        var lastHeight = runs[0].Height; builder.Append(runs[0].Text);
        column += runs[0].Text.Length + spaces;
        FontBackend lastFont = runs[0].Font;
        for (int index = 1; index < runs.Count; index++)
        {
            // The Y changed. The next branches decide between a new line and the same visual line.
            if (lastY != runs[index].Position.Y)
            {
                // A run further left than the previous one on a different Y starts a new line. One
                // decoded separator is appended, or two when the vertical jump exceeds twice the
                // average run height. The line is then re-indented to its absolute column.
                if (runs[index].Position.X < runs[index - 1].Position.X)
                {
                    if (Math.Abs(lastY - runs[index].Position.Y) > lineHeight * 2)
                        builder.Append(ResourceStrings.DecodeString("", 62857));
                    builder.Append(ResourceStrings.DecodeString("", 62857));
                    column = 0;
                    spaces = Round((runs[index].Position.X - left) / charWidth) - column;
                    if (spaces < 0)
                        spaces = 0;
                    builder.Append(' ', spaces);
                }
                else if (lastY - lastHeight / 2 < runs[index].Position.Y)
                {
                    if (lastFont == runs[index].Font)
                    {
                        spaces = ComputeSpaces(runs, index, charWidth, left, column);
                        if (spaces < 0)
                            spaces = 0;
                        // With the same font, more than two gap spaces switch to absolute column
                        // alignment against the leftmost X, so wide gaps line up across lines.
                        if (spaces > 2)
                        {
                            spaces = Round((runs[index].Position.X - left) / charWidth) - column;
                        }
                        if (spaces < 0)
                            spaces = 0;
                        builder.Append(' ', spaces);
                    }
                    else
                    {
                        spaces = ComputeSpaces(runs, index, charWidth, left, column);
                        if (spaces < 0)
                            spaces = 0;
                        builder.Append(' ', spaces);
                    }
                }
                else
                {
                    // Falls to a new line when the run is right of the previous one but more than
                    // half a height lower.
                    if (Math.Abs(lastY - runs[index].Position.Y) > lineHeight * 2)
                        builder.Append(ResourceStrings.DecodeString("", 62857));
                    builder.Append(ResourceStrings.DecodeString("", 62857));
                    column = 0;
                    spaces = Round((runs[index].Position.X - left) / charWidth) - column;
                    if (spaces < 0)
                        spaces = 0;
                    builder.Append(' ', spaces);
                }
            }
            else
            {
                if (lastFont == runs[index].Font)
                {
                    spaces = ComputeSpaces(runs, index, charWidth, left, column);
                    if (spaces < 0)
                        spaces = 0;
                    if (spaces > 2)
                    {
                        spaces = Round((runs[index].Position.X - left) / charWidth) - column;
                    }
                    if (spaces < 0)
                        spaces = 0;
                    builder.Append(' ', spaces);
                }
                else
                {
                    spaces = ComputeSpaces(runs, index, charWidth, left, column);
                    if (spaces < 0)
                        spaces = 0;
                    builder.Append(' ', spaces);
                }
            }
            builder.Append(runs[index].Text);
            // column counts emitted characters on the current line, including padding. Absolute
            // alignment subtracts it to find how many spaces are still missing.
            column += runs[index].Text.Length + spaces;
            lastY = runs[index].Position.Y;
            lastHeight = runs[index].Height;
            lastFont = runs[index].Font;
        }
        return builder.ToString();
    }

    /// <summary>
    /// Orders runs top to bottom, largest Y first, then left to right. A run that is lower but
    /// within half of its own height of the other run, and further left, counts as the same line
    /// and sorts first. Ties fall back to the stream order in Index.
    /// </summary>
    class RunComparer : IComparer<TextRun>
    {
        public int Compare(TextRun textA, TextRun textB)
        {
            if (textA.Position.Y > textB.Position.Y)
            {
                if (textA.Position.X < textB.Position.X)
                    return -1;
                // A is higher but to the right. If B reaches up within half its height of A, they
                // share a line and B (the left one) goes first. Otherwise A, being higher, goes
                // first.
                if (textA.Position.X > textB.Position.X)
                    if (textB.Position.Y + textB.Height / 2 >= textA.Position.Y)
                        return 1;
                    else
                        return -1;
                if (textA.Index < textB.Index)
                    return -1;
                if (textA.Index > textB.Index)
                    return 1;
            }
            if (textA.Position.Y < textB.Position.Y)
            {
                // Mirror of the case above with A lower: A goes first only if it is left of B and
                // reaches within half its own height of B.
                if (textA.Position.X < textB.Position.X)
                    if (textA.Position.Y + textA.Height / 2 >= textB.Position.Y)
                        return -1;
                    else
                        return 1;
                if (textA.Position.X > textB.Position.X)
                    return 1;
                if (textA.Index < textB.Index)
                    return -1;
                if (textA.Index > textB.Index)
                    return 1;
            }
            if (textA.Position.X < textB.Position.X)
                return -1;
            if (textA.Position.X > textB.Position.X)
                return 1;
            if (textA.Index < textB.Index)
                return -1;
            if (textA.Index > textB.Index)
                return 1;
            return 0;
        }
    }

    /// <summary>
    /// Counts spaces between run index-1 and run index on one line. If either spacing value differs
    /// between the two runs, the result is the absolute column minus the current column. Otherwise
    /// the gap after the previous run's extent is scaled by the spacing values. If that yields more
    /// than one space, it is recomputed as gap / charWidth. For example, gap 10, CharSpacing 1 and
    /// WordSpacing 0.5 give 10000 / 100 = 100, so the result becomes 10 / 5 = 2 with charWidth 5.
    /// </summary>
    private static int ComputeSpaces(List<TextRun> runs, int index, float charWidth, float left, int column)
    {
        int spaces;
        var wordSpacing = runs[index].WordSpacing;
        if (runs[index - 1].CharSpacing != runs[index].CharSpacing || wordSpacing != runs[index - 1].WordSpacing)
        {
            spaces = Round((runs[index].Position.X - left) / charWidth) - column;
        }
        else
        {
            spaces = Round((-runs[index - 1].FontSize + runs[index].Position.X - runs[index - 1].Position.X) * 1000 / (runs[index].CharSpacing * 200 * wordSpacing));
            if (spaces > 1)
                spaces = Round((-runs[index - 1].FontSize + runs[index].Position.X - runs[index - 1].Position.X) / charWidth);
        }
        return spaces;
    }

    /// <summary>
    /// Adds 0.5 and truncates toward zero: 2.5 gives 3 and 2.4 gives 2. Negative values truncate
    /// upward, so -1.7 gives -1. Callers clamp negatives to 0 afterwards.
    /// </summary>
    private static int Round(float value)
    {
        return (int)(value + 0.5f);
    }

    /// <summary>
    /// Maps the translation into an upright frame based on the dominant part of the matrix. For [-1
    /// 0 0 -1 30 40] the diagonal dominates and both entries are negative, so the result is (-30,
    /// -40). For [0 1 -1 0 e f] the off-diagonal dominates and c &lt; 0, giving (f, -e). For [0 -1
    /// 1 0 e f], b &lt; 0 gives (-f, e). Otherwise (e, f) is returned unchanged.
    /// </summary>
    private static PointF GetOrigin(float[] matrix)
    {
        float diagonal = Math.Abs(matrix[0]) + Math.Abs(matrix[3]), offDiagonal = Math.Abs(matrix[1]) + Math.Abs(matrix[2]);
        if (diagonal > offDiagonal && matrix[0] < 0 && matrix[3] < 0)
        {
            return new PointF(-matrix[4], -matrix[5]);
        }
        if (Math.Abs(matrix[0]) + Math.Abs(matrix[3]) < Math.Abs(matrix[1]) + Math.Abs(matrix[2]))
        {
            if (matrix[1] < 0)
                return new PointF(-matrix[5], matrix[4]);
        }
        if (Math.Abs(matrix[0]) + Math.Abs(matrix[3]) < Math.Abs(matrix[1]) + Math.Abs(matrix[2]))
        {
            if (matrix[2] < 0)
                return new PointF(matrix[5], -matrix[4]);
        }
        return new PointF(matrix[4], matrix[5]);
    }

    /// <summary>
    /// Treats space, tab and carriage return as blank. Line feed is not included.
    /// </summary>
    private static bool IsBlank(char value)
    {
        if (value == ' ' || value == '\t' || value == '\r')
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True for equal Y, or for a second run that is not left of the first and lies within half of
    /// the first run's height below it. In ArrangeRuns this qualifies a pair for refining the
    /// character width.
    /// </summary>
    private static bool IsSeparated(TextRun first, TextRun second)
    {
        if (first.Position.Y == second.Position.Y)
        {
            return true;
        }
        if (second.Position.X < first.Position.X)
            return false;
        else if (first.Position.Y - first.Height / 2 < second.Position.Y)
            return true;
        return false;
    }

    /// <summary>
    /// Strings are decoded, measured and widened by spacing extras. Numeric elements are kerning in
    /// thousandths of the font size, where negative values move right. For example, -250 at size 12
    /// gives an offset of 3. With a space width of 4, 3 ≥ 2, so (int)(0.75 + 0.5) = 1 space is
    /// inserted. The last element's offset is ignored.
    /// </summary>
    private static void AddTextArray(List<TextRun> runs, float[] matrix, ref int index, TextState state, bool continued, ShowTextArray operation)
    {
        var text = new StringBuilder();
        float scale = GetScale(matrix);
        float width = 0;
        float height = state.Font.GetLineHeight(state.FontSize) * scale;
        for (int position = 0; position < operation.Elements.Length; position++)
        {
            if (operation.Elements[position] is PdfString)
            {
                String decoded = state.Font.ToText(operation.Elements[position] as PdfString);
                float measured = state.Font.MeasureString(operation.Elements[position] as PdfString, state.FontSize);
                float wordExtra = GetWordSpacingWidth(state, decoded);
                StringBuilder part = new StringBuilder(decoded);
                float charExtra = ApplyCharSpacing(state, part);
                // Width = (glyph advance + extras) × horizontal scale percent × matrix scale /
                // 100. For example, 50 × 100 × 1 / 100 = 50.
                width += (measured + wordExtra + charExtra) * state.HorizontalScale * scale / 100;
                text.Append(part);
            }
            else
            {
                float offset = (-(float)operation.Elements[position] * state.FontSize / 1000);
                if (position != operation.Elements.Length - 1)
                {
                    if (offset > 0)
                    {
                        float spaceWidth = GetSpaceWidth(state);
                        if (offset >= spaceWidth / 2)
                            text.Append(' ', (int)(offset / spaceWidth + 0.5f));
                    }
                    width += offset * state.HorizontalScale * scale / 100;
                }
            }
        }
        // A new run is created only when not continuing. Otherwise the text joins the last run,
        // which may have come from any earlier show operator.
        if (!continued)
        {
            runs.Add(new TextRun(GetOrigin(matrix), text, state.Font, state.FontSize, width, height, index, scale));
            index++;
            return;
        }
        // When continuing, CharSpacing adds padding spaces rounded from CharSpacing / space width,
        // and grows the extent by the same amount.
        if (state.CharSpacing != 0)
        {
            runs[runs.Count - 1].Text.Append(' ', (int)(state.CharSpacing / GetSpaceWidth(state) + 0.5f));
            width += state.CharSpacing * state.HorizontalScale * scale / 100;
        }
        runs[runs.Count - 1].Text.Append(text);
        // The last run's FontSize grows by the new width, keeping its extent up to date for
        // ArrangeRuns.
        runs[runs.Count - 1].FontSize += width;
    }

    /// <summary>
    /// Same as AddTextArray for a single string: the run is either started fresh at the render
    /// matrix origin or appended to the last run with its extent grown.
    /// </summary>
    private static void AddText(List<TextRun> runs, float[] matrix, ref int index, TextState state, bool continued, ShowTextObject operation)
    {
        float measured = state.Font.MeasureString(operation.Text, state.FontSize);
        String decoded = state.Font.ToText(operation.Text);
        float wordExtra = GetWordSpacingWidth(state, decoded);
        StringBuilder text = new StringBuilder(decoded);
        float charExtra = ApplyCharSpacing(state, text);
        float scale = GetScale(matrix);
        float width = (measured + wordExtra + charExtra) * state.HorizontalScale * scale / 100;
        float height = state.Font.GetLineHeight(state.FontSize) * scale;
        if (!continued)
        {
            runs.Add(new TextRun(GetOrigin(matrix), text, state.Font, state.FontSize, width, height, index, scale));
            index++;
            return;
        }
        if (state.CharSpacing != 0)
        {
            runs[runs.Count - 1].Text.Append(' ', (int)(state.CharSpacing / GetSpaceWidth(state) + 0.5f));
            width += state.CharSpacing * state.HorizontalScale * scale / 100;
        }
        runs[runs.Count - 1].Text.Append(text);
        runs[runs.Count - 1].FontSize += width;
    }

    /// <summary>
    /// Always adds a fresh run at the already-advanced render matrix. The caller bumps the index.
    /// </summary>
    private static void AddNextLineText(List<TextRun> runs, float[] matrix, int index, TextState state, NextLineShowTextObject operation)
    {
        float measured = state.Font.MeasureString(operation.Text, state.FontSize);
        String decoded = state.Font.ToText(operation.Text);
        float wordExtra = GetWordSpacingWidth(state, decoded);
        StringBuilder text = new StringBuilder(decoded);
        float charExtra = ApplyCharSpacing(state, text);
        float scale = GetScale(matrix);
        float width = (measured + wordExtra + charExtra) * state.HorizontalScale * scale / 100;
        float height = state.Font.GetLineHeight(state.FontSize) * scale;
        runs.Add(new TextRun(GetOrigin(matrix), text, state.Font, state.FontSize, width, height, index, scale));
    }

    /// <summary>
    /// Identical in effect to AddNextLineText. The spacing values have already been stored in state
    /// by the caller.
    /// </summary>
    private static void AddSpacedNextLineText(List<TextRun> runs, float[] matrix, int index, TextState state, SetSpacingNextLineShowTextObject operation)
    {
        float measured = state.Font.MeasureString(operation.Text, state.FontSize);
        String decoded = state.Font.ToText(operation.Text);
        float wordExtra = GetWordSpacingWidth(state, decoded);
        StringBuilder text = new StringBuilder(decoded);
        float charExtra = ApplyCharSpacing(state, text);
        float scale = GetScale(matrix);
        float width = (measured + wordExtra + charExtra) * state.HorizontalScale * scale / 100;
        float height = state.Font.GetLineHeight(state.FontSize) * scale;
        runs.Add(new TextRun(GetOrigin(matrix), text, state.Font, state.FontSize, width, height, index, scale));
    }

    /// <summary>
    /// Extra advance from word spacing: CharSpacing times the number of U+0020 characters. It is
    /// applied only when the font has a space glyph and is not both an EmbeddedFont and a
    /// CompositeFont.
    /// </summary>
    private static float GetWordSpacingWidth(TextState state, String text)
    {
        if (state.CharSpacing != 0)
            if (!(state.Font is EmbeddedFont && state.Font is CompositeFont) && state.Font.HasGlyph(' '))
                return CountSpaces(text) * state.CharSpacing;
        return 0;
    }

    /// <summary>
    /// If WordSpacing is at least half a space wide, the decoded filler string is inserted count
    /// times after each character except the last, and WordSpacing is added to the extra once per
    /// insertion. With a one-character filler and count 1, "ab" becomes a, filler, b, and the extra
    /// equals one WordSpacing. Otherwise WordSpacing is added once regardless of length.
    /// </summary>
    private static float ApplyCharSpacing(TextState state, StringBuilder text)
    {
        var spaceWidth = GetSpaceWidth(state);
        float extra = 0f;
        if (state.WordSpacing >= spaceWidth / 2)
        {
            int count;
            count = (int)(state.WordSpacing / spaceWidth + 0.5f);
            int position = 0;
            while (position < text.Length - 1)
            {
                text.Insert(position + 1, ResourceStrings.DecodeString("", 57733), count);
                extra += state.WordSpacing;
                position += count + 1;
            }
        }
        else
        {
            extra += state.WordSpacing;
        }
        return extra;
    }

    /// <summary>
    /// Falls back to 0.4 × size when the font reports zero width. For example, size 10 gives 4.
    /// This keeps the divisions by space width finite.
    /// </summary>
    private static float GetSpaceWidth(TextState state)
    {
        var width = state.Font.GetCharWidth(' ', state.FontSize);
        if (width == 0)
        {
            width = 0.4f * state.FontSize;
        }
        return width;
    }

    /// <summary>
    /// Counts only U+0020. For example, "a b c" gives 2. Tabs and other blanks are not counted.
    /// </summary>
    private static int CountSpaces(String text)
    {
        int count = 0;
        for (int position = text.IndexOf(' ', 0); position != -1; position = text.IndexOf(' ', position + 1))
            count++;
        return count;
    }

    /// <summary>
    /// Approximates the uniform scale from the unit-square diagonal. Identity gives sqrt((1 + 1) /
    /// 2) = 1, and a scale of 2 gives sqrt((4 + 4) / 2) = 2.
    /// </summary>
    private static float GetScale(float[] matrix)
    {
        return (float)Math.Sqrt(((matrix[0] + matrix[2]) * (matrix[0] + matrix[2]) + (matrix[1] + matrix[3]) * (matrix[1] + matrix[3])) / 2);
    }

    /// <summary>
    /// Translates by (tx, ty) mapped through the linear part, per the Td operator. With a = 2, an
    /// offset of (10, 0) adds 20 to e.
    /// </summary>
    private static void MoveText(ref float[] matrix, MoveTextPosition operation)
    {
        matrix[4] += operation.OffsetX * matrix[0] + operation.OffsetY * matrix[2];
        matrix[5] += operation.OffsetX * matrix[1] + operation.OffsetY * matrix[3];
    }

    private static void MoveTextAndSetLeading(ref float[] matrix, MoveTextPositionAndSetLeading operation)
    {
        matrix[4] += operation.OffsetX * matrix[0] + operation.OffsetY * matrix[2];
        matrix[5] += operation.OffsetX * matrix[1] + operation.OffsetY * matrix[3];
    }

    /// <summary>
    /// Moves down by the leading along the text matrix's y axis, which is equivalent to a Td of (0,
    /// -leading).
    /// </summary>
    private static void NextLine(ref float[] matrix, float leading)
    {
        matrix[4] -= leading * matrix[2];
        matrix[5] -= leading * matrix[3];
    }

    /// <summary>
    /// Replaces the backend only when the resource resolves to a dictionary, so an unknown name
    /// keeps the previous font.
    /// </summary>
    private static void SetFont(ref TextState state, FileOptions options, SetFontAndSize operation)
    {
        var resource = options.Lookup(operation.FontName, ResourceKind.Font);
        var dictionary = resource as PdfDictionary2;
        if (dictionary != null)
        {
            state.Font = FontBackend.CreateBackend(resource as PdfDictionary2);
        }
        state.FontSize = (operation.FontSize);
    }

    private static void SetMatrix(ref float[] matrix, SetTextMatrix operation)
    {
        matrix[0] = operation.MatrixA;
        matrix[1] = operation.MatrixB;
        matrix[2] = operation.MatrixC;
        matrix[3] = operation.MatrixD;
        matrix[4] = operation.MatrixE;
        matrix[5] = operation.MatrixF;
    }

    private static void ResetMatrix(ref float[] matrix)
    {
        matrix[0] = 1;
        matrix[1] = 0;
        matrix[2] = 0;
        matrix[3] = 1;
        matrix[4] = 0;
        matrix[5] = 0;
    }

    /// <summary>
    /// Builds the operand matrix and premultiplies it, so ctm becomes operand × ctm.
    /// </summary>
    private static void Concat(ref float[] matrix, ConcatMatrix operation)
    {
        PreMultiply(new float[]{operation.ScaleX, operation.ShearY, operation.ShearX, operation.ScaleY, operation.TranslateX, operation.TranslateY}, ref matrix);
    }

    /// <summary>
    /// result = left × right for affine matrices in row-vector form. result must not be the same
    /// array as left, because entries are overwritten while still being read.
    /// </summary>
    private static void Multiply(float[] left, float[] right, ref float[] result)
    {
        result[0] = left[0] * right[0] + left[1] * right[2];
        result[1] = left[0] * right[1] + left[1] * right[3];
        result[2] = left[2] * right[0] + left[3] * right[2];
        result[3] = left[2] * right[1] + left[3] * right[3];
        result[4] = left[4] * right[0] + left[5] * right[2] + right[4];
        result[5] = left[4] * right[1] + left[5] * right[3] + right[5];
    }

    /// <summary>
    /// Computes all six entries into locals before writing, because right is both an input and the
    /// output.
    /// </summary>
    private static void PreMultiply(float[] left, ref float[] right)
    {
        float m0 = left[0] * right[0] + left[1] * right[2];
        float m1 = left[0] * right[1] + left[1] * right[3];
        float m2 = left[2] * right[0] + left[3] * right[2];
        float m3 = left[2] * right[1] + left[3] * right[3];
        float m4 = left[4] * right[0] + left[5] * right[2] + right[4];
        float m5 = left[4] * right[1] + left[5] * right[3] + right[5];
        right[0] = m0;
        right[1] = m1;
        right[2] = m2;
        right[3] = m3;
        right[4] = m4;
        right[5] = m5;
    }

    /// <summary>
    /// Mutable text parameters copied on SaveState and restored on RestoreState. HorizontalScale is
    /// a percentage, defaulting to 100, that the width formulas divide by 100.
    /// </summary>
    class TextState
    {
        private float wordSpacing, charSpacing, horizontalScale, leading, fontSize;
        private FontBackend font;
        private PaintMode renderMode;
        private float rise;

        public float WordSpacing
        {
            get
            {
                return wordSpacing;
            }
            set
            {
                wordSpacing = value;
            }
        }

        public float CharSpacing
        {
            get
            {
                return charSpacing;
            }
            set
            {
                charSpacing = value;
            }
        }

        public float HorizontalScale
        {
            get
            {
                return horizontalScale;
            }
            set
            {
                horizontalScale = value;
            }
        }

        public float Leading
        {
            get
            {
                return leading;
            }
            set
            {
                leading = value;
            }
        }

        public float FontSize
        {
            get
            {
                return fontSize;
            }
            set
            {
                fontSize = value;
            }
        }

        public PaintMode RenderMode
        {
            get
            {
                return renderMode;
            }
            set
            {
                renderMode = value;
            }
        }

        public float Rise
        {
            get
            {
                return rise;
            }
            set
            {
                rise = value;
            }
        }

        public FontBackend Font
        {
            get
            {
                return font;
            }
            set
            {
                font = value;
            }
        }

        /// <summary>
        /// Restores the same defaults as the parameterless constructor, including a null font,
        /// which makes show operators skipped until a font is set.
        /// </summary>
        public void ResetState()
        {
            wordSpacing = 0;
            charSpacing = 0;
            horizontalScale = 100;
            leading = 0;
            fontSize = 0;
            renderMode = PaintMode.Fill;
            rise = 0;
            font = null;
        }

        public TextState()
        {
            wordSpacing = 0;
            charSpacing = 0;
            horizontalScale = 100;
            leading = 0;
            fontSize = 0;
            renderMode = PaintMode.Fill;
            rise = 0;
            font = null;
        }

        /// <summary>
        /// Copies every field. The font backend is shared by reference rather than duplicated.
        /// </summary>
        public TextState(TextState other)
        {
            wordSpacing = other.wordSpacing;
            charSpacing = other.charSpacing;
            horizontalScale = other.horizontalScale;
            leading = other.leading;
            fontSize = other.fontSize;
            renderMode = other.renderMode;
            rise = other.rise;
            font = other.font;
        }
    }

}
