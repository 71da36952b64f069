/*
 * Holds an ordered list of StyleKey items plus an optional collection of cell ranges. Equality and
 * the hash code depend only on the StyleKey items, never on Cells, so two sequences with the same
 * keys in the same order compare equal even if their cells differ.
 */
using System.Collections;

internal class StyleKeySequence
{
	private CellRange2Collection cells;

	private ArrayList items = new ArrayList();

	internal StyleKeySequence()
	{
	}

	internal StyleKeySequence(EntryListRecord entries)
	{
		cells = new CellRange2Collection();
		// Copies entries from index 0 up to, but not including, Tail; the key list stays empty.
		for (int i = 0; i < entries.Tail; i++)
		{
			cells.Add(entries.GetEntry(i));
		}
	}

	public override int GetHashCode()
	{
		if (items != null)
		{
			int count = items.Count;
			if (count == 0)
			{
				return 0;
			}
			// The XOR ignores order, so sequences holding the same keys in a different order share
			// a hash. An empty list hashes to 0.
			int hash = items[0].GetHashCode();
			for (int i = 1; i < items.Count; i++)
			{
				hash ^= items[i].GetHashCode();
			}
			return hash;
		}
		return 0;
	}

	public static bool operator ==(StyleKeySequence left, StyleKeySequence right)
	{
		// Casting one side to object makes this a reference check and avoids calling this operator
		// again.
		if (left == (object)right)
		{
			return true;
		}
		if ((object)left != null && (object)right != null)
		{
			// Sequences of different lengths are unequal without comparing any items.
			if (left.items.Count != right.items.Count)
			{
				return false;
			}
			for (int i = 0; i < left.items.Count; i++)
			{
				// Compares the boxed items by value, so separately stored equal elements match.
				if (!object.Equals(left.items[i], right.items[i]))
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	public static bool operator !=(StyleKeySequence left, StyleKeySequence right)
	{
		return !(left == right);
	}

	public override bool Equals(object obj)
	{
		if (obj != null)
		{
			// Any other type is unequal; a StyleKeySequence compares through the operator above.
			if (!(obj is StyleKeySequence))
			{
				return false;
			}
			StyleKeySequence other = (StyleKeySequence)obj;
			return this == other;
		}
		return false;
	}

	public StyleKey this[int index]
	{
		get
		{
			return (StyleKey)items[index];
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	internal void Add(StyleKey item)
	{
		items.Add(item);
	}

	internal CellRange2Collection Cells
	{
		get
		{
			return cells;
		}
		set
		{
			cells = value;
		}
	}
}
