/*
 * Holds disposable items and, when it owns them, disposes each item once the indexer moves to a
 * different index, so only the last-read item stays live. CurrentIndex records that position,
 * starting at -1 for none. DisposeAll releases every remaining item and empties the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal class DisposableList<T> : List<T> where T : IDisposable
{
	private int currentIndex;

	private bool ownsItems;

	public int CurrentIndex
	{
		get
		{
			return currentIndex;
		}
		private set
		{
			currentIndex = value;
		}
	}

	public bool OwnsItems
	{
		get
		{
			return ownsItems;
		}
		set
		{
			ownsItems = value;
		}
	}

	public DisposableList(IEnumerable<T> items)
		: this(items, false)
	{
	}

	public DisposableList(IEnumerable<T> items, bool ownsItems)
	{
		CurrentIndex = -1;
		OwnsItems = ownsItems;
		AddRange(items);
	}

	public new T this[int index]
	{
		get
		{
			// Reading index 2 after index 0 disposes and nulls slot 0; rereading the same index
			// disposes nothing.
			if (OwnsItems && CurrentIndex != -1 && CurrentIndex != index)
			{
				DisposeAt(CurrentIndex);
			}
			if (CurrentIndex != index)
			{
				CurrentIndex = index;
			}
			return base[index];
		}
		set
		{
			base[index] = value;
		}
	}

	public void DisposeAt(int index)
	{
		// Reads go through this indexer, which may first dispose the item at CurrentIndex when
		// index differs from it.
		object obj = this[index];
		if (obj == null)
		{
			throw new Exception(ResourceStrings.DecodeString("", 62224));
		}
		if (this[index] != null)
		{
			T val = this[index];
			val.Dispose();
			int num = index;
			// Clearing the slot lets DisposeAll skip it instead of disposing it twice.
			val = default(T);
			this[num] = val;
		}
	}

	public void DisposeAll()
	{
		using (Enumerator enumerator = GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				T current = enumerator.Current;
				if (current != null)
				{
					current.Dispose();
				}
			}
		}
		Clear();
	}
}
