/*
 * Keeps a deduplicated list of workbook fonts, with indexMap giving each font's position in items.
 * After every 201 new fonts, a sweep counts font use over all sheets' columns, rows and cells,
 * drops unused fonts and rebuilds the map.
 */
using System;
internal class FontCollection : IndexedItemList
{
	private int addCount;
	private Workbook workbook;
	public FontCollection(Workbook workbook)
	{
		this.workbook = workbook;
	}

	public Font2 Add(Font2 font)
	{
		// A font already in the map returns the stored instance, so callers must use the return
		// value.
		bool flag2 = indexMap.ContainsKey(font);

		if (flag2)
			return (Font2) items[(int)indexMap[font]];
		else
			indexMap.Add(font, items.Count);
			items.Add(font);
			addCount++;
			bool flag5 = addCount > 200;
			if (flag5)
			{
				RemoveUnused();
				addCount = 0;
			}
		return font;
	}

	/// <summary>
	/// Очистить
	/// </summary>
	public void Clear()
	{
		items.Clear();
		indexMap.Clear();
	}

	/// <summary>
	/// Удалить неиспользуемые шрифты из коллекции
	/// </summary>
	private void RemoveUnused()
	{
		int k;
		for (k = 0; k < items.Count; k++)
		{
			Font2 f = (Font2)items[k];
			f.UsageCount = 0;
		}
		int j;
		for (j = 0; j < workbook.Sheets.Count; j++)
		{
			int i;
			for (i = 0; i < workbook.Sheets[j].Columns.Count; i++)
			{
				workbook.Sheets[j].Columns[i].fontFormat.UsageCount++;
			}
			int n;
			for (n = 0; n < workbook.Sheets[j].Rows.Count; n++)
			{
				workbook.Sheets[j].Rows[n].font.UsageCount++;
				int l;
				for (l = 0; l < workbook.Sheets[j].Rows[n].Cells.Count; l++)
				{
					workbook.Sheets[j].Rows[n].Cells[l].fontFormat.UsageCount++;
				}
			}
		}
		// Walks backwards so removals don't shift unvisited items, and stops before index 0, which
		// keeps the default font; the map is rebuilt afterwards because positions have moved.
		for (k = items.Count - 1; k > 0; k--)
		{
			bool flag5 = ((Font2)items[k]).UsageCount == 0;
			if (flag5)
			{
				items.RemoveAt(k);
			}
		}
		indexMap.Clear();
		int m;
		for (m = 0; m < items.Count; m++)
		{
			indexMap.Add((Font2)items[m], m);
		}
	}

	public Font2 DefaultFont
	{
		get
		{
			return (Font2) items[0];
		}
		set
		{
			bool flag1 = items.Count > 0;
			if (flag1)
			{
				// Replaces slot 0 in place so other indexes stay valid; an empty list just adds.
				indexMap.Remove(items[0]);
				items[0] = value;
				indexMap[value] = 0;
			}
			else
			{
				Add(value);
			}
		}
	}
}
