using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using HtmlAgilityPack;

/// <summary>
/// StyleKey identifies a style by seven parts: font, border and fill objects that each key creates
/// for itself, plus format code, caption, kind and scope. Equality and hashing both cover all
/// seven, so the key can serve in hashed collections.
/// </summary>
internal class StyleKey
{
    /// <summary>
    /// Only these four parts come from the caller. Font, border and fill start as fresh instances
    /// from the field initialisers, and the row, column and sheet indexes start at -1.
    /// </summary>
    internal StyleKey(Comparison2 scope, ValueKind kind, string formatCode, string caption)
    {
        this.scope = scope;
        this.kind = kind;
        this.formatCode = formatCode;
        this.caption = caption;
    }

    public override int GetHashCode()
    {
        // The seven part hashes are combined with XOR. formatCode and caption must be non-null
        // before hashing, because GetHashCode is called on them directly and a null throws
        // NullReferenceException.
        return font.GetHashCode() ^ border.GetHashCode() ^ formatCode.GetHashCode() ^ caption.GetHashCode() ^ fill.GetHashCode() ^ kind.GetHashCode() ^ scope.GetHashCode();
    }

    public static bool operator==(StyleKey left, StyleKey right)
    {
        // The ReferenceEquals check also covers the case where both sides are null, which then
        // count as equal. One null side on its own gives false.
        if (object.ReferenceEquals(left, right))
            return true;
        if (null == left)
            return false;
        if (null == right)
            return false;

        // Font and fill must be the very same objects, compared by reference. Border, format code,
        // caption, kind and scope are compared with ==, so strings match by content.
        if (((object.ReferenceEquals(left.font, right.font)) && (left.border == right.border) && (left.formatCode == right.formatCode) && (left.caption == right.caption) && (object.ReferenceEquals(left.fill, right.fill)) && (left.kind == right.kind) && (left.scope == right.scope)))
            return true;

        return false;
    }

    public static bool operator!=(StyleKey left, StyleKey right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Anything that is not a StyleKey, including null, is unequal. Otherwise the result comes from
    /// the == operator.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (null == obj)
            return false;

        StyleKey obj2 = obj as StyleKey;
        if (null == obj2)
            return false;

        return this == obj2;
    }

    /// <summary>
    /// Font, Border and Fill have no setters. Callers can change the objects they return but cannot
    /// replace them.
    /// </summary>
    public BorderFormatList Font
    {
        get
        {
            return font;
        }
    }

    public Font2 Border
    {
        get
        {
            return border;
        }
    }

    public string FormatCode
    {
        get
        {
            return formatCode;
        }
    }

    /// <summary>
    /// formatCode is part of the hash, so changing it while the key sits in a hashed collection
    /// makes later lookups for that key miss.
    /// </summary>
    internal void SetFormatCode(string value)
    {
        formatCode = value;
    }

    public string Caption
    {
        get
        {
            return caption;
        }
    }

    /// <summary>
    /// Like SetFormatCode, this changes a hashed part of the key.
    /// </summary>
    internal void SetCaption(string value)
    {
        caption = value;
    }

    public ChartStyle Fill
    {
        get
        {
            return fill;
        }
    }

    public ValueKind Kind
    {
        get
        {
            return kind;
        }
    }

    public Comparison2 Scope
    {
        get
        {
            return scope;
        }
    }


    private BorderFormatList font = new BorderFormatList();
    private Font2 border = new Font2();
    private string formatCode;
    private string caption;
    private ChartStyle fill = new ChartStyle();
    /// <summary>
    /// The constructor always overwrites this initial value.
    /// </summary>
    private ValueKind kind = ValueKind.Less;
    private Comparison2 scope;
    internal bool isHidden = false;
    /// <summary>
    /// The row, column and sheet indexes stay at -1 until internal code assigns them. No real index
    /// is negative.
    /// </summary>
    internal int rowIndex = -1;
    internal int columnIndex = -1;
    internal int sheetIndex = -1;
}

/// <summary>
/// DocumentProperties reads and writes one XML element whose attributes carry a code name and a
/// yes/no option.
/// </summary>
internal class DocumentProperties
{
    public DocumentProperties(System.Xml.XmlReader reader)
    {
        // MoveToContent skips the declaration, comments and whitespace so the check below sees the
        // first real element.
        reader.MoveToContent();
        // If the first element is not a start element with the expected local name, nothing is
        // read and every field keeps its initial value.
        if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 57684))
        {
            // Each attribute is visited in turn. Attributes that match neither expected name are
            // ignored.
            while (reader.MoveToNextAttribute())
            {
                string attributeName = reader.LocalName;
                if (attributeName == ResourceStrings.DecodeString("", 60052))
                    codeName = reader.Value;
                else if (attributeName == ResourceStrings.DecodeString("", 63432))
                    yesNoOption = ColorUtility.ParseYesNo(reader.Value);
            }
        }
    }

    public void WriteXml(System.Xml.XmlWriter writer)
    {
        // Passing true writes a standalone="yes" declaration before the element.
        writer.WriteStartDocument(true);

        // The element is opened with both a local name and a namespace URI.
        writer.WriteStartElement(ResourceStrings.DecodeString("", 58564), ResourceStrings.DecodeString("", 59015));

        writer.WriteAttributeString(ResourceStrings.DecodeString("", 60451), codeName);

        // The option attribute is written only when the flag is true. A false value is expressed
        // by leaving the attribute out.
        if (yesNoOption)
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 63554), ResourceStrings.DecodeString("", 61268));
    }


    /// <summary>
    /// codeName and yesNoOption are the only fields this class reads from or writes to XML. All
    /// other fields keep their initial values here.
    /// </summary>
    private string codeName;
    private string stringOption1;
    private bool flag1;
    private ushort number1 = 8;
    private string stringOption2;
    private ushort number2 = 80;
    private bool flag2;
    private bool flag3;
    private ushort number3 = 1;
    private bool flag4;
    private bool yesNoOption;
    private ushort number4;
    private ushort number5;
    private string stringOption3;
    private bool flag5;
    private bool flag6;
    private ushort number6;
    private ushort number7;
    private string defaultText1 = ResourceStrings.DecodeString("", 61536);
    private string defaultText2 = ResourceStrings.DecodeString("", 60587);
    private string defaultText3 = ResourceStrings.DecodeString("", 63609);
    private ushort number8;
    private ushort number9;
    private string stringOption4;
    private bool flag7;
    private bool flag8;
    private bool flag9;
}

/// <summary>
/// FormatRegistry stores each distinct format once. It keeps a list for positional access and a
/// hash table that maps each format to its position. Every so often it drops formats that no sheet
/// refers to.
/// </summary>
internal class FormatRegistry
{
    /// <summary>
    /// addCounter counts new formats added since the last prune. Duplicates are not counted.
    /// </summary>
    private int addCounter;

    public FormatRegistry(Workbook workbook)
    {
        this.workbook = workbook;
    }

    [System.Runtime.CompilerServices.IndexerName("Format")]
    public BorderFormat2 this[int i]
    {
        get { return (BorderFormat2)formats[i]; }
    }

    public int Count
    {
        get { return formats.Count; }
    }

    /// <summary>
    /// Equality here follows BorderFormat2's own Equals and GetHashCode, as used by the Hashtable.
    /// If an equal format is already stored, that stored instance is returned instead of the
    /// argument, so callers must use the return value. A new format is stored at index Count and
    /// gets the next slot; for example, with 5 formats stored, a new one gets index 5.
    /// </summary>
    public BorderFormat2 Add(BorderFormat2 format)
    {
        if (!formatIndex.ContainsKey(format))
        {
            formatIndex.Add(format, formats.Count);
            formats.Add(format);
        }
        else
        {
            return (BorderFormat2)formats[(int)formatIndex[format]];
        }

        addCounter++;

        // The 201st new format since the last prune triggers RemoveUnused, and the counter then
        // restarts at zero.
        if (addCounter > 200)
        {
            RemoveUnused();
            addCounter = 0;
        }

        return format;
    }

    public BorderFormat2 Add(CellFormatRecord2 format)
    {
        // The record is converted to a format using the workbook palette, then deduplicated like
        // any other format.
        BorderFormat2 format2 = new BorderFormat2(format, workbook.Palette);

        return this.Add(format2);
    }

    /// <summary>
    /// Reset empties both the list and the index together, so they stay in step. addCounter is left
    /// as it is.
    /// </summary>
    public void Reset() 
    {
        formats.Clear();
        formatIndex.Clear();
    }

    /// <summary>
    /// For each position i, the usage counts of all later formats are set to zero. Then every
    /// column, row and cell of every sheet increments the count on the format object it holds.
    /// Finally, later formats whose count is still zero are removed.
    /// </summary>
    private void RemoveUnused() 
    {
        for (int i = 0; i < formats.Count; i++)
        {
            BorderFormat2 format = (BorderFormat2)formats[i];
            for (int j = i + 1; j < formats.Count; j++)
            {
                ((BorderFormat2)formats[j]).UsageCount = 0;
            }
            for (int worksheetNumber = 0; worksheetNumber < workbook.Sheets.Count; worksheetNumber++)
            {
                for (int column = 0; column < workbook.Sheets[worksheetNumber].Columns.columns.Count; column++)
                {
                    workbook.Sheets[worksheetNumber].Columns[column].borderFormat.UsageCount++;
                }
                for (int row = 0; row < workbook.Sheets[worksheetNumber].Rows.rows.Count; row++)
                {
                    workbook.Sheets[worksheetNumber].Rows[row].font.UsageCount++;
                    for (int cell = 0; cell < workbook.Sheets[worksheetNumber].Rows[row].Cells.Count; cell++)
                    {
                        workbook.Sheets[worksheetNumber].Rows[row].Cells[cell].Borders.UsageCount++;
                    }
                }
            }
            // The loop walks backwards so that RemoveAt only shifts entries that have already been
            // checked.
            for (int j = formats.Count - 1; j > i; j--)
            {
                if (((BorderFormat2)formats[j]).UsageCount == 0)
                    formats.RemoveAt(j);
            }
        }
        // Removals shift positions, so every stored index may now be wrong. The index is therefore
        // rebuilt from the list.
        formatIndex.Clear();
        for (int i = 0; i < formats.Count; i++)
        {
            formatIndex.Add(formats[i], i);
        }
    }

    private System.Collections.ArrayList formats = new System.Collections.ArrayList();
    private System.Collections.Hashtable formatIndex = new System.Collections.Hashtable();

    private Workbook workbook;
}

/// <summary>
/// TableBuilder loads an HTML stream and strips ignored nodes. It reads the tables into a tree of
/// rows, cells and columns, sizes each row and column to fit any nested tables, and lays the result
/// onto one new worksheet, merging cells where needed.
/// </summary>
internal class TableBuilder
{
    private CacheEvents document;
    /// <summary>
    /// These tag names are compared against HtmlNode.Name while the tree is walked.
    /// </summary>
    private string rootTag = ResourceStrings.DecodeString("", 59782);
    private string tableTag = ResourceStrings.DecodeString("", 58120);
    private string rowTag = ResourceStrings.DecodeString("", 57921);
    private string cellTag = ResourceStrings.DecodeString("", 63161);
    private string headerCellTag = ResourceStrings.DecodeString("", 57832);

    /// <summary>
    /// The whole conversion runs in the constructor. Document is only set once layout has finished.
    /// </summary>
    public TableBuilder(System.IO.Stream stream)
    {
        HtmlDocument tree = new HtmlDocument();
        tree.Load(stream);
        TableBuilder.TableEntry tables = ParseTables(tree);
        BuildDocument(tables);
    }

    public CacheEvents Document
    {
        get { return document; }
    }

    private TableBuilder.TableEntry ParseTables(HtmlDocument tree)
    {
        TableBuilder.TableEntry tables = new TableBuilder.TableEntry();

        RemoveIgnoredNodes(tree);
        // The search starts from the parent of the first node matching rootTag. If nothing
        // matches, SelectSingleNode returns null and reading ParentNode throws.
        HtmlNode node = tree.DocumentNode.SelectSingleNode(rootTag).ParentNode;

        // tables
        if (node.ChildNodes != null)
        {
            // Every top-level table found here is read into the same TableEntry, so their rows are
            // appended one after another.
            for (int j = 0; j < node.ChildNodes.Count; j++)
            {
                if (node.ChildNodes[j].Name == tableTag) {
                    ReadTable(node.ChildNodes[j], tables);
                }
            }
        }

        return tables;
    }


    /// <summary>
    /// Only direct children of the table node that carry the row tag are read. Within each row,
    /// only direct children with the cell or header-cell tag are read, and cellCount is their
    /// position within the row.
    /// </summary>
    private void ReadTable(HtmlNode node, TableBuilder.TableEntry table) 
    {
        if (node == null)
            return;
        if (node.Name == tableTag)
        {
            if (table == null)
                table = new TableBuilder.TableEntry();
            if (node.ChildNodes == null)
                return;
            foreach (HtmlNode row in node.ChildNodes)
            {
                if (row.Name == rowTag)
                {
                    // row
                    table.rows.Add(new TableBuilder.RowEntry());
                    TableBuilder.RowEntry inft_row = table.rows[table.rows.Count - 1];
                    int cellCount = 0;
                    if (row.ChildNodes != null)
                    {
                        for (int j = 0; j < row.ChildNodes.Count; j++)
                        {
                            if (row.ChildNodes[j].Name == cellTag || row.ChildNodes[j].Name == headerCellTag)
                            {
                                //cell
                                HtmlNode cell = row.ChildNodes[j];
                                TableBuilder.CellEntry inft_cell = null;

                                // Text with no letter, digit or symbol is stored as an empty
                                // string, so FillSheet will not write it.
                                if (HasContent(cell.InnerText))
                                {
                                    inft_cell = new CellEntry(cell.InnerText);
                                }
                                else 
                                {
                                    inft_cell = new CellEntry("");
                                }
                                if (cell.Attributes != null)
                                {
                                    for (int attr = 0; attr < cell.Attributes.Count; attr++)
                                    {
                                        // The span values go through int.Parse, so a non-numeric
                                        // attribute value throws FormatException.
                                        if (cell.Attributes[attr].Name == ResourceStrings.DecodeString("", 60580))
                                            inft_cell.rowSpan = int.Parse(cell.Attributes[attr].Value);

                                        else if (cell.Attributes[attr].Name == ResourceStrings.DecodeString("", 63102))
                                            inft_cell.colSpan = int.Parse(cell.Attributes[attr].Value);
                                    }
                                }
                                inft_row.cells.Add(inft_cell);

                                // The loop guarantees a column entry exists for the current cell
                                // position, because nested tables and FillSheet both index columns
                                // by that position.
                                while (table.columns.Count <= cellCount)
                                    table.columns.Add(new TableBuilder.ColumnEntry());

                                if (cell.ChildNodes != null)
                                {
                                    for (int n = 0; n < cell.ChildNodes.Count; n++)
                                    {
                                        if (cell.ChildNodes[n].Name == tableTag)
                                        {
                                            TableBuilder.TableEntry tbl = new TableBuilder.TableEntry();
                                            ReadTable(cell.ChildNodes[n], tbl);

                                            inft_row.cells[inft_row.cells.Count - 1].nested = tbl;

                                            // The row grows to fit a nested table. For example, a
                                            // nested table with three rows of height 1 raises this
                                            // row's height from 1 to 3.
                                            if(inft_row.height < tbl.rows.TotalHeight)
                                                inft_row.height = tbl.rows.TotalHeight;

                                            // The column grows in the same way. A nested table
                                            // with two columns of width 1 makes this column width
                                            // 2.
                                            if (table.columns[cellCount].width < tbl.columns.TotalWidth)
                                                table.columns[cellCount].width = tbl.columns.TotalWidth;
                                        }
                                    }
                                }

                                cellCount++;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The document gets exactly one sheet, and the table tree is laid out on it starting at row 0,
    /// column 0.
    /// </summary>
    private void BuildDocument(TableBuilder.TableEntry tables)
    {
        CacheEvents newDocument = new CacheEvents();

        Worksheet sheet = newDocument.Worksheets.Sheets.Add();
        FillSheet(tables, sheet, 0, 0);
        document = newDocument;
    }


    /// <summary>
    /// FillSheet places each cell at the current position. It advances the column by the column's
    /// width and, after each row, advances the row by the row's height. Nested tables are laid out
    /// recursively at their cell's position.
    /// </summary>
    private void FillSheet(TableBuilder.TableEntry table, Worksheet sheet, int startRow, int startColumn)
    {
        int colPos = startColumn, rowPos = startRow;
        for (int rowNumber = 0; rowNumber < table.rows.Count; rowNumber++)
        {
            TableBuilder.RowEntry row = table.rows[rowNumber];
            // The column position goes back to the table's starting column at the start of every
            // row.
            colPos = startColumn;
            for (int cellNumber = 0; cellNumber < row.cells.Count; cellNumber++)
            {
                if (row.cells[cellNumber].nested == null)
                {
                    // cell value
                    if (row.cells[cellNumber].text != null && row.cells[cellNumber].text != "")
                    {
                        // Cells already covered by a merge from an earlier row are skipped, so
                        // text lands in the next free column.
                        while (sheet[rowPos, colPos].IsMerged == true)
                            colPos++;
                        sheet[rowPos, colPos].Value = row.cells[cellNumber].text;
                    }
                    // A merge happens only when some dimension exceeds 1. For example, at (r, c)
                    // with row height 3, column width 1 and both spans 1, the range runs from (r,
                    // c) to (r+3+1-2, c+1+1-2) = (r+2, c), which is three rows tall.
                    if (row.height > 1 || table.columns[cellNumber].width > 1 || row.cells[cellNumber].rowSpan > 1 || row.cells[cellNumber].colSpan > 1)
                        sheet.GetRange(rowPos, colPos, rowPos + row.height + row.cells[cellNumber].colSpan - 2, colPos + table.columns[cellNumber].width + row.cells[cellNumber].rowSpan - 2).Merge();
                }
                else
                {
                    TableBuilder.TableEntry tbl = row.cells[cellNumber].nested;
                    FillSheet(tbl, sheet, rowPos, colPos);
                }
                // The nth cell of a row takes the width of the nth column, which matches the
                // column entries created in ReadTable.
                colPos += table.columns[cellNumber].width;
            }
            rowPos += row.height;
        }
    }


    private void RemoveIgnoredNodes(HtmlDocument tree)
    {
        // SelectNodes returns null rather than an empty collection when nothing matches, hence the
        // check below.
        HtmlNodeCollection nodes = tree.DocumentNode.SelectNodes(ResourceStrings.DecodeString("", 63229));
        if (nodes != null)
        {
            foreach (HtmlNode item in nodes)
            {
                item.ParentNode.RemoveChild(item);
            }
        }
    }

    /// <summary>
    /// Text counts as content only if it differs from one fixed string and contains at least one
    /// letter, digit or symbol character. For example, "$" is a currency symbol and gives true,
    /// while " -- " holds only whitespace and dash punctuation and gives false.
    /// </summary>
    private bool HasContent(string text)
    {
        if (text != ResourceStrings.DecodeString("", 57866))
        {
            for (int i = 0; i < text.Length; i++)
            {
                if (Char.IsLetterOrDigit(text[i]))
                    return true;
                else if (Char.IsSymbol(text[i]))
                    return true;
            }
        }
        return false;
    }

    internal class RowList
    {
        [System.Runtime.CompilerServices.IndexerName("Row")]
        public RowEntry this[int i]
        {
            get { return items[i]; }
        }

        public void Add(TableBuilder.RowEntry item) 
        {
            items.Add(item);
        }

        /// <summary>
        /// The sum of all row heights. An empty list gives 0.
        /// </summary>
        public int TotalHeight
        {
            get
            {
                int h = 0;
                for (int i = 0; i < items.Count; i++)
                    h += items[i].height;
                return h;
            }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public List<RowEntry> items = new List<RowEntry>();
    }

    internal class RowEntry
    {
        public System.Collections.Generic.List<CellEntry> cells = new List<CellEntry>();
        /// <summary>
        /// Every row starts with height 1 and grows only to fit nested tables.
        /// </summary>
        public int height = 1;
    }

    internal class CellEntry
    {
        public CellEntry(string text)
        {
            this.text = text;
        }
        public string text;
        /// <summary>
        /// nested stays null for plain cells. FillSheet uses that to choose between writing text
        /// and recursing.
        /// </summary>
        public TableBuilder.TableEntry nested;
        public int colSpan = 1;
        public int rowSpan = 1;
    }

    internal class ColumnList
    {
        [System.Runtime.CompilerServices.IndexerName("Column")]
        public TableBuilder.ColumnEntry this[int i]
        {
            get { return items[i]; }
        }

        public void Add(TableBuilder.ColumnEntry item) 
        {
            items.Add(item);
        }

        /// <summary>
        /// The sum of all column widths. An empty list gives 0.
        /// </summary>
        public int TotalWidth
        {
            get
            {
                int h = 0;
                for (int i = 0; i < items.Count; i++)
                    h += items[i].width;
                return h;
            }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public System.Collections.Generic.List<ColumnEntry> items = new List<ColumnEntry>();
    }

    internal class ColumnEntry 
    {
        public int width = 1;
    }

    internal class TableEntry
    {
        public TableBuilder.RowList rows = new TableBuilder.RowList();
        public TableBuilder.ColumnList columns = new TableBuilder.ColumnList();
    }
}

/// <summary>
/// SheetTextExporter writes a worksheet as text. Fixed opening lines come first, then a header,
/// then one line per row built from a per-cell template with placeholder tokens replaced, then a
/// footer and fixed closing lines.
/// </summary>
class SheetTextExporter
{
    public SheetTextExporter()
    {
    }

    public string Header
    {
        get { return headerText; }
        set { headerText = value; }
    }

    public string CellTemplate
    {
        get { return cellTemplate; }
        set { cellTemplate = value; }
    }

    /// <summary>
    /// Setting Header or CellTemplate to null makes this method throw, because Replace is called on
    /// them directly.
    /// </summary>
    public void WriteSheet(Worksheet sheet, System.IO.StreamWriter writer)
    {
        writer.WriteLine(ResourceStrings.DecodeString("", 60328));
        writer.WriteLine(ResourceStrings.DecodeString("", 59303));

        writer.WriteLine(ResourceStrings.DecodeString("", 60797) + sheet.Name + ResourceStrings.DecodeString("", 61696));

        writer.WriteLine(ResourceStrings.DecodeString("", 60904));
        writer.WriteLine(ResourceStrings.DecodeString("", 59384));

        // The header template has its sheet-name token replaced by the sheet's name.
        string tmp = headerText.Replace(ResourceStrings.DecodeString("", 61745), sheet.Name);
        writer.WriteLine(tmp);

        // Both loops include their last index. With LastRow 4, rows 0 to 4 are written, which is
        // five rows.
        for (int row = 0; row <= sheet.LastRow; row++)
        {
            writer.WriteLine(rowPrefix);

            for (int col = 0; col <= sheet.LastColumn; col++)
            {
                // The template is filled from scratch for every cell with the column width in
                // pixels, the row value, the fill colour, the font colour and the font name.
                tmp = cellTemplate.Replace(ResourceStrings.DecodeString("", 62736), sheet.Columns[col].WidthInPixels.ToString());
                tmp = tmp.Replace(ResourceStrings.DecodeString("", 58954), sheet.Rows[row].SheetRow.ToString());


                string tmps = SpreadsheetConversions.ToHtmlColor(sheet.GetCell(row, col).FillPatternForeColor);
                tmp = tmp.Replace(ResourceStrings.DecodeString("", 57364), tmps);

                tmps = SpreadsheetConversions.ToHtmlColor(sheet.GetCell(row, col).FontColor);
                tmp = tmp.Replace(ResourceStrings.DecodeString("", 62930), tmps);

                tmp = tmp.Replace(ResourceStrings.DecodeString("", 60131), sheet.GetCell(row, col).Font.Name);

                // A cell with a value is written as the filled template, then the value text, then
                // the separator. A cell without a value gets a fixed string instead, and its
                // filled template is discarded.
                if (sheet.GetCell(row, col).Value != null)
                {
                    writer.Write(tmp);
                    writer.Write(sheet.GetCell(row, col).Value.ToString());
                    writer.Write(cellSeparator);
                }
                else writer.Write(ResourceStrings.DecodeString("", 58259));
            }
            writer.WriteLine();
            writer.WriteLine(rowSuffix);
        }

        writer.WriteLine(footerText);
        writer.WriteLine(ResourceStrings.DecodeString("", 63362));
        writer.WriteLine(ResourceStrings.DecodeString("", 58266));
    }

    public void WriteToStream(Worksheet sheet, System.IO.Stream stream)
    {
        // The writer is flushed but never closed, so the caller's stream stays open. The text uses
        // the platform's default encoding.
        System.IO.StreamWriter sw = new System.IO.StreamWriter(stream, System.Text.Encoding.Default);
        WriteSheet(sheet, sw);
        sw.Flush();
    }

    public void WriteToFile(Worksheet sheet, string fileName)
    {
        // Passing false overwrites any existing file. The finally block closes the writer even if
        // writing throws.
        System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.Default);
        try
        {
            WriteSheet(sheet, sw);
        }
        finally
        {
            sw.Close();
        }
    }

    /// <summary>
    /// These defaults hold the tokens that WriteSheet replaces. Custom templates must use the same
    /// tokens for the substitution to happen.
    /// </summary>
    internal string headerText = ResourceStrings.DecodeString("", 61013);
    internal string footerText = ResourceStrings.DecodeString("", 59156);
    internal string cellTemplate = ResourceStrings.DecodeString("", 60795);
    internal string cellSeparator = ResourceStrings.DecodeString("", 60884);
    internal string rowPrefix = ResourceStrings.DecodeString("", 59888);
    internal string rowSuffix = ResourceStrings.DecodeString("", 60281);
}

internal class CellReference : ReferenceBase2
{
    internal CellReference(CellRange2 owner)
    {
        this.owner = owner;
    }

    public CellReference(CellRange2 owner, string reference)
        : this(owner, reference, ResourceStrings.DecodeString("", 63559), ResourceStrings.DecodeString("", 63559), ResourceStrings.DecodeString("", 63559))
    {
    }

    /// <summary>
    /// A null reference passes the empty check and then throws at IndexOf. For example, "Data!A1"
    /// with no suffix becomes sheet name "Data" and suffix "A1". When a non-empty suffix is given,
    /// the whole reference becomes the sheet name and the given suffix is kept.
    /// </summary>
    public CellReference(CellRange2 owner, string reference, string suffix, string prefix, string tag)
    {
        if (reference == string.Empty)
			throw new Bytescout.Spreadsheet.SpreadsheetException(StringTable.Text14);

        this.owner = owner;

        if (reference.IndexOf('!') > -1 && (suffix == null || suffix == string.Empty))
        {
            sheetName = reference.Substring(0, reference.IndexOf('!'));
            this.suffix = reference.Substring(reference.IndexOf('!') + 1);
        }
        else
        {
            sheetName = reference;
        }

        if (suffix != null)
            if(suffix != string.Empty)
                this.suffix = suffix;

        this.prefix = prefix;
        this.tag = tag;
    }


    public string SheetName
    {
        get 
        {
            return sheetName;
        }
        // When the tag is empty, it follows the new sheet name. A null tag is not equal to
        // string.Empty, so in that case it is left unchanged.
        set
        {
            sheetName = value;
            if (this.Tag == string.Empty)
                this.Tag = value;
        }
    }

    public CellRange2 Owner
    {
        get
        {
            return owner;
        }
    }

    public string Prefix
    {
        get
        {
            return prefix;
        }
        set
        {
            prefix = value;
        }
    }

    public string Suffix
    {
        get
        {
            return suffix;
        }
        set
        {
            suffix = value;
        }
    }

    public string Tag
    {
        get
        {
            return tag;
        }
        set
        {
            tag = value;
        }
    }


    // ReferenceBase2 (a hyperlink): the target is SheetName, the location in it Suffix, the
    // tooltip Prefix and the shown text Tag.
    string ReferenceBase2.Address
    {
        get { return SheetName; }
        set { SheetName = value; }
    }

    /// <summary>
    /// Anchor is read-only, because the owner is fixed when the reference is constructed.
    /// </summary>
    CellRange2 ReferenceBase2.Anchor
    {
        get { return Owner; }
    }

    string ReferenceBase2.SubAddress
    {
        get { return Suffix; }
        set { Suffix = value; }
    }

    string ReferenceBase2.ScreenTip
    {
        get { return Prefix; }
        set { Prefix = value; }
    }

    string ReferenceBase2.TextToDisplay
    {
        get { return Tag; }
        set { Tag = value; }
    }

    private string sheetName;
    private string prefix;
    private string suffix;
    private string tag;
    private CellRange2 owner;
}
