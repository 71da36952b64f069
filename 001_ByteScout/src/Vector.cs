using System;

/// <summary>
/// A fixed sequence of items, as the string table entries of the LZW decoder. Adding an item
/// gives a new sequence one longer; the sequence added to is not changed.
/// </summary>
internal sealed class Vector<T>
{
	private readonly T[] items;

	public Vector(T item)
	{
		items = new T[] { item };
	}

	private Vector(T[] items)
	{
		this.items = items;
	}

	public int Length
	{
		get { return items.Length; }
	}

	public T this[int index]
	{
		get { return items[index]; }
	}

	public static Vector<T> operator +(Vector<T> vector, T item)
	{
		T[] longer = new T[vector.items.Length + 1];
		Array.Copy(vector.items, longer, vector.items.Length);
		longer[vector.items.Length] = item;
		return new Vector<T>(longer);
	}
}
