/*
 * Keeps a growable list of double values in an array that is usually larger than Count. Add and
 * AddRange fill slots after the last used one, growing the array through EnsureCapacity and the
 * Capacity setter, and ToArray returns a copy trimmed to Count.
 */
using System;

internal class DoubleBuffer
{
	private const int DefaultCapacity = 10;

	private int count;

	private double[] items = new double[10];

	public double this[int index]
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
				items = new double[10];
				return;
			}
			// Only live values are copied, so the spare slots of the old array are dropped.
			double[] array = new double[value];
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

	public int Add(double item)
	{
		if (count == items.Length)
		{
			EnsureCapacity(count + 1);
		}
		items[count] = item;
		return count++;
	}

	public void AddRange(double[] values)
	{
		// A null array throws, while an empty array changes nothing.
		if (values == null)
		{
			throw new System.ArgumentNullException();
		}
		int num = values.Length;
		if (num > 0)
		{
			// Grows once for the whole range, so a 25-value range added to an empty buffer of
			// capacity 10 goes straight to 25, not 20.
			EnsureCapacity(count + num);
			values.CopyTo(items, count);
			count += num;
		}
	}

	public double[] ToArray()
	{
		double[] array = new double[count];
		System.Array.Copy(items, 0, array, 0, count);
		return array;
	}

	private void EnsureCapacity(int minimum)
	{
		if (items.Length < minimum)
		{
			// The doubled size is used unless the minimum is larger.
			int num = ((items.Length == 0) ? 10 : (items.Length * 2));
			if (num < minimum)
			{
				num = minimum;
			}
			Capacity = num;
		}
	}
}
