/*
 * Represents a worksheet selection made of one or more rectangular areas, and applies value
 * writes, formatting, merging, copying, sorting and filtering to every cell inside them. An
 * A1-style address goes through ParseReferences, which treats a comma as union, a space as
 * intersection and parentheses as grouping. ExpandToMergedRegions then widens each resulting
 * rectangle before it becomes an area. Each constructor stores the first area's bounds in the
 * instance's own fields and puts the instance at the head of the areas list, while further areas
 * are separate CellRange objects on the same worksheet. Most setters walk each area row by row and
 * column by column through worksheet.GetCell, and merge, unmerge and copy also edit the
 * worksheet's Shapes list of merged regions. Indices are zero-based and inclusive, and -1 in both
 * row bounds or both column bounds stands for a whole column or a whole row.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Each constructor places the instance itself at areas[0], so members that read areas[0] and
/// members that read the private bound fields refer to the same first area, unless SpecialCells has
/// replaced the list of a result.
/// </summary>
internal class CellRange: CellFontTarget
{
	/// <summary>
	/// Worksheet through which every cell access and merged-region lookup goes; the constructors
	/// give each area the same sheet.
	/// </summary>
	private Worksheet worksheet;

	/// <summary>
	/// Inclusive zero-based row bounds of the first area; both at -1 marks an area spanning whole
	/// columns, which FormatAddress prints as a column-only reference.
	/// </summary>
	private int firstRow;
	private int lastRow;
	/// <summary>
	/// Inclusive zero-based column bounds; both at -1 marks an area spanning whole rows.
	/// </summary>
	private int firstColumn;
	private int lastColumn;

	/// <summary>
	/// Areas in the order they were written in the address; GetAddress joins them with commas and
	/// every bulk setter visits them in this order.
	/// </summary>
	private CellAreaList areas = new CellAreaList();

	/// <summary>
	/// Builds an empty shell for SpecialCells: it takes the source's worksheet, has all four bounds
	/// at -1 and lists only itself until the caller assigns areas or bounds.
	/// </summary>
	private CellRange(CellRange source) {
		areas.Add(this);
		worksheet = source.worksheet;
		firstRow = -1;
		lastRow = -1;
		firstColumn = -1;
		lastColumn = -1;
	}

	/// <summary>
	/// Parses address into rectangles. The first becomes this instance after merged-region
	/// expansion, and each later one becomes its own CellRange, expanded by the constructor it
	/// passes through. Malformed text raises SpreadsheetReferenceException from the parser before
	/// anything is stored.
	/// </summary>
	internal CellRange(string address, Worksheet sheet) {
		areas = new CellAreaList();
		worksheet = sheet;

		CellRange2Collection references = ParseReferences(address);

		// An empty reference list is rejected with a plain Exception before any bound is set.
		if(references.Count == 0) {
			throw new Exception();
		}

		CellRange3 bounds = ExpandToMergedRegions(
			new CellRange3(references[0].FirstRow,
					references[0].LastRow,
					references[0].FirstColumn,
					references[0].LastColumn),
			sheet);
		firstRow = bounds.FirstRow;
		lastRow = bounds.LastRow;
		firstColumn = bounds.FirstColumn;
		lastColumn = bounds.LastColumn;

		// Added only after the bounds are set, so areas[0] is complete when the later areas are
		// appended behind it.
		areas.Add(this);

		for(int i=1; i<references.Count; i++) {
			areas.Add(
				new CellRange(
					references[i].FirstRow,
					references[i].LastRow,
					references[i].FirstColumn,
					references[i].LastColumn,
					sheet
				)
			);
		}
	}

	/// <summary>
	/// Wraps the four bounds and defers to the CellRange3 constructor, so bounds given this way are
	/// widened to merged regions too.
	/// </summary>
	internal CellRange(int firstRow, int lastRow, int firstColumn, int lastColumn, Worksheet sheet) :
		this(new CellRange3(firstRow, lastRow, firstColumn, lastColumn), sheet)
	{
	}

	/// <summary>
	/// Widens the requested rectangle with ExpandToMergedRegions before storing it, so the stored
	/// bounds can be larger than the arguments; under the Reject selection method, a partial
	/// overlap with a merged region throws here.
	/// </summary>
	internal CellRange(CellRange3 range, Worksheet sheet) {
		areas.Add(this);
		CellRange3 bounds = ExpandToMergedRegions(range, sheet);

		worksheet = sheet;
		firstRow = bounds.FirstRow;
		lastRow = bounds.LastRow;
		firstColumn = bounds.FirstColumn;
		lastColumn = bounds.LastColumn;
	}

	/// <summary>
	/// Joins the fully absolute address of each area with commas, first area first, so a two-area
	/// selection yields two references and one comma. Reads areas[0] without a check, so it expects
	/// at least one area.
	/// </summary>
	public string GetAddress()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(areas[0].GetAbsoluteAddress());

		for (int i=1; i<areas.Count; i++)
		{
			sb.Append (",");
			sb.Append(areas[i].GetAbsoluteAddress());
		}

		return sb.ToString();
	}

	/// <summary>
	/// Same joining as GetAddress() but lets the caller choose whether row numbers and column names
	/// get a dollar prefix; the flags go unchanged to every area.
	/// </summary>
	public string GetAddress(bool absoluteRow, bool absoluteColumn, bool reserved)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(areas[0].FormatAddress(absoluteRow, absoluteColumn, reserved));

		for (int i=1; i<areas.Count; i++)
		{
			sb.Append (",");
			sb.Append(areas[i].FormatAddress(absoluteRow, absoluteColumn, reserved));
		}

		return sb.ToString();
	}

	private string GetAbsoluteAddress()
	{
		return FormatAddress(true, true, false);
	}

	/// <summary>
	/// Picks one of four shapes from the stored bounds, tested in this order: a column-only span
	/// when both row bounds are -1, a row-only span when both column bounds are -1, a single cell
	/// when the rectangle is one by one, and otherwise a two-corner range. Rows are stored
	/// zero-based and printed one-based, so firstRow 0 to lastRow 4 prints as 1 and 5.
	/// </summary>
	private string FormatAddress(
		bool absoluteRow,
		bool absoluteColumn,
		bool reserved)
	{
		StringBuilder sb = new StringBuilder();

		// Whole-column area: only the column names from ColumnIndexToName are written, separated
		// by a colon.
		if(firstRow == -1 && lastRow == -1) {
			if(absoluteColumn) {
				sb.Append("$");
			}

			sb.Append(SpreadsheetConversions.ColumnIndexToName(firstColumn));
			sb.Append(":");

			if(absoluteColumn) {
				sb.Append("$");
			}

			sb.Append(SpreadsheetConversions.ColumnIndexToName(lastColumn));
			return sb.ToString();
		}

		// Whole-row area: only the one-based row numbers are written, separated by a colon.
		if(firstColumn == -1 && lastColumn == -1) {
			if(absoluteRow) {
				sb.Append("$");
			}
			sb.Append((firstRow + 1).ToString());
			sb.Append(":");
			if(absoluteRow) {
				sb.Append("$");
			}
			sb.Append((lastRow + 1).ToString());
			return sb.ToString();
		}

		// A one-by-one rectangle prints as a single reference with no colon; a cell that was
		// widened to a merged region no longer takes this branch.
		if(firstRow == lastRow && firstColumn == lastColumn) {
			if(absoluteColumn) {
				sb.Append("$");
			}
			sb.Append (SpreadsheetConversions.ColumnIndexToName(firstColumn));
			if(absoluteRow) {
				sb.Append("$");
			}
			sb.Append((firstRow + 1).ToString());
			return sb.ToString();
		}

		// General rectangle: top-left corner, colon, bottom-right corner, each with the column
		// name before the row number.
		if(absoluteColumn) {
			sb.Append("$");
		}

		sb.Append(SpreadsheetConversions.ColumnIndexToName(firstColumn));

		if(absoluteRow) {
			sb.Append("$");
		}

		sb.Append((firstRow + 1).ToString());
		sb.Append(":");

		if(absoluteColumn) {
			sb.Append("$");
		}

		sb.Append (SpreadsheetConversions.ColumnIndexToName(lastColumn));
		if(absoluteRow) {
			sb.Append ("$");
		}

		sb.Append((lastRow + 1).ToString());

		return sb.ToString();
	}

	public CellAreaList Areas {
		get { 
			return this.areas;
		}
	}

	/// <summary>
	/// Start column of the first area, zero-based; -1 for a whole-row area.
	/// </summary>
	public int Column {
		get {
			return this.areas[0].firstColumn;
		}
	}

	/// <summary>
	/// Keeps the first area's columns and sets both row bounds to -1, so FormatAddress prints the
	/// result as a column-only reference; later areas are not carried over.
	/// </summary>
	public CellRange EntireColumn {
		get {
			return new CellRange(-1, -1, this.areas[0].firstColumn, this.areas[0].lastColumn, this.worksheet);		
		}
	}

	/// <summary>
	/// A lone whole-column or whole-row area counts its columns or rows instead of cells. Otherwise
	/// each area adds rows times columns, so overlapping areas are counted once per area. Example:
	/// a 3 by 2 area plus a single-cell area gives 6 + 1 = 7.
	/// </summary>
	public int Count {
		get {
			// Both shortcuts test the instance's own fields, which hold the first area's bounds.
			if(areas.Count == 1 && firstRow == -1 && lastRow == -1) {
				return lastColumn - firstColumn + 1;
			}

			if(areas.Count == 1 && firstColumn == -1 && lastColumn == -1) {
				return lastRow - firstRow + 1;
			}

			int count = 0;
			for(int i=0; i<this.areas.Count; i++) {
				count += (areas[i].lastRow - areas[i].firstRow + 1) * (areas[i].lastColumn - areas[i].firstColumn + 1);
			}

			return count;
		}
	}

	/// <summary>
	/// Start row of the first area, zero-based; -1 for a whole-column area.
	/// </summary>
	public int Row {
		get {
			return this.areas[0].firstRow;
		}
	} 

	/// <summary>
	/// Keeps the first area's rows and marks both column bounds -1, so the result prints as a
	/// row-only reference.
	/// </summary>
	public CellRange EntireRow {
		get {
			return new CellRange(this.areas[0].firstRow, this.areas[0].lastRow, -1, -1, this.worksheet);
		}
	} 

	internal Worksheet Sheet {
		get {
			return this.worksheet;
		}
	}

	/// <summary>
	/// Assigns the same value to each cell of each area, with rows as the outer loop and columns as
	/// the inner loop over the inclusive bounds. The Formula, StringValue, Comment, Kind and
	/// formatting setters below use the same walk with a different cell member.
	/// </summary>
	public object Value {
		set {
			for(int i=0; i<this.areas.Count; i++) {
				CellRange area = this.areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							this.worksheet.GetCell(
								ii,
								iii
							);

						cell.Value = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Every cell receives the identical formula text; unlike CopyTo, nothing here shifts the
	/// references in it per cell.
	/// </summary>
	public string Formula {
		set {
			for(int i=0; i<this.areas.Count; i++) {
				CellRange area = this.areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							this.worksheet.GetCell(
								ii,
								iii
							);

						cell.Formula = value;
					}
				}
			}
		}
	}	

	public string StringValue {
		set {
			for(int i=0; i<this.areas.Count; i++) {
				CellRange area = this.areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							this.worksheet.GetCell(
								ii,
								iii
							);
						
						cell.StringValue = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Bounds of the first area as stored, after merged-region expansion; -1 marks the whole-row or
	/// whole-column case.
	/// </summary>
	public int FirstRow {
		get {
			return this.firstRow;
		}
	}
	public int LastRow {
		get {
			return this.lastRow; 
		}
	}
	public int FirstColumn {
		get {
			return this.firstColumn; 
		}
	}
	public int LastColumn {
		get {
			return this.lastColumn; 
		}
	}

	/// <summary>
	/// Row span of the first area only; for example, rows 3 to 7 give 5.
	/// </summary>
	public int RowsCount {
		get {
			return this.lastRow - this.firstRow + 1;
		}
	}

	/// <summary>
	/// Column span of the first area only, computed the same way as RowsCount.
	/// </summary>
	public int ColumnsCount {
		get {
			return this.lastColumn - this.firstColumn + 1;
		}
	}

	/// <summary>
	/// Whether the range is exactly one of the sheet's merged regions.
	/// </summary>
	public bool IsMerged {
		// Compares only the instance's own bounds, the first area, with each merged region and
		// needs all four edges to match exactly; a range that merely contains a region or lies
		// inside one yields false.
		get {
			for(int i=0; i<worksheet.Shapes.Count; i++) {
				CellRange3 region = worksheet.Shapes[i];
				if(region.FirstRow == this.firstRow && region.LastRow == this.lastRow &&
					region.FirstColumn == this.firstColumn && region.LastColumn == this.lastColumn) {
					return true;
				}
			}
			return false;
		}
	}

	public string Comment {
		set {
			for(int i=0; i<this.areas.Count; i++) {
				CellRange area = this.areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						this.worksheet.GetCell(ii, iii).Comment = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Delegates to Cell.Clear for each cell of each area; unlike Merge, it does not reset font or
	/// border formats afterwards.
	/// </summary>
	public void Clear() {
		for(int i=0; i<this.areas.Count; i++) {
			CellRange area = this.areas[i];
			for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
				for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
					this.worksheet.GetCell(ii, iii).Clear();
				}
			}
		}
	}

	/// <summary>
	/// Sets the diagonal flag on each cell of each area; DiagonalDown below works the same way for
	/// the other diagonal.
	/// </summary>
	public bool DiagonalUp {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						worksheet.GetCell(ii, iii).DiagonalUp = value;
					}
				}
			}
		}
	}

	public bool DiagonalDown {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						worksheet.GetCell(ii, iii).DiagonalDown = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies only the first area, cell by cell, so that its top-left cell lands at row and column,
	/// then copies the merged regions lying wholly inside it. Offsets are the target minus the
	/// source: copying rows 1-2, columns 1-2 to row 4, column 1 gives rowOffset 3 and columnOffset
	/// 0, so cell (1,1) lands at (4,1).
	/// </summary>
	public void CopyTo(int row, int column) {
		int rowOffset, columnOffset;

		rowOffset = row - this.firstRow;
		columnOffset = column - this.firstColumn;

		for(int i=0; i<=this.lastRow-this.firstRow; i++) {
			for(int ii=0; ii<=this.lastColumn-this.firstColumn; ii++) {
				// The target cell is replaced by a clone of the source cell, so value and
				// formatting travel together.
				this.worksheet.Rows[row+i].SetCell(
					column+ii,
					worksheet[firstRow+i, firstColumn+ii].Clone(worksheet)
				);

				// A cloned formula still holds the source's references, so its tokens are replaced
				// by the source tokens shifted by both offsets, and dependency tracking is updated
				// from the old token list to the new one.
				if(
					worksheet[row+i, column+ii].FormulaTokens != null &&
					worksheet[row+i, column+ii].FormulaTokens.Size > 0
				) {
					// Captured before the swap because UpdateDependencies needs the tokens being
					// replaced as well as their replacements.
					CloneableList previousTokens = worksheet[row+i, column+ii].FormulaTokens;
					worksheet[row+i, column+ii].FormulaTokens =
						FormulaParser.ShiftTokenRefs(
							worksheet[firstRow+i, firstColumn+ii].FormulaTokens,
							rowOffset,
							columnOffset
						);
					worksheet[row+i, column+ii].UpdateDependencies(previousTokens, worksheet[row+i, column+ii].FormulaTokens);
				}
			}
		}

		// Runs backwards from the starting count, so regions appended by this loop sit past the
		// start index and are never copied again.
		for(int i=worksheet.Shapes.Count-1; i>=0; i--) {
			CellRange3 region = worksheet.Shapes[i];
			// Skips any region that is not wholly inside this range; partly overlapping regions
			// are not copied.
			if(
				!(
					this.firstColumn<=region.LastColumn &&
					region.FirstColumn<=this.lastColumn &&
					firstRow<=region.LastRow &&
					region.FirstRow<=this.lastRow &&
					this.firstColumn<=region.FirstColumn &&
					this.lastColumn>=region.LastColumn &&
					firstRow<=region.FirstRow &&
					lastRow>=region.LastRow
				)
			) {
				continue;
			}

			// The copy keeps the region's size and moves it by the same offsets as the cells.
			worksheet.Shapes.Add(
				new CellRange3(
					region.FirstRow+rowOffset,
					region.LastRow+rowOffset,
					region.FirstColumn+columnOffset,
					region.LastColumn+columnOffset
				)
			);
		}

		// Flags the worksheet's stored bounds as stale, since cells may have been written beyond
		// them.
		worksheet.BoundsStale = true;
	}

	/// <summary>
	/// Parses an A1 address into a row and a column and copies there; only the parsed cell position
	/// is used, not any range size in the text.
	/// </summary>
	public void CopyTo(string address)
	{
		CellAddress target = CellAddress.ParseA1(address);

		CopyTo(target.Row, target.Column);
	}

	/// <summary>
	/// Sets each cell's kind across all areas; being internal, only code in the same assembly can
	/// reclassify cells this way.
	/// </summary>
	internal CellKind Kind {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);

						cell.Kind = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true as soon as one cell has a value, a font other than the workbook default, or a
	/// border format other than CellFormats[0]. The sheet's stored bounds and each row's marked
	/// span limit the scan to cells that can hold data.
	/// </summary>
	public bool HasContent {
		get {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];

				// An area lying wholly outside the sheet's stored rows or columns ends the whole
				// call with false, without checking later areas.
				if(area.lastRow < worksheet.StoredFirstRow ||
					area.firstRow > worksheet.StoredLastRow) {
					return false;
				}

				if(area.lastColumn < worksheet.StoredFirstColumn ||
					area.firstColumn > worksheet.StoredLastColumn) {
					return false;
				}

				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					// if not a default cell, return true
					StyledRange row = worksheet.Rows[ii];
					// Only the overlap of the area's columns with the row's FirstMarkedRow to
					// LastMarkedRow span is scanned; area columns 2-9 against a span of 5-20 scans
					// columns 5 to 9.
					if(area.lastColumn >= row.FirstMarkedRow &&
						area.firstColumn <= row.LastMarkedRow) {
						for(int iii=Math.Max(area.firstColumn, row.FirstMarkedRow),
							j=Math.Min(area.lastColumn, row.LastMarkedRow); iii<=j; iii++) {
							
							// The tests use != against the workbook defaults, so a cell counts as
							// default only when its formats compare equal to those objects under
							// their types' equality.
							if(row[iii].Value != null ||
								row[iii].fontFormat !=
								worksheet.Workbook.DefaultFont ||
								row[iii].Borders !=
								worksheet.Workbook.CellFormats[0]) {
								return true;
							}
						}
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Sets the font on each cell of each area; this setter and the font setters after it reach
	/// cells through each area's own worksheet field.
	/// </summary>
	public Font Font {
		set{
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							area.worksheet.GetCell(
								ii,
								iii
							);

						cell.Font = value;
					}
				}
			}
		}
	}

	public Color FontColor {
		set{
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							area.worksheet.GetCell(
								ii,
								iii
							);

						cell.FontColor = value;
					}
				}
			}
		}
	}

	public byte FontSize {
		set{
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							area.worksheet.GetCell(
								ii,
								iii
							);

						cell.FontSize = value;
					}
				}
			}
		}
	}

	public FontCharSet FontCharSet {
		set{
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							area.worksheet.GetCell(
								ii,
								iii
							);

						cell.FontCharSet = value;
					}
				}
			}
		}
	}

	public FontUnderlineStyle FontUnderline {
		set{
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							area.worksheet.GetCell(
								ii,
								iii
							);

						cell.FontUnderline = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Registers the format once through CellFormats.Add and assigns the returned object to every
	/// cell, so all cells share that one entry rather than the value passed in.
	/// </summary>
	public BorderFormat2 Borders {
		set {
			BorderFormat2 format = worksheet.Workbook.CellFormats.Add(value);
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							area.worksheet.GetCell(
								ii,
								iii
							);
						cell.Borders = format;
					}
				}
			}
		}
	}

	public bool FontStrikeout {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.FontStrikeout = value;
					}
				}
			}
		}
	}

	public bool FontShadow {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.FontShadow = value;
					}
				}
			}
		}
	}

	public Flavor Alignment {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.Alignment = value;
					}
				}
			}
		}
	}

	public VerticalAlignment VerticalAlignment {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.VerticalAlignment = value;
					}
				}
			}
		}
	}

	public bool WrapText {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.WrapText = value;
					}
				}
			}
		}
	}

	public bool ShrinkToFit {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.ShrinkToFit = value;
					}
				}
			}
		}
	}

	public byte Indent {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.Indent = value;
					}
				}
			}
		}
	}

	public byte Rotation {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.Rotation = value;
					}
				}
			}
		}
	}

	public AlignmentFlags TextDirection {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.TextDirection = value;
					}
				}
			}
		}
	}

	public LineStyle LeftBorderStyle
	{
		set
		{
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.LeftBorderStyle = value;
					}
				}
			}
		}
	}

	public LineStyle RightBorderStyle
	{
		set
		{
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.RightBorderStyle = value;
					}
				}
			}
		}
	}

	public LineStyle TopBorderStyle {
		set{
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.TopBorderStyle = value;
					}
				}
			}
		}
	}

	public LineStyle BottomBorderStyle {
		set{
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.BottomBorderStyle = value;
					}
				}
			}
		}
	}

	public LineStyle DiagonalBorderStyle {
		set{
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.DiagonalBorderStyle = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Styles only the edges shared by two cells of an area. A cell gets a left edge unless it is
	/// in the first column, a right edge unless it is in the last column, a top edge unless it is
	/// in the first row, and a bottom edge unless it is in the last row. In a 2 by 2 area, the
	/// top-left cell gets only right and bottom; a one-cell area is untouched.
	/// </summary>
	public LineStyle InsideLineStyle {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						if(iii != area.firstColumn) {
							Cell cell =
								worksheet.GetCell(
									ii,
									iii
								);
							cell.LeftBorderStyle = value;
						}
						
						if(iii != area.lastColumn) {
							worksheet.GetCell(
								ii,
								iii
							).RightBorderStyle = value;
						}
						
						if(ii != area.firstRow) {
							worksheet.GetCell(
								ii,
								iii
							).TopBorderStyle = value;
						}
						
						if(ii != area.lastRow) {
							worksheet.GetCell(
								ii,
								iii
							).BottomBorderStyle = value;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Styles the perimeter of each area: left and right edges down the first and last columns,
	/// then top and bottom edges along the first and last rows. A one-cell area gets all four
	/// edges, and corner cells get two each.
	/// </summary>
	public LineStyle OutsideLineStyle {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					worksheet.GetCell(ii, area.firstColumn).LeftBorderStyle = value;
					worksheet.GetCell(ii, area.lastColumn).RightBorderStyle = value;
				}
				for(int iii = area.firstColumn; iii <= area.lastColumn; iii++) {
					worksheet.GetCell(area.firstRow, iii).TopBorderStyle =
						value;
					worksheet.GetCell(area.lastRow, iii).BottomBorderStyle =
						value;
				}
			}
		}
	}
	
	public System.Drawing.Color LeftBorderColor {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.LeftBorderColor = value;
					}
				}
			}
		}
	}

	public System.Drawing.Color RightBorderColor {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.RightBorderColor = value;
					}
				}
			}
		}
	}

	public System.Drawing.Color TopBorderColor {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.TopBorderColor = value;
					}
				}
			}
		}
	}

	public System.Drawing.Color BottomBorderColor {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.BottomBorderColor = value;
					}
				}
			}
		}
	}

	public System.Drawing.Color DiagonalBorderColor {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.DiagonalBorderColor = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Colour counterpart of InsideLineStyle, with the same rule for which edges are set; each
	/// shared edge is coloured on both neighbouring cells.
	/// </summary>
	public System.Drawing.Color InsideBorderColor {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						if(iii != area.firstColumn) {
							Cell cell =
								worksheet.GetCell(
									ii,
									iii
								);
							cell.LeftBorderColor = value;
						}

						if(iii != area.lastColumn) {
							worksheet.GetCell(
								ii,
								iii
							).RightBorderColor = value;
						}

						if(ii != area.firstRow) {
							worksheet.GetCell(
								ii,
								iii
							).TopBorderColor = value;
						}

						if(ii != area.lastRow) {
							worksheet.GetCell(
								ii,
								iii
							).BottomBorderColor = value;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Colour counterpart of OutsideLineStyle, applied to the perimeter of each area.
	/// </summary>
	public System.Drawing.Color OutsideBorderColor {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					worksheet.GetCell(ii, area.firstColumn).LeftBorderColor = value;
					worksheet.GetCell(ii, area.lastColumn).RightBorderColor = value;
				}
				for(int iii = area.firstColumn; iii <= area.lastColumn; iii++) {
					worksheet.GetCell(area.firstRow, iii).TopBorderColor =
						value;
					worksheet.GetCell(area.lastRow, iii).BottomBorderColor =
						value;
				}
			}
		}
	}
	
	public bool Locked {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.Locked = value;
					}
				}
			}
		}
	}

	public bool FormulaHidden {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.FormulaHidden = value;
					}
				}
			}
		}
	}

	public FillPattern FillPattern {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.FillPattern = value;
					}
				}
			}
		}
	}
	
	public System.Drawing.Color FillPatternForeColor
	{
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.FillPatternForeColor = value;
					}
				}
			}
		}
	}

	public System.Drawing.Color FillPatternBackColor
	{
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.FillPatternBackColor = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Merges each area in turn. It checks existing merged regions, moves the first non-null value
	/// into the top-left cell, clears the rest and records the area as one merged region. A partial
	/// overlap found in a later area throws after the earlier areas are already merged.
	/// </summary>
	public void Merge() {
		for(int i=0; i<Areas.Count; i++) {
			CellRange area = Areas[i];
			UShortList indices = new UShortList();
			int ii;
			
			// collect the merge regions that lie wholly inside the
			//	region being merged
			for(ushort iii=0; iii<worksheet.Shapes.Count; iii++) {
				CellRange3 region = worksheet.Shapes[iii];
				if(area.firstColumn<=region.LastColumn && region.FirstColumn<=area.lastColumn) {
					if(area.firstRow<=region.LastRow && region.FirstRow<=area.lastRow) {
						if(
							area.firstColumn <= region.FirstColumn &&
							area.lastColumn >= region.LastColumn &&
							area.firstRow <= region.FirstRow &&
							area.lastRow >= region.LastRow
						) {
							// Indices are collected in ascending order, which the removal loop at
							// the end relies on.
							indices.Add(iii);
						} else {
							// A region that touches the area but sticks out of it aborts before
							// any cell of this area is changed.
							throw new
SpreadsheetException("WARNING: Setting this cell to merged state will remove the merge region it currently occupies.");
						}
					}
				}
			}

			// restore content into the upper-left cell
			for(ii=area.firstRow;
				worksheet.GetCell(area.firstRow, area.firstColumn).Value == null && ii<=area.lastRow;
				ii++) {
				for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
					// The row loop stops once the top-left cell is non-null, so only the first
					// non-null cell in row-major order moves, together with its font and border
					// formats; if the top-left cell already has a value, nothing moves. Example:
					// in a 2 by 3 area where only the middle cell of the second row holds a value,
					// that value becomes the top-left value.
					if(worksheet.GetCell(ii, iii).Value != null) {
						worksheet.GetCell(
							area.firstRow,
							area.firstColumn
						).Value =
							worksheet.GetCell(ii, iii).Value;
						worksheet.GetCell(
							area.firstRow,
							area.firstColumn
						).fontFormat =
							worksheet.GetCell(ii, iii).fontFormat;
						worksheet.GetCell(
							area.firstRow,
							area.firstColumn
						).Borders =
							worksheet.GetCell(ii, iii).Borders;
						// Leaving the column loop is enough, because the row loop's condition now
						// sees a non-null top-left cell and ends too.
						break;
					}
				}
			}

			// clear all other cells, except for the upper-left cell
			for(int iii=area.firstColumn+1; iii<=area.lastColumn; iii++) {
				worksheet.GetCell(area.firstRow, iii).Clear();
				worksheet.GetCell(area.firstRow, iii).fontFormat =
					worksheet.Workbook.Fonts[0];
				worksheet.GetCell(area.firstRow, iii).Borders =
					worksheet.Workbook.CellFormats[0];
			}
			// Every remaining row is cleared across the full width of the area.
			for(ii=area.firstRow+1; ii<=area.lastRow; ii++) {
				for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
					worksheet.GetCell(ii, iii).Clear();
					worksheet.GetCell(ii, iii).fontFormat =
						worksheet.Workbook.Fonts[0];
					worksheet.GetCell(ii, iii).Borders =
						worksheet.Workbook.CellFormats[0];
				}
			}

			// With no merged region inside the area, a new one is appended; otherwise the first
			// contained region is overwritten with the area's bounds and the others are removed.
			if(indices.Count == 0) {
				worksheet.Shapes.Add(
					new CellRange3(
						(ushort)area.firstRow,
						(ushort)area.lastRow,
						(ushort)area.firstColumn,
						(ushort)area.lastColumn
					)
				);
			} else {
				worksheet.Shapes[indices[0]] =
					new CellRange3(
						(ushort)area.firstRow,
						(ushort)area.lastRow,
						(ushort)area.firstColumn,
						(ushort)area.lastColumn
					);

				// remove all other regions
				for(int iv=indices.Count-1; iv>0; iv--) {
					// Removing from the highest collected index downward keeps the lower indices,
					// including indices[0], pointing at the same regions.
					worksheet.Shapes.RemoveAt(indices[iv]);
				}
			}
		}
	}

	/// <summary>
	/// Removes each merged region that lies wholly inside an area. Collection finishes before any
	/// removal, so a region that only partly overlaps an area throws while nothing has been removed
	/// yet.
	/// </summary>
	public void Unmerge() {
		UShortList indices = new UShortList();

		// get indices of merge regions wholly contained in the range
		for(ushort i=0; i<worksheet.Shapes.Count; i++) {
			CellRange3 region = worksheet.Shapes[i];
			for(int ii=0; ii<Areas.Count; ii++) {
				CellRange area = Areas[ii];
				if(
					area.firstColumn <= region.LastColumn &&
					region.FirstColumn <= area.lastColumn &&
					area.firstRow <= region.LastRow &&
					region.FirstRow <= area.lastRow
				) {
					if(
						(area.firstColumn <= region.FirstColumn) &&
						(area.lastColumn >= region.LastColumn) &&
						(area.firstRow <= region.FirstRow) &&
						(area.lastRow >= region.LastRow)
					) {
						indices.Add(i);
					} else {
						throw new
SpreadsheetException("WARNING: Unmerging this cell will remove the merge region it currently occupies.");
					}
				}
			}
		}

		if(indices.Count > 0) {
			// Descending order keeps the not-yet-removed ascending indices valid as entries are
			// removed.
			for(int i=indices.Count-1; i>=0; i--) {
				worksheet.Shapes.RemoveAt(indices[i]);
			}
		}
	}

	/// <summary>
	/// Sets the same number format string on each cell of each area.
	/// </summary>
	public string NumberFormatString
	{
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.NumberFormat = value;
					}
				}
			}
		}
	}

	public BorderStyleKind BorderKind {
		set {
			for(int i=0; i<Areas.Count; i++) {
				CellRange area = Areas[i];
				for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
					for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
						Cell cell =
							worksheet.GetCell(
								ii,
								iii
							);
						cell.BorderKind = value;
					}
				}
			}
		}
	}

	/// <summary>
	/// Recalculates each formula cell of each area. It refuses to run when the workbook cache
	/// settings are disabled, and it skips cells whose value is null even when their kind is
	/// Formula.
	/// </summary>
	public void Recalculate() {
		if(!worksheet.Workbook.Cache.Settings.Enabled) {
			throw new Exception("sdcoe");
		}

		for(int i=0; i<Areas.Count; i++) {
			CellRange area = Areas[i];
			for(int ii=area.firstRow; ii<=area.lastRow; ii++) {
				for(int iii=area.firstColumn; iii<=area.lastColumn; iii++) {
					if(worksheet.GetCell(ii, iii).Value == null) {
						continue;
					}
					
					if(worksheet.GetCell(ii, iii).Kind ==
						CellKind.Formula) {
						worksheet.GetCell(ii, iii).Calculate();
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds an absolute two-corner reference to the instance's own bounds, prefixed by the sheet.
	/// A sheet name containing a space gets a definedName element opening; any other name gets an
	/// exclamation mark. Both corners are always printed, so a single cell in row 0 shows row 1 on
	/// both sides of the colon.
	/// </summary>
	internal string GetNameReference() {
		StringBuilder sb = new StringBuilder();

		if(worksheet.Name.IndexOf(' ') > -1) {
			sb.Append(
				"<definedName name=\"" +
				worksheet.Name +
				"\">"
			);
		} else {
			sb.Append(
				worksheet.Name +
				"!"
			);
		}
		sb.Append(
			"$" +
			SpreadsheetConversions.ColumnIndexToName(firstColumn)
		);
		sb.Append(
			"$" +
			(firstRow + 1).ToString()
		);
		sb.Append(
			":"
		);
		sb.Append(
			"$" +
			SpreadsheetConversions.ColumnIndexToName(lastColumn)
		);
		sb.Append(
			"$" +
			(lastRow + 1).ToString()
		);

		return sb.ToString();
	}

	/// <summary>
	/// Sorts the single area in place through the worksheet's row or column collections; a
	/// selection with more than one area throws. An empty key becomes -1. Otherwise, sorting rows
	/// uses only the key's column and the other orientation uses only its row, so a key in row 5
	/// contributes just its column when sorting rows.
	/// </summary>
	public void Sort(
		string key,
		RowReference order,
		bool hasHeader,
		SortOrientation orientation,
		Collation collation)
	{
		if(areas.Count > 1) {
			throw new
SpreadsheetException(String.Format(StringTable.Text19, "Cells"));
		}

		if(orientation == SortOrientation.Rows) {
			int keyColumn;

			if(key == "") {
				keyColumn = -1;
			} else {
				keyColumn = CellAddress.ParseA1(key).Column;
			}

			worksheet.Rows.SortRows(
				keyColumn,
				order,
				collation,
				hasHeader,
				firstRow,
				firstColumn,
				lastRow,
				lastColumn
			);
			return;
		}

		int keyRow;
		
		if(key == "") {
			keyRow = -1;
		} else {
			keyRow = CellAddress.ParseA1(key).Row;
		}
		
		worksheet.Columns.MoveCellRange(
			keyRow,
			order,
			collation,
			hasHeader,
			firstRow,
			firstColumn,
			lastRow,
			lastColumn
		);
	}

	/// <summary>
	/// Three-key form. Each key is converted as in the single-key overload and stays -1 when empty,
	/// then all three keys, orders and collations go to the worksheet in one call with the first
	/// area's bounds.
	/// </summary>
	public void Sort(
		string key1,
		RowReference order1,
		string key2,
		RowReference order2,
		string key3,
		RowReference order3,
		bool hasHeader,
		SortOrientation orientation,
		Collation collation1,
		Collation collation2,
		Collation collation3
	) {
		if(areas.Count > 1) {
			throw new
SpreadsheetException(String.Format(StringTable.Text19, "Cells"));
		}

		if(orientation == SortOrientation.Rows) {
			int column1 = -1;
			int column2 = -1;
			int column3 = -1;

			if(key1 != "") {
				column1 = CellAddress.ParseA1(key1).Column;
			}

			if(key2 != "") {
				column2 = CellAddress.ParseA1(key2).Column;
			}

			if(key3 != "") {
				column3 = CellAddress.ParseA1(key3).Column;
			}
			
			worksheet.Rows.SortRowsByKeys(
				column1,
				order1,
				collation1,
				column2,
				order2,
				collation2,
				column3,
				order3,
				collation3,
				hasHeader,
				firstRow,
				firstColumn,
				lastRow,
				lastColumn
			);
			return;
		}

		int row1 = -1;
		int row2 = -1;
		int row3 = -1;

		if(key1 != "") {
			row1 = CellAddress.ParseA1(key1).Row;
		}

		if(key2 != "") {
			row2 = CellAddress.ParseA1(key2).Row;
		}

		if(key3 != "") {
			row3 = CellAddress.ParseA1(key3).Row;
		}

		worksheet.Columns.MoveRowCells(
			row1,
			order1,
			collation1,
			row2,
			order2,
			collation2,
			row3,
			order3,
			collation3,
			hasHeader,
			firstRow,
			firstColumn,
			lastRow,
			lastColumn
		);
	}

	/// <summary>
	/// Returns the cells of the first area that match type, regrouped into rectangles by
	/// BuildAreas. The value argument narrows which kinds of content count, and it is read only for
	/// Constants and Formulas.
	/// </summary>
	public CellRange SpecialCells(SpecialCellType type, object value)
	{
		SpecialCellValue valueTypes =
			SpecialCellValue.Numbers |
			SpecialCellValue.TextValues |
			SpecialCellValue.Logical |
			SpecialCellValue.Errors;

		// value is used only when it is a SpecialCellValue; null or another type keeps the default
		// of all four kinds.
		if(type == SpecialCellType.Constants || type == SpecialCellType.Formulas) {
			if(value != null && value is SpecialCellValue) {
				valueTypes = (SpecialCellValue)value;
			}
		}

		// The result's own bound fields stay -1 for every type except LastCell; the matches are
		// carried in its areas list.
		CellRange result = new CellRange(this);
		ArrayList cells = new ArrayList();
		// Minima start at the last row and column and maxima at the first, so each matching cell
		// can only tighten them; BuildAreas sizes its grid from the maxima.
		int minRow = lastRow, maxRow = firstRow, minColumn = lastColumn, maxColumn = firstColumn;

		switch(type) {
			case(SpecialCellType.Blanks):
				// Blanks are the cells whose value is null.
				for(int i=firstRow; i<=lastRow; i++) {
					for(int ii=firstColumn; ii<=lastColumn; ii++) {
						if(worksheet[i, ii].Value == null) {
							cells.Add(new CellAddress(i, ii));
							if(minRow > i) {minRow = i;}
							if(maxRow < i) {maxRow = i;}
							if(minColumn > ii) {minColumn = ii;}
							if(maxColumn < ii) {maxColumn = ii;}
						}
					}
				}
				result.areas = BuildAreas(cells, minRow, maxRow, minColumn, maxColumn, worksheet);
				return result;
			case(SpecialCellType.Constants):
				for(int i=firstRow; i<=lastRow; i++) {
					for(int ii=firstColumn; ii<=lastColumn; ii++) {
						if(worksheet[i, ii].Value != null) {
							// A constant matches by kind and flag: Label or LabelSst needs
							// TextValues, Number or Rk needs Numbers, and BoolErr needs Logical
							// for a bool value or Errors for a FormulaError value. Formula cells
							// never match here.
							if(
								(
									(worksheet[i, ii].Kind ==
									 CellKind.Label ||
									 worksheet[i, ii].Kind ==
									 CellKind.LabelSst) &&
									((valueTypes & SpecialCellValue.TextValues) == SpecialCellValue.TextValues)
								)
								||
								(
									(worksheet[i, ii].Kind ==
									 CellKind.Number ||
									 worksheet[i, ii].Kind ==
									 CellKind.Rk) &&
									((valueTypes & SpecialCellValue.Numbers) == SpecialCellValue.Numbers)
								)
								||
								(
									(worksheet[i, ii].Kind ==
									 CellKind.BoolErr) &&
									(
										(
											((valueTypes & SpecialCellValue.Logical) == SpecialCellValue.Logical)
											&& (worksheet[i, ii].Value is bool)
										) ||
										(
											((valueTypes & SpecialCellValue.Errors) == SpecialCellValue.Errors)
											&& (worksheet[i, ii].Value is FormulaError)
										)
									)
								)
							) {
								cells.Add(new CellAddress(i, ii));
								if(minRow > i) {minRow = i;}
								if(maxRow < i) {maxRow = i;}
								if(minColumn > ii) {minColumn = ii;}
								if(maxColumn < ii) {maxColumn = ii;}
							}
						}
					}
				}
				result.areas = BuildAreas(cells, minRow, maxRow, minColumn, maxColumn, worksheet);
				return result;
			case(SpecialCellType.LastCell):
				// LastCell needs no scan: the result becomes the bottom-right cell of this range,
				// and its areas list still holds only the result itself.
				result.firstRow = lastRow;
				result.lastRow = lastRow;
				result.firstColumn = lastColumn;
				result.lastColumn = lastColumn;
				return result;
			case(SpecialCellType.Visible):
				for(int i=firstRow; i<=lastRow; i++) {
					for(int ii=firstColumn; ii<=lastColumn; ii++) {
						// A cell counts when its row is not Hidden and its column is not
						// IsSelected.
						if(
							!worksheet.Rows[i].Hidden &&
							!worksheet.Columns[ii].IsSelected)
						{
							cells.Add(new CellAddress(i, ii));
							if(minRow > i) {minRow = i;}
							if(maxRow < i) {maxRow = i;}
							if(minColumn > ii) {minColumn = ii;}
							if(maxColumn < ii) {maxColumn = ii;}	
						}
					}
				}
				result.areas = BuildAreas(cells, minRow, maxRow, minColumn, maxColumn, worksheet);
				return result;
			case(SpecialCellType.AllFormatConditions):
				for(int i=firstRow; i<=lastRow; i++) {
					for(int ii=firstColumn; ii<=lastColumn; ii++) {
						// Any cell with conditional formats counts, whatever those formats are.
						if(worksheet[i, ii].ConditionalFormats != null) {
							cells.Add(new CellAddress(i, ii));
							if(minRow > i) {minRow = i;}
							if(maxRow < i) {maxRow = i;}
							if(minColumn > ii) {minColumn = ii;}
							if(maxColumn < ii) {maxColumn = ii;}
						}
					}
				}
				result.areas = BuildAreas(cells, minRow, maxRow, minColumn, maxColumn, worksheet);
				return result;
			case(SpecialCellType.AllValidation):
				for(int i=firstRow; i<=lastRow; i++) {
					for(int ii=firstColumn; ii<=lastColumn; ii++) {
						if(worksheet[i, ii].Validation != null) {
							cells.Add(new CellAddress(i, ii));
							if(minRow > i) {minRow = i;}
							if(maxRow < i) {maxRow = i;}
							if(minColumn > ii) {minColumn = ii;}
							if(maxColumn < ii) {maxColumn = ii;}
						}
					}
				}
				result.areas = BuildAreas(cells, minRow, maxRow, minColumn, maxColumn, worksheet);
				return result;
			case(SpecialCellType.Comments):
				// Comment cells come from the worksheet's Addresses list rather than from a cell
				// scan; only addresses inside the bounds count, and a null or empty list throws.
				if(worksheet.Addresses != null && worksheet.Addresses.Count > 0) {
					for (int i=0; i<worksheet.Addresses.Count; i++) {
						CellAddress address = worksheet.Addresses[i];
						if(address.Row >= firstRow && address.Row <= lastRow &&
							address.Column >= firstColumn && address.Column <= lastColumn) {
							cells.Add(address);
							if(minRow > address.Row) {
								minRow = address.Row;
							}
							if(maxRow < address.Row) {
								maxRow = address.Row;
							}
							if(minColumn > address.Column) {
								minColumn = address.Column;
							}
							if(maxColumn < address.Column) {
								maxColumn = address.Column;
							}
						}
					}
					result.areas = BuildAreas(cells, minRow, maxRow, minColumn, maxColumn, worksheet);
					return result;
				}
				throw new SpreadsheetException("Document has no charts");
			case(SpecialCellType.Formulas):
				for(int i=firstRow; i<=lastRow; i++) {
					for(int ii=firstColumn; ii<=lastColumn; ii++) {
						if(worksheet[i, ii].Kind == CellKind.Formula) {
							// Formula cells match by ResultType paired with a flag: 0 with
							// TextValues, 1 with Logical, 2 with Errors and 5 with Numbers; any
							// other ResultType never matches.
							if(
								(worksheet[i, ii].ResultType == 0 &&
								((valueTypes & SpecialCellValue.TextValues) == SpecialCellValue.TextValues)) ||
								(worksheet[i, ii].ResultType == 1 &&
								((valueTypes & SpecialCellValue.Logical) == SpecialCellValue.Logical)) ||
								(worksheet[i, ii].ResultType == 2 &&
								((valueTypes & SpecialCellValue.Errors) == SpecialCellValue.Errors)) ||
								(worksheet[i, ii].ResultType == 5 &&
								((valueTypes & SpecialCellValue.Numbers) == SpecialCellValue.Numbers))
							) {
								cells.Add(new CellAddress(i, ii));
								if(minRow > i) {minRow = i;}
								if(maxRow < i) {maxRow = i;}
								if(minColumn > ii) {minColumn = ii;}
								if(maxColumn < ii) {maxColumn = ii;}
							}
						}
					}
				}
				result.areas = BuildAreas(cells, minRow, maxRow, minColumn, maxColumn, worksheet);
				return result;
			case(SpecialCellType.SameFormatConditions):
				// The top-left cell's conditional formats are the reference, and cells whose
				// formats compare equal with == are kept. Any cell without conditional formats
				// throws, so every cell in the range must carry some.
				StyleKeySequence formats = worksheet[firstRow, firstColumn].ConditionalFormats;
				for(int i=firstRow; i<=lastRow; i++) {
					for(int ii=firstColumn; ii<=lastColumn; ii++) {
						if(worksheet[i, ii].ConditionalFormats != null) {
							if(worksheet[i, ii].ConditionalFormats == formats) {
								cells.Add(new CellAddress(i, ii));
								if(minRow > i) {minRow = i;}
								if(maxRow < i) {maxRow = i;}
								if(minColumn > ii) {minColumn = ii;}
								if(maxColumn < ii) {maxColumn = ii;}
							}
						} else {throw new
							SpreadsheetException(
							"Some mysterious errorr!!!!"); }
					}
				}
				result.areas = BuildAreas(cells, minRow, maxRow, minColumn, maxColumn, worksheet);
				return result;
			case(SpecialCellType.SameValidation):
				// Follows the same rule as SameFormatConditions, using the top-left cell's
				// validation as the reference.
				DataValidation validation = worksheet[firstRow, firstColumn].Validation;

				for(int i=firstRow; i<=lastRow; i++) {
					for(int ii=firstColumn; ii<=lastColumn; ii++) {
						if(worksheet[i, ii].Validation != null) {
							if(worksheet[i, ii].Validation == validation) {
								cells.Add(new CellAddress(i, ii));
								if(minRow > i) {minRow = i;}
								if(maxRow < i) {maxRow = i;}
								if(minColumn > ii) {minColumn = ii;}
								if(maxColumn < ii) {maxColumn = ii;}
							}
						} else {throw new
							SpreadsheetException(
							"Some mysterious errorr!!!!"); }
					}
				}
				result.areas = BuildAreas(cells, minRow, maxRow, minColumn, maxColumn, worksheet);
				return result;
			default:
				// Any other type returns the shell with its bounds at -1.
				return result;
		}
	}

	/// <summary>
	/// Turns a set of cell addresses into rectangles. It flags each address in a grid and scans row
	/// by row; each flagged cell not yet covered starts a rectangle that grows right as far as the
	/// flags continue, then downward row by row.
	/// </summary>
	private static CellAreaList BuildAreas(
		ArrayList cells,
		int minRow,
		int maxRow,
		int minColumn,
		int maxColumn,
		Worksheet sheet
	)
	{
		CellAreaList result = new CellAreaList();
		// The grid is indexed from zero up to the maxima, so the scan always starts at row 0 and
		// column 0, whatever the matches' minima are.
		byte[,] map =
			new byte[
				maxRow + 1,
				maxColumn + 1
			];

		for(int i=0; i<cells.Count; i++) {
			CellAddress address = (CellAddress)cells[i];
			map[address.Row, address.Column] = 1;
		}
		
		for(int row=0; row<=maxRow; row++) {
			for(int column=0; column<=maxColumn; column++) {
				if(map[row, column] == 1) {
					bool isNew = true;
					// verify that the cell is not already
					//	in a rectangle
					for(int i=0; i<result.Count; i++) {
						if(
							(row>=result[i].firstRow)&&
							(row<=result[i].lastRow)&&
							(column>=result[i].firstColumn)&&
							(column<=result[i].lastColumn)
						) {
							// Jumps to the covering rectangle's last column; the column loop's
							// increment then resumes just past it.
							column=result[i].lastColumn;
							isNew = false;
							break;
						}
					}

					if(isNew) {
						int top = row;
						int bottom = row;
						int left = column;
						int right = column;

						// determine furthest extent to the right
						while(
							++column <= maxColumn &&
							map[row, column] == 1
						)
						{
							right = column;
						}

						// Rewinds to the left edge before probing the rows below.
						column = left;

						// determine furthest extent downward
						while(++row <= maxRow &&
							map[row, column] == 1) {
							// A lower row is tested when its cell at the left edge is flagged. If
							// left is column 0 or the cell just before it is unflagged, the rest
							// of the span up to right must be flagged too. A gap sets bottom to
							// the previous row and stops; a full span moves bottom to this row.
							// Example: flags at (0,0), (0,1), (1,0), (1,1) and (2,0) give rows 0-1
							// by columns 0-1, then a second rectangle at (2,0).
							if(column <= 0 ||
								map[row, column-1] != 1) {
								do {
									column++;
								} while(column < right &&
									map[row, column] == 1);

								if(column < right ||
									column <= right && map[row, column] != 1) {
									bottom = row-1;
									break;
								}

								bottom = row;
							}

							column = left;
						}

						// Restores the scan position to the rectangle's top row and right edge so
						// the outer loops carry on after the rectangle just found.
						row = top;
						column = right;
						// Each rectangle goes through the constructor, so it is widened to merged
						// regions like any other area.
						result.Add(
							new CellRange(
								top,
								bottom,
								left,
								right,
								sheet
							)
						);
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Pairs every reference of first with every reference of second and keeps the overlap of each
	/// intersecting pair, so the result can hold up to first.Count times second.Count entries.
	/// Example: rows 0-2, columns 0-2 with rows 1-3, columns 1-3 gives rows 1-2, columns 1-2.
	/// </summary>
	private static CellRange2Collection Intersect(CellRange2Collection first, CellRange2Collection second) {
		CellRange2Collection result = new CellRange2Collection();
		for(int ii=0; ii<first.Count; ii++) {
			for(int iii=0; iii<second.Count; iii++) {
				if(
					(first[ii].FirstColumn <= second[iii].LastColumn) &&
					(first[ii].LastColumn >= second[iii].FirstColumn) &&
					(first[ii].FirstRow <= second[iii].LastRow) &&
					(first[ii].LastRow >= second[iii].FirstRow)
				) {
					int top = (first[ii].FirstRow > second[iii].FirstRow)
						? first[ii].FirstRow
						: second[iii].FirstRow;
					int bottom = (first[ii].LastRow < second[iii].LastRow)
						? first[ii].LastRow
						: second[iii].LastRow;
					int left = (first[ii].FirstColumn > second[iii].FirstColumn)
						? first[ii].FirstColumn
						: second[iii].FirstColumn;
					int right = (first[ii].LastColumn < second[iii].LastColumn)
						? first[ii].LastColumn
						: second[iii].LastColumn;
					CellRange2 overlap = new CellRange2(top, bottom, left, right);
					result.Add(overlap);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Appends second's entries after first's and returns the collection held in first.
	/// </summary>
	private static CellRange2Collection Union(CellRange2Collection first, CellRange2Collection second) {
		CellRange2Collection result = first;
		for(int ii=0; ii<second.Count; ii++) {
			result.Add(second[ii]);
		}
		return result;
	}

	/// <summary>
	/// Wraps the accumulated token as a one-reference collection on the operand stack; CellRange2
	/// interprets the token text.
	/// </summary>
	private static void PushReference(Stack operands, StringBuilder token) {
		CellRange2Collection references = new CellRange2Collection();
		references.Add(new CellRange2(token.ToString()));
		operands.Push(references);
	}

	/// <summary>
	/// Parses an address expression with an operand stack of reference collections and an operator
	/// stack. Letters, digits and colons build a token, a dollar sign is dropped, a space means
	/// intersection, a comma means union and parentheses group; any other character throws
	/// SpreadsheetReferenceException. Pending intersections are reduced before a comma is pushed,
	/// so intersection binds tighter than union.
	/// </summary>
	private static CellRange2Collection ParseReferences(string address) {
		// Upper-casing first lets lower-case column letters pass the A to Z test below.
		address = address.ToUpper();
		StringBuilder token = new StringBuilder();
		Stack operands = new Stack();
		Stack operators = new Stack();
		CellRange2Collection combined;
		for(int i=0; i<address.Length; i++) {
			char c = address[i];
			switch(c) {
				case(' '):
					if(token.Length > 0) {
						PushReference(operands, token);
						token = new StringBuilder();
					}
					if(operators.Count == 0) {
						operators.Push(' ');
						break;
					}
					// When a space is already pending, the two topmost operands are intersected at
					// once and the pending space stays for the next operand; under a parenthesis
					// or comma the space is pushed instead.
					switch((char)operators.Peek()) {
						case('('):
						case(','):
							operators.Push(' ');
							break;
						case(' '):
							// space binds to previously added ref
							combined = Intersect(
								(CellRange2Collection)operands.Pop(),
								(CellRange2Collection)operands.Pop()
							);
							operands.Push(combined);
							break;
					}
					break;
				// Dollar signs only mark absolute parts and are skipped, so "$A$1" and "A1" build
				// the same token.
				case('$'):
					break;
				case(','):
					if(token.Length > 0) {
						PushReference(operands, token);
						token = new StringBuilder();
					}
					if(operators.Count == 0) {
						operators.Push(',');
						break;
					}
					// Under a pending comma, the union is reduced at once. Under a pending space,
					// intersections are reduced first and the comma is pushed afterwards. Under an
					// opening parenthesis, the comma is simply pushed.
					switch((char)operators.Peek()) {
						case('('):
							operators.Push(',');
							break;
						case(','):
							combined = Union(
								(CellRange2Collection)operands.Pop(),
								(CellRange2Collection)operands.Pop()
							);
							operands.Push(combined);
							break;
						case(' '):
							while((char)operators.Peek() == ' ') {
								combined = Intersect(
									(CellRange2Collection)operands.Pop(),
									(CellRange2Collection)operands.Pop()
								);
								operands.Push(combined);
								operators.Pop();
							}
							operators.Push(',');
							break;
					}
					break;
				case('('):
					if(token.Length > 0) {
						PushReference(operands, token);
						token = new StringBuilder();
					}
					operators.Push('(');
					break;
				// A closing parenthesis reduces the pending operators back to the matching opening
				// one and pops it; with no operator at all, it throws.
				case(')'):
					if(token.Length > 0) {
						PushReference(operands, token);
						token = new StringBuilder();
					}
					if(operators.Count == 0) {
						throw new SpreadsheetReferenceException();
					}
					switch((char)operators.Peek()) {
						case('('):
							operators.Pop();
							break;
						case(','):
							while((char)operators.Peek() == ',') {
								combined = Union(
									(CellRange2Collection)operands.Pop(),
									(CellRange2Collection)operands.Pop()
								);
								operands.Push(combined);
								operators.Pop();
							}
							if((char)operators.Peek() == '(') {
								operators.Pop();
							}
							break;
						case(' '):
							while((char)operators.Peek() == ' ') {
								combined = Intersect(
									(CellRange2Collection)operands.Pop(),
									(CellRange2Collection)operands.Pop()
								);
								operands.Push(combined);
								operators.Pop();
							}
							if((char)operators.Peek() == ',') {
								while((char)operators.Peek() == ',') {
									combined = Union(
										(CellRange2Collection)operands.Pop(),
										(CellRange2Collection)operands.Pop()
									);
									operands.Push(combined);
									operators.Pop();
								}
							}
							if((char)operators.Peek() != '(') {
								throw new SpreadsheetReferenceException();
							}
							operators.Pop();
							break;
					}
					break;
				default:
					if(
						(address[i] >= 'A' && address[i] <= 'Z') ||
						(address[i] >= '0' && address[i] <= '9') ||
						(address[i] == ':')
					) {
						token.Append (address[i]);
						// A token that ends the string is pushed here, since no delimiter follows
						// to push it.
						if(i == address.Length-1 && token.Length > 0) {
							PushReference(operands, token);
							token = new StringBuilder();
						}
					}
					else {
						throw new SpreadsheetReferenceException();
					}
					break;
			}
		}

		// Operators still pending are applied from the top of the stack down; a leftover opening
		// parenthesis throws.
		while(operators.Count > 0) {
			char c = (char)operators.Pop();
			switch(c) {
				case(' '):
					combined = Intersect((CellRange2Collection)operands.Pop(), (CellRange2Collection)operands.Pop());
					operands.Push(combined);
						break;
				case(','):
					combined = Union((CellRange2Collection)operands.Pop(), (CellRange2Collection)operands.Pop());
					operands.Push(combined);
						break;
				default:
					throw new SpreadsheetReferenceException();
			}
		}

		// An empty address, or stray operands, leave other than exactly one collection and throw.
		if(operands.Count != 1) {
			throw new SpreadsheetReferenceException();
		}

		// Union puts later references first, so reversing restores the written order: "A1,B2"
		// reduces to B2 then A1 and comes out as A1 then B2.
		CellRange2Collection parsed = (CellRange2Collection)operands.Pop();
		CellRange2Collection result = new CellRange2Collection();
		for(
			int i=parsed.Count-1;
			i>=0;
			i--) {
			result.Add(parsed[i]);
		}
		return result;
	}

	/// <summary>
	/// Widens range to take in merged regions that it only partly covers, following the workbook's
	/// SelectionMethod. Expand grows the bounds and recurses, Reject throws SpreadsheetException,
	/// and any other value leaves the range as given. Regions that are disjoint from the range or
	/// wholly inside it are ignored.
	/// </summary>
	private static CellRange3 ExpandToMergedRegions(CellRange3 range, Worksheet sheet) {
		CellRange3 result = range;
		for(ushort i=0; i<sheet.Shapes.Count; i++) {
			CellRange3 region = sheet.Shapes[i];
			if((range.FirstColumn <= region.LastColumn && region.FirstColumn <= range.LastColumn) &&
				(range.FirstRow <= region.LastRow && region.FirstRow <= range.LastRow) && 
				((range.FirstColumn <= region.FirstColumn) &&
				(range.LastColumn >= region.LastColumn) &&
				(range.FirstRow <= region.FirstRow) &&
				(range.LastRow >= region.LastRow)) == false) {
				// Example: a one-cell range at row 2, column 1 against a region spanning rows 1-3
				// and columns 0-2 grows to that region's bounds; the recursive call then finds the
				// region contained and changes nothing more.
				CellRange3 expanded;
				switch(sheet.Workbook.SelectionMethod) {
					case(Fill2.Expand): 
						expanded = new CellRange3(range.FirstRow, range.LastRow, range.FirstColumn, range.LastColumn);
						if(range.FirstRow > region.FirstRow) {
							expanded.FirstRow = region.FirstRow;
						}
						if(range.LastRow < region.LastRow) {
							expanded.LastRow = region.LastRow;
						}
						if(range.FirstColumn > region.FirstColumn) {
							expanded.FirstColumn = region.FirstColumn;
						}
						if(range.LastColumn < region.LastColumn) {
							expanded.LastColumn = region.LastColumn;
						}

						// Recursing on the grown bounds picks up further regions that the growth
						// now overlaps only partly.
						result = ExpandToMergedRegions(expanded, sheet);
						break;
					case(Fill2.Reject):
						throw new SpreadsheetException("Error errorrr");
					default:
						break;
				}
			}
		}
		return result;
	}
}
