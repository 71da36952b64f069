/// <summary>
/// A compound file's sector allocation table: entry i holds the sector that follows sector i in
/// its chain (0xFFFFFFFE ends a chain). SectorTable reads the main table (FAT) through the DIFAT,
/// MemorySectorTable holds a table read from a stream (the mini FAT). The derived tables keep the
/// entries in entries and their count when read in entryCount.
/// </summary>
abstract class ISectorChain
{
	protected UintBuffer entries;

	protected int entryCount;

	/// <summary>
	/// The sector that follows <paramref name="sector"/> in its chain.
	/// </summary>
	public abstract uint GetNext(uint sector);

	/// <summary>
	/// Appends an entry for the next sector.
	/// </summary>
	public abstract void Append(uint value);

	/// <summary>
	/// Sets the entry of sector <paramref name="index"/>, growing the table with free entries.
	/// </summary>
	public abstract void Overwrite(int index, uint value);

	/// <summary>
	/// Drops all entries.
	/// </summary>
	public abstract void Flush();

	/// <summary>
	/// The number of entries.
	/// </summary>
	public abstract int GetLength();
}
