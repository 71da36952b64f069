using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Text;
/// <summary>
/// Collection of Worksheet objects
/// </summary>
[ClassInterface(ClassInterfaceType.AutoDual)]
internal class WorksheetCollection : ItemCollectionBase, IEnumerable
{
	private Workbook workbook;

	/// <summary>
	/// Collection of worksheets
	/// </summary>
	private WorksheetList worksheets = new WorksheetList();

	public WorksheetCollection(Workbook engine)
	{
		workbook = engine;
	}

	/// <summary>
	/// Enumerator
	/// </summary>
	/// <returns>An enumerator over the worksheets</returns>
	public IEnumerator GetEnumerator()
	{
		return worksheets.GetEnumerator();
	}
	#region Public members

	/// <summary>
	/// Index-based property (by the number of sheet)
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public Worksheet this[int index]
	{
		get
		{
			if (index >= 0 && index < worksheets.Count)
				return worksheets[index];
			else
				throw new IndexOutOfRangeException(string.Format(ResourceStrings.DecodeString("Index {0} is outside the bounds of the array.", 57599), index));
		}
	}

	/// <summary>
	/// By-name Index-based property
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public Worksheet this[string Name]
	{
		get
		{
			return this.FindWorksheet(Name);
		}
	}

	/// <summary>
	/// Get worksheet by name
	/// </summary>
	/// <param name="Name">Sheet name</param>
	/// <returns>The Worksheet object or null</returns>
	public Worksheet FindWorksheet(string Name)
	{
		for (int i = 0; i < worksheets.Count; i++)
		{
			if (worksheets[i].Name.ToUpper() == Name.ToUpper())
			{
				return worksheets[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Get worksheet index by name
	/// </summary>
	/// <param name="Name">Sheet name</param>
	/// <returns>Index</returns>
	public ushort IndexOfWorksheet(string Name)
	{
		string name;
		bool flag1 = Name[0] == '\'';
		if (flag1)
		{
			bool flag2 = Name[Name.Length - 1] == '\'';
			if (flag2)
			{
				name = Name.Substring(1, Name.Length - 2); // Crop '
			}
			else
			{
				name = Name;
			}
		}
		else
		{
			name = Name;
		}
		name = name.Replace("''", "'");
		for (ushort k = 0; k < worksheets.Count; k++)
		{
			bool flag5 = worksheets[k].Name.ToUpper() == name.ToUpper();
			if (flag5)
			{
				return k;
			}
		}
		throw new Bytescout.Spreadsheet.SpreadsheetException(string.Format(ResourceStrings.DecodeString("Worksheet \"{0}\" not found", 61393), Name));
	}

	/// <summary>
	/// Проверяет, свободно ли имя листа
	/// </summary>
	/// <param name="Name">Название листа</param>
	/// <returns>true, если имя не занято</returns>
	private bool IsNameFree(string Name)
	{
		for (int i = 0; i < worksheets.Count; i++)
		{
			if (worksheets[i].Name.ToUpper() == Name.ToUpper())
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Проверяет правильность имени
	/// </summary>
	/// <param name="Name">Название для проверки. Если "", то имя будет сгенерировано</param>
	/// <returns>Правильное имя</returns>
	private string ValidateName(string Name)
	{
		bool flag1 = Name == "";
		if (flag1)
		{
			Name = GetUnusedName("Sheet", 1);
		}
		bool flag4 = Name.Length > 31;
		if (flag4)
		{
			throw new Exception("Worksheet name cannot be more than 31 chars");
		}
		bool flag5 = !IsNameFree(Name);
		if (flag5)
		{
			throw new Exception("Worksheet name \"" + Name + "\" already used");
		}
		return Name;
	}

	/// <summary>
	/// Получает имя, не используемое в книге
	/// </summary>
	/// <param name="Name">Текст, первая часть имени</param>
	/// <param name="i">Текст, вторая часть имени. Если 0 - пустое</param>
	/// <returns>Новое, годное к использованию имя</returns>
	private string GetUnusedName(string Name, int i)
	{
		string result;
		bool flag1 = i != 0;
		if (flag1)
		{
			result = Name + i.ToString();
		}
		else
		{
			result = Name;
			i = 1;
		}
		while (!IsNameFree(result))
		{
			i = i + 1;
			bool flag2 = Name == "Sheet";
			if (flag2)
			{
				result = Name + i.ToString();
			}
			else
			{
				result = Name + " (" + i.ToString() + ")";
			}
		}
		return result;
	}

	/// <summary>
	/// Add new worksheet
	/// </summary>
	/// <returns>The new worksheet added</returns>
	public Worksheet Add()
	{
		return Add("");
	}

	/// <summary>
	/// Добавить новый лист
	/// </summary>
	/// <param name="Name">Имя листа. Если "", то имя будет сгенерировано</param>
	/// <returns>Созданный лист</returns>
	public Worksheet Add(string Name)
	{
		Worksheet worksheet = new Worksheet(ValidateName(Name), workbook);
		AddInternal(worksheet);
		bool flag2 = worksheet.Visibility == default(Justification);
		if (flag2)
		{
			bool flag5 = workbook.View.ActiveTab == 0;
			if (flag5)
			{
				bool flag6 = true;
				for (ushort u = 0; u < worksheets.Count; u++)
				{
					bool flag8 = this[u].IsHidden;
					if (flag8)
					{
						flag6 = false;
						break;
					}
				}
				bool flag9 = flag6;
				if (flag9)
				{
					worksheet.IsHidden = true;
				}
			}
		}
		return worksheet;
	}

	/// <summary>
	/// Открыть файл как новый
	/// </summary>
	/// <param name="Filename">Имя файла, который нужно открыть</param>
	/// <returns>Новый лист</returns>
	public Worksheet LoadFromFile(string Filename)
	{
		return LoadFromFile(Filename, ",", Encoding.Default);
	}

	/// <summary>
	/// Открыть как новый
	/// </summary>
	/// <param name="Filename">Имя файла</param>
	/// <param name="NumberSeparator">Разделитель между значениями</param>
	/// <param name="Encoding">Кодировка файла</param>
	/// <returns>Новый лист</returns>
	public Worksheet LoadFromFile(string Filename, string NumberSeparator, System.Text.Encoding Encoding)
	{
		Worksheet worksheet = new Worksheet(ValidateName(""), workbook);
		bool flag4 = System.IO.File.Exists(Filename);
		if (flag4)
		{
			bool flag7 = System.IO.Path.GetExtension(Filename).ToLower() == ".csv";
			if (!flag7)
			{
				bool flag8 = System.IO.Path.GetExtension(Filename).ToLower() == ".txt";
				if (!flag8)
				{
					throw new System.Exception("Illegal text format");
				}
			}
			CsvImporter tr = new CsvImporter(Filename, Encoding);
			try
			{
				tr.Delimiter = NumberSeparator;
				tr.LoadWorksheet(worksheet, workbook.Cache.Info.CompressOutput);
			}
			finally
			{
				tr.Dispose();
			}
		}
		AddInternal(worksheet);
		return worksheet;
	}

	/// <summary>
	/// Добавить лист (внутренний)
	/// </summary>
	/// <param name="worksheet">Лист для добавления</param>
	internal void Add(Worksheet worksheet)
	{
		bool flag1 = worksheet.Name == "";
		if (flag1)
		{
			worksheet.Name = "Sheet";
		}
		worksheet.Name = GetUnusedName(worksheet.Name, 0);
		AddInternal(worksheet);
	}

	/// <summary>
	/// Internal core-Добавить
	/// </summary>
	/// <param name="worksheet">Лист для добавления</param>
	private void AddInternal(Worksheet worksheet)
	{
		worksheets.Add(worksheet);
		LookupTableRecord lookup = workbook.ExternalSheets;
		bool flag5 = lookup != null;
		if (flag5)
		{
			for (ushort i = 0; i < lookup.EntryCount; i++)
			{
				Descriptor descriptor = workbook.FunctionNames[lookup.GetFirstValue(i)];
				bool flag8 = descriptor.Kind == CellKind2.Local;
				if (flag8)
				{
					descriptor.EntryCount = (ushort)worksheets.Count;
				}
			}
		}
	}

	/// <summary>
	/// Вставить новый лист в указанную позицию
	/// </summary>
	/// <param name="index">Позиция нового листа</param>
	/// <param name="Name">Имя листа. Если "", то имя будет сгенерировано</param>
	/// <returns>Созданный лист</returns>
	public Worksheet MoveWorksheet(int index, string Name)
	{
		Worksheet worksheet = new Worksheet(ValidateName(Name), workbook);
		return InsertWorksheet(index, worksheet);
	}

	/// <summary>
	/// Вставить лист в указанную позицию
	/// </summary>
	/// <param name="index">Позиция листа</param>
	/// <param name="worksheet">Лист для вставки</param>
	/// <returns>Вставленный лист</returns>
	private Worksheet InsertWorksheet(int index, Worksheet worksheet)
	{
		worksheets.Insert(index, worksheet);
		LookupTableRecord lookup = workbook.ExternalSheets;
		bool flag1 = lookup != null;
		if (flag1)
		{
			for (ushort u = 0; u < lookup.EntryCount; u++)
			{
				Descriptor descriptor = workbook.FunctionNames[lookup.GetFirstValue(u)];
				bool flag2 = descriptor.Kind == CellKind2.Local;
				if (flag2)
				{
					bool flag3 = lookup.GetSecondValue(u) != 65535 && lookup.GetSecondValue(u) >= index;
					if (flag3)
					{
						lookup.SetSecondValue(u, (ushort)(lookup.GetSecondValue(u) + 1));
					}
					bool flag4 = lookup.GetThirdValue(u) != 65535 && lookup.GetThirdValue(u) >= index;
					if (flag4)
					{
						lookup.SetThirdValue(u, (ushort)(lookup.GetThirdValue(u) + 1));
					}
					descriptor.EntryCount = (ushort)worksheets.Count;
				}
			}
		}
		bool flag5 = workbook.Formulas != null;
		if (flag5)
		{
			for (int j = workbook.Formulas.Count - 1; j > -1; j--)
			{
				BiffNameRecord name = workbook.Formulas[j];
				bool flag6 = name.Index >= index;
				if (flag6)
				{
					name.Index = name.Index + 1;
				}
			}
		}
		return worksheet;
	}

	/// <summary>
	/// Переместить лист на новую позицию
	/// </summary>
	/// <param name="from">Текущая позиция листа</param>
	/// <param name="to">Новая позиция листа</param>
	public void SwapWorksheets(int from, int to)
	{
		Worksheet worksheet = worksheets[from];
		worksheets.RemoveAt(from);
		worksheets.Insert(to, worksheet);
		worksheets[workbook.ActiveTabIndex].IsHidden = true;
		LookupTableRecord lookup = workbook.ExternalSheets;
		bool flag1 = lookup == null;
		if (flag1)
		{
			return;
		}
		bool flag2 = from > to;
		if (flag2)
		{
			for (ushort u = 0; u < lookup.EntryCount; u++)
			{
				bool flag3 = workbook.FunctionNames[lookup.GetFirstValue(u)].Kind == CellKind2.Local;
				if (flag3)
				{
					if (lookup.GetSecondValue(u) == from)
					{
						lookup.SetSecondValue(u, (ushort)(lookup.GetSecondValue(u) + to - from));
					}
					else if (lookup.GetSecondValue(u) != 65535 && lookup.GetSecondValue(u) >= to && lookup.GetSecondValue(u) < from)
					{
						lookup.SetSecondValue(u, (ushort)(lookup.GetSecondValue(u) + 1));
					}
					if (lookup.GetThirdValue(u) == from)
					{
						lookup.SetThirdValue(u, (ushort)(lookup.GetThirdValue(u) + to - from));
					}
					else if (lookup.GetThirdValue(u) != 65535 && lookup.GetThirdValue(u) >= to && lookup.GetThirdValue(u) < from)
					{
						lookup.SetThirdValue(u, (ushort)(lookup.GetThirdValue(u) + 1));
					}
				}
			}
			return;
		}
		for (ushort u = 0; u < lookup.EntryCount; u++)
		{
			bool flag4 = workbook.FunctionNames[lookup.GetFirstValue(u)].Kind == CellKind2.Local;
			if (flag4)
			{
				if (lookup.GetSecondValue(u) == from)
				{
					lookup.SetSecondValue(u, (ushort)(lookup.GetSecondValue(u) + to - from));
				}
				else if (lookup.GetSecondValue(u) != 65535 && lookup.GetSecondValue(u) <= to && lookup.GetSecondValue(u) > from)
				{
					lookup.SetSecondValue(u, (ushort)(lookup.GetSecondValue(u) - 1));
				}
				if (lookup.GetThirdValue(u) == from)
				{
					lookup.SetThirdValue(u, (ushort)(lookup.GetThirdValue(u) + to - from));
				}
				else if (lookup.GetThirdValue(u) != 65535 && lookup.GetThirdValue(u) <= to && lookup.GetThirdValue(u) > from)
				{
					lookup.SetThirdValue(u, (ushort)(lookup.GetThirdValue(u) - 1));
				}
			}
		}
	}

	/// <summary>
	/// Скопировать лист в указанную позицию под новым именем
	/// </summary>
	/// <param name="source">Позиция копируемого листа</param>
	/// <param name="target">Позиция копии</param>
	/// <param name="Name">Имя копии</param>
	public void RenameWorksheet(int source, int target, string Name)
	{
		CopySheetWithVisibility(source, target, Name, false);
	}

	/// <summary>
	/// Скопировать лист в указанную позицию под новым именем
	/// </summary>
	/// <param name="source">Позиция копируемого листа</param>
	/// <param name="target">Позиция копии</param>
	/// <param name="Name">Имя копии</param>
	/// <param name="unchanged">Если false, копия помечается как изменённая</param>
	public void CopySheetWithVisibility(int source, int target, string Name, bool unchanged)
	{
		Name = ValidateName(Name);
		Worksheet worksheet = worksheets[source].Clone();
		worksheet.Name = Name;
		worksheet.HasChanges = !unchanged;
		InsertWorksheet(target, worksheet);
	}

	/// <summary>
	/// Удалить лист по индексу
	/// </summary>
	/// <param name="index">Порядковый номер удаляемого листа</param>
	public void RemoveAt(int index)
	{
		worksheets.RemoveAt(index);
		LookupTableRecord lookup = workbook.ExternalSheets;
		bool flag1 = lookup != null;
		if (flag1)
		{
			for (ushort u = 0; u < lookup.EntryCount; u++)
			{
				Descriptor descriptor = workbook.FunctionNames[lookup.GetFirstValue(u)];
				bool flag2 = descriptor.Kind == CellKind2.Local;
				if (flag2)
				{
					if (lookup.GetSecondValue(u) == index)
					{
						lookup.SetSecondValue(u, 65535);
					}
					else if (lookup.GetSecondValue(u) != 65535 && lookup.GetSecondValue(u) > index)
					{
						lookup.SetSecondValue(u, (ushort)(lookup.GetSecondValue(u) - 1));
					}
					if (lookup.GetThirdValue(u) == index)
					{
						lookup.SetThirdValue(u, 65535);
					}
					else if (lookup.GetThirdValue(u) != 65535 && lookup.GetThirdValue(u) > index)
					{
						lookup.SetThirdValue(u, (ushort)(lookup.GetThirdValue(u) - 1));
					}
					descriptor.EntryCount = (ushort)worksheets.Count;
				}
			}
		}
		bool flag4 = workbook.Formulas != null;
		if (flag4)
		{
			for (int j = workbook.Formulas.Count - 1; j > -1; j--)
			{
				BiffNameRecord name = workbook.Formulas[j];
				if (name.Index == index)
				{
					workbook.Formulas.RemoveAndReindex(j);
				}
				else if (name.Index > index)
				{
					name.Index = name.Index - 1;
				}
			}
		}
	}

	/// <summary>
	/// Remove worksheet by name
	/// </summary>
	/// <param name="name">Sheet name</param>
	public void RemoveByName(string name)
	{
		for (int i = 0; i < worksheets.Count; i++)
		{
			bool flag2 = name == worksheets[i].Name;
			if (flag2)
			{
				RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Очистить коллекцию
	/// </summary>
	public void ClearWorksheets()
	{
		worksheets.Clear();
		workbook.ExternalSheets = null;
		workbook.FunctionNames = new DescriptorList();
	}

	/// <summary>
	/// Число листов в документе
	/// </summary>
	public int Count
	{
		get
		{
			return worksheets.Count;
		}
	}
	#endregion

	#region Internal members

	/// <summary>
	/// Получить следующий свободный идентификатор листа
	/// </summary>
	internal uint GetNextId()
	{
		uint[] ids = new uint[worksheets.Count];
		for (int i = 0; i < ids.Length; i++)
		{
			ids[i] = worksheets[i].SheetId;
		}
		uint result = 0;
		foreach (uint id in ids)
		{
			bool flag6 = id > result;
			if (flag6)
			{
				result = id;
			}
		}
		return result + 1;
	}
	#endregion
}
