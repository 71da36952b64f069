/*
 * Keeps a tree of dictionaries whose nodes hold flat arrays of alternating integer keys and
 * values, where each key is a page index and each value is a label dictionary. Insert, Remove and
 * LoadLabels all start at the root property bag inherited from RuleBase and recurse through child
 * arrays. Each call gets a fresh visited set, so a dictionary reached twice, as in a cycle, is
 * handled only once. Leaf arrays are kept ordered by key, and Select relies on that order: a key
 * falls to the entry whose key is at most it and whose successor is larger.
 */
using System;
using System.Collections.Generic;

internal class LabelTree : RuleBase
{
	internal LabelTree()
	{
		nameKey = ResourceStrings.DecodeString("", 60873);
	}

	internal LabelTree(PdfDictionary2 target)
		: base(target)
	{
		nameKey = ResourceStrings.DecodeString("", 57584);
	}

	public void Insert(PdfObject key, PdfObject value)
	{
		InsertIntoNode(propertyBag, key, value, new HashSet<PdfDictionary2>());
	}

	internal void Remove(PdfObject key)
	{
		RemoveFromNode(propertyBag, key, new HashSet<PdfDictionary2>());
	}

	internal void LoadLabels(List<PageLabel> labels)
	{
		LoadLabelsFrom(propertyBag, labels, new HashSet<PdfDictionary2>());
	}

	/// <summary>
	/// Checks whether an integer key lies inside a two-element range, with both ends inclusive. A
	/// key whose type differs from the one named by the decoded string throws. Missing, short or
	/// non-numeric ranges match nothing. Example: the range [3, 9] matches 3, 5 and 9 but not 10.
	/// </summary>
	protected override bool Matches(PdfArray limits, object key)
	{
		Type type = key.GetType();
		Type expectedType = Type.GetType(ResourceStrings.DecodeString("", 63442));
		if (type != expectedType)
		{
			throw new ArgumentException(ResourceStrings.DecodeString("", 59028));
		}
		int value = (int)key;
		if (limits == null || limits.Count < 2)
		{
			return false;
		}
		PdfNumber lower = limits[0] as PdfNumber;
		PdfNumber upper = limits[1] as PdfNumber;
		if (lower == null || upper == null)
		{
			return false;
		}
		int lowerCompare = ((int)lower.GetValue()).CompareTo(value);
		int upperCompare = ((int)upper.GetValue()).CompareTo(value);
		return lowerCompare <= 0 && upperCompare >= 0;
	}

	/// <summary>
	/// Walks key/value pairs two slots at a time and returns the value of the pair whose key is at
	/// most the given key and below the next pair's key. The last pair covers every key from its
	/// own upward. Example: with keys 0, 4 and 10, key 7 gets the value stored with 4, key 25 gets
	/// the value stored with 10, and key -1 gets null.
	/// </summary>
	protected override PdfObject Select(PdfArray numbers, object key)
	{
		if (numbers == null)
		{
			return null;
		}
		int value = (int)key;
		for (int i = 0; i + 1 < numbers.Count; i += 2)
		{
			PdfNumber current = numbers[i] as PdfNumber;
			if (i + 2 < numbers.Count)
			{
				PdfNumber next = numbers[i + 2] as PdfNumber;
				if (current != null && next != null && (int)current.GetValue() <= value && value < (int)next.GetValue())
				{
					return numbers[i + 1];
				}
			}
			else if (current != null && (int)current.GetValue() <= value)
			{
				return numbers[i + 1];
			}
		}
		return null;
	}

	/// <summary>
	/// Appends a PageLabel for each pair in this node's own array, then recurses into dictionary
	/// children, so labels come out in depth-first order. Pairs with a non-number key, a
	/// non-dictionary value or a negative index are skipped. Value dictionaries are wrapped without
	/// copying, so later edits to those labels write straight into the tree.
	/// </summary>
	private void LoadLabelsFrom(PdfDictionary2 node, List<PageLabel> labels, HashSet<PdfDictionary2> visited)
	{
		if (node == null || !visited.Add(node))
		{
			return;
		}
		PdfArray numbers = node[nameKey] as PdfArray;
		if (numbers != null)
		{
			for (int i = 0; i + 1 < numbers.Count; i += 2)
			{
				PdfNumber number = numbers[i] as PdfNumber;
				PdfDictionary2 labelDictionary = numbers[i + 1] as PdfDictionary2;
				if (number == null || labelDictionary == null)
				{
					continue;
				}
				int pageIndex = (int)number.GetValue();
				if (pageIndex < 0)
				{
					continue;
				}
				labels.Add(new PageLabel(pageIndex, labelDictionary));
			}
		}
		PdfArray kids = node[ResourceStrings.DecodeString("", 59896)] as PdfArray;
		if (kids == null)
		{
			return;
		}
		for (int j = 0; j < kids.Count; j++)
		{
			if (kids[j] is PdfDictionary2)
			{
				LoadLabelsFrom(kids[j] as PdfDictionary2, labels, visited);
			}
		}
	}

	/// <summary>
	/// A node that has its own pair array takes the entry directly. Otherwise the entry goes to the
	/// children whose ranges match. A node with neither array gets a new one-pair array.
	/// </summary>
	private void InsertIntoNode(PdfDictionary2 node, PdfObject key, PdfObject value, HashSet<PdfDictionary2> visited)
	{
		if (!visited.Add(node))
		{
			return;
		}
		PdfArray numbers = node[nameKey] as PdfArray;
		if (numbers != null)
		{
			InsertIntoNumbers(numbers, key, value);
			return;
		}
		PdfArray kids = node[ResourceStrings.DecodeString("", 62978)] as PdfArray;
		if (kids != null)
		{
			InsertIntoKids(kids, key, value, visited);
			return;
		}
		CreateNumbers(node, key, value);
	}

	private void CreateNumbers(PdfDictionary2 node, PdfObject key, PdfObject value)
	{
		PdfArray numbers = new PdfArray();
		numbers.Add(key);
		numbers.Add(value);
		node.Set(nameKey, numbers);
	}

	/// <summary>
	/// Places the pair in key order. It goes after the first pair whose key is at most the new key
	/// while the following key is larger. At the end of the array, it goes before the last pair if
	/// that key is larger, and after it otherwise. Example: with keys 0 and 5, a new key 3 gives 0,
	/// 3, 5, and a new key 8 gives 0, 5, 8.
	/// </summary>
	private void InsertIntoNumbers(PdfArray numbers, PdfObject key, PdfObject value)
	{
		if (numbers == null)
		{
			return;
		}
		int pageIndex = (int)(key as PdfNumber).GetValue();
		for (int i = 0; i < numbers.Count; i += 2)
		{
			PdfNumber current = numbers[i] as PdfNumber;
			if (i + 2 >= numbers.Count)
			{
				if (current == null || (int)current.GetValue() > pageIndex)
				{
					numbers.InsertAt(i, key);
					numbers.InsertAt(i + 1, value);
					return;
				}
				numbers.Add(key);
				numbers.Add(value);
				return;
			}
			PdfNumber next = numbers[i + 2] as PdfNumber;
			if (current != null && next != null && (int)current.GetValue() <= pageIndex && pageIndex < (int)next.GetValue())
			{
				numbers.InsertAt(i + 2, key);
				numbers.InsertAt(i + 3, value);
				return;
			}
		}
	}

	/// <summary>
	/// Descends into every child dictionary whose range array contains the key, so a key that sits
	/// inside overlapping ranges is inserted into each of them. Children without a range array are
	/// passed over.
	/// </summary>
	private void InsertIntoKids(PdfArray kids, PdfObject key, PdfObject value, HashSet<PdfDictionary2> visited)
	{
		for (int i = 0; i < kids.Count; i++)
		{
			PdfDictionary2 kid = kids[i] as PdfDictionary2;
			if (kid != null)
			{
				PdfArray limits = kid[ResourceStrings.DecodeString("", 59250)] as PdfArray;
				if (limits != null && Matches(limits, (int)(key as PdfNumber).GetValue()))
				{
					InsertIntoNode(kid, key, value, visited);
				}
			}
		}
	}

	/// <summary>
	/// Follows the same route as InsertIntoNode, but a node with neither a pair array nor a child
	/// array is left unchanged.
	/// </summary>
	private void RemoveFromNode(PdfDictionary2 node, PdfObject key, HashSet<PdfDictionary2> visited)
	{
		if (!visited.Add(node))
		{
			return;
		}
		PdfArray numbers = node[nameKey] as PdfArray;
		if (numbers != null)
		{
			RemoveFromNumbers(numbers, key);
			return;
		}
		PdfArray kids = node[ResourceStrings.DecodeString("", 59336)] as PdfArray;
		if (kids != null)
		{
			RemoveFromKids(kids, key, visited);
		}
	}

	/// <summary>
	/// Deletes only the first pair whose key equals the index. The value slot is removed before the
	/// key, so that position i still points at the key when the key is removed.
	/// </summary>
	private void RemoveFromNumbers(PdfArray numbers, PdfObject key)
	{
		if (numbers == null)
		{
			return;
		}
		int pageIndex = (int)(key as PdfNumber).GetValue();
		for (int i = 0; i + 1 < numbers.Count; i += 2)
		{
			PdfNumber current = numbers[i] as PdfNumber;
			if (current != null && (int)current.GetValue() == pageIndex)
			{
				numbers.RemoveAt(i + 1);
				numbers.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Descends into every child dictionary whose range contains the key, exactly as InsertIntoKids
	/// does.
	/// </summary>
	private void RemoveFromKids(PdfArray kids, PdfObject key, HashSet<PdfDictionary2> visited)
	{
		for (int i = 0; i < kids.Count; i++)
		{
			PdfDictionary2 kid = kids[i] as PdfDictionary2;
			if (kid != null)
			{
				PdfArray limits = kid[ResourceStrings.DecodeString("", 63108)] as PdfArray;
				if (limits != null && Matches(limits, (int)(key as PdfNumber).GetValue()))
				{
					RemoveFromNode(kid, key, visited);
				}
			}
		}
	}
}
