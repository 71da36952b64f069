/*
 * Converts between a worksheet cell and its XML cell element in a spreadsheet package. ReadCell
 * reads attributes for position, style and value type. It then walks the child elements for a
 * value, a formula or rich text, builds a Cell and stores it in its row as the last step.
 * WriteCell goes the other way: GetCellValue chooses the value type, text and formula,
 * GetStyleIndex finds or appends a matching cell format, and the element is written with those
 * attributes and children. Both directions use the package's style list and shared-string table,
 * and strings met while reading or writing are added to that table.
 */
using System;
using System.Globalization;
using System.Xml;

internal class CellXmlSerializer
{
    /// <summary>
    /// Expects the reader to be on the cell element, and leaves it past the cell's children. The
    /// position comes from the reference attribute when it is present. Without that attribute the
    /// cell goes into the last existing row, so at least one row must already exist.
    /// </summary>
    public static void ReadCell(OpenXmlPackage package, SheetPart part, XmlReader reader, Worksheet sheet)
    {
        string reference = reader.GetAttribute(ResourceStrings.DecodeString("", 58625));
        int row;
        int column;
        if (reference != null)
        {
            ColorUtility.ParseCellReference(reference, out row, out column);
        }
        else
        {
            // Fallback placement: the column equals the row's cell count. For example, a row
            // holding 3 cells gives column 3, so this cell follows them.
            row = sheet.Rows.Count - 1;
            column = sheet.Rows[row].Cells.Count;
        }

        Cell cell = new Cell(sheet, row, column);
        int styleIndex = -1;
        CellFormat2 format = null;
        string attribute = reader.GetAttribute(ResourceStrings.DecodeString("", 63183));
        if (attribute != null)
        {
            // int.Parse throws on a non-numeric style attribute, and nothing here catches that
            // exception.
            styleIndex = int.Parse(attribute, NumberStyles.Integer);
        }
        if (styleIndex != -1)
        {
            // A style index outside the package's format list is swallowed. The format stays null
            // and the cell keeps its default borders and font.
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
            // The format's snapshot and font are added to the workbook's own collections, and the
            // cell stores what those Add calls return.
            cell.Borders = sheet.Workbook.CellFormats.Add(format.Snapshot);
            cell.fontFormat = sheet.Workbook.Fonts.Add(format.Font);
        }

        // The type attribute is mapped to an Offset2 member. An absent or unmatched value stays
        // None, and the value switch below treats None like a number.
        Offset2 valueType = Offset2.None;
        attribute = reader.GetAttribute(ResourceStrings.DecodeString("", 62228));
        if (attribute != null)
        {
            if (attribute == ResourceStrings.DecodeString("", 60017))
            {
                valueType = Offset2.Boolean;
            }
            else if (attribute == ResourceStrings.DecodeString("", 59283))
            {
                valueType = Offset2.Text;
            }
            else if (attribute == ResourceStrings.DecodeString("", 63625))
            {
                valueType = Offset2.Error;
            }
            else if (attribute == ResourceStrings.DecodeString("", 57690))
            {
                valueType = Offset2.RichString;
            }
            else if (attribute == ResourceStrings.DecodeString("", 59571))
            {
                valueType = Offset2.Number;
            }
            else if (attribute == ResourceStrings.DecodeString("", 63183))
            {
                valueType = Offset2.SharedString;
            }
            else if (attribute == ResourceStrings.DecodeString("", 61686))
            {
                valueType = Offset2.FormulaString;
            }
        }

        string value = null;
        FormulaInfo formula = null;
        // An empty element has no children to read. The loop ends once the reader is back at the
        // cell's depth or higher, so it consumes the cell's whole subtree.
        if (!reader.IsEmptyElement)
        {
            int depth = reader.Depth;
            while (reader.Read() && reader.Depth > depth)
            {
                if (!reader.IsStartElement())
                {
                    continue;
                }
                string name = reader.LocalName;
                if (name == ResourceStrings.DecodeString("", 63274))
                {
                    // If several value children appear, the last one read wins.
                    value = reader.ReadString();
                }
                else if (name == ResourceStrings.DecodeString("", 61649))
                {
                    // A non-shared formula with empty text is dropped. Shared formulas are kept
                    // even without text, because their text can be rebuilt later from the part's
                    // shared-formula table.
                    formula = new FormulaInfo(part.SharedFormulas, reader, reference);
                    if (formula.Type != Color2.Shared && (formula.Text == null || formula.Text.Length == 0))
                    {
                        formula = null;
                    }
                }
                else if (name == ResourceStrings.DecodeString("", 61332))
                {
                    // Rich text in the cell is appended to the shared-string table, and its index
                    // becomes the value text. It then takes the shared-string path when the type
                    // attribute named a rich or shared string. When AddItem returns -1, no value
                    // is set.
                    RichText richText = new RichText(reader, package.Theme.Styles);
                    int index = package.SharedStrings.AddItem(richText);
                    if (index != -1)
                    {
                        value = index.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        // Without a value the cell is left empty, but a formula may still be attached below.
        if (value != null)
        {
            switch (valueType)
            {
                case Offset2.Boolean:
                    // Only one exact text gives false. Any other text, including an empty one,
                    // gives true.
                    if (value == ResourceStrings.DecodeString("", 58337))
                    {
                        cell.Value = false;
                    }
                    else
                    {
                        cell.Value = true;
                    }
                    break;
                case Offset2.Text:
                case Offset2.FormulaString:
                    cell.Value = value;
                    break;
                case Offset2.Error:
                    cell.Value = ColorIndexCodes.ParseColorIndexOrThrow(value);
                    break;
                case Offset2.RichString:
                case Offset2.SharedString:
                    // The value is an index into the shared-string table. An index at or past
                    // Count returns at once, so this cell is never stored in its row and any
                    // formula read for it is lost.
                    int stringIndex = int.Parse(value, CultureInfo.InvariantCulture);
                    if (stringIndex >= package.SharedStrings.Count)
                    {
                        return;
                    }
                    RichText sharedText = package.SharedStrings[stringIndex];
                    if (sharedText != null)
                    {
                        // An entry with runs but no plain text becomes markup formatted with the
                        // cell's font. Otherwise its plain text becomes the value.
                        if (sharedText.Text == null && sharedText.Runs != null)
                        {
                            cell.Markup = sharedText.GetFormattedText(cell.fontFormat);
                        }
                        else
                        {
                            cell.Value = sharedText.Text;
                        }
                    }
                    else
                    {
                        cell.Value = null;
                    }
                    break;
                default:
                    // Empty text gives 0. Any other text must parse as an invariant-culture
                    // double, for example "3.5", or double.Parse throws.
                    if (value == "")
                    {
                        cell.Value = 0;
                    }
                    else
                    {
                        cell.Value = double.Parse(value, CultureInfo.InvariantCulture);
                        // A date-styled cell is switched to Number here, so a formula on it gets
                        // result type 5 below instead of 0.
                        if (cell.BorderKind == BorderStyleKind.Date)
                        {
                            valueType = Offset2.Number;
                        }
                    }
                    break;
            }
        }

        if (formula != null)
        {
            try
            {
                // A shared formula that has its own reference uses its own text. One without a
                // reference is rebuilt from the shared-formula table for this cell's reference.
                // Every stored formula gets the same fixed prefix.
                if (formula.Type == Color2.Shared)
                {
                    if (formula.Reference != null)
                    {
                        cell.Formula = string.Concat(ResourceStrings.DecodeString("", 62186), formula.Text);
                    }
                    else
                    {
                        cell.Formula = string.Concat(ResourceStrings.DecodeString("", 62186), FormulaInfo.ResolveSharedFormula(part.SharedFormulas, formula.SharedIndex, reference));
                    }
                }
                else
                {
                    cell.Formula = string.Concat(ResourceStrings.DecodeString("", 62186), formula.Text);
                }
                // Result types are recorded only when the workbook keeps formula results. Text and
                // Number share code 5, Boolean is 1, Error is 2, and every other type gets 0.
                if (!sheet.Workbook.IgnoreFormulaResults)
                {
                    switch (valueType)
                    {
                        case Offset2.Boolean:
                            cell.ResultType = 1;
                            break;
                        case Offset2.Error:
                            cell.ResultType = 2;
                            break;
                        case Offset2.Text:
                        case Offset2.Number:
                            cell.ResultType = 5;
                            break;
                        default:
                            cell.ResultType = 0;
                            break;
                    }
                }
            }
            catch (Bytescout.Spreadsheet.SpreadsheetFormulaException)
            {
                // The original exception is discarded and replaced by one with a fixed message.
                throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable.Text20);
            }
        }

        // This is the only place the cell is stored, so an early return or an exception above
        // leaves the row without it.
        sheet.Rows[row].SetCell(column, cell);
    }

    /// <summary>
    /// The reference is written exactly as the caller passes it. The type attribute is left out for
    /// None and Number, and the formula element comes before the value element.
    /// </summary>
    public static void WriteCell(OpenXmlPackage package, XmlWriter writer, Cell cell, string reference)
    {
        Offset2 valueType;
        string value;
        FormulaInfo formula;
        GetCellValue(package, cell, out valueType, out value, out formula);

        writer.WriteStartElement(ResourceStrings.DecodeString("", 58110));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 59183), reference);
        int styleIndex = GetStyleIndex(package, cell);
        if (styleIndex != -1)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 57841), styleIndex.ToString());
        }
        if (valueType != Offset2.None && valueType != Offset2.Number)
        {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 58501), GetTypeName(valueType));
        }
        if (formula != null)
        {
            formula.WriteXml(writer);
        }
        if (value != null)
        {
            writer.WriteStartElement(ResourceStrings.DecodeString("", 62883));
            // A Number value equal to one fixed string is written as an empty value element.
            if (valueType != Offset2.Number || value != ResourceStrings.DecodeString("", 58050))
            {
                writer.WriteString(value);
            }
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    /// <summary>
    /// Fills the value type, value text and formula for writing. All three start as None or null,
    /// so a DataType not handled here writes no value.
    /// </summary>
    private static void GetCellValue(OpenXmlPackage package, Cell cell, out Offset2 valueType, out string value, out FormulaInfo formula)
    {
        valueType = Offset2.None;
        value = null;
        formula = null;

        switch (cell.DataType)
        {
            case CellSourceKind.Boolean:
                valueType = Offset2.Boolean;
                if (cell.ValueAsBoolean)
                {
                    value = ResourceStrings.DecodeString("", 61965);
                }
                else
                {
                    value = ResourceStrings.DecodeString("", 57891);
                }
                break;
            case CellSourceKind.Error:
                valueType = Offset2.Error;
                value = cell.ErrorText;
                break;
            case CellSourceKind.Numeric:
                valueType = Offset2.Number;
                value = FormatNumber(cell);
                break;
            case CellSourceKind.String:
                // A non-formula string is added to the shared-string table and stored by index,
                // typed RichString when it has runs. If AddItem returns -1, the type stays None
                // and no value is written. A formula cell keeps its StringValue as literal text
                // instead.
                if (cell.Kind != CellKind.Formula)
                {
                    RichText richText = new RichText(cell);
                    int index = package.SharedStrings.AddItem(richText);
                    if (index != -1)
                    {
                        if (richText.Runs == null)
                        {
                            valueType = Offset2.SharedString;
                        }
                        else
                        {
                            valueType = Offset2.RichString;
                        }
                        value = index.ToString();
                    }
                }
                else
                {
                    value = cell.StringValue;
                }
                break;
        }

        // Non-formula cells end here with a null formula.
        if (cell.Kind != CellKind.Formula)
        {
            return;
        }

        formula = new FormulaInfo();
        formula.Text = GetFormulaText(cell, package.WorkbookFile);
        // Empty formula text keeps an empty FormulaInfo and returns. Only null text drops the
        // formula entirely.
        if (formula.Text == null || formula.Text.Length == 0)
        {
            if (formula.Text == null)
            {
                formula = null;
            }
            return;
        }

        // A formula cell without both a type and a value is marked FormulaString, so WriteCell
        // emits that type name.
        if (valueType == Offset2.None || value == null)
        {
            valueType = Offset2.FormulaString;
        }
        if (!cell.IsArrayFormula)
        {
            return;
        }

        // Only the cell whose row equals range.RowStart and whose column equals range.RowSpan gets
        // the Array type and the formatted range reference. Every other cell in the range keeps a
        // plain formula.
        CellPositionRecord range = cell.ArrayRange;
        CellAddress address = cell.GetAddress();
        if (range == null || address.Row != range.RowStart)
        {
            return;
        }
        if (address.Column == range.RowSpan)
        {
            formula.Type = Color2.Array;
            formula.Reference = ColorUtility.FormatCellRange(range.Range);
        }
    }

    /// <summary>
    /// Returns -1, meaning no style attribute, when the cell uses the workbook's default font and
    /// every format part equals a newly constructed default. Otherwise it finds an equal format or
    /// appends one, then returns its list position plus one. For example, a format appended at
    /// position 4 is returned as 5.
    /// </summary>
    private static int GetStyleIndex(OpenXmlPackage package, Cell cell)
    {
        CellFormat2 format = new CellFormat2(cell);
        bool isDefaultFont = cell.fontFormat == cell.Worksheet.Workbook.DefaultFont;
        if (isDefaultFont
            && format.Layout == new AlignmentSettings()
            && format.Fill == new BorderSettings()
            && format.NumberFormatId == 0
            && format.Brush == new ChartSettings()
            && format.Border == new ToggleSettings())
        {
            return -1;
        }

        int index = package.Styles.CellFormats.IndexOf(format);
        if (index == -1)
        {
            package.Styles.CellFormats.Add(format);
            index = package.Styles.CellFormats.Count - 1;
        }
        return index + 1;
    }

    /// <summary>
    /// When the value is within double.Epsilon of MathUtil.Truncate's result, that result is
    /// written with the current culture. Any other value is converted with the invariant culture.
    /// </summary>
    private static string FormatNumber(Cell cell)
    {
        if (Math.Abs(cell.NumericValue - MathUtil.Truncate(cell.NumericValue)) <= double.Epsilon)
        {
            return MathUtil.Truncate(cell.NumericValue).ToString();
        }
        return Convert.ToString(cell.NumericValue, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Any rendering failure becomes a SpreadsheetFormulaException with a fixed message. For an
    /// array formula, the rendered text is replaced by text built from the range's payload. The
    /// text is then stripped of one leading fixed string when it starts with it.
    /// </summary>
    private static string GetFormulaText(Cell cell, WorkbookFile file)
    {
        string text;
        try
        {
            text = FormulaParser.Render(cell.FormulaTokens, cell.Worksheet, file);
        }
        catch (Exception)
        {
            throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable.Text20);
        }

        CellPositionRecord range = cell.ArrayRange;
        if (range != null)
        {
            text = FormulaParser.FormatBytesFromContext(range.Payload, cell);
        }

        if (text.StartsWith(ResourceStrings.DecodeString("", 61011)))
        {
            return text.Substring(1);
        }
        return text;
    }

    /// <summary>
    /// RichString and SharedString map to the same type name, so the difference exists only in
    /// memory. None and unknown members return null.
    /// </summary>
    private static string GetTypeName(Offset2 valueType)
    {
        switch (valueType)
        {
            case Offset2.Boolean:
                return ResourceStrings.DecodeString("", 59695);
            case Offset2.Text:
                return ResourceStrings.DecodeString("", 63479);
            case Offset2.Error:
                return ResourceStrings.DecodeString("", 62450);
            case Offset2.Number:
                return ResourceStrings.DecodeString("", 59309);
            case Offset2.RichString:
            case Offset2.SharedString:
                return ResourceStrings.DecodeString("", 59834);
            case Offset2.FormulaString:
                return ResourceStrings.DecodeString("", 61259);
            default:
                return null;
        }
    }
}
