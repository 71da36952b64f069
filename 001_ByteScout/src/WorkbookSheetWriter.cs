/*
 * Moves tabular data between a workbook's worksheets and .NET shapes: string matrices, jagged
 * string arrays, DataTable and DataSet objects, and JSON text. Every public method first resolves
 * a target sheet by index, by name, or through a first-sheet shortcut, then hands off to a private
 * Write or Read routine for that shape. All of these routines address cells through GetCell(row,
 * column) with zero-based indexes and go through the Book property, so a workbook must be supplied
 * before any call. JSON is first parsed into a DataTable with Newtonsoft.Json, and a sheet is
 * turned back into JSON the same way. Large DataTables can spill over onto extra sheets in
 * fixed-size row chunks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal class WorkbookSheetWriter
{
    /// <summary>
    /// Backing field for Book; it stays null after the parameterless constructor until Book is
    /// assigned.
    /// </summary>
    private CacheEvents book;

    public WorkbookSheetWriter()
    {
    }

    /// <summary>
    /// Chains to the parameterless constructor, then rejects a null workbook so that Book never has
    /// to report a missing one for an instance built this way.
    /// </summary>
    public WorkbookSheetWriter(CacheEvents book) : this()
    {
        if (book == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 63273));
        }
        this.book = book;
    }

    public CacheEvents Book
    {
        // Throws NullReferenceException rather than returning null, so every method that uses Book
        // fails immediately when no workbook has been set.
        get
        {
            if (this.book == null)
            {
                throw new NullReferenceException(ResourceStrings.DecodeString("", 57555));
            }
            return this.book;
        }
        set
        {
            if (value == null)
            {
                throw new ArgumentNullException(ResourceStrings.DecodeString("", 63139));
            }
            this.book = value;
        }
    }

    /// <summary>
    /// Adds a sheet when the workbook has none, so that index 0 exists before ImportListToSheet
    /// looks it up.
    /// </summary>
    public void ImportListToFirstSheet(IList list)
    {
        if (this.Book.SheetItems.Count == 0)
        {
            this.Book.SheetItems.Add();
        }
        this.ImportListToSheet(list, 0);
    }

    public void ImportListToSheet(IList list, int sheetIndex)
    {
        if (list == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 58175));
        }
        // A null result from the sheet lookup is reported as ArgumentOutOfRangeException, and the
        // same pattern is used by every index or name lookup below.
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetIndex];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 63604));
        }
        this.WriteList(list, sheet);
    }

    public void ImportListToNamedSheet(IList list, string sheetName)
    {
        if (list == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 58849));
        }
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetName];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 59062));
        }
        this.WriteList(list, sheet);
    }

    /// <summary>
    /// The parameter is typed IList, but only a two-dimensional string array is accepted; any other
    /// list fails the cast and raises ArgumentException. Cell (r, c) receives values[r, c],
    /// starting at the top-left cell, so a 2×3 array fills rows 0–1 and columns 0–2.
    /// </summary>
    private void WriteList(IList list, Worksheet sheet)
    {
        if (list == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 59432));
        }
        if (sheet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 59401));
        }
        string[,] values = list as string[,];
        if (values == null)
        {
            throw new ArgumentException(ResourceStrings.DecodeString("", 59057), ResourceStrings.DecodeString("", 59432));
        }
        for (int rowIndex = 0; rowIndex < values.GetLength(0); rowIndex++)
        {
            for (int columnIndex = 0; columnIndex < values.GetLength(1); columnIndex++)
            {
                sheet.GetCell(rowIndex, columnIndex).Value = values[rowIndex, columnIndex];
            }
        }
    }

    /// <summary>
    /// Unlike the import shortcuts, this does not add a sheet when the workbook has none.
    /// </summary>
    public void ReadListFromFirstSheet(IList list)
    {
        this.ReadListFromSheet(list, 0);
    }

    public void ReadListFromNamedSheet(IList list, string sheetName)
    {
        if (list == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 60446));
        }
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetName];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 59090));
        }
        this.ReadList(list, sheet);
    }

    public void ReadListFromSheet(IList list, int sheetIndex)
    {
        if (list == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 61032));
        }
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetIndex];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 63741));
        }
        this.ReadList(list, sheet);
    }

    /// <summary>
    /// Fills the caller's string[,] in place, and its size comes from the array rather than from
    /// the sheet. A 3×2 array reads rows 0–2 and columns 0–1 no matter how much data the sheet
    /// holds. Empty cells become null, and other values are converted with ToString().
    /// </summary>
    private void ReadList(IList list, Worksheet sheet)
    {
        if (list == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 60392));
        }
        if (sheet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 62847));
        }
        string[,] values = list as string[,];
        if (values == null)
        {
            throw new ArgumentException(ResourceStrings.DecodeString("", 63360), ResourceStrings.DecodeString("", 60392));
        }
        for (int rowIndex = 0; rowIndex < values.GetLength(0); rowIndex++)
        {
            for (int columnIndex = 0;
                columnIndex < values.GetLength(1);
                columnIndex++)
            {
                object obj = sheet.GetCell(rowIndex, columnIndex).Value;
                if (obj == null)
                {
                    values[rowIndex, columnIndex] = null;
                }
                else
                {
                    values[rowIndex, columnIndex] = obj.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Adds a sheet if none exists so that ImportJaggedToSheet can resolve index 0.
    /// </summary>
    public void ImportJaggedToFirstSheet(string[][] values)
    {
        if (this.Book.SheetItems.Count == 0)
        {
            this.Book.SheetItems.Add();
        }
        this.ImportJaggedToSheet(values, 0);
    }

    public void ImportJaggedToSheet(string[][] values, int sheetIndex)
    {
        if (values == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 58212));
        }
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetIndex];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 59971));
        }
        this.WriteJagged(values, sheet);
    }

    public void ImportJaggedToNamedSheet(string[][] values, string sheetName)
    {
        if (values == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 58159));
        }
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetName];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 57947));
        }
        this.WriteJagged(values, sheet);
    }

    /// <summary>
    /// Each row is written only as far as its own length, so rows of different lengths leave the
    /// cells beyond a short row untouched.
    /// </summary>
    private void WriteJagged(string[][] values, Worksheet sheet)
    {
        if (values == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 58036));
        }
        if (sheet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 57463));
        }
        // GetLength(0) on a jagged array is the number of rows, the same as Length.
        for (int rowIndex = 0; rowIndex < values.GetLength(0); rowIndex++)
        {
            int rowLength = values[rowIndex].GetLength(0);
            for (int columnIndex = 0; columnIndex < rowLength; columnIndex++)
            {
                sheet.GetCell(rowIndex, columnIndex).Value = values[rowIndex][columnIndex];
            }
        }
    }

    public string[][] ReadJaggedFromFirstSheet()
    {
        return this.ReadJaggedFromSheet(0);
    }

    public string[][] ReadJaggedFromNamedSheet(string sheetName)
    {
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetName];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 62412));
        }
        return this.ReadJagged(sheet);
    }

    public string[][] ReadJaggedFromSheet(int sheetIndex)
    {
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetIndex];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 57953));
        }
        return this.ReadJagged(sheet);
    }

    /// <summary>
    /// Builds one inner array per row from 0 through StoredLastRow. Each row's width comes from
    /// that row's own LastMarkedRow value, so the result can be ragged.
    /// </summary>
    private string[][] ReadJagged(Worksheet sheet)
    {
        if (sheet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 58089));
        }
        // StoredLastRow is a zero-based index, hence the +1: a value of 2 gives three rows.
        string[][] array = new string[sheet.StoredLastRow + 1][];
        for (int rowIndex = 0; rowIndex < array.GetLength(0); rowIndex++)
        {
            int lastColumn = sheet.Rows[rowIndex].LastMarkedRow;
            // A LastMarkedRow of 4 gives five entries, for columns 0–4.
            array[rowIndex] = new string[lastColumn + 1];
            for (int columnIndex = 0;
                columnIndex < lastColumn + 1;
                columnIndex++)
            {
                object obj = sheet.GetCell(rowIndex, columnIndex).Value;
                if (obj == null)
                {
                    array[rowIndex][columnIndex] = null;
                }
                else
                {
                    array[rowIndex][columnIndex] = obj.ToString();
                }
            }
        }
        return array;
    }

    /// <summary>
    /// Adds a sheet if none exists so that index 0 can be resolved.
    /// </summary>
    public void ImportMatrixToFirstSheet(string[,] values)
    {
        if (this.Book.SheetItems.Count == 0)
        {
            this.Book.SheetItems.Add();
        }
        this.ImportMatrixToSheet(values, 0);
    }

    public void ImportMatrixToSheet(string[,] values, int sheetIndex)
    {
        if (values == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 58968));
        }
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetIndex];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 61635));
        }
        this.WriteMatrix(values, sheet);
    }

    public void ImportMatrixToNamedSheet(string[,] values, string sheetName)
    {
        if (values == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 63355));
        }
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetName];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 59041));
        }
        this.WriteMatrix(values, sheet);
    }

    /// <summary>
    /// Copies the full rectangle of the matrix, starting at cell (0, 0). A null entry is written as
    /// a null cell value.
    /// </summary>
    private void WriteMatrix(string[,] values, Worksheet sheet)
    {
        if (values == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 60019));
        }
        if (sheet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 62024));
        }
        for (int rowIndex = 0; rowIndex < values.GetLength(0); rowIndex++)
        {
            for (int columnIndex = 0;
                columnIndex < values.GetLength(1);
                columnIndex++)
            {
                Cell cell = sheet.GetCell(rowIndex, columnIndex);
                string text = values[rowIndex, columnIndex];
                cell.Value = text;
            }
        }
    }

    public string[,] ReadMatrixFromFirstSheet()
    {
        return this.ReadMatrixFromSheet(0);
    }

    public string[,] ReadMatrixFromNamedSheet(string sheetName)
    {
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetName];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 60437));
        }
        return this.ReadMatrix(sheet);
    }

    public string[,] ReadMatrixFromSheet(int sheetIndex)
    {
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetIndex];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 59836));
        }
        return this.ReadMatrix(sheet);
    }

    /// <summary>
    /// Sizes the result from the sheet's stored bounds. With StoredLastRow 4 and StoredLastColumn 2
    /// it returns a 5×3 array covering rows 0–4 and columns 0–2. Empty cells read as null, and
    /// everything else as its ToString() text.
    /// </summary>
    private string[,] ReadMatrix(Worksheet sheet)
    {
        if (sheet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 59006));
        }
        string[,] array = new string[sheet.StoredLastRow + 1, sheet.StoredLastColumn + 1];
        for (int rowIndex = 0; rowIndex < array.GetLength(0); rowIndex++)
        {
            for (int columnIndex = 0; columnIndex < array.GetLength(1); columnIndex++)
            {
                object obj = sheet.GetCell(rowIndex, columnIndex).Value;
                if (obj != null)
                {
                    array[rowIndex, columnIndex] = obj.ToString();
                }
                else
                {
                    array[rowIndex, columnIndex] = null;
                }
            }
        }
        return array;
    }

    /// <summary>
    /// The table needs a non-empty TableName, because WriteDataTable builds the names of any
    /// overflow sheets from it.
    /// </summary>
    public void ImportDataTableToFirstSheet(DataTable table)
    {
        if (table == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 62647));
        }
        if (table.TableName == string.Empty)
        {
            throw new ArgumentException(ResourceStrings.DecodeString("", 62667), ResourceStrings.DecodeString("", 62647));
        }
        Worksheet sheet;
        // A workbook whose single sheet is empty reuses that sheet. In every other case a new
        // sheet is added, so existing data is not overwritten.
        if (this.Book.SheetItems.Count == 1 && this.Book.SheetItems[0].IsEmpty)
        {
            sheet = this.Book.SheetItems[0];
        }
        else
        {
            sheet = this.Book.SheetItems.Add();
        }
        // 1048576 is the default chunk size, so overflow sheets appear only after that many rows.
        this.WriteDataTable(table, sheet, 1048576u);
    }

    /// <summary>
    /// Same sheet choice as ImportDataTableToFirstSheet, but the caller chooses how many rows go on
    /// each sheet before a new one starts.
    /// </summary>
    public void ImportDataTableWithChunkSize(DataTable table, uint chunkSize)
    {
        if (table == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 63675));
        }
        if (table.TableName == string.Empty)
        {
            throw new ArgumentException(ResourceStrings.DecodeString("", 63494), ResourceStrings.DecodeString("", 63675));
        }
        Worksheet sheet;
        if (this.Book.SheetItems.Count == 1 && this.Book.SheetItems[0].IsEmpty)
        {
            sheet = this.Book.SheetItems[0];
        }
        else
        {
            sheet = this.Book.SheetItems.Add();
        }
        this.WriteDataTable(table, sheet, chunkSize);
    }

    /// <summary>
    /// Returns the number of sheets used. This is more than one when the table is longer than the
    /// default chunk size and rows spill onto added sheets.
    /// </summary>
    public int ImportDataTableToNamedSheet(DataTable table, string sheetName)
    {
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetName];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 61918));
        }
        return this.WriteDataTable(table, sheet, 1048576u);
    }

    public int ImportDataTableToSheet(DataTable table, int sheetIndex)
    {
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetIndex];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 62023));
        }
        return this.WriteDataTable(table, sheet, 1048576u);
    }

    /// <summary>
    /// Writes only the row values, with no header row, starting at row 0 of the given sheet. Every
    /// chunkSize rows it adds a sheet to the same workbook and restarts at row 0 there. It returns
    /// how many sheets received data, and that count starts at 1 even for a table with no rows.
    /// </summary>
    private int WriteDataTable(DataTable table, Worksheet sheet, uint chunkSize)
    {
        if (table == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 62518));
        }
        if (sheet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 60575));
        }
        int sheetCount = 1;
        // A chunk size of 0 falls back to the default of 1048576.
        if (chunkSize < 1u)
        {
            chunkSize = 1048576u;
        }
        int targetRow = 0;
        for (long rowIndex = 0L; rowIndex < table.Rows.Count; rowIndex += 1L)
        {
            // With a chunkSize of 1000, rows 0–999 go to the original sheet. At row index 1000 a
            // new sheet is added with the suffix 2 (1000/1000 + 1), row 2000 gets suffix 3, and so
            // on.
            if (rowIndex > 0L && rowIndex % chunkSize == 0L)
            {
                // The new sheet is added through the worksheet's own workbook, and its name is the
                // table name, a separator string and the chunk number.
                sheet = sheet.Workbook.Cache.SheetItems.Add(
                    table.TableName + ResourceStrings.DecodeString("", 63182) + (rowIndex / chunkSize + 1L).ToString());
                targetRow = 0;
                sheetCount++;
            }
            for (int i = 0; i < table.Columns.Count; i++)
            {
                // The loop counter is a long but is cast to int to index DataRowCollection. Values
                // are assigned as the raw column objects, not converted to text.
                sheet.GetCell(targetRow, i).Value = table.Rows[(int) rowIndex][i];
            }
            targetRow++;
        }
        return sheetCount;
    }

    /// <summary>
    /// Reads sheet 0 with no header row.
    /// </summary>
    public DataTable ReadDataTableFromFirstSheet()
    {
        return this.ReadDataTableFromSheet(0, false);
    }

    public DataTable ReadDataTableFromSheet(int sheetIndex, bool firstRowIsHeader)
    {
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetIndex];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 58008));
        }
        return this.ReadDataTable(sheet, firstRowIsHeader);
    }

    public DataTable ReadDataTableFromNamedSheet(string sheetName, bool firstRowIsHeader)
    {
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetName];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 62616));
        }
        return this.ReadDataTable(sheet, firstRowIsHeader);
    }

    /// <summary>
    /// Creates one column for each index 0 through StoredLastColumn, letting DataTable pick the
    /// default column names. Rows are copied as raw cell values, not strings. With a header, row 0
    /// supplies each column's Caption from the cell Text while ColumnName keeps its default, and
    /// data starts at row 1.
    /// </summary>
    private DataTable ReadDataTable(Worksheet sheet, bool firstRowIsHeader)
    {
        if (sheet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 57492));
        }
        DataTable dataTable = new DataTable(sheet.Name);
        for (int i = 0;
            i < sheet.StoredLastColumn + 1;
            i++)
        {
            dataTable.Columns.Add();
        }
        int rowIndex = 0;
        if (firstRowIsHeader)
        {
            rowIndex = 1;
            for (int j = 0; j < dataTable.Columns.Count; j++)
            {
                dataTable.Columns[j].Caption = sheet.GetCell(0, j).Text;
            }
        }
        while (rowIndex < sheet.StoredLastRow + 1)
        {
            // The array is sized to match the column count, because both are StoredLastColumn + 1.
            object[] array = new object[sheet.StoredLastColumn + 1];
            for (int k = 0; k < dataTable.Columns.Count; k++)
            {
                object value = sheet.GetCell(rowIndex, k).Value;
                array[k] = value;
            }
            dataTable.Rows.Add(array);
            rowIndex++;
        }
        return dataTable;
    }

    /// <summary>
    /// Replaces all worksheets with one sheet per table, named after the table, in table order.
    /// Each table still uses the default chunk size, so a large table can add further sheets after
    /// its own. The sheet counts returned by WriteDataTable are discarded.
    /// </summary>
    public void ImportDataSet(DataSet dataSet)
    {
        if (dataSet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 58536));
        }
        this.Book.SheetItems.ClearWorksheets();
        for (int i = 0; i < dataSet.Tables.Count; i++)
        {
            Worksheet sheet = this.Book.SheetItems.Add(dataSet.Tables[i].TableName);
            this.WriteDataTable(dataSet.Tables[i], sheet, 1048576u);
        }
    }

    /// <summary>
    /// Same as ImportDataSet, except that the chunk size is passed on to every table, and 0 falls
    /// back to the default.
    /// </summary>
    public void ImportDataSetWithChunkSize(DataSet dataSet, uint chunkSize)
    {
        if (dataSet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 59173));
        }
        this.Book.SheetItems.ClearWorksheets();
        for (int i = 0; i < dataSet.Tables.Count; i++)
        {
            Worksheet sheet = this.Book.SheetItems.Add(dataSet.Tables[i].TableName);
            this.WriteDataTable(dataSet.Tables[i], sheet, chunkSize);
        }
    }

    /// <summary>
    /// Reads sheets by index from 0 up to SheetItems.Count and resolves each one through
    /// Worksheets.Sheets, so both collections are expected to list sheets in the same order. Each
    /// table takes its sheet's name. DataSet.Tables.Add throws if the set already holds a table
    /// with that name.
    /// </summary>
    public void FillDataSetFromSheets(DataSet dataSet, bool firstRowIsHeader)
    {
        if (dataSet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 60582));
        }
        for (int i = 0; i < this.Book.SheetItems.Count; i++)
        {
            DataTable table = this.ReadDataTableFromSheet(i, firstRowIsHeader);
            dataSet.Tables.Add(table);
        }
    }

    /// <summary>
    /// Returns a new DataSet with one table per sheet, read without header rows.
    /// </summary>
    public DataSet ReadAllSheetsAsDataSet()
    {
        DataSet dataSet = new DataSet();
        this.FillDataSetFromSheets(dataSet, false);
        return dataSet;
    }

    /// <summary>
    /// Adds a sheet when there is none so that index 0 resolves.
    /// </summary>
    public void ImportJsonToFirstSheet(string json)
    {
        if (this.Book.SheetItems.Count == 0)
        {
            this.Book.SheetItems.Add();
        }
        this.ImportJsonToSheet(json, 0);
    }

    /// <summary>
    /// Null and empty strings are both rejected, with ArgumentNullException.
    /// </summary>
    public void ImportJsonToSheet(string json, int sheetIndex)
    {
        if (string.IsNullOrEmpty(json))
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 59940));
        }
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetIndex];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 62232));
        }
        this.WriteJson(json, sheet);
    }

    public void ImportJsonToNamedSheet(string json, string sheetName)
    {
        if (string.IsNullOrEmpty(json))
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 62672));
        }
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetName];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 61778));
        }
        this.WriteJson(json, sheet);
    }

    /// <summary>
    /// Parses the JSON into a DataTable first. Row 0 of the sheet then receives the column names,
    /// and each table row r goes to sheet row r + 1 with its raw values.
    /// </summary>
    private void WriteJson(string json, Worksheet sheet)
    {
        if (string.IsNullOrEmpty(json))
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 58870));
        }
        if (sheet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 57610));
        }
        DataTable dataTable = this.ParseJsonTable(json);
        for (int i = 0; i < dataTable.Columns.Count; i++)
        {
            sheet.GetCell(0, i).Value = dataTable.Columns[i].ColumnName;
        }
        for (int j = 0; j < dataTable.Rows.Count; j++)
        {
            int columnIndex = 0;
            while (columnIndex < dataTable.Columns.Count)
            {
                sheet.GetCell(j + 1, columnIndex).Value = dataTable.Rows[j][columnIndex];
                columnIndex++;
            }
        }
    }

    /// <summary>
    /// Wraps the input between two decoded strings, parses the result as a JSON object and takes
    /// one named property's value as the root. A reader error becomes InvalidDataException, with
    /// the line and position from the exception in its message.
    /// </summary>
    private DataTable ParseJsonTable(string json)
    {
        Newtonsoft.Json.Linq.JToken root;
        try
        {
            root = Newtonsoft.Json.Linq.JObject.Parse(ResourceStrings.DecodeString("", 59572) + json + ResourceStrings.DecodeString("", 61678)).Property(ResourceStrings.DecodeString("", 57405)).Value;
        }
        catch (JsonReaderException ex)
        {
            throw new InvalidDataException(
                ResourceStrings.DecodeString("", 59035) + ex.LineNumber.ToString() + ResourceStrings.DecodeString("", 61667) + ex.LinePosition.ToString());
        }
        // When the JSON holds an array, its items become the table rows. When no array is found,
        // the root alone forms a one-row list.
        List<Newtonsoft.Json.Linq.JToken> list = FindFirstArray(root);
        if (list == null)
        {
            list = new List<Newtonsoft.Json.Linq.JToken>();
            list.Add(root);
        }
        // The token list is serialized again and then deserialized with Newtonsoft's DataTable
        // conversion. Any failure in that step is reported only as InvalidDataException, and the
        // original exception is dropped.
        string text = Newtonsoft.Json.JsonConvert.SerializeObject(list);
        DataTable result;
        try
        {
            result = Newtonsoft.Json.JsonConvert.DeserializeObject<DataTable>(text);
        }
        catch
        {
            throw new InvalidDataException(ResourceStrings.DecodeString("", 59864));
        }
        return result;
    }

    /// <summary>
    /// Reads sheet 0 as JSON.
    /// </summary>
    public string ReadJsonFromFirstSheet()
    {
        return this.ReadJsonFromSheet(0);
    }

    public string ReadJsonFromNamedSheet(string sheetName)
    {
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetName];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 60943));
        }
        return this.ReadJson(sheet);
    }

    public string ReadJsonFromSheet(int sheetIndex)
    {
        Worksheet sheet = this.Book.Worksheets.Sheets[sheetIndex];
        if (sheet == null)
        {
            throw new ArgumentOutOfRangeException(ResourceStrings.DecodeString("", 63702));
        }
        return this.ReadJson(sheet);
    }

    /// <summary>
    /// Unlike the other readers, this one covers only the used range from FirstRow/FirstColumn to
    /// LastRow/LastColumn, not a range anchored at cell (0, 0). Column names come from a decoded
    /// format string applied to each absolute column index.
    /// </summary>
    private string ReadJson(Worksheet sheet)
    {
        if (sheet == null)
        {
            throw new ArgumentNullException(ResourceStrings.DecodeString("", 60753));
        }
        DataTable dataTable = new DataTable(sheet.Name);
        int firstColumn = sheet.FirstColumn;
        int lastColumn = sheet.LastColumn;
        for (int i = firstColumn; i <= lastColumn; i++)
        {
            dataTable.Columns.Add(string.Format(ResourceStrings.DecodeString("", 62633), i));
        }
        for (int j = sheet.FirstRow; j <= sheet.LastRow; j++)
        {
            DataRow dataRow = dataTable.NewRow();
            for (int k = firstColumn; k <= lastColumn; k++)
            {
                object obj = sheet.GetCell(j, k).Value;
                // Columns in the table start at 0, so the sheet column is shifted by firstColumn.
                // With firstColumn 2, sheet column 5 lands in table column 3.
                dataRow[k - firstColumn] = (obj != null ? obj.ToString() : null);
            }
            dataTable.Rows.Add(dataRow);
        }
        return this.SerializeTable(dataTable);
    }

    /// <summary>
    /// Serializes with indentation, using Newtonsoft's DataTable conversion.
    /// </summary>
    private string SerializeTable(DataTable table)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(table, Newtonsoft.Json.Formatting.Indented);
    }

    /// <summary>
    /// Returns the items of the first array that CollectArrays finds, or null when the token tree
    /// contains no array.
    /// </summary>
    private static List<Newtonsoft.Json.Linq.JToken> FindFirstArray(Newtonsoft.Json.Linq.JToken node)
    {
        List<List<Newtonsoft.Json.Linq.JToken>> list = new List<List<Newtonsoft.Json.Linq.JToken>>();
        CollectArrays(node, list);
        if (list.Count > 0)
        {
            return list[0];
        }
        return null;
    }

    /// <summary>
    /// Searches depth-first in document order, and the first array reached is recorded first. An
    /// array's own items are copied as one list and not searched further. For an object, the value
    /// of each property is searched recursively, and any other token type adds nothing.
    /// </summary>
    private static void CollectArrays(Newtonsoft.Json.Linq.JToken node, List<List<Newtonsoft.Json.Linq.JToken>> arrays)
    {
        switch (node.Type)
        {
            case JTokenType.Array:
            {
                Newtonsoft.Json.Linq.JArray array = (Newtonsoft.Json.Linq.JArray) node;
                List<Newtonsoft.Json.Linq.JToken> list = new List<Newtonsoft.Json.Linq.JToken>();
                foreach (Newtonsoft.Json.Linq.JToken item in array)
                {
                    list.Add(item);
                }
                arrays.Add(list);
                break;
            }
            default:
                if (node.Type == JTokenType.Object)
                {
                    // The enumerator is disposed by the using block even when recursion throws.
                    using (IEnumerator<Newtonsoft.Json.Linq.JProperty> enumerator = node.Children<Newtonsoft.Json.Linq.JProperty>().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            Newtonsoft.Json.Linq.JProperty current = enumerator.Current;
                            if (current.Type == JTokenType.Array)
                            {
                                List<Newtonsoft.Json.Linq.JToken> list2 = new List<Newtonsoft.Json.Linq.JToken>();
                                foreach (Newtonsoft.Json.Linq.JToken item2 in (Newtonsoft.Json.Linq.JArray)
                                    current.Value)
                                {
                                    list2.Add(item2);
                                }
                                arrays.Add(list2);
                            }
                            // Recursing on each property value is how arrays nested in objects are
                            // reached. For {"a":{"b":[1,2]}}, the list [1,2] is collected.
                            CollectArrays(current.Value, arrays);
                        }
                    }
                }
                break;
        }
    }
}
