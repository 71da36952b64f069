/*
 * Holds a workbook's name records in a list whose position is the index given to each record. Both
 * Add overloads and RemoveAndReindex call RenumberReferences with the record's position, so each
 * record's index stays equal to where it sits in the list. Names are found by a linear,
 * case-sensitive search.
 */
using Bytescout.Spreadsheet;
using System.Collections;

internal class DefinedNameCollection2 : INameList
{
	private Workbook workbook;

	private ArrayList names = new ArrayList();

	public BiffNameRecord this[int index]
	{
		get
		{
			return (BiffNameRecord)names[index];
		}
	}

	public BiffNameRecord this[string name]
	{
		get
		{
			int num = IndexOfName(name);
			if (num > -1)
			{
				return (BiffNameRecord)names[num];
			}
			// Throws instead of returning null when no record has that name.
			throw new DefinedNameException(string.Format(StringTable.Text15, name));
		}
	}

	public int Count
	{
		get
		{
			return names.Count;
		}
	}

	internal DefinedNameCollection2(Workbook owner)
	{
		workbook = owner;
	}

	internal void Add(BiffNameRecord item)
	{
		// Passes names.Count, which is the position the record will take once appended.
		item.RenumberReferences(names.Count);
		names.Add(item);
	}

	public BiffNameRecord Add(string name, string formula)
	{
		int num = IndexOfName(name);
		BiffNameRecord nameRecord;
		// An existing name keeps its record and position and only has its formula replaced, so no
		// renumbering is needed.
		if (num > -1)
		{
			BiffNameRecord existing = (BiffNameRecord)names[num];
			nameRecord = existing;
			nameRecord.Formula = formula;
		}
		else
		{
			nameRecord = new BiffNameRecord(name);
			// The workbook is set before the formula, which may depend on it.
			nameRecord.Workbook = workbook;
			nameRecord.Formula = formula;
			Add(nameRecord);
		}
		return nameRecord;
	}

	public void RemoveAndReindex(int index)
	{
		names.RemoveAt(index);
		// Every record after the removed one moves down by one, so each gets its new position:
		// removing index 2 of 5 renumbers the old 3 and 4 as 2 and 3.
		for (int i = index; i < names.Count; i++)
		{
			this[i].RenumberReferences(i);
		}
	}

	public int IndexOfName(string name)
	{
		for (int i = 0; i < Count; i++)
		{
			if (name == ((BiffNameRecord)names[i]).Name)
			{
				return i;
			}
		}
		return -1;
	}
}
