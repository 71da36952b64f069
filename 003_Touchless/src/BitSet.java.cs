/*
 * Packs bits 32 to an int word, finding a bit's word with index >> 5 and its position with index &
 * 31. Length keeps the size asked for, while the array may hold more bits than that; RangeMatches,
 * Reverse and Reversed work on the logical length.
 */
using System;
using System.Text;

internal class BitSet
{
	public int[] words;

	public int length;

	/// <summary>
	/// Room is made for twice size bits, rounded up to whole words: size 40 gives 80 bits, which is
	/// two words plus 16 bits, so three words.
	/// </summary>
	public BitSet(int size)
	{
		if (size < 1)
		{
			throw new ArgumentException(StringTable.Get(309655));
		}
		length = size;
		size = (int)(size * 2f);
		int num = size >> 5;
		if ((size & 31) != 0)
		{
			num++;
		}
		words = new int[num];
	}

	private BitSet()
	{
	}

	public BitSet Duplicate()
	{
		BitSet obj = new BitSet();
		int[] array = new int[words.Length];
		Array.Copy(words, array, words.Length);
		obj.length = length;
		obj.words = array;
		return obj;
	}

	public int Length => length;

	public bool this[int index]
	{
		get
		{
			// A word index outside the array, negative ones included, reads as false instead of
			// throwing; the setter has no such guard.
			try
			{
				return (words[index >> 5] & (1 << (index & 0x1F))) != 0;
			}
			catch (IndexOutOfRangeException)
			{
				return false;
			}
		}
		set
		{
			if (value)
			{
				words[index >> 5] |= 1 << (index & 0x1F);
			}
			else
			{
				words[index >> 5] &= ~(1 << (index & 0x1F));
			}
		}
	}

	public void SetWord(int index, int value)
	{
		words[index >> 5] = value;
	}

	public void ClearAll()
	{
		Array.Clear(words, 0, words.Length);
	}

	public bool IsEmpty()
	{
		for (int i = 0; i < words.Length; i++)
		{
			if (words[i] != 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// End is exclusive and equal ends match trivially: start 3, end 40 tests bits 3 to 31 of word
	/// 0 and bits 0 to 7 of word 1.
	/// </summary>
	public bool RangeMatches(int start, int end, bool value)
	{
		if (end < start)
		{
			throw new ArgumentException(StringTable.Get(309755), StringTable.Get(309543));
		}
		if (end == start)
		{
			return true;
		}
		end--;
		int num = start >> 5;
		int num2 = end >> 5;
		for (int num3 = num; num3 <= num2; num3++)
		{
			int num4 = ((num3 > num) ? 0 : (start & 0x1F));
			int num5 = ((num3 < num2) ? 31 : (end & 0x1F));
			int mask;
			if (num4 == 0 && num5 == 31)
			{
				mask = -1;
			}
			else
			{
				mask = 0;
				for (int i = num4; i <= num5; i++)
				{
					mask |= 1 << i;
				}
			}
			if ((words[num3] & mask) != (value ? mask : 0))
			{
				return false;
			}
		}
		return true;
	}

	public BitSet Reversed()
	{
		int[] array = new int[words.Length];
		int size = length;
		// Bit i of the new array takes bit Length-1-i, and any bits past Length stay clear.
		for (int i = 0; i < size; i++)
		{
			if (this[size - i - 1])
			{
				array[i >> 5] |= 1 << (i & 0x1F);
			}
		}
		return new BitSet
		{
			length = length,
			words = array
		};
	}

	public void Reverse()
	{
		int[] array = new int[words.Length];
		int size = length;
		for (int i = 0; i < size; i++)
		{
			if (this[size - i - 1])
			{
				array[i >> 5] |= 1 << (i & 0x1F);
			}
		}
		words = array;
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		int i = 0;
		int num;
		while (i < length)
		{
			// A space opens each group of eight bits, the first group included.
			num = (i & 7);
			if (num == 0)
			{
				stringBuilder.Append(' ');
			}
			stringBuilder.Append(this[i] ? '|' : '.');

			i++;
		}
		return stringBuilder.ToString();
	}
}
