/*
 * A typed wrapper over an ArrayList of byte arrays that stores the array references themselves in
 * insertion order.
 */
using System.Collections;

internal class ByteArrayList
{
	private ArrayList items;

	public ByteArrayList()
	{
		items = new ArrayList();
	}

	/// <summary>
	/// The capacity only presizes the ArrayList; Count still starts at zero.
	/// </summary>
	public ByteArrayList(int capacity)
	{
		items = new ArrayList(capacity);
	}

	public byte[] this[int index]
	{
		get
		{
			return (byte[])items[index];
		}
		set
		{
			items[index] = value;
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	public void Add(byte[] item)
	{
		items.Add(item);
	}

	public void Clear()
	{
		items.Clear();
	}
}
