/*
 * Holds one picture placed on a worksheet and converts its position between cell anchors and pixel
 * offsets. On each axis the position is stored as a start and an end cell index plus a fraction of
 * that cell. Every pixel property recomputes its result by summing the worksheet's row spans or
 * column widths, so the sheet's sizes at the moment of the call decide the result. The start
 * setters carry the end anchor along, and the extent setters place the end relative to the current
 * start, so the start has to be set first. IsMovable, LineStyle and scaledFromOriginal are read by
 * PatternRecord, LineStyleRecord and ScrollRecord when records are built.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using Bytescout.Spreadsheet;

internal class ChartImage
{
    private Image image;
    /// <summary>
    /// Start and end indexes along the axis that LeftPixel and RightPixel sum over worksheet.Rows.
    /// </summary>
    private int column;
    private int endColumn;
    /// <summary>
    /// Start and end indexes along the axis that TopPixel and BottomPixel sum over
    /// worksheet.Columns.
    /// </summary>
    private int row;
    private int endRow;
    /// <summary>
    /// Offsets into the start and end cells as fractions of the cell size; the ushort properties
    /// expose them on 0-255 and 0-1023 scales.
    /// </summary>
    private double leftFraction;
    private double rightFraction;
    private double topFraction;
    private double bottomFraction;
    private string description;
    private double rotation;
    /// <summary>
    /// The last values given to the margin setters; the getters return these, while the trimming
    /// each setter causes is applied to the anchors at once.
    /// </summary>
    private double leftMargin;
    private double rightMargin;
    private double topMargin;
    private double bottomMargin;
    private Worksheet worksheet;
    internal int shapeId;
    private ImageData border;
    private bool isLocked = true;
    private bool printObject = true;
    private double horizontalRatio = 0.5;
    private double verticalRatio = 0.5;
    private bool isMovable = true;
    private Scale2 placement = Scale2.Move;
    private Density lineStyle = Density.Automatic;
    /// <summary>
    /// Created per instance, so each image starts with its own format and shape objects; the
    /// Position and Layout setters swap the reference.
    /// </summary>
    private SeriesFormat position = new SeriesFormat();
    private Shape2 layout = new Shape2();
    /// <summary>
    /// Set by ScaleHeight and ScaleWidth, and read by ScrollRecord.
    /// </summary>
    internal bool scaledFromOriginal = true;
    public ChartImage(Image image, Worksheet sheet)
    {
        // Metafile images are rejected with an exception before any state is stored.
        if (image is Metafile)
        {
            throw new SpreadsheetException(ResourceStrings.DecodeString("", 60070));
        }
        this.image = image;
        worksheet = sheet;
        // PropertyIdList and PropertyItems list the properties in the same order, so the position
        // of id 800 indexes its item. When that id is missing, a fixed text is used instead.
        int index = Array.IndexOf<int>(image.PropertyIdList, 800);
        if (index > -1)
        {
            description = Encoding.ASCII.GetString(image.PropertyItems[index].Value);
            return;
        }
        description = ResourceStrings.DecodeString("", 58337);
    }
    [ComVisible(false)]
    public Image Image
    {
        get
        {
            return image;
        }
    }
    public int ColumnIndex
    {
        get
        {
            return column;
        }
        set
        {
            column = value;
        }
    }
    public int RowIndex
    {
        get
        {
            return row;
        }
        set
        {
            row = value;
        }
    }
    internal int EndColumnIndex
    {
        get
        {
            return endColumn;
        }
        set
        {
            endColumn = value;
        }
    }
    internal int EndRowIndex
    {
        get
        {
            return endRow;
        }
        set
        {
            endRow = value;
        }
    }
    internal ushort LeftFraction
    {
        get
        {
            // Rounds to the nearest step of 1/255 with banker's rounding: a fraction of 0.5 gives
            // round(127.5) = 128, and setting 128 stores about 0.502.
            return (ushort)Math.Round(leftFraction * 255.0);
        }
        set
        {
            leftFraction = value / 255.0;
        }
    }
    internal ushort RightFraction
    {
        get
        {
            return (ushort)Math.Round(rightFraction * 255.0);
        }
        set
        {
            rightFraction = value / 255.0;
        }
    }
    internal ushort TopFraction
    {
        get
        {
            // Uses a 0-1023 scale instead: a fraction of 0.5 gives round(511.5) = 512.
            return (ushort)Math.Round(topFraction * 1023.0);
        }
        set
        {
            topFraction = value / 1023.0;
        }
    }
    internal ushort BottomFraction
    {
        get
        {
            return (ushort)Math.Round(bottomFraction * 1023.0);
        }
        set
        {
            bottomFraction = value / 1023.0;
        }
    }
    internal uint LeftEmu
    {
        get
        {
            // Multiplies the fraction by the Height of worksheet.Rows[column] and by 635. The
            // setter divides by the same product, so the result depends on that row's current
            // height.
            return (uint)Math.Round(leftFraction * worksheet.Rows[column].Height * 635.0);
        }
        set
        {
            leftFraction = value / (double)(worksheet.Rows[column].Height * 635U);
        }
    }
    internal uint RightEmu
    {
        get
        {
            return (uint)Math.Round(rightFraction * worksheet.Rows[endColumn].Height * 635.0);
        }
        set
        {
            rightFraction = value / (double)(worksheet.Rows[endColumn].Height * 635U);
        }
    }
    internal uint TopEmu
    {
        get
        {
            // Here the fraction is scaled by the pixel width of worksheet.Columns[row], the
            // workbook's VerticalScale and 635.
            return (uint)Math.Round(topFraction * worksheet.Columns[row].WidthInPixels * worksheet.Workbook.VerticalScale * 635.0);
        }
        set
        {
            topFraction = value / (double)(worksheet.Columns[row].WidthInPixels * worksheet.Workbook.VerticalScale * 635U);
        }
    }
    internal uint BottomEmu
    {
        get
        {
            return (uint)Math.Round(bottomFraction * worksheet.Columns[endRow].WidthInPixels * worksheet.Workbook.VerticalScale * 635.0);
        }
        set
        {
            bottomFraction = value / (double)(worksheet.Columns[endRow].WidthInPixels * worksheet.Workbook.VerticalScale * 635U);
        }
    }
    public int LeftPixel
    {
        get
        {
            int result = 0;
            // Sums the spans of all rows before the start index, then adds the rounded fraction of
            // the start row's own span.
            for (int i = 0; i < column; i++)
            {
                result += (int)worksheet.Rows[i].RowSpan;
            }
            result += (int)Math.Round(worksheet.Rows[column].RowSpan * leftFraction);
            return result;
        }
        set
        {
            int index = 0;
            uint total = worksheet.Rows[0].RowSpan;
            // Accumulates row spans until the total reaches value, so index ends on the cell
            // holding that position and total on where that cell ends.
            while (value > total)
            {
                index++;
                total += worksheet.Rows[index].RowSpan;
            }
            // The span minus the overshoot gives the offset into the cell. With spans of 20, a
            // value of 50 stops at index 2 with total 60, giving (20 - 60 + 50) / 20 = 0.5. A
            // value of exactly 40 stops at index 1 with fraction 1.0, the end of that cell rather
            // than the start of the next.
            double fraction = (ushort)(worksheet.Rows[index].RowSpan - total + value) / (double)worksheet.Rows[index].RowSpan;
            // The end anchor shifts by the same number of cells and the same fractional change, so
            // the far edge follows the start.
            endColumn += index - column;
            column = index;
            rightFraction += fraction - leftFraction;
            leftFraction = fraction;
        }
    }
    public int TopPixel
    {
        get
        {
            int result = 0;
            for (int i = 0; i < row; i++)
            {
                result += (int)worksheet.Columns[i].WidthInPixels;
            }
            result += (int)Math.Round(worksheet.Columns[row].WidthInPixels * topFraction);
            return result;
        }
        set
        {
            int index = 0;
            uint total = worksheet.Columns[0].WidthInPixels;
            while (value > total)
            {
                index++;
                total += worksheet.Columns[index].WidthInPixels;
            }
            double fraction = (ushort)(worksheet.Columns[index].WidthInPixels - total + value) / (double)worksheet.Columns[index].WidthInPixels;
            endRow += index - row;
            row = index;
            bottomFraction += fraction - topFraction;
            topFraction = fraction;
        }
    }
    public int RightPixel
    {
        get
        {
            int result = 0;
            for (int i = 0; i < endColumn; i++)
            {
                result += (int)worksheet.Rows[i].RowSpan;
            }
            result += (int)Math.Round(worksheet.Rows[endColumn].RowSpan * rightFraction);
            // Returns the extent, not an absolute position: the absolute end minus LeftPixel.
            return result - LeftPixel;
        }
        set
        {
            // The end is placed relative to the current start, so LeftPixel has to be final before
            // this is set.
            int target = LeftPixel + value;
            int index = 0;
            uint total = worksheet.Rows[0].RowSpan;
            while (target > total)
            {
                index++;
                total += worksheet.Rows[index].RowSpan;
            }
            endColumn = index;
            rightFraction = (ushort)(worksheet.Rows[index].RowSpan - total + target) / (double)worksheet.Rows[index].RowSpan;
        }
    }
    public int BottomPixel
    {
        get
        {
            int result = 0;
            for (int i = 0; i < endRow; i++)
            {
                result += (int)worksheet.Columns[i].WidthInPixels;
            }
            result += (int)Math.Round(worksheet.Columns[endRow].WidthInPixels * bottomFraction);
            return result - TopPixel;
        }
        set
        {
            int target = TopPixel + value;
            int index = 0;
            uint total = worksheet.Columns[0].WidthInPixels;
            while (target > total)
            {
                index++;
                total += worksheet.Columns[index].WidthInPixels;
            }
            endRow = index;
            bottomFraction = (ushort)(worksheet.Columns[index].WidthInPixels - total + target) / (double)worksheet.Columns[index].WidthInPixels;
        }
    }
    public double Rotation
    {
        get
        {
            return rotation;
        }
        set
        {
            // Wraps the angle into [0, 360): -30 becomes 330 and 720 becomes 0.
            rotation = value;
            while (rotation < 0.0)
            {
                rotation += 360.0;
            }
            while (rotation >= 360.0)
            {
                rotation -= 360.0;
            }
        }
    }
    public string Description
    {
        get
        {
            return description;
        }
        set
        {
            description = value;
        }
    }
    public Scale2 Placement
    {
        get
        {
            return placement;
        }
        set
        {
            placement = value;
        }
    }
    public bool IsLocked
    {
        get
        {
            return isLocked;
        }
        set
        {
            isLocked = value;
        }
    }
    public bool PrintObject
    {
        get
        {
            return printObject;
        }
        set
        {
            printObject = value;
        }
    }
    public double LeftMargin
    {
        get
        {
            return leftMargin;
        }
        set
        {
            leftMargin = value;
            // The offset is this fraction of the current width, truncated: 0.1 of a 200-pixel
            // width is 20.
            int offset = (int)(value * RightPixel);
            // Keeps the new start from going below 0 when a negative margin would push it before
            // the sheet's first cell.
            if (LeftPixel + offset < 0)
            {
                LeftPixel = 0;
            }
            else
            {
                LeftPixel += offset;
            }
            // Moving the start carried the end along, so shrinking the width by the same offset
            // puts the far edge back. With uniform cells, a start of 100 and width of 200 become a
            // start of 120 and a width of 180, still ending at 300.
            RightPixel -= offset;
        }
    }
    public double RightMargin
    {
        get
        {
            return rightMargin;
        }
        set
        {
            rightMargin = value;
            int offset = (int)(value * RightPixel);
            // Only the far edge moves in. Each assignment trims again from the current width, so
            // setting the same margin twice trims twice.
            RightPixel -= offset;
        }
    }
    public double TopMargin
    {
        get
        {
            return topMargin;
        }
        set
        {
            topMargin = value;
            // Follows the same steps as LeftMargin along the other axis.
            int offset = (int)(value * BottomPixel);
            if (TopPixel + offset < 0)
            {
                TopPixel = 0;
            }
            else
            {
                TopPixel += offset;
            }
            BottomPixel -= offset;
        }
    }
    public double BottomMargin
    {
        get
        {
            return bottomMargin;
        }
        set
        {
            bottomMargin = value;
            int offset = (int)(value * BottomPixel);
            BottomPixel -= offset;
        }
    }
    public double HorizontalRatio
    {
        get
        {
            return horizontalRatio;
        }
        set
        {
            if (value < 0.0 || value > 1.0)
            {
                throw new ArgumentOutOfRangeException();
            }
            // Any ratio other than 0.5 turns an Automatic or Washout style into Custom, because
            // LineStyle gives those two styles fixed ratios; BlackAndWhite and Grayscale stay as
            // they are.
            if (value != 0.5 && (lineStyle == Density.Automatic || lineStyle == Density.Washout))
            {
                lineStyle = Density.Custom;
            }
            horizontalRatio = value;
        }
    }
    public double VerticalRatio
    {
        get
        {
            return verticalRatio;
        }
        set
        {
            if (value < 0.0 || value > 1.0)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (value != 0.5 && (lineStyle == Density.Automatic || lineStyle == Density.Washout))
            {
                lineStyle = Density.Custom;
            }
            verticalRatio = value;
        }
    }
    public Density LineStyle
    {
        get
        {
            return lineStyle;
        }
        set
        {
            if (value == Density.Automatic)
            {
                // Automatic resets both ratios to 0.5, which the ratio setters accept without
                // touching the style.
                VerticalRatio = 0.5;
                HorizontalRatio = 0.5;
            }
            else if (value == Density.Washout)
            {
                // Washout's ratios differ from 0.5, so the ratio setters switch the style to
                // Custom along the way.
                VerticalRatio = 0.85;
                HorizontalRatio = 0.15;
            }
            // Runs after the ratio setters so that their switch to Custom is overwritten; other
            // styles leave the ratios as they were.
            lineStyle = value;
        }
    }
    public bool IsMovable
    {
        get
        {
            return isMovable;
        }
        set
        {
            isMovable = value;
        }
    }
    public void ScaleHeight(double scale, bool fromOriginal)
    {
        // From the original, the extent along the row axis becomes the image's pixel height times
        // scale. Otherwise the current extent is scaled, so repeated calls compound: two calls
        // with 0.5 leave a quarter.
        if (fromOriginal)
        {
            RightPixel = (int)Math.Round(image.Height * scale);
            scaledFromOriginal = true;
        }
        else
        {
            RightPixel = (int)Math.Round(RightPixel * scale);
            scaledFromOriginal = false;
        }
        // A non-movable image changes only this extent. A movable one scales the other extent by
        // the same factor, from image.Width or from its current value.
        if (!isMovable)
        {
            return;
        }
        if (fromOriginal)
        {
            BottomPixel = (int)Math.Round(image.Width * scale);
            return;
        }
        BottomPixel = (int)Math.Round(BottomPixel * scale);
    }
    public void ScaleWidth(double scale, bool fromOriginal)
    {
        // Mirrors ScaleHeight with the axes swapped; scaledFromOriginal reflects only the most
        // recent call of either method.
        if (fromOriginal)
        {
            BottomPixel = (int)Math.Round(image.Width * scale);
            scaledFromOriginal = true;
        }
        else
        {
            BottomPixel = (int)Math.Round(BottomPixel * scale);
            scaledFromOriginal = false;
        }
        if (!isMovable)
        {
            return;
        }
        if (fromOriginal)
        {
            RightPixel = (int)Math.Round(image.Height * scale);
            return;
        }
        RightPixel = (int)Math.Round(RightPixel * scale);
    }
    public SeriesFormat Position
    {
        get
        {
            return position;
        }
        set
        {
            position = value;
        }
    }
    public Shape2 Layout
    {
        get
        {
            return layout;
        }
        set
        {
            layout = value;
        }
    }
    internal ImageData Border
    {
        get
        {
            return border;
        }
        set
        {
            border = value;
        }
    }
}
