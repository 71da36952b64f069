/*
 * Keeps a growable list of bool values in an array that is usually larger than the number of used
 * slots, so most appends need no reallocation. Add writes the next free slot and calls
 * EnsureCapacity only when the array is full, and EnsureCapacity resizes through the Capacity
 * setter.
 */
using System;

internal class BoolList
{
	private const int DefaultCapacity = 10;

	private int count;

	private bool[] items = new bool[10];

	public bool this[int index]
	{
		get
		{
			if (index < count)
			{
				return items[index];
			}
			throw new System.IndexOutOfRangeException();
		}
		set
		{
			if (index >= count)
			{
				throw new System.IndexOutOfRangeException();
			}
			items[index] = value;
		}
	}

	public int Count
	{
		get
		{
			return count;
		}
	}

	public int Capacity
	{
		get
		{
			return items.Length;
		}
		set
		{
			if (value == 0)
			{
				items = new bool[10];
				return;
			}
			// The new array receives only the live items, and when shrinking below the count, only
			// the first value of them.
			bool[] array = new bool[value];
			if (value <= items.Length)
			{
				if (value <= count)
				{
					System.Array.Copy(items, 0, array, 0, value);
				}
				else
				{
					System.Array.Copy(items, 0, array, 0, count);
				}
			}
			else
			{
				System.Array.Copy(items, 0, array, 0, count);
			}
			items = array;
		}
	}

	public int Add(bool item)
	{
		if (count == items.Length)
		{
			EnsureCapacity(count + 1);
		}
		items[count] = item;
		return count++;
	}

	public bool[] ToArray()
	{
		bool[] array = new bool[count];
		System.Array.Copy(items, 0, array, 0, count);
		return array;
	}

	private void EnsureCapacity(int minimum)
	{
		if (items.Length < minimum)
		{
			// The array doubles: a full list of 10 grows to 20 when the eleventh item is added.
			int num = ((items.Length == 0) ? 10 : (items.Length * 2));
			if (num < minimum)
			{
				num = minimum;
			}
			Capacity = num;
		}
	}
}
