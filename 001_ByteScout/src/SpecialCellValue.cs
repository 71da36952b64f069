/// <summary>
/// The kinds of constant or formula values CellRange.SpecialCells picks; they combine as flags
/// (the default takes all four).
/// </summary>
[System.Flags]
internal enum SpecialCellValue
{
	Numbers = 1,
	TextValues = 2,
	Logical = 4,
	Errors = 16
}
