/*
 * Holds a chart element's fill settings: a primary and a secondary color, each stored with a
 * palette index, plus a fill pattern. Setting a color or its index updates the other through
 * PaletteColors, so the pair stays in step whichever one a caller sets.
 */
#region Using directives
using System;
using System.Drawing;
#endregion

#pragma warning disable 1591

#region DropLinesDescription

internal class ChartStyle
{
#region Private Members
    /// <summary>
    /// Both colors start as white and both indexes as 0 until a setter runs, so a fresh instance's
    /// index is not derived from its color.
    /// </summary>
    private Color color = Color.White;
    private Color secondaryColor = Color.White;
    private short colorIndex;
    private short secondaryColorIndex;
    private FillPattern style = FillPattern.None;
#endregion

#region Properties

    public Color Color
    {
        get
        {
            return color;
        }
        set
        {
            color = value;
            colorIndex = PaletteColors.ToIndexCode(value);
        }
    }

    public short ColorIndex
    {
        get
        {
            return colorIndex;
        }
        set
        {
            // Indexes above 57 are rejected with a chart exception before either field changes, so
            // a failed set leaves the previous color and index in place.
            if (value > 57)
            {
                throw new Bytescout.Spreadsheet.SpreadsheetChartException(
                    String.Format(StringTable.Text18,
                    value.ToString(), ResourceStrings.DecodeString("\x0", 57656)));
            }

            colorIndex = value;
            color = PaletteColors.OffsetColor(value);
        }
    }

    public Color SecondaryColor
    {
        get
        {
            return secondaryColor;
        }
        set
        {
            secondaryColor = value;
            secondaryColorIndex = PaletteColors.ToIndexCode(value);
        }
    }

    public short SecondaryColorIndex
    {
        get
        {
            return secondaryColorIndex;
        }
        set
        {
            // The secondary index uses the same upper bound of 57 and, like the primary index,
            // leaves both secondary fields untouched when it throws.
            if (value > 57)
            {
                throw new Bytescout.Spreadsheet.SpreadsheetChartException(
                    String.Format(StringTable.Text18,
                    value.ToString(), ResourceStrings.DecodeString("\x2", 61278)));
            }

            secondaryColorIndex = value;
            secondaryColor = PaletteColors.OffsetColor(value);
        }
    }

    public FillPattern Style
    {
        get
        {
            return style;
        }
        set
        {
            style = value;
        }
    }
#endregion
}
#endregion
