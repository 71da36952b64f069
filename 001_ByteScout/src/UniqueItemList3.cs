/// <summary>
/// Add keeps every item but maps only its first position. GetOrAddIndex adds one to positions above
/// 3; a missing font gets a copy appended and returns the new count.
/// </summary>
internal class UniqueItemList3 : IndexedItemList
{
	public void Add(Font2 item)
	{
		items.Add(item);
		if (!indexMap.ContainsKey(item))
		{
			indexMap.Add(item, items.Count - 1);
		}
	}

	public ushort GetOrAddIndex(Font2 font)
	{
		int index = (indexMap.ContainsKey(font) ? ((int)indexMap[font]) : (-1));
		if (index > 3)
		{
			index++;
		}
		if (index == -1)
		{
			Add(new Font2(font));
			index = items.Count;
		}
		return (ushort)index;
	}
}
