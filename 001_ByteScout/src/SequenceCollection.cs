using System.Collections;

/// <summary>
/// Append-only list of sequences, reached by position.
/// </summary>
internal class SequenceCollection
{
	private ArrayList items = new ArrayList();

	public EeqSequence this[int index]
	{
		get
		{
			return (EeqSequence)items[index];
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	internal void Add(EeqSequence item)
	{
		items.Add(item);
	}
}
