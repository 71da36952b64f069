/*
 * Holds a view's state for one worksheet: a 16-bit flag word whose bits back a set of boolean
 * properties, a colour, a mode, two scale factors, and two positions stored in StartTicks and
 * EndTicks. Each position can be read or written as seconds, as raw ticks or as a column or row
 * index. The Proportional bit decides what the ticks field means. Otherwise it is a raw value and
 * seconds are ticks divided by 20; when the bit is set it is a column or row index. The
 * conversions walk the worksheet's Columns and Rows, adding widths or heights until the position
 * is reached. The explicit TrackItem members near the end only forward to these properties under
 * other names.
 */
using System;
using System.Drawing;
using System.Management;
/// <summary>
/// Built through its one internal constructor, which takes the flag word and the worksheet that
/// every index and seconds conversion reads from.
/// </summary>
internal class ClipTrack : TrackItem
{
    public Color TintColor
    {
        get
        {
            return this.Tint;
        }
        set
        {
            this.Tint = value;
        }
    }
    /// <summary>
    /// Each boolean property below reads or writes one bit of Flags. The setter ORs the bit in, or
    /// ANDs with a mask that has every other one of the 16 bits set, so 65534 clears bit value 1
    /// and keeps the rest.
    /// </summary>
    public bool Visible
    {
        get
        {
            return (this.Flags & 1) == 1;
        }
        set
        {
            if (value)
            {
                this.Flags |= 1;
                return;
            }
            this.Flags &= 65534;
        }
    }
    public bool Enabled
    {
        get
        {
            return (this.Flags & 2) == 2;
        }
        set
        {
            if (value)
            {
                this.Flags |= 2;
                return;
            }
            this.Flags &= 65533;
        }
    }
    public bool Bold
    {
        get
        {
            return (this.Flags & 4) == 4;
        }
        set
        {
            if (value)
            {
                this.Flags |= 4;
                return;
            }
            this.Flags &= 65531;
        }
    }
    /// <summary>
    /// Switching modes changes how StartTicks and EndTicks are read. The setter therefore captures
    /// both positions as seconds under the old mode before it flips the bit, then rewrites each
    /// position.
    /// </summary>
    public bool Proportional
    {
        get
        {
            return (this.Flags & 8) == 8;
        }
        set
        {
            double num = this.StartSeconds;
            double num2 = this.EndSeconds;
            if (value)
            {
                this.Flags |= 8;
            }
            else
            {
                this.Flags &= 65527;
            }
            // With Proportional on and an index stored, the index itself becomes the ticks value.
            // Otherwise the saved seconds are written back through StartSeconds, which converts
            // them for the new mode.
            if (value && this.startIndex != -1)
            {
                this.StartTicks = startIndex;
            }
            else
            {
                this.StartSeconds = num;
            }
            if (value && this.endIndex != -1)
            {
                this.EndTicks = endIndex;
            }
            else
            {
                this.EndSeconds = num2;
            }
        }
    }
    public bool Pinned
    {
        get
        {
            return (this.Flags & 16) == 16;
        }
        set
        {
            if (value)
            {
                this.Flags |= 16;
                return;
            }
            this.Flags &= 65519;
        }
    }
    public bool Muted
    {
        get
        {
            return (this.Flags & 32) == 32;
        }
        set
        {
            if (value)
            {
                this.Flags |= 32;
                return;
            }
            this.Flags &= 65503;
        }
    }
    public bool Hidden
    {
        get
        {
            return (this.Flags & 64) == 64;
        }
        set
        {
            if (value)
            {
                this.Flags |= 64;
                return;
            }
            this.Flags &= 65471;
        }
    }
    public bool Expanded
    {
        get
        {
            return (this.Flags & 128) == 128;
        }
        set
        {
            if (value)
            {
                this.Flags |= 128;
                return;
            }
            this.Flags &= 65407;
        }
    }
    public bool Selected
    {
        get
        {
            return (this.Flags & 256) == 256;
        }
        set
        {
            if (value)
            {
                this.Flags |= 256;
                return;
            }
            this.Flags &= 65279;
        }
    }
    public bool Highlighted
    {
        get
        {
            return (this.Flags & 512) == 512;
        }
        set
        {
            if (value)
            {
                this.Flags |= 512;
                return;
            }
            this.Flags &= 65023;
        }
    }
    public bool Bordered
    {
        get
        {
            return (this.Flags & 1024) == 1024;
        }
        set
        {
            if (value)
            {
                this.Flags |= 1024;
                return;
            }
            this.Flags &= 64511;
        }
    }
    public bool Italic
    {
        get
        {
            return (this.Flags & 2048) == 2048;
        }
        set
        {
            if (value)
            {
                this.Flags |= 2048;
                return;
            }
            this.Flags &= 63487;
        }
    }
    public Direction22 Mode
    {
        get
        {
            return this.mode;
        }
        set
        {
            this.mode = value;
        }
    }
    public int StartIndex
    {
        get
        {
            // -1 means no index was stored, so one is derived from StartTicks by walking the
            // columns.
            int num = this.startIndex;
            if (num == -1)
            {
                num = 0;
                // Column widths in points are multiplied by 20 and rounded, and the loop advances
                // while the running total is still below StartTicks. For example, widths of 10 and
                // 15 points give totals of 200 and 500, so StartTicks 300 returns column 1.
                uint num2 = (uint)Math.Round(this.worksheet.Columns[num].WidthInPoints * 20.0);
                while (this.StartTicks > num2)
                {
                    num++;
                    num2 += (uint)Math.Round(this.worksheet.Columns[num].WidthInPoints * 20.0);
                }
                return num;
            }
            return this.startIndex;
        }
        set
        {
            // The index is stored so that the getter returns it unchanged and the Proportional
            // setter can reuse it.
            this.startIndex = value;
            if (this.Proportional)
            {
                this.StartTicks = value;
                return;
            }
            double num = 0.0;
            int i;
            for (i = 0; i < value; i++)
            {
                num += worksheet.Columns[i].widthRaw;
            }
            // Sums the widthRaw values of the columns before the index, adds Truncate(128 / MaxDigitWidth),
            // divides by 256, then multiplies by MaxDigitWidth and HorizontalScale. For example, with MaxDigitWidth = 7 the
            // added term is Truncate(18.28) = 18.
            this.StartTicks = ((num + (double)MathUtil.Truncate(128.0 / worksheet.Workbook.MaxDigitWidth)) / 256.0) * worksheet.Workbook.MaxDigitWidth * worksheet.Workbook.HorizontalScale;
        }
    }
    public int EndIndex
    {
        get
        {
            int num = this.endIndex;
            // Same lookup as StartIndex, but it accumulates row height values instead of column
            // widths.
            if (num == -1)
            {
                num = 0;
                // With heights of 300 and 255, the totals are 300 and 555, so EndTicks 400 returns
                // row 1.
                uint num2 = worksheet.Rows[num].height;
                while (this.EndTicks > num2)
                {
                    num++;
                    num2 += worksheet.Rows[num].height;
                }
                return num;
            }
            return this.endIndex;
        }
        set
        {
            this.endIndex = value;
            // In proportional mode the ticks field stores the row index itself. Otherwise it holds
            // the summed height of the rows before it.
            if (this.Proportional)
            {
                this.EndTicks = value;
                return;
            }
            // Resetting to zero first keeps the sum from adding onto the previous position. The
            // loop covers rows 0 to value-1, so a value of 0 leaves EndTicks at 0.
            this.EndTicks = 0.0;
            for (int i = 0; i < value; i++)
            {
                this.EndTicks += (int)this.worksheet.Rows[i].height;
            }
        }
    }
    public double StartSeconds
    {
        // Non-proportional ticks are twentieths, so StartTicks 300 reads as 15.
        get
        {
            if (this.Proportional)
            {
                uint num = 0u;
                int i;
                // In proportional mode StartTicks is a column index, so this adds the WidthInPixels values
                // of the columns before it. The arithmetic is uint, and the division by 20
                // truncates. For example, 130 / 20 gives 6.
                for (i = 0; i < this.StartTicks; i++)
                {
                    num += worksheet.Columns[i].WidthInPixels;
                }
                // The workbook's VerticalScale multiplies the pixel sum before the integer
                // division, so any fraction of the scaled result is dropped.
                return num * this.worksheet.Workbook.VerticalScale / 20u;
            }
            return this.StartTicks / 20.0;
        }
        set
        {
            if (this.Proportional)
            {
                // This inverts the getter: the value is scaled back by 20 and the workbook's
                // VerticalScale and rounded, then columns are consumed starting at index 0.
                double num = Math.Round(value * 20.0 / worksheet.Workbook.VerticalScale);
                this.StartTicks = 0.0;
                while (num > 0.0)
                {
                    // Stops on the column whose WidthInPixels covers what remains, so StartTicks ends on
                    // the column that contains the position. A zero WidthInPixels gives an infinite
                    // quotient, so that column is passed over.
                    if (num / worksheet.Columns[(int)StartTicks].WidthInPixels <= 1.0)
                    {
                        return;
                    }
                    num -= worksheet.Columns[(int)StartTicks].WidthInPixels;
                    this.StartTicks += 1.0;
                }
                return;
            }
            this.StartTicks = value * 20.0;
        }
    }
    public double EndSeconds
    {
        get
        {
            // In proportional mode EndTicks is a row index, and the row heights before it are
            // summed in uint. For example, heights of 300 and 250 with EndTicks 2 give 550 / 20 =
            // 27.
            if (this.Proportional)
            {
                uint num = 0u;
                int i;
                for (i = 0; i < this.EndTicks; i++)
                {
                    num += worksheet.Rows[i].height;
                }
                return num / 20u;
            }
            return this.EndTicks / 20.0;
        }
        set
        {
            if (this.Proportional)
            {
                // Unlike StartSeconds, there is no scale factor and no early stop. Each row's
                // height is subtracted and the index advanced until the remainder is zero or
                // negative. For example, 20 gives 400, and heights of 300 and 255 leave 100 and
                // then -155, so EndTicks ends at 2.
                double num = value * 20.0;
                this.EndTicks = 0.0;
                while (num > 0.0)
                {
                    num -= worksheet.Rows[(int)EndTicks].height;
                    this.EndTicks += 1.0;
                }
                return;
            }
            this.EndTicks = value * 20.0;
        }
    }
    internal ClipTrack(ushort flags, Worksheet worksheet)
    {
        // Both scales start at 100 and both indices at -1. StartIndex and EndIndex therefore
        // derive their values from the ticks fields until an index is set.
        this.horizontalScale = 100u;
        this.verticalScale = 100u;
        this.mode = Direction22.Option3;
        this.startIndex = -1;
        this.endIndex = -1;
        // The four slots are filled in a fixed order of Direction22 values. GetFormulaState
        // indexes this array directly, so only 0 to 3 are valid.
        this.formulaStates = new FormulaState[4];
        // Flags is assigned directly, so no Proportional conversion runs and both ticks fields
        // stay at zero.
        this.Flags = flags;
        this.worksheet = worksheet;
        this.Tint = SystemColors.WindowText;
        this.formulaStates[0] = new FormulaState(Direction22.Option3);
        this.formulaStates[1] = new FormulaState(Direction22.Option1);
        this.formulaStates[2] = new FormulaState(Direction22.Option2);
        this.formulaStates[3] = new FormulaState(Direction22.Option0);
    }

    internal FormulaState GetFormulaState(int index)
    {
        return this.formulaStates[index];
    }

    /// <summary>
    /// Writing 0 restores the default of 100, so the stored scale is never zero.
    /// </summary>
    public uint VerticalScale
    {
        get
        {
            return this.verticalScale;
        }
        set
        {
            if (value == 0u)
            {
                this.verticalScale = 100u;
                return;
            }
            this.verticalScale = value;
        }
    }
    internal uint HorizontalScale
    {
        get
        {
            return this.horizontalScale;
        }
        set
        {
            // Same zero rule as VerticalScale: 0 is replaced by 100.
            if (value == 0u)
            {
                this.horizontalScale = 100u;
                return;
            }
            this.horizontalScale = value;
        }
    }
    // The view's interface names over the WINDOW2 flags and pane fields above.
    Direction22 TrackItem.Direction
    {
        get
        {
            return this.Mode;
        }
        set
        {
            this.Mode = value;
        }
    }
    /// <summary>
    /// Each explicit member adds no behaviour and pairs an interface name with one property above,
    /// so changing that property changes what the interface reports.
    /// </summary>
    bool TrackItem.UseDefaultGridlineColor
    {
        get
        {
            return this.Muted;
        }
        set
        {
            this.Muted = value;
        }
    }
    Color TrackItem.GridlineColor
    {
        get
        {
            return this.TintColor;
        }
        set
        {
            this.TintColor = value;
        }
    }
    bool TrackItem.ShowFormulas
    {
        get
        {
            return this.Visible;
        }
        set
        {
            this.Visible = value;
        }
    }
    bool TrackItem.ShowGridlines
    {
        get
        {
            return this.Enabled;
        }
        set
        {
            this.Enabled = value;
        }
    }
    bool TrackItem.ShowHeadings
    {
        get
        {
            return this.Bold;
        }
        set
        {
            this.Bold = value;
        }
    }
    bool TrackItem.ShowZeros
    {
        get
        {
            return this.Pinned;
        }
        set
        {
            this.Pinned = value;
        }
    }
    bool TrackItem.RightToLeft
    {
        get
        {
            return this.Hidden;
        }
        set
        {
            this.Hidden = value;
        }
    }
    bool TrackItem.ShowOutline
    {
        get
        {
            return this.Expanded;
        }
        set
        {
            this.Expanded = value;
        }
    }
    bool TrackItem.PageBreakPreview
    {
        get
        {
            return this.Italic;
        }
        set
        {
            this.Italic = value;
        }
    }
    /// <summary>
    /// Forwards to Proportional, so toggling this through the interface runs the position
    /// conversion in that setter.
    /// </summary>
    bool TrackItem.FreezePanes
    {
        get
        {
            return this.Proportional;
        }
        set
        {
            this.Proportional = value;
        }
    }
    /// <summary>
    /// Split (not frozen) panes with a split position. Setting it unfreezes the panes and keeps
    /// their position as the split; clearing it removes the split.
    /// </summary>
    bool TrackItem.SplitPanes
    {
        get
        {
            // Reports a split only in non-proportional mode and only when at least one position is
            // nonzero.
            return !this.Proportional && (this.StartTicks != 0.0 || this.EndTicks != 0.0);
        }
        set
        {
            if (value)
            {
                this.Proportional = false;
                return;
            }
            // Clearing this while frozen leaves the positions alone; only non-proportional
            // positions are zeroed.
            if (!this.Proportional)
            {
                this.StartTicks = 0.0;
                this.EndTicks = 0.0;
            }
        }
    }
    bool TrackItem.ShowRuler
    {
        get
        {
            // The only interface member backed by its own field, which starts true.
            return this.showRuler;
        }
        set
        {
            this.showRuler = value;
        }
    }
    int TrackItem.TopRow
    {
        // TopRow maps to the End position and LeftColumn to the Start position. VerticalSplit
        // reads StartSeconds and HorizontalSplit reads EndSeconds.
        get
        {
            return this.EndIndex;
        }
        set
        {
            this.EndIndex = value;
        }
    }
    double TrackItem.VerticalSplit
    {
        get
        {
            return this.StartSeconds;
        }
        set
        {
            this.StartSeconds = value;
        }
    }
    int TrackItem.LeftColumn
    {
        get
        {
            return this.StartIndex;
        }
        set
        {
            this.StartIndex = value;
        }
    }
    double TrackItem.HorizontalSplit
    {
        get
        {
            return this.EndSeconds;
        }
        set
        {
            this.EndSeconds = value;
        }
    }
    uint TrackItem.Zoom
    {
        get
        {
            // Zoom goes through VerticalScale, so a zoom of zero reads back as 100.
            return this.VerticalScale;
        }
        set
        {
            this.VerticalScale = value;
        }
    }
    /// <summary>
    /// The bit values 1 through 2048 back the boolean properties, and each setter leaves the other
    /// bits untouched.
    /// </summary>
    internal ushort Flags;
    internal Color Tint;
    /// <summary>
    /// Holds a column or row index when Proportional is set, and twentieths of the seconds value
    /// otherwise.
    /// </summary>
    internal double StartTicks;
    internal double EndTicks;
    private Worksheet worksheet;
    private uint horizontalScale;
    private uint verticalScale;
    private Direction22 mode;
    /// <summary>
    /// -1 means no explicit index has been set.
    /// </summary>
    private int startIndex;
    private int endIndex;
    private FormulaState[] formulaStates;
    private bool showRuler = true;
}
