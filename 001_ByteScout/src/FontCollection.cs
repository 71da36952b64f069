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
		bool flag2 = indexMap.ContainsKey(font);

		if (flag2)
			return (Font2) List[(int)indexMap[font]];
		else
			indexMap.Add(font, List.Count);
			List.Add(font);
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
		List.Clear();
		indexMap.Clear();
	}

	/// <summary>
	/// Удалить неиспользуемые шрифты из коллекции
	/// </summary>
	private void RemoveUnused()
	{
		int k;
		for (k = 0; k < List.Count; k++)
		{
			Font2 f = (Font2)List[k];
			f.UsageCount = 0;
		}
		int j;
		for (j = 0; j < workbook.Sheets.Count; j++)
		{
			int i;
			for (i = 0; i < workbook.Sheets[j].Columns.Items.Count; i++)
			{
				workbook.Sheets[j].Columns[i].Font.UsageCount++;
			}
			int n;
			for (n = 0; n < workbook.Sheets[j].Rows.Items.Count; n++)
			{
				workbook.Sheets[j].Rows[n].Font.UsageCount++;
				int l;
				for (l = 0; l < workbook.Sheets[j].Rows[n].Cells.Count; l++)
				{
					workbook.Sheets[j].Rows[n].Cells[l].Font.UsageCount++;
				}
			}
		}
		for (k = List.Count - 1; k > 0; k--)
		{
			bool flag5 = ((Font2)List[k]).UsageCount == 0;
			if (flag5)
			{
				List.RemoveAt(k);
			}
		}
		indexMap.Clear();
		int m;
		for (m = 0; m < List.Count; m++)
		{
			indexMap.Add((Font2)List[m], m);
		}
	}

	public Font2 DefaultFont
	{
		get
		{
			return (Font2) List[0];
		}
		set
		{
			bool flag1 = List.Count > 0;
			if (flag1)
			{
				List[0] = value;
			}
			else
			{
				Add(value);
			}
		}
	}
}
