/// <summary>
/// A thresholded picture: set bits are dark pixels. Rows are read as they are stored, columns
/// are built from the rows when asked for and cached until ClearCache.
/// </summary>
internal interface ColumnSource
{
	/// <summary>
	/// The bits of one row (one bit a column).
	/// </summary>
	BitSet ReadColumn(int index);

	/// <summary>
	/// The bits of one column (one bit a row).
	/// </summary>
	BitSet GetCachedColumn(int index);

	void ClearCache();
}
