/*
 * Breaks a string into lines that fit a width, positions each line, and turns each line into an
 * array of glyph runs and spacing offsets for PDF text output. Every change of text, font, format
 * or size calls Relayout. Relayout either word-wraps plain text through AppendWord and AddOrSplit,
 * or runs a complex-script path. That path itemizes the text, shapes right-to-left items, inserts
 * fill characters for justification, breaks items into lines and reorders each line visually. Both
 * paths fill the shared lines list, and the complex path also keeps shapedText, scriptItems,
 * lineStartItems and lineExtraSpacing. GetLineParts and GetLineOrigins read this stored state, so
 * they give results only after a layout has run.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Text;
using Bytescout.PDF;

internal class TextLayout
{
    private const string SingleSpace = " ";
    private const string TabSpaces = "   ";

    /// <summary>
    /// Extra width per line on the complex path. ResetExtraSpacing gives it one zero entry per
    /// line, PrepareJustification stores the width left over, ComputeExtraSpacing turns that into a
    /// per-space amount, and BuildComplexParts adds it for justified lines.
    /// </summary>
    private List<float> lineExtraSpacing;
    /// <summary>
    /// Index into scriptItems of the first item of each line, followed by a final entry of
    /// scriptItems.Count - 1. Line i spans items lineStartItems[i] up to lineStartItems[i + 1], so
    /// the line count is Count - 1.
    /// </summary>
    private List<int> lineStartItems;
    /// <summary>
    /// Items over shapedText. The last entry only marks the end position: loops stop at Count - 1,
    /// and an item's text runs to the next item's CharPosition.
    /// </summary>
    private List<UniscribeInterop.ScriptItem> scriptItems;
    /// <summary>
    /// Set by Relayout from FontRenderer.IsComplexText. It selects the complex or plain builder in
    /// GetLineParts and GetLineOrigin, and the neutral-stripping step in MeasureText.
    /// </summary>
    private bool isComplexScript;
    /// <summary>
    /// A working copy of text that shaping, normalization and fill insertion rewrite in place. Item
    /// CharPositions index into it, and each edit is followed by ShiftItems so later items keep
    /// pointing at the same characters.
    /// </summary>
    private string shapedText;
    private string text;
    private readonly List<string> lines;
    private PdfFont2 font;
    private StyleSettings format;
    /// <summary>
    /// Set by the auto-size constructor, GetComplexLineOrigin can overwrite this width for
    /// right-aligned lines.
    /// </summary>
    private SizeF size;
    /// <summary>
    /// True when the size was estimated rather than given. The Size setter and the bounds
    /// constructor clear it, and it changes alignment in GetLineOrigin, GetComplexLineOrigin and
    /// PrepareJustification.
    /// </summary>
    private bool autoSize;

    /// <summary>
    /// The getter returns the instance the layout uses. BuildPlainParts and BuildComplexParts
    /// change its Top while building and restore it before returning.
    /// </summary>
    public StyleSettings Format
    {
        get
        {
            return this.format;
        }
        set
        {
            // Stores the result of value.Clone() rather than the caller's instance, then lays out
            // again with the new settings.
            this.format = (value.Clone() as StyleSettings);
            this.Relayout();
        }
    }

    public int LineCount
    {
        get
        {
            return this.lines.Count;
        }
    }

    public PdfFont2 Font
    {
        get
        {
            return this.font;
        }
        set
        {
            // Stores a clone of the font and lays out again, because every width depends on it.
            this.font = (value.Clone() as PdfFont2);
            this.Relayout();
        }
    }

    /// <summary>
    /// Assigning a size switches off auto-size, so later origins no longer force left alignment or
    /// resize the width.
    /// </summary>
    public SizeF Size
    {
        get
        {
            return this.size;
        }
        set
        {
            this.size = value;
            this.autoSize = false;
            this.Relayout();
        }
    }

    /// <summary>
    /// Returns a new array each call, so changing the array leaves the layout's lines alone.
    /// </summary>
    public string[] Lines
    {
        get
        {
            return this.lines.ToArray();
        }
    }

    /// <summary>
    /// Runs no layout, so lines stays empty until SetText or a setter calls Relayout.
    /// </summary>
    public TextLayout()
    {
        this.lines = new List<string>();
        this.format = new StyleSettings();
        this.font = new PdfFont2(StandardFonts.Helvetica, 8f, false, false);
        this.size = new SizeF(0f, 0f);
        this.autoSize = true;
        this.text = string.Empty;
    }

    /// <summary>
    /// Unlike the setters, this keeps the given font and settings without cloning them, then lays
    /// out within the fixed bounds.
    /// </summary>
    public TextLayout(string text, PdfFont2 textFormat, SizeF bounds, StyleSettings layout)
    {
        this.lines = new List<string>();
        this.format = layout;
        this.font = textFormat;
        this.size = bounds;
        this.autoSize = false;
        this.text = text;
        this.Relayout();
    }

    /// <summary>
    /// Estimates a one-line box: the font's bounding-box width times the character count, with the
    /// height of one line. For example, 10 characters with a box width of 1.2 give a width of 12.
    /// Auto-size stays on.
    /// </summary>
    public TextLayout(string text, PdfFont2 textFormat, StyleSettings layout)
    {
        this.lines = new List<string>();
        this.format = layout;
        this.font = textFormat;
        int num = text.Length;
        // For complex text with strong characters, only strong characters are counted, so neutral
        // characters do not widen the estimate.
        if (FontRenderer.IsComplexText(text) && BidiText.HasStrong(text))
        {
            num = BidiText.CountStrong(text);
        }
        float width = textFormat.Backend.BoundingBox.Width * (float)num;
        float fontSize = textFormat.GetLineHeight();
        this.size = new SizeF(width, fontSize);
        this.autoSize = true;
        this.text = text;
        this.Relayout();
    }

    public void SetText(string text)
    {
        this.text = text;
        this.Relayout();
    }

    /// <summary>
    /// Each origin comes from GetLineOrigin, which can change format.Mode and size.Width on the
    /// way, so calling this can alter later results.
    /// </summary>
    public PointF[] GetLineOrigins()
    {
        PointF[] array = new PointF[this.lines.Count];
        for (int i = 0; i < this.lines.Count; i++)
        {
            array[i] = this.GetLineOrigin(i);
        }
        return array;
    }

    /// <summary>
    /// Counts only ' ' characters, so tabs are not counted. An empty string gives 0, and "a b  c"
    /// gives 3.
    /// </summary>
    public static int CountSpaces(string text)
    {
        int num = 0;
        int i = 0;
        while (i < text.Length)
        {
            // IndexOf jumps straight to the next space. Setting i to it and then incrementing
            // moves past that space.
            int index = text.IndexOf(' ', i);
            if (index != -1)
            {
                num++;
                i = index;
            }
            i++;
        }
        return num;
    }

    /// <summary>
    /// The result holds glyph runs at even slots and text-space offsets at odd slots. The lines
    /// were wrapped for the same path, so the builder must match it.
    /// </summary>
    public object[] GetLineParts(int lineIndex)
    {
        if (this.isComplexScript)
        {
            return this.BuildComplexParts(lineIndex);
        }
        return this.BuildPlainParts(lineIndex);
    }

    private float MeasureText(string text)
    {
        // On the complex path, neutral characters are stripped from text that has strong
        // characters before measuring. Widths then match text that has been shaped.
        if (this.isComplexScript && BidiText.HasStrong(text))
        {
            text = BidiText.RemoveNeutrals(text);
        }
        return this.MeasurePlainText(text);
    }

    private PointF GetLineOrigin(int lineIndex)
    {
        // With auto-size on and Enabled off, the estimated width leaves no room to align, so any
        // mode other than Left is switched to Left on the stored format itself. The change
        // persists.
        if (this.autoSize && !this.format.Enabled && this.format.Mode != TextAlignment2.Left)
        {
            this.format.Mode = TextAlignment2.Left;
        }
        if (this.isComplexScript)
        {
            return this.GetComplexLineOrigin(lineIndex);
        }
        return this.GetPlainLineOrigin(lineIndex);
    }

    private void Relayout()
    {
        this.isComplexScript = FontRenderer.IsComplexText(this.text);
        // LayoutComplexText returns false when the text needs no complex handling, and plain
        // wrapping then builds the lines instead.
        if (this.isComplexScript && this.LayoutComplexText())
        {
            return;
        }
        this.LayoutPlainText();
    }

    /// <summary>
    /// For justified lines other than the last, the leftover width is spread over the spaces by
    /// raising Top. For example, width 100, text 80 and 4 spaces give Top += 5. The original Top is
    /// restored at the end.
    /// </summary>
    public object[] BuildPlainParts(int lineIndex)
    {
        float top = this.format.Top;
        string text = this.lines[lineIndex];
        int num2 = TextLayout.CountSpaces(text);
        if (lineIndex != this.lines.Count - 1 && this.format.Mode == TextAlignment2.Justify)
        {
            this.format.Top += (this.size.Width - this.MeasureText(text)) / num2;
        }
        object[] array;
        // With no extra word spacing, the whole line becomes a single glyph run and needs no
        // offsets.
        if (this.format.Top == 0f)
        {
            array = new object[]
            {
                this.font.Backend.ToGlyphs(text)
            };
        }
        else
        {
            // Each space closes a word, and each word takes a glyph slot followed by an offset
            // slot. The final word has no offset after it, which gives spaces * 2 + 1 slots.
            array = new object[num2 * 2 + 1];
            int num3 = 0;
            int i = 0;
            while (i < text.Length)
            {
                int num4 = text.IndexOf(' ', i);
                if (num4 != -1)
                {
                    this.SetPart(array, num3 * 2, text.Substring(i, num4 - i));
                    // The gap after a word is Top plus the width of a fixed character, converted
                    // by ToTextSpace into a PDF text-space adjustment.
                    this.SetOffset(array, num3 * 2, this.format.Top + this.font.MeasureWidth("ּ"));
                    num3++;
                    i = num4;
                    // When the space just consumed is the last character, the trailing slot gets a
                    // PdfString of a fixed character, so it is not left null.
                    if (i == text.Length - 1)
                    {
                        array[num3 * 2] = new PdfString("־");
                    }
                }
                else
                {
                    this.SetPart(array, num3 * 2, text.Substring(i, text.Length - i));
                    i = text.Length;
                }
                i++;
            }
        }
        this.format.Top = top;
        return array;
    }

    /// <summary>
    /// When the backend cannot turn the text into glyphs and returns null, the slot falls back to a
    /// PdfString.
    /// </summary>
    private void SetPart(object[] data, int offset, string text)
    {
        data[offset] = this.font.Backend.ToGlyphs(text);
        if (data[offset] == null)
        {
            data[offset] = new PdfString("־");
        }
    }

    /// <summary>
    /// The offset goes into the slot after the glyph run at offset, which keeps the run/offset
    /// pairs interleaved.
    /// </summary>
    private void SetOffset(object[] data, int offset, float text)
    {
        data[offset + 1] = this.ToTextSpace(text);
    }

    /// <summary>
    /// Starts from the font width, adds Left for each gap between characters and Top for each
    /// space, then scales by Width percent. For example, width 50, Left 1, 11 characters, 2 spaces,
    /// Top 3 and Width 100 give (50 + 10 + 6) * 1 = 66.
    /// </summary>
    private float MeasurePlainText(string text)
    {
        return (this.font.MeasureWidth(text) + (float)this.format.Left * (text.Length - 1) + TextLayout.CountSpaces(text) * this.format.Top) * this.format.Width / 100f;
    }

    private PointF GetPlainLineOrigin(int lineIndex)
    {
        string text = this.lines[lineIndex].Trim();
        float x = 0f;
        float y = (1f - this.format.Scale) * this.font.GetLineHeight();
        PointF result = new PointF(x, y);
        if (this.format.Mode == TextAlignment2.Center)
        {
            // Alignment measures the trimmed line, so leading and trailing spaces do not shift the
            // text.
            result.X += (this.size.Width - this.MeasureText(text)) / 2f;
        }
        if (this.format.Mode == TextAlignment2.Right)
        {
            result.X += this.size.Width - this.MeasureText(text);
        }
        if (this.format.Border == VerticalAlignment2.Top)
        {
            result.Y += lineIndex * this.format.Scale * this.font.GetLineHeight();
        }
        if (this.format.Border == VerticalAlignment2.Center)
        {
            result.Y += this.size.Height / 2f + (lineIndex - this.lines.Count) * this.format.Scale * this.font.GetLineHeight() / 2f;
        }
        if (this.format.Border == VerticalAlignment2.Bottom)
        {
            result.Y += this.size.Height + (lineIndex - this.lines.Count) * this.format.Scale * this.font.GetLineHeight();
        }
        return result;
    }

    /// <summary>
    /// If the text fits, it is added as a finished line and the empty string is returned. Otherwise
    /// character splitting adds every full chunk as a line and returns the remainder, which the
    /// caller keeps building on.
    /// </summary>
    private string AddOrSplit(string text)
    {
        float num = this.MeasureText(text);
        float width = this.size.Width;
        if (num <= width)
        {
            this.lines.Add(text);
            return string.Empty;
        }
        return this.SplitByCharacters(text);
    }

    /// <summary>
    /// Sums GetCharWidth per character and starts a new chunk when the next character would exceed
    /// the width. A chunk is never empty, so a character wider than the box still forms its own
    /// line. With width 10 and characters 4 wide, "abcde" adds "ab" and "cd" and returns "e".
    /// </summary>
    private string SplitByCharacters(string text)
    {
        string text2 = string.Empty;
        float num = 0f;
        for (int i = 0; i < text.Length; i++)
        {
            float num2 = this.font.GetCharWidth(text[i]);
            if (num + num2 > this.size.Width && text2 != string.Empty)
            {
                this.lines.Add(text2);
                text2 = string.Empty;
                num = 0f;
            }
            text2 += text[i].ToString();
            num += num2;
        }
        return text2;
    }

    /// <summary>
    /// text3 gathers the current word and text2 the current line. Spaces and tabs end a word, CR or
    /// LF end a line, and any other character extends the word.
    /// </summary>
    private void LayoutPlainText()
    {
        string text = this.text;
        this.lines.Clear();
        string text2 = string.Empty;
        string text3 = string.Empty;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == ' ' || text[i] == '\t')
            {
                this.AppendWhitespace(text, ref text2, ref text3, i);
            }
            else
            {
                if (text[i] == '\r' || text[i] == '\n')
                {
                    this.AppendLineBreak(text, ref text2, ref text3, ref i);
                }
                else
                {
                    text3 += text[i].ToString();
                }
            }
        }
        // Flushes the last word, then wraps whatever line text remains. A non-empty remainder
        // becomes the final line.
        this.AppendWord(ref text2, ref text3);
        text2 = this.AddOrSplit(text2);
        if (text2 != string.Empty)
        {
            this.lines.Add(text2);
        }
    }

    private void AppendWhitespace(string text, ref string line, ref string word, int i)
    {
        this.AppendWord(ref line, ref word);
        // A tab becomes three spaces on the line, so it is measured and drawn as that much blank
        // width.
        line += ((text[i] == ' ') ? " " : "   ");
    }

    private void AppendLineBreak(string text, ref string line, ref string word, ref int i)
    {
        this.AppendWord(ref line, ref word);
        line = this.AddOrSplit(line);
        if (line != string.Empty)
        {
            this.lines.Add(line);
            line = string.Empty;
        }
        // A CR directly followed by LF counts as one break: i is advanced past the LF so the loop
        // does not break the line a second time.
        if (i != text.Length - 1 && text[i] == '\r' && text[i + 1] == '\n')
        {
            i++;
        }
    }

    /// <summary>
    /// If the word does not fit on a non-empty line, the line is flushed first. A leftover of a
    /// single space is then dropped so the next line does not begin with it. Then the word is
    /// appended, and a line still too wide, as with a very long word, is split by characters.
    /// </summary>
    private void AppendWord(ref string line, ref string word)
    {
        float num = this.MeasureText(line) + this.MeasureText(word);
        float width = this.size.Width;
        if (num > width && line != string.Empty)
        {
            line = this.AddOrSplit(line);
            if (line == " ")
            {
                line = "";
            }
        }
        line += word;
        word = string.Empty;
        if (this.MeasureText(line) > this.size.Width)
        {
            line = this.AddOrSplit(line);
        }
    }

    /// <summary>
    /// For text with both a direction and strong characters, each character gets its own glyph
    /// slot, with offsets taken from ComputeKashidas. Other text is split at spaces as on the plain
    /// path. Top is changed for justification and restored before returning.
    /// </summary>
    public object[] BuildComplexParts(int lineIndex)
    {
        float top = this.format.Top;
        string text = this.lines[lineIndex].Trim();
        int num2 = TextLayout.CountSpaces(text);
        if (lineIndex != this.lines.Count - 1 && this.format.Mode == TextAlignment2.Justify)
        {
            // The justification amount is the per-space value computed during layout, not a new
            // measurement, because fill characters may already have been inserted.
            this.format.Top += this.lineExtraSpacing[lineIndex];
        }
        bool flag = BidiText.ClassifyDirection(text) != BidiText.Direction.Neutral;
        bool flag2 = BidiText.HasStrong(text);
        float[] array;
        float[] array2;
        this.ComputeKashidas(text, flag, flag2, out array, out array2);
        object[] array3;
        if (this.format.Top == 0f && (!flag || !flag2))
        {
            array3 = new object[]
            {
                this.font.Backend.ToGlyphs(text)
            };
        }
        else
        {
            if (!flag || !flag2)
            {
                array3 = new object[num2 * 2 + 1];
            }
            else
            {
                // One slot pair per non-space character. For "ab cd" (length 5, 1 space) this
                // gives (5 - 1 - 1) * 2 + 1 = 7 slots: glyphs at 0, 2, 4 and 6 with offsets
                // between them.
                array3 = new object[(text.Length - 1 - num2) * 2 + 1];
            }
            int num3 = 0;
            int i = 0;
            while (i < text.Length)
            {
                int num4 = text.IndexOf(' ', i);
                if (num4 != -1)
                {
                    if (!flag)
                    {
                        this.SetPart(array3, num3 * 2, text.Substring(i, num4 - i));
                        this.SetOffset(array3, num3 * 2, this.format.Top + this.font.MeasureWidth("ѐ"));
                    }
                    else if (!flag2)
                    {
                        this.SetPart(array3, num3 * 2, text.Substring(i, num4 - i));
                        // Directional text without strong characters uses only the line's stored
                        // extra spacing, not Top.
                        this.SetOffset(array3, num3 * 2, this.lineExtraSpacing[lineIndex] + this.font.MeasureWidth("ѐ"));
                    }
                    else
                    {
                        for (int j = i; j < num4; j++)
                        {
                            this.AddJoinedCharacter(lineIndex, text, array, array2, array3, num3, j, num4 - 1);
                            num3++;
                        }
                        // The loop above already advanced num3 once per character. This step back
                        // cancels the increment that follows, so the next word starts at the right
                        // slot.
                        num3--;
                    }
                    num3++;
                    i = num4;
                    if (i == text.Length - 1)
                    {
                        array3[num3 * 2] = new PdfString("Ў");
                    }
                }
                else
                {
                    if (!flag)
                    {
                        this.SetPart(array3, num3 * 2, text.Substring(i, text.Length - i));
                    }
                    else if (!flag2)
                    {
                        this.SetPart(array3, num3 * 2, text.Substring(i, text.Length - i));
                    }
                    else
                    {
                        for (int k = i; k < text.Length; k++)
                        {
                            this.AddJoinedCharacter(lineIndex, text, array, array2, array3, num3, k, text.Length - 1);
                            num3++;
                        }
                        num3--;
                    }
                    i = text.Length;
                }
                i++;
            }
        }
        this.format.Top = top;
        return array3;
    }

    /// <summary>
    /// Fills the arrays only when the line is directional and has strong characters; otherwise both
    /// stay null. Each entry starts as the character's width. A non-strong character's width is
    /// remembered as num. A strong character gets the padding -(num + width) / 2 and a negated
    /// width, and with zero width its padding is -(num * 5 / 3) / 2. For example, num 6 and width 4
    /// give padding -5 and entry -4.
    /// </summary>
    private void ComputeKashidas(string text, bool arab, bool persian, out float[] kasheedas, out float[] paddings)
    {
        kasheedas = null;
        paddings = null;
        if (!arab || !persian)
        {
            return;
        }
        kasheedas = new float[text.Length];
        paddings = new float[text.Length];
        float num = 0f;
        for (int i = 0; i < text.Length; i++)
        {
            paddings[i] = 0f;
            kasheedas[i] = this.font.GetCharWidth(text[i]);
            if (!BidiText.IsStrongChar(text[i]))
            {
                num = kasheedas[i];
            }
            else if (kasheedas[i] == 0f)
            {
                paddings[i] = -(num + num * 2f / 3f) / 2f;
            }
            else
            {
                paddings[i] = -(num + kasheedas[i]) / 2f;
                kasheedas[i] *= -1f;
            }
        }
    }

    /// <summary>
    /// Writes one character as a glyph slot and works out its offset from the sign of its entry and
    /// the next one, where positive marks non-strong and non-positive marks strong. The arrays must
    /// be non-null, which holds because the caller only uses this path when ComputeKashidas filled
    /// them.
    /// </summary>
    private void AddJoinedCharacter(int lineIndex, string text, float[] kasheedas, float[] paddings, object[] data, int offset, int index, int lastJustifiedIndex)
    {
        string text2 = new string(new char[]
        {
            text[index]
        });
        this.SetPart(data, offset * 2, text2);
        // At the end of a word, the line's last character gets no offset. Any other word end gets
        // the word gap, which is the extra spacing plus a fixed character's width, corrected by
        // the padding for strong characters.
        if (index == lastJustifiedIndex)
        {
            if (lastJustifiedIndex == text.Length - 1)
            {
                return;
            }
            if (kasheedas[index] > 0f)
            {
                this.SetOffset(data, offset * 2, this.lineExtraSpacing[lineIndex] + this.font.MeasureWidth("֊"));
                return;
            }
            this.SetOffset(data, offset * 2, -paddings[index] + kasheedas[index] + this.lineExtraSpacing[lineIndex] + this.font.MeasureWidth("֊"));
            return;
        }
        if (kasheedas[index] > 0f)
        {
            if (kasheedas[index + 1] > 0f)
            {
                this.SetOffset(data, offset * 2, 0f);
                return;
            }
            this.SetOffset(data, offset * 2, paddings[index + 1]);
            return;
        }
        if (kasheedas[index + 1] > 0f)
        {
            this.SetOffset(data, offset * 2, -paddings[index] + kasheedas[index]);
            return;
        }
        // Between two strong characters, the offset also takes off the nearest earlier positive
        // entry.
        float num2 = this.FindPreviousKashida(kasheedas, index);
        this.SetOffset(data, offset * 2, -num2 - 2f * paddings[index] + paddings[index + 1] + kasheedas[index]);
    }

    /// <summary>
    /// Converts a width into thousandths of the font size with the sign flipped. For example, 6 at
    /// size 12 gives -500.
    /// </summary>
    private float ToTextSpace(float text)
    {
        return -text * 1000f / this.font.Size;
    }

    /// <summary>
    /// Scans backward from end inclusive and returns the first positive entry, or 0 if there is
    /// none.
    /// </summary>
    private float FindPreviousKashida(float[] array, int end)
    {
        float result = 0f;
        for (int i = end; i >= 0; i--)
        {
            if (array[i] > 0f)
            {
                result = array[i];
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Changes format.Mode only for the duration of this call: with Enabled, non-justified lines
    /// and the last line are right-aligned. The original mode is put back before returning.
    /// </summary>
    private PointF GetComplexLineOrigin(int lineIndex)
    {
        TextAlignment2 mode = this.format.Mode;
        if (this.format.Enabled)
        {
            if (this.format.Mode != TextAlignment2.Justify || lineIndex == this.lines.Count - 1)
            {
                this.format.Mode = TextAlignment2.Right;
            }
        }
        string text = this.lines[lineIndex].Trim();
        PointF empty = new PointF(0f, (1f - this.format.Scale) * this.font.GetLineHeight());
        // In auto-size, a right-aligned line sets the width to its own measure and moves X left by
        // that width, so the line ends at the origin. The Right branch below then adds 0. For
        // example, a measure of 40 gives X = -40.
        if (this.autoSize && this.format.Mode == TextAlignment2.Right)
        {
            this.size.Width = this.MeasureText(text);
            empty.X -= this.size.Width;
        }
        if (this.format.Mode == TextAlignment2.Center)
        {
            empty.X += (this.size.Width - this.MeasureText(text)) / 2f;
        }
        if (this.format.Mode == TextAlignment2.Right)
        {
            empty.X += this.size.Width - this.MeasureText(text);
        }
        if (this.format.Border == VerticalAlignment2.Top)
        {
            empty.Y += lineIndex * this.format.Scale * this.font.GetLineHeight();
        }
        if (this.format.Border == VerticalAlignment2.Center)
        {
            empty.Y += this.size.Height / 2f + (lineIndex - this.lines.Count) * this.format.Scale * this.font.GetLineHeight() / 2f;
        }
        if (this.format.Border == VerticalAlignment2.Bottom)
        {
            empty.Y += this.size.Height + (lineIndex - this.lines.Count) * this.format.Scale * this.font.GetLineHeight();
        }
        this.format.Mode = mode;
        return empty;
    }

    /// <summary>
    /// Justification runs first because it can insert fill characters into shapedText. The line
    /// text is therefore read only afterwards.
    /// </summary>
    private string GetComplexLine(int lineIndex)
    {
        this.PrepareJustification(lineIndex);
        int num = this.lineStartItems[lineIndex + 1] - this.lineStartItems[lineIndex];
        string text = this.shapedText.Substring(this.scriptItems[this.lineStartItems[lineIndex]].CharPosition, this.scriptItems[this.lineStartItems[lineIndex + 1]].CharPosition - this.scriptItems[this.lineStartItems[lineIndex]].CharPosition);
        // One more item than the line holds, so the copied items include the next line's first
        // item, which supplies the end position.
        num++;
        UniscribeInterop.ScriptItem[] array;
        int[] array2;
        if (!this.TryReorderLine(num, lineIndex, text, out array, out array2))
        {
            // If no visual order can be computed, the line stays in logical order.
            return text;
        }
        return this.ReorderLine(num, text, array, array2);
    }

    private void PrepareJustification(int lineIndex)
    {
        this.ResetExtraSpacing(lineIndex);
        if (lineIndex == this.lineStartItems.Count - 2)
        {
            return;
        }
        if (this.format.Mode != TextAlignment2.Justify)
        {
            return;
        }
        if (this.autoSize)
        {
            return;
        }
        char c = ' ';
        if (this.format.Enabled)
        {
            c = 'ـ';
        }
        int num = this.lineStartItems[lineIndex];
        int end = this.lineStartItems[lineIndex + 1] - 1;
        float num2;
        // A second pass runs when width is left over. It measures the text again after the first
        // pass's insertions, and its leftover is what gets stored.
        this.DistributeSpace(c, num, end, out num2);
        if (num2 != 0f)
        {
            this.DistributeSpace(c, num, end, out num2);
        }
        this.lineExtraSpacing[lineIndex] = num2;
    }

    /// <summary>
    /// Measures the line's items from start to end. The fillable width is that measure minus every
    /// item that cannot take the fill character. The leftover, box width minus measure, is then
    /// spread and reduced.
    /// </summary>
    private void DistributeSpace(char character, int startIndex, int endIndex, out float result)
    {
        string text = this.shapedText.Substring(this.scriptItems[startIndex].CharPosition, this.scriptItems[endIndex + 1].CharPosition - this.scriptItems[startIndex].CharPosition);
        float num = this.MeasureText(text);
        float num2 = this.MeasureFillable(startIndex, endIndex, num);
        result = this.size.Width - num;
        this.SpreadFillCharacters(character, startIndex, endIndex, ref result, num2);
    }

    private float MeasureFillable(int startIndex, int endIndex, float result)
    {
        char c = ' ';
        if (this.format.Enabled)
        {
            c = 'ـ';
        }
        for (int i = startIndex; i <= endIndex; i++)
        {
            if (!this.IsFillable(c, i))
            {
                int num2;
                string text = this.GetItemText(i, out num2);
                result -= this.MeasureText(text);
            }
        }
        return result;
    }

    private void ResetExtraSpacing(int lineIndex)
    {
        if (lineIndex != 0)
        {
            return;
        }
        if (this.lineExtraSpacing != null)
        {
            this.lineExtraSpacing.Clear();
        }
        else
        {
            this.lineExtraSpacing = new List<float>(this.lineStartItems.Count - 1);
        }
        for (int i = 0; i < this.lineStartItems.Count - 1; i++)
        {
            this.lineExtraSpacing.Add(0f);
        }
    }

    /// <summary>
    /// Each fillable item gets a share of the leftover equal to its width over the fillable width,
    /// inverted when above 1. The share is turned into whole fill characters. For example, leftover
    /// 30 and an item of 20 out of 40 give 15; with a fill width of 4 that is 3 characters, and 12
    /// comes off the leftover.
    /// </summary>
    private void SpreadFillCharacters(char character, int startIndex, int endIndex, ref float result, float fillableWidth)
    {
        float num = this.font.GetCharWidth(character);
        float num2 = 0f;
        for (int i = startIndex; i <= endIndex; i++)
        {
            if (this.IsFillable(character, i))
            {
                int num3;
                string text = this.GetItemText(i, out num3);
                float num4 = this.MeasureText(text) / fillableWidth;
                if (num4 > 1f)
                {
                    num4 = 1f / num4;
                }
                float num5 = result * num4;
                if (num5 >= num)
                {
                    bool[] array;
                    int num6;
                    this.FindFillSlots(character, num3, text, out array, out num6);
                    if (num6 != 0)
                    {
                        int num7 = (int)Math.Floor((double)(num5 / num));
                        num2 += num7 * num;
                        this.InsertFill(i, num3, text, character, num6, num7, array);
                    }
                }
            }
        }
        result -= num2;
    }

    /// <summary>
    /// Spaces fill items that are not Arabic, and 'ـ' fills Arabic items. Any other character fills
    /// nothing.
    /// </summary>
    private bool IsFillable(char character, int index)
    {
        switch (character)
        {
            case ' ':
                return !this.IsArabicItem(index);
            case 'ـ':
                return this.IsArabicItem(index);
            default:
                return false;
        }
    }

    /// <summary>
    /// An item counts only when its analysis is right-to-left and its text also classifies as
    /// Arabic.
    /// </summary>
    private bool IsArabicItem(int caretIndex)
    {
        UniscribeInterop.ScriptItem item = this.scriptItems[caretIndex];
        if (!item.Analysis.IsRtl && !item.Analysis.IsLayoutRtl)
        {
            return false;
        }
        int num;
        string text = this.GetItemText(caretIndex, out num);
        if (BidiText.ClassifyDirection(text) != BidiText.Direction.Arabic)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Spreads the fill characters over the slots, splices the padded segment into shapedText and
    /// registers the character with the font backend. It then shifts later items by the change in
    /// length.
    /// </summary>
    private void InsertFill(int startIndex, int oldLength, string segment, char targetChar, int modCounts, int counts, bool[] array)
    {
        int[] array2 = this.ComputePads(modCounts, ref counts, array);
        string text = this.InsertPads(segment, targetChar, array2);
        this.shapedText = this.shapedText.Substring(0, this.scriptItems[startIndex].CharPosition) + text + this.shapedText.Substring(this.scriptItems[startIndex + 1].CharPosition);
        this.font.Backend.RegisterText(new string(new char[]
        {
            targetChar
        }));
        this.ShiftItems(startIndex, oldLength, text.Length);
    }

    private void FindFillSlots(char character, int segmentLength, string segment, out bool[] array, out int counts)
    {
        array = null;
        counts = 0;
        if (character == ' ')
        {
            this.FindSpaceSlots(segmentLength, segment, out array, out counts);
        }
        else if (character == 'ـ')
        {
            this.FindKashidaSlots(segmentLength, segment, out array, out counts);
        }
    }

    /// <summary>
    /// A slot is a whitespace character directly followed by a non-whitespace one. The last
    /// character is never a slot. For "a  b c" the slots are at 2 and 4, giving 2.
    /// </summary>
    private void FindSpaceSlots(int segmentLength, string segment, out bool[] array, out int counts)
    {
        counts = 0;
        array = new bool[segmentLength];
        for (int i = 0; i < segmentLength - 1; i++)
        {
            if (char.IsWhiteSpace(segment[i]) && !char.IsWhiteSpace(segment[i + 1]))
            {
                array[i] = true;
                counts++;
            }
        }
    }

    /// <summary>
    /// A slot is a character that joins to the next where the next joins to the previous, so fill
    /// goes only inside a joined run.
    /// </summary>
    private void FindKashidaSlots(int segmentLength, string segment, out bool[] array, out int counts)
    {
        counts = 0;
        array = new bool[segmentLength];
        for (int i = 0; i < segmentLength - 1; i++)
        {
            if (CharacterClass.JoinsToNext(segment[i]) && CharacterClass.JoinsToPrevious(segment[i + 1]))
            {
                array[i] = true;
                counts++;
            }
        }
    }

    /// <summary>
    /// position tracks the original character's index in the growing string. Each insertion goes
    /// after that character, and position then skips the inserted run. For example, "ab" with pads
    /// [2, 0] becomes "a" + two fills + "b".
    /// </summary>
    private string InsertPads(string segment, char targetChar, int[] pads)
    {
        int position = 0;
        for (int i = 0; i < pads.Length; i++)
        {
            if (pads[i] != 0)
            {
                segment = segment.Insert(position + 1, this.Repeat(targetChar, pads[i]));
                position += pads[i];
            }
            position++;
        }
        return segment;
    }

    /// <summary>
    /// Hands out counts fill characters over modCounts slots in rounds i = 1, 2, and so on, giving
    /// counts * i / modCounts to every i-th slot. For example, 7 over 3 slots: round 1 gives 2
    /// each, leaving 1; round 2 gives 0; round 3 gives the first slot 1. The result is [3, 2, 2].
    /// counts is reduced through ref.
    /// </summary>
    private int[] ComputePads(int modCounts, ref int counts, bool[] array)
    {
        int[] array2 = new int[array.Length];
        int i = 1;
        int num = i * counts / modCounts;
        while (counts != 0)
        {
            if (num != 0)
            {
                int num2 = 0;
                for (int j = 0; j < array2.Length; j++)
                {
                    if (array[j])
                    {
                        if (num2 == 0)
                        {
                            array2[j] += num;
                        }
                        num2++;
                        if (num2 == i)
                        {
                            num2 = 0;
                        }
                    }
                }
                counts -= num * modCounts / i;
            }
            i++;
            num = i * counts / modCounts;
        }
        return array2;
    }

    /// <summary>
    /// Only items after the target move; the target keeps its start and absorbs the change in
    /// length. A delta of 0 does nothing.
    /// </summary>
    private void ShiftItems(int targetSegmentIndex, int oldLength, int newLength)
    {
        int delta = newLength - oldLength;
        if (delta == 0)
        {
            return;
        }
        for (int j = targetSegmentIndex + 1; j < this.scriptItems.Count; j++)
        {
            UniscribeInterop.ScriptItem item = this.scriptItems[j];
            item.CharPosition += delta;
            this.scriptItems[j] = item;
        }
    }

    private string Repeat(char textChar, int length)
    {
        StringBuilder stringBuilder = new StringBuilder(length);
        for (int i = 0; i < length; i++)
        {
            stringBuilder.Append(textChar);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Copies the line's items and the following item, then rebases positions so the first item
    /// starts at 0. Later items are rebased before items[0] is zeroed because they subtract its old
    /// position.
    /// </summary>
    private bool TryReorderLine(int length, int lineIndex, string line, out UniscribeInterop.ScriptItem[] items, out int[] order)
    {
        items = new UniscribeInterop.ScriptItem[length];
        this.scriptItems.CopyTo(this.lineStartItems[lineIndex], items, 0, length);
        for (int i = 1; i < length; i++)
        {
            items[i].CharPosition = items[i].CharPosition - items[0].CharPosition;
        }
        if (length > 0)
        {
            items[0].CharPosition -= items[0].CharPosition;
        }
        int[] visualOrder;
        if (!FontRenderer.TryComputeOrdering(items, out visualOrder, out order))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Appends each item in visual order. In right-to-left items, runs other than digits are
    /// reversed, so numbers keep their reading order. Marks are also reordered when the text has a
    /// direction.
    /// </summary>
    private string ReorderLine(int length, string line, UniscribeInterop.ScriptItem[] items, int[] order)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < length - 1; i++)
        {
            int index = order[i];
            UniscribeInterop.ScriptItem item = items[index];
            string text = line.Substring(item.CharPosition - items[0].CharPosition, items[index + 1].CharPosition - item.CharPosition);
            if (item.Analysis.IsRtl)
            {
                text = BidiText.ReverseNonDigitRuns(text);
                if (BidiText.ClassifyDirection(text) != BidiText.Direction.Neutral)
                {
                    text = BidiText.ReverseMarkRuns(text);
                }
            }
            stringBuilder.Append(text);
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns false, which makes Relayout fall back to plain wrapping, when itemizing fails, no
    /// item is right-to-left or no script is complex. Otherwise it runs each stage in order, since
    /// each one needs the positions and lines the one before it produced.
    /// </summary>
    private bool LayoutComplexText()
    {
        this.shapedText = this.text;
        if (!this.ParseItems())
        {
            return false;
        }
        if (!this.HasRightToLeftItems())
        {
            return false;
        }
        if (!this.IsShapingSupported())
        {
            return false;
        }
        if (!this.HasComplexItems())
        {
            return false;
        }
        this.ShapeRightToLeftItems();
        this.NormalizeItems();
        this.BreakComplexLines();
        this.BuildComplexLines();
        this.ComputeExtraSpacing();
        return true;
    }

    private bool ParseItems()
    {
        UniscribeInterop.ScriptItem[] array;
        // Enabled is passed to the itemizer. The item list is reused when it already exists.
        if (!FontRenderer.TryItemize(this.shapedText, out array, this.format.Enabled))
        {
            return false;
        }
        if (this.scriptItems != null)
        {
            this.scriptItems.Clear();
        }
        else
        {
            this.scriptItems = new List<UniscribeInterop.ScriptItem>(array.Length);
        }
        this.scriptItems.AddRange(array);
        return true;
    }

    /// <summary>
    /// Stops before the final end-marking item.
    /// </summary>
    private bool HasRightToLeftItems()
    {
        bool flag = false;
        for (int num = 0; num < this.scriptItems.Count - 1; num++)
        {
            UniscribeInterop.ScriptItem item = this.scriptItems[num];
            if (item.Analysis.IsRtl || item.Analysis.IsLayoutRtl)
            {
                flag = true;
                break;
            }
        }
        return flag;
    }

    private bool IsShapingSupported()
    {
        // Returns true unconditionally, so this check never makes layout fall back.
        return true;
    }

    private bool HasComplexItems()
    {
        UniscribeInterop.ScriptProperties[] array;
        if (!FontRenderer.TryGetScriptProperties(out array))
        {
            return false;
        }
        bool flag = false;
        for (int num = 0; num < this.scriptItems.Count; num++)
        {
            // Each item's script index selects its properties from the array that
            // FontRenderer.TryGetScriptProperties returns.
            if (array[this.scriptItems[num].Analysis.Script].Complex)
            {
                flag = true;
                break;
            }
        }
        return flag;
    }

    private void ShapeRightToLeftItems()
    {
        // Shaping changes item lengths, but ShapeItem shifts later positions and the item count
        // does not change, so the loop index stays valid.
        for (int num = 0; num < this.scriptItems.Count - 1; num++)
        {
            UniscribeInterop.ScriptItem item = this.scriptItems[num];
            if (item.Analysis.IsRtl || item.Analysis.IsLayoutRtl)
            {
                this.ShapeItem(num);
            }
        }
    }

    private void BreakComplexLines()
    {
        List<float> array = this.MeasureItems();
        this.BreakItems(array);
    }

    private void BuildComplexLines()
    {
        this.lines.Clear();
        for (int num = 0; num < this.lineStartItems.Count - 1; num++)
        {
            string text = this.GetComplexLine(num);
            // Newline characters left at line splits are removed from the displayed line.
            text = text.Replace('\n'.ToString(), "");
            this.lines.Add(text);
        }
    }

    private void NormalizeItems()
    {
        // After shaping, each item has its CR characters removed and its tabs expanded to three
        // spaces, matching the plain path's tab width.
        for (int i = 0; i < this.scriptItems.Count - 1; i++)
        {
            int length;
            string text = this.GetItemText(i, out length);
            text = text.Replace('\r'.ToString(), "");
            text = text.Replace('\t'.ToString(), "   ");
            this.shapedText = this.shapedText.Substring(0, this.scriptItems[i].CharPosition) + text + this.shapedText.Substring(this.scriptItems[i + 1].CharPosition);
            this.ShiftItems(i, length, text.Length);
        }
    }

    private void ComputeExtraSpacing()
    {
        for (int i = 0; i < this.lines.Count; i++)
        {
            string text = this.lines[i].Trim();
            if (!text.Equals(this.lines[i]))
            {
                // Width from leading or trailing whitespace is added to the leftover. The result
                // is then divided by the space count. For example, leftover 12 and whitespace 3
                // give 15, which over 3 spaces is 5 per space.
                this.lineExtraSpacing[i] += this.MeasureText(this.lines[i]) - this.MeasureText(text);
            }
            int num2 = TextLayout.CountSpaces(text);
            if (num2 != 0)
            {
                this.lineExtraSpacing[i] = this.lineExtraSpacing[i] / num2;
            }
        }
    }

    private void ShapeItem(int caretIndex)
    {
        int length;
        // The item text is processed by BidiText.ProcessWords and registered with the font
        // backend. It then replaces the original item text in shapedText.
        string text = BidiText.ProcessWords(this.GetItemText(caretIndex, out length), true);
        this.font.Backend.RegisterText(text);
        this.shapedText = this.shapedText.Substring(0, this.scriptItems[caretIndex].CharPosition) + text + this.shapedText.Substring(this.scriptItems[caretIndex + 1].CharPosition);
        this.ShiftItems(caretIndex, length, text.Length);
    }

    private void BreakItems(List<float> widths)
    {
        if (this.lineStartItems != null)
        {
            this.lineStartItems.Clear();
        }
        else
        {
            this.lineStartItems = new List<int>();
        }
        // The box must be at least as wide as three spaces, one tab, or layout throws an exception
        // whose message comes from ResourceStrings.
        if (this.size.Width < this.MeasureText("   "))
        {
            throw new Exception(ResourceStrings.DecodeString("", 60808));
        }
        float num2 = 0f;
        for (int i = 0; i < this.scriptItems.Count - 1; i++)
        {
            // A running width of 0 means a new line begins at this item.
            if (0f == num2)
            {
                this.lineStartItems.Add(i);
            }
            // Uses a strict less-than, so an item that exactly fills the remaining width goes to
            // the split path.
            if (num2 + widths[i] < this.size.Width)
            {
                this.FitItem(widths, ref num2, i);
            }
            else
            {
                this.SplitItem(widths, ref num2, ref i);
            }
        }
        // Adds the end-marking item's index so the last line has an end.
        this.lineStartItems.Add(this.scriptItems.Count - 1);
    }

    /// <summary>
    /// Splits at the last fitting space when the item has one. Without a space, an empty line
    /// splits by character, and a partly filled line steps back so the loop handles the item again
    /// on a fresh line. Resetting the width ends the current line.
    /// </summary>
    private void SplitItem(List<float> widths, ref float differences, ref int index)
    {
        int num;
        string text = this.GetItemText(index, out num);
        int num3 = text.IndexOfAny(new char[]
        {
            ' '
        });
        if (num3 != -1)
        {
            this.SplitAtSpace(widths, ref differences, ref index, text, num3);
        }
        else if (0f == differences)
        {
            this.SplitAtCharacter(widths, ref differences, ref index, text);
        }
        else
        {
            index--;
        }
        if (0f != differences)
        {
            differences = 0f;
        }
    }

    /// <summary>
    /// Counts how many leading characters fit. If none fit and there is no newline, the index steps
    /// back. A newline before the fit point is preferred as the split.
    /// </summary>
    private void SplitAtCharacter(List<float> widths, ref float differences, ref int index, string lineText)
    {
        int i = 0;
        while (i < lineText.Length)
        {
            string text = new string(new char[]
            {
                lineText[i]
            });
            float num = differences + this.MeasureText(text);
            float width = this.size.Width;
            if (!(num < width))
            {
                break;
            }
            differences += this.MeasureText(text);
            i++;
        }
        int num2 = lineText.IndexOf('\n');
        if (0 >= i)
        {
            if (0 < num2)
            {
                this.SplitItemAt(index, num2, widths);
                return;
            }
            index--;
            return;
        }
        if (0 < num2 && num2 < i)
        {
            this.SplitItemAt(index, num2, widths);
            return;
        }
        this.SplitItemAt(index, i, widths);
    }

    /// <summary>
    /// Walks forward through the spaces while the prefix up to each still fits. A result at
    /// position 0 counts as no fit, leaving only a newline split. The split then moves past any run
    /// of spaces so they stay on the first line.
    /// </summary>
    private void SplitAtSpace(List<float> widths, ref float differences, ref int index, string lineText, int spaceIndex)
    {
        int i = spaceIndex;
        int splitIndex = -1;
        while (i != -1 && differences + this.MeasureText(lineText.Substring(0, i)) < this.size.Width)
        {
            splitIndex = i;
            i = lineText.IndexOf(' ', i + 1);
        }
        int num = lineText.IndexOf('\n');
        if (0 >= splitIndex)
        {
            if (0 < num)
            {
                this.SplitItemAt(index, num, widths);
            }
            return;
        }
        if (0 < num && num < splitIndex)
        {
            this.SplitItemAt(index, num, widths);
            return;
        }
        while (splitIndex + 1 < lineText.Length && lineText[splitIndex + 1] == ' ')
        {
            splitIndex++;
        }
        this.SplitItemAt(index, splitIndex, widths);
    }

    private void FitItem(List<float> widths, ref float differences, int index)
    {
        differences += widths[index];
        // A newline inside the item ends the line after it, even when the item fits.
        if (this.SplitAtNewLine(widths, index))
        {
            differences = 0f;
        }
    }

    /// <summary>
    /// Splits so the new item begins at the '\n', which then starts the next line.
    /// BuildComplexLines later removes it.
    /// </summary>
    private bool SplitAtNewLine(List<float> widths, int index)
    {
        int num;
        int text = this.GetItemText(index, out num).IndexOf('\n');
        if (-1 == text)
        {
            return false;
        }
        this.SplitItemAt(index, text, widths);
        return true;
    }

    private List<float> MeasureItems()
    {
        List<float> list = new List<float>(this.scriptItems.Count - 1);
        for (int i = 0; i < this.scriptItems.Count - 1; i++)
        {
            list.Add(this.MeasureItem(i));
        }
        return list;
    }

    /// <summary>
    /// The first parameter is an item index. Its length is the distance to the next item's
    /// position.
    /// </summary>
    private string GetItemText(int lineIndex, out int length)
    {
        length = this.scriptItems[lineIndex + 1].CharPosition - this.scriptItems[lineIndex].CharPosition;
        return this.shapedText.Substring(this.scriptItems[lineIndex].CharPosition, length);
    }

    private float MeasureItem(int lineIndex)
    {
        int num;
        string text = this.GetItemText(lineIndex, out num);
        return this.MeasureText(text);
    }

    private void SplitItemAt(int index, int keeper, List<float> widths)
    {
        // Items one character long are left unsplit.
        if (this.scriptItems[index + 1].CharPosition - this.scriptItems[index].CharPosition == 1)
        {
            return;
        }
        // The copy inserted after the item starts keeper characters further on, which cuts the
        // item in two. Both halves are measured again so widths stays aligned with scriptItems.
        UniscribeInterop.ScriptItem item = this.scriptItems[index];
        item.CharPosition += keeper;
        this.scriptItems.Insert(index + 1, item);
        widths[index] = this.MeasureItem(index);
        float value = this.MeasureItem(index + 1);
        widths.Insert(index + 1, value);
    }

    /// <summary>
    /// Builds a System.Drawing.Font from the font's name and size. Each of the four flags checked
    /// below adds one FontStyle bit, and with none set the style is Regular.
    /// </summary>
    public static System.Drawing.Font CreateGdiFont(PdfFont2 format)
    {
        FontStyle fontStyle = FontStyle.Regular;
        if (format.IsEmbeddable)
        {
            fontStyle |= FontStyle.Bold;
        }
        if (format.IsSubsettable)
        {
            fontStyle |= FontStyle.Italic;
        }
        if (format.Italic)
        {
            fontStyle |= FontStyle.Strikeout;
        }
        if (format.Bold)
        {
            fontStyle |= FontStyle.Underline;
        }
        return new System.Drawing.Font(format.Name, format.Size, fontStyle);
    }
}
