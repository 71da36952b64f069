/*
 * Keeps a growable byte buffer whose array is usually larger than Length, the number of bytes in
 * use. Appends and inserts go through InsertRange or Insert, which grow the array with
 * EnsureCapacity and shift the tail. ToArray returns a copy trimmed to Length.
 */
using System;

internal class ByteBuffer2
{
	private const int DefaultCapacity = 10;

	private int count;

	private byte[] items = new byte[10];

	public byte this[int index]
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

	public int Length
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
				items = new byte[10];
				return;
			}
			byte[] array = new byte[value];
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

	public int Add(byte item)
	{
		if (count == items.Length)
		{
			EnsureCapacity(count + 1);
		}
		items[count] = item;
		return count++;
	}

	public void AddRange(byte[] bytes)
	{
		// Appends by inserting at the current end, so no existing bytes are shifted.
		InsertRange(count, bytes);
	}

	public void AddBuffer(ByteBuffer2 other)
	{
		// Copies only the other buffer's used bytes, not its spare capacity.
		byte[] array = new byte[other.count];
		System.Array.Copy(other.items, 0, array, 0, other.count);
		InsertRange(count, array);
	}

	public void Clear()
	{
		// Zeroes the used slots but keeps the array, so Capacity is unchanged after clearing.
		System.Array.Clear(items, 0, count);
		count = 0;
	}

	public void Insert(int index, byte value)
	{
		if (index < 0 || index > count)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		if (count == items.Length)
		{
			EnsureCapacity(count + 1);
		}
		if (index < count)
		{
			// Moves the tail one slot right to open a gap at index; Array.Copy handles overlapping
			// ranges within the same array.
			System.Array.Copy(items, index, items, index + 1, count - index);
		}
		items[index] = value;
		count++;
	}

	public void InsertRange(int index, byte[] bytes)
	{
		if (bytes == null)
		{
			throw new System.ArgumentNullException();
		}
		if (index < 0 || index > count)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		int num = bytes.Length;
		if (num > 0)
		{
			// With a count of 8, a capacity of 10 and 5 new bytes, the minimum is 13 and doubling
			// gives a capacity of 20.
			EnsureCapacity(count + num);
			if (index < count)
			{
				// Shifts the tail right by num slots so the inserted bytes do not overwrite it.
				System.Array.Copy(items, index, items, index + num, count - index);
			}
			bytes.CopyTo(items, index);
			count += num;
		}
	}

	public byte[] ToArray()
	{
		byte[] array = new byte[count];
		System.Array.Copy(items, 0, array, 0, count);
		return array;
	}

	private void EnsureCapacity(int minimum)
	{
		if (items.Length < minimum)
		{
			// Doubling keeps repeated appends cheap, and a single large insert raises the new size
			// to at least the minimum.
			int num = ((items.Length == 0) ? 10 : (items.Length * 2));
			if (num < minimum)
			{
				num = minimum;
			}
			Capacity = num;
		}
	}
}
