/*
 * Represents one column-range entry: first and last column, width, hidden flag, custom-width flag
 * and style index. It is built from a sheet column, as a trailing range to column 16384 carrying
 * the sheet-wide style, or from XML attributes. It then writes itself as an element or applies
 * itself to each column it covers. Column indexes here are 1-based while sheet columns are
 * 0-based, and the style indexes it builds are list positions plus one.
 */
using System;
using System.Globalization;
using System.Xml;

internal class ColumnDefinition
{
    private bool hasCustomWidth;
    private bool hidden;
    /// <summary>
    /// A value of -1 in either bound marks an entry with no range. Callers skip such an entry, and
    /// ApplyToSheet returns without changes.
    /// </summary>
    private int maxIndex;
    private int minIndex;
    private int styleIndex;
    private double width;
    private OpenXmlPackage package;

    /// <summary>
    /// The 1-based range covering just this column is set only when its raw width, its IsSelected
    /// flag or its border format differs from the sheet defaults. The style index is computed in
    /// every case, so each call may append a format to the package.
    /// </summary>
    public ColumnDefinition(OpenXmlPackage package, Worksheet sheet, SheetColumn column)
    {
        this.package = package;
        minIndex = -1;
        maxIndex = -1;
        if (column.widthRaw != sheet.CharacterLimit || column.IsSelected || column.borderFormat != sheet.Workbook.FormatIndex[0])
        {
            minIndex = column.ColumnIndex + 1;
            maxIndex = column.ColumnIndex + 1;
            hidden = column.IsSelected;
            width = ColorUtility.UnitsToPixels(column.WidthInPixels, sheet);
            hasCustomWidth = true;
        }
        styleIndex = GetStyleIndex(column);
    }

    /// <summary>
    /// Covers startIndex through 16384 at the sheet default width. The style index stays -1 unless
    /// the sheet has both sheet-wide style values. In that case an equal format is found or
    /// appended, and its position plus one is used.
    /// </summary>
    public ColumnDefinition(OpenXmlPackage package, Worksheet sheet, int startIndex)
    {
        this.package = package;
        minIndex = startIndex;
        maxIndex = 16384;
        styleIndex = -1;
        width = sheet.CharacterLimit / 256d;
        if (sheet.DefinedName != null && sheet.DefinedNameRef != null)
        {
            CellFormat2 format = new CellFormat2(sheet.DefinedNameRef, sheet.DefinedName);
            int index = this.package.Styles.CellFormats.IndexOf(format);
            if (index == -1)
            {
                this.package.Styles.CellFormats.Add(format);
                index = this.package.Styles.CellFormats.Count - 1;
            }
            styleIndex = index + 1;
        }
    }

    public ColumnDefinition(OpenXmlPackage package, XmlReader reader)
    {
        this.package = package;
        ReadAttributes(reader);
    }

    /// <summary>
    /// Bounds are clamped to 1 through 16384 and mapped to 0-based sheet columns; for example, min
    /// 3 and max 5 touches sheet columns 2 to 4. Width is applied only when the custom-width flag
    /// is set. The format is looked up directly by styleIndex, and an index that fails is ignored.
    /// </summary>
    public void ApplyToSheet(Worksheet sheet)
    {
        if (minIndex == -1 || maxIndex == -1)
        {
            return;
        }

        int first = Math.Max(minIndex, 1);
        int last = Math.Min(maxIndex, 16384);
        for (int index = first; index <= last; index++)
        {
            SheetColumn column = sheet.Columns[index - 1];
            if (hasCustomWidth)
            {
                column.WidthInPixels = ColorUtility.PixelsToUnits(width, sheet);
            }
            CellFormat2 format = null;
            if (styleIndex >= 0)
            {
                try
                {
                    format = package.Styles.CellFormats[styleIndex];
                }
                catch (Exception)
                {
                }
            }
            if (format != null)
            {
                column.borderFormat = format.Snapshot;
                column.Font = format.Font.Font;
            }
        }
    }

    public int MaxIndex
    {
        get { return maxIndex; }
        set { maxIndex = value; }
    }

    public int MinIndex
    {
        get { return minIndex; }
        set { minIndex = value; }
    }

    public int StyleIndex
    {
        get { return styleIndex; }
    }

    internal bool HasCustomWidth
    {
        get { return hasCustomWidth; }
        set { hasCustomWidth = value; }
    }

    internal bool Hidden
    {
        get { return hidden; }
    }

    internal double Width
    {
        get { return width; }
    }

    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement(ResourceStrings.DecodeString("", 59115));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 58639), minIndex.ToString());
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 62006), maxIndex.ToString());
        if (hidden)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 62646), ResourceStrings.DecodeString("", 59306));
        }
        // Width is always written with the invariant culture. After a read that had no width
        // attribute, it is written as 0.
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 60532), width.ToString(CultureInfo.InvariantCulture));
        if (styleIndex != -1)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 57384), styleIndex.ToString());
        }
        if (hasCustomWidth)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 60543), ResourceStrings.DecodeString("", 59306));
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Resets the bounds, width, style and custom-width flag to their absent values before reading,
    /// so a missing attribute leaves -1 bounds, -1 style, zero width and no custom width. Unmatched
    /// attributes are skipped. MoveToElement puts the reader back on the element so the caller's
    /// depth-based loop keeps working.
    /// </summary>
    private void ReadAttributes(XmlReader reader)
    {
        minIndex = -1;
        maxIndex = -1;
        hasCustomWidth = false;
        width = 0d;
        styleIndex = -1;

        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;
            if (name == ResourceStrings.DecodeString("", 59255))
            {
                minIndex = int.Parse(reader.Value, CultureInfo.InvariantCulture);
            }
            else if (name == ResourceStrings.DecodeString("", 62792))
            {
                maxIndex = int.Parse(reader.Value, CultureInfo.InvariantCulture);
            }
            else if (name == ResourceStrings.DecodeString("", 61018))
            {
                styleIndex = int.Parse(reader.Value, CultureInfo.InvariantCulture);
            }
            else if (name == ResourceStrings.DecodeString("", 59616))
            {
                width = double.Parse(reader.Value, CultureInfo.InvariantCulture);
            }
            else if (name == ResourceStrings.DecodeString("", 60024))
            {
                // True for one exact value, or for a case-insensitive match of a second value.
                hasCustomWidth = reader.Value == ResourceStrings.DecodeString("", 62488) || reader.Value.ToLower() == ResourceStrings.DecodeString("", 63532);
            }
        }
        reader.MoveToElement();
    }

    /// <summary>
    /// Finds an equal format or appends one, and returns its position plus one. The column's format
    /// is registered even when the column has no range.
    /// </summary>
    private int GetStyleIndex(SheetColumn column)
    {
        CellFormat2 format = new CellFormat2(column);
        int index = package.Styles.CellFormats.IndexOf(format);
        if (index == -1)
        {
            package.Styles.CellFormats.Add(format);
            index = package.Styles.CellFormats.Count - 1;
        }
        return index + 1;
    }
}
