/*
 * Keeps an owner identifier, an index and one or two byte arrays, all fixed at construction and
 * read back unchanged.
 */
#region Using Directives

using System;

#endregion

internal class DataRecord3 : RecordBase3
{
	/// <summary>
	/// Secondary data stays null here, so GetSecondaryData returns null.
	/// </summary>
	public DataRecord3(ObjectIdentifier owner, int index, byte[] primaryData) : this(owner, index, primaryData, null)
	{
	}

	public DataRecord3(ObjectIdentifier owner, int index, byte[] primaryData, byte[] secondaryData)
	{
		this.owner = owner;
		this.index = index;
		this.primaryData = primaryData;
		this.secondaryData = secondaryData;
	}

	public ObjectIdentifier Owner
	{
		get { return owner; }
	}

	public int Index
	{
		get { return index; }
	}

	/// <summary>
	/// Returns the stored array itself, so a caller's edits change this record.
	/// </summary>
	public byte[] GetPrimaryData()
	{
		return primaryData;
	}

	public byte[] GetSecondaryData()
	{
		return secondaryData;
	}

	private readonly ObjectIdentifier owner;

	private readonly int index;

	private readonly byte[] primaryData;

	private readonly byte[] secondaryData;
}
