/// <summary>
/// An area on a span of sheets (a 3-D reference such as Sheet1:Sheet3!A1:B2), gathered while the
/// references of a formula are collected. Two areas are equal when sheets and bounds match, so
/// SheetAreaCollection.AddIfMissing keeps one of each.
/// </summary>
internal class SheetArea
{
	public int FirstSheet;
	public int LastSheet;
	public CellRange3 Range;

	public SheetArea(int firstSheet, int lastSheet, int firstRow, int lastRow, int firstColumn, int lastColumn)
	{
		FirstSheet = firstSheet;
		LastSheet = lastSheet;
		Range = new CellRange3(firstRow, lastRow, firstColumn, lastColumn);
	}

	public override bool Equals(object obj)
	{
		SheetArea other = obj as SheetArea;
		if (other == null)
			return false;
		return FirstSheet == other.FirstSheet && LastSheet == other.LastSheet
			&& Range.FirstRow == other.Range.FirstRow && Range.LastRow == other.Range.LastRow
			&& Range.FirstColumn == other.Range.FirstColumn && Range.LastColumn == other.Range.LastColumn;
	}

	public override int GetHashCode()
	{
		return ((FirstSheet * 31 + LastSheet) * 31 + Range.FirstRow) * 31 + Range.FirstColumn;
	}
}
