/*
 * Counts how often each value was recorded and sorts the values so the most frequent comes first.
 */
using System;
using System.Collections.Generic;

internal class Tally : IComparable
{
	public int Value;

	public int Hits;

	public Tally(int value)
	{
		this.Value = value;
		this.Hits = 1;
	}

	/// <summary>
	/// Orders by descending Hits, so after Sort the most frequent tally is at index 0.
	/// </summary>
	public int CompareTo(object o)
	{
		return ((Tally)o).Hits - this.Hits;
	}
}

internal class TallyList
{
	/// <summary>
	/// Linear search: an existing value gains a hit, and a new one is added with one hit.
	/// </summary>
	public void Record(int value)
	{
		System.Collections.IEnumerator enumerator = this.Tallies.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				Tally tally = (Tally)enumerator.Current;
				if (tally.Value == value)
				{
					tally.Hits++;
					return;
				}
			}
		}
		finally
		{
			System.IDisposable disposable = enumerator as System.IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		this.Tallies.Add(new Tally(value));
	}

	public void SortTallies()
	{
		this.Tallies.Sort();
	}

	public System.Collections.ArrayList Tallies = new System.Collections.ArrayList();
}
