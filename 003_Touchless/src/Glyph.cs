/*
 * Models PDF content-stream operators for painting and clipping paths, text objects, text state,
 * text positioning and showing, and glyph metrics, each as a small immutable value type behind
 * IContentOperator. Each type takes its operands in the constructor, keeps them in get-only
 * properties and reports its own OperatorType tag. WriteContent serializes the operator as its
 * operands in order, each followed by a single space, and then the operator token, with no leading
 * or trailing whitespace. WriteTo writes no bytes itself; it passes the same MemoryStream and the
 * operator to GraphicsWriter.WriteSegment.
 */
using System.IO;

/// <summary>
/// Emits B*, the PDF operator that fills the current path with the even-odd rule and then strokes
/// it; with no operands, WriteContent writes only the two-byte token.
/// </summary>
internal struct FillStrokeEvenOddOperator : IContentOperator
{
    /// <summary>
    /// Each type in this file returns a different OperatorType member here.
    /// </summary>
    public OperatorType Type => OperatorType.FillStrokeEvenOdd;

    public void WriteContent(MemoryStream stream)
    {
        stream.WriteByte((byte)'B');
        stream.WriteByte((byte)'*');
    }

    /// <summary>
    /// Writes nothing itself: the stream and this operator go to GraphicsWriter.WriteSegment, the
    /// same route every operator in this file takes.
    /// </summary>
    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits b, which closes the current subpath, fills it with the nonzero winding rule and strokes
/// it; the token is a single letter, so one byte is written.
/// </summary>
internal struct CloseFillStrokeOperator : IContentOperator
{
    public OperatorType Type => OperatorType.CloseFillStroke;

    public void WriteContent(MemoryStream stream)
    {
        stream.WriteByte((byte)'b');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits b*, the closing fill-and-stroke form that uses the even-odd rule instead of nonzero.
/// </summary>
internal struct CloseFillStrokeEvenOddOperator : IContentOperator
{
    public OperatorType Type => OperatorType.CloseFillStrokeEvenOdd;

    public void WriteContent(MemoryStream stream)
    {
        stream.WriteByte((byte)'b');
        stream.WriteByte((byte)'*');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits n, which ends the path without filling or stroking it; in PDF this is the usual way to
/// apply a pending W or W* clip without painting anything.
/// </summary>
internal struct EndPathOperator : IContentOperator
{
    public OperatorType Type => OperatorType.EndPath;

    public void WriteContent(MemoryStream stream)
    {
        stream.WriteByte((byte)'n');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits W, which marks the current path as a clipping path under the nonzero rule; in PDF the clip
/// takes effect only after the next path-painting operator, such as n or B*.
/// </summary>
internal struct ClipNonZeroOperator : IContentOperator
{
    public OperatorType Type => OperatorType.ClipNonZero;

    public void WriteContent(MemoryStream stream)
    {
        stream.WriteByte((byte)'W');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits W*, the even-odd form of W, which likewise needs a following painting operator before it
/// applies.
/// </summary>
internal struct ClipEvenOddOperator : IContentOperator
{
    public OperatorType Type => OperatorType.ClipEvenOdd;

    public void WriteContent(MemoryStream stream)
    {
        stream.WriteByte((byte)'W');
        stream.WriteByte((byte)'*');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits BT, which opens a text object; in PDF it must be paired with a later ET, and the text
/// positioning and showing operators in this file belong between the two.
/// </summary>
internal struct BeginTextOperator : IContentOperator
{
    public OperatorType Type => OperatorType.BeginText;

    public void WriteContent(MemoryStream stream)
    {
        stream.WriteByte((byte)'B');
        stream.WriteByte((byte)'T');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits ET, which closes the text object opened by BT. Unlike its neighbours it is declared as a
/// class, so instances are references, but it carries no state for copies to disagree about.
/// </summary>
internal class EndTextOperator : IContentOperator
{
    public OperatorType Type => OperatorType.EndText;

    public void WriteContent(MemoryStream stream)
    {
        stream.WriteByte((byte)'E');
        stream.WriteByte((byte)'T');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits Tc with one operand, the extra space added after every glyph. For a spacing of 0.5, the
/// output is WriteNumber's text for 0.5, then a space, then Tc.
/// </summary>
internal struct SetCharSpacingOperator : IContentOperator
{
    public SetCharSpacingOperator(float spacing)
    {
        Spacing = spacing;
    }

    public OperatorType Type => OperatorType.SetCharSpacing;

    public float Spacing { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(Spacing, stream);
        // The space keeps the number and the operator from running together into a single token.
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'c');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits Tw; in PDF this extra spacing applies only at single-byte code 32 in shown strings, not
/// after every glyph as Tc does.
/// </summary>
internal struct SetWordSpacingOperator : IContentOperator
{
    public SetWordSpacingOperator(float wordSpacing)
    {
        WordSpacing = wordSpacing;
    }

    public OperatorType Type => OperatorType.SetWordSpacing;

    public float WordSpacing { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(WordSpacing, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'w');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits Tz. The operand is a percentage of normal glyph width, so 100 means no scaling and 50
/// squeezes glyphs to half width.
/// </summary>
internal struct SetHorizontalScalingOperator : IContentOperator
{
    public SetHorizontalScalingOperator(float scale)
    {
        Scale = scale;
    }

    public OperatorType Type => OperatorType.SetHorizontalScaling;

    public float Scale { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(Scale, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'z');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits TL, the leading that T*, the single-quote operator and the double-quote operator use to
/// step down to the next line.
/// </summary>
internal struct SetTextLeadingOperator : IContentOperator
{
    public SetTextLeadingOperator(float leading)
    {
        Leading = leading;
    }

    public OperatorType Type => OperatorType.SetTextLeading;

    public float Leading { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(Leading, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'L');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits Tf with the font resource name first and the size second, the operand order PDF requires.
/// The name goes through PdfName.Write and the size through WriteNumber, like the other numeric
/// operands.
/// </summary>
internal struct SetFontOperator : IContentOperator
{
    public SetFontOperator(string fontName, float fontSize)
    {
        FontName = fontName;
        FontSize = fontSize;
    }

    public OperatorType Type => OperatorType.SetFont;

    public string FontName { get; }

    public float FontSize { get; }

    public void WriteContent(MemoryStream stream)
    {
        PdfName.Write(stream, FontName);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(FontSize, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'f');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits Tr with an integer render mode. PDF defines modes 0 to 7, covering fill, stroke, invisible
/// and clipping combinations, and any other value is written as given.
/// </summary>
internal struct SetTextRenderModeOperator : IContentOperator
{
    public SetTextRenderModeOperator(int renderMode)
    {
        RenderMode = renderMode;
    }

    public OperatorType Type => OperatorType.SetTextRenderMode;

    public int RenderMode { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(RenderMode, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'r');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits Ts, which raises the baseline for a positive rise and lowers it for a negative one, as for
/// superscripts and subscripts.
/// </summary>
internal struct SetTextRiseOperator : IContentOperator
{
    public SetTextRiseOperator(float rise)
    {
        Rise = rise;
    }

    public OperatorType Type => OperatorType.SetTextRise;

    public float Rise { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(Rise, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'s');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits Td with OffsetX and then OffsetY. The move is measured from the start of the current line,
/// not from the current glyph position.
/// </summary>
internal struct MoveTextPositionOperator : IContentOperator
{
    public MoveTextPositionOperator(float offsetX, float offsetY)
    {
        OffsetX = offsetX;
        OffsetY = offsetY;
    }

    public OperatorType Type => OperatorType.MoveTextPosition;

    public float OffsetX { get; }

    public float OffsetY { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(OffsetX, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(OffsetY, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'d');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits TD, which moves like Td but also sets the leading to the negated vertical operand: a
/// TranslateY of -14 sets the leading to 14, so later T* steps repeat that spacing.
/// </summary>
internal struct MoveTextSetLeadingOperator : IContentOperator
{
    public MoveTextSetLeadingOperator(float translateX, float translateY)
    {
        TranslateX = translateX;
        TranslateY = translateY;
    }

    public OperatorType Type => OperatorType.MoveTextSetLeading;

    public float TranslateX { get; }

    public float TranslateY { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(TranslateX, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(TranslateY, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'D');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits Tm with six operands in the order a b c d e f; they replace both the text matrix and the
/// line matrix rather than combining with the earlier values. For example, identity with a move to
/// (72, 720) is written as 1 0 0 1 72 720.
/// </summary>
internal struct SetTextMatrixOperator : IContentOperator
{
    public SetTextMatrixOperator(float a, float b, float c, float d, float e, float f)
    {
        MatrixA = a;
        MatrixB = b;
        MatrixC = c;
        MatrixD = d;
        MatrixE = e;
        MatrixF = f;
    }

    public OperatorType Type => OperatorType.SetTextMatrix;

    public float MatrixA { get; }

    public float MatrixB { get; }

    public float MatrixC { get; }

    public float MatrixD { get; }

    public float MatrixE { get; }

    public float MatrixF { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(MatrixA, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(MatrixB, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(MatrixC, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(MatrixD, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(MatrixE, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(MatrixF, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'m');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits T*, which takes no operands and moves down by the leading last set with TL or TD.
/// </summary>
internal struct NextLineOperator : IContentOperator
{
    public OperatorType Type => OperatorType.NextLine;

    public void WriteContent(MemoryStream stream)
    {
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'*');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits Tj after its string operand.
/// </summary>
internal struct ShowTextOperator : IContentOperator
{
    public ShowTextOperator(PdfString text)
    {
        Text = text;
    }

    public OperatorType Type => OperatorType.ShowText;

    public PdfString Text { get; }

    public void WriteContent(MemoryStream stream)
    {
        // PdfString.Write gets a new PdfWriteContext over the same stream, so the string's bytes
        // land just before the space and the token.
        Text.Write(new PdfWriteContext(stream));
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'j');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits the single-quote operator, which acts like T* followed by Tj with the same string; the
/// character literal needs an escaped quote.
/// </summary>
internal struct NextLineShowTextOperator : IContentOperator
{
    public NextLineShowTextOperator(PdfString text)
    {
        Text = text;
    }

    public OperatorType Type => OperatorType.NextLineShowText;

    public PdfString Text { get; }

    public void WriteContent(MemoryStream stream)
    {
        Text.Write(new PdfWriteContext(stream));
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'\'');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits the double-quote operator, which sets word spacing and character spacing and then acts
/// like the single-quote operator. The constructor takes word spacing before character spacing, the
/// same order the operands are written in, so swapping the arguments would swap their meaning in
/// the output.
/// </summary>
internal struct SetSpacingNextLineShowTextOperator : IContentOperator
{
    public SetSpacingNextLineShowTextOperator(float wordSpacing, float charSpacing, PdfString text)
    {
        WordSpacing = wordSpacing;
        CharSpacing = charSpacing;
        Text = text;
    }

    public OperatorType Type => OperatorType.SetSpacingNextLineShowText;

    public float WordSpacing { get; }

    public float CharSpacing { get; }

    public PdfString Text { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(WordSpacing, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(CharSpacing, stream);
        stream.WriteByte((byte)' ');
        Text.Write(new PdfWriteContext(stream));
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'"');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits TJ with an array that mixes strings and numeric adjustments. In PDF each number is in
/// thousandths of the font size and is subtracted from the position, so -250 moves the next glyph
/// right by a quarter of the font size.
/// </summary>
internal struct ShowTextAdjustedOperator : IContentOperator
{
    public ShowTextAdjustedOperator(object[] operands)
    {
        Operands = operands;
    }

    public OperatorType Type => OperatorType.ShowTextAdjusted;

    public object[] Operands { get; }

    /// <summary>
    /// Brackets enclose the elements and nothing is written between them; an empty array gives []
    /// followed by a space and TJ.
    /// </summary>
    public void WriteContent(MemoryStream stream)
    {
        stream.WriteByte((byte)'[');
        for (int i = 0; i < Operands.Length; i++)
        {
            // Each element is tested with as: a PdfString writes itself, and anything else is
            // unboxed as float. Elements must therefore be PdfString or boxed float, since a null
            // element or a boxed double or int throws at the cast.
            PdfString text = Operands[i] as PdfString;
            if (text != null)
            {
                text.Write(new PdfWriteContext(stream));
            }
            else
            {
                TextHelpers.WriteNumber((float)Operands[i], stream);
            }
        }
        stream.WriteByte((byte)']');
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'T');
        stream.WriteByte((byte)'J');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits d0, which opens a Type 3 glyph description by giving its horizontal and vertical widths;
/// PDF requires WidthY to be 0.
/// </summary>
internal struct SetGlyphWidthOperator : IContentOperator
{
    public SetGlyphWidthOperator(float widthX, float widthY)
    {
        WidthX = widthX;
        WidthY = widthY;
    }

    public OperatorType Type => OperatorType.SetGlyphWidth;

    public float WidthX { get; }

    public float WidthY { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(WidthX, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(WidthY, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'d');
        stream.WriteByte((byte)'0');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}

/// <summary>
/// Emits d1 with the width followed by the glyph bounding box, lower-left corner then upper-right.
/// A 500-unit glyph spanning 0,0 to 450,700 is written as 500 0 0 0 450 700. In PDF, d1 also means
/// the glyph takes its colour from the graphics state.
/// </summary>
internal struct SetGlyphWidthBoundingBoxOperator : IContentOperator
{
    public SetGlyphWidthBoundingBoxOperator(float wx, float wy, float llX, float llY, float urX, float urY)
    {
        Wx = wx;
        Wy = wy;
        LlX = llX;
        LlY = llY;
        UrX = urX;
        UrY = urY;
    }

    public OperatorType Type => OperatorType.SetGlyphWidthBoundingBox;

    public float Wx { get; }

    public float Wy { get; }

    public float LlX { get; }

    public float LlY { get; }

    public float UrX { get; }

    public float UrY { get; }

    public void WriteContent(MemoryStream stream)
    {
        TextHelpers.WriteNumber(Wx, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(Wy, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(LlX, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(LlY, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(UrX, stream);
        stream.WriteByte((byte)' ');
        TextHelpers.WriteNumber(UrY, stream);
        stream.WriteByte((byte)' ');
        stream.WriteByte((byte)'d');
        stream.WriteByte((byte)'1');
    }

    public void WriteTo(MemoryStream stream)
    {
        GraphicsWriter.WriteSegment(stream, this);
    }
}
