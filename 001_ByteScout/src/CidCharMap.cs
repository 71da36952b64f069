using System.Collections.Generic;

/// <summary>
/// The characters of the CIDs of a composite font's descendant, read from its /CIDSystemInfo:
/// for an Adobe character collection (Japan1, GB1, CNS1, Korea1) the CID-to-Unicode file of the
/// system's PDF encoding data (the same files as Placeholder's Japan1 table). Without that
/// dictionary, for another collection or without the file, no CID has a character.
/// </summary>
internal class CidCharMap
{
	private const string TableFolder = "/usr/share/poppler/cidToUnicode/";

	private static readonly Dictionary<string, int[]> tables = new Dictionary<string, int[]>();

	private readonly int[] table;

	private Dictionary<char, ushort> codes;

	public CidCharMap(PdfObject systemInfo)
	{
		this.table = new int[0];
		PdfDictionary2 dictionary = systemInfo as PdfDictionary2;
		if (dictionary == null)
		{
			return;
		}
		PdfString registry = dictionary["Registry"] as PdfString;
		PdfString ordering = dictionary["Ordering"] as PdfString;
		if (registry == null || ordering == null || registry.GetText() != "Adobe")
		{
			return;
		}
		string name = ordering.GetText();
		if (name != "Japan1" && name != "GB1" && name != "CNS1" && name != "Korea1")
		{
			return;
		}
		lock (tables)
		{
			if (!tables.TryGetValue(name, out this.table))
			{
				this.table = Placeholder.Load(TableFolder + "Adobe-" + name);
				tables.Add(name, this.table);
			}
		}
	}

	/// <summary>
	/// The character of the CID; '\0' when it has none.
	/// </summary>
	public char GetChar(ushort code)
	{
		if (code >= this.table.Length)
		{
			return '\0';
		}
		return (char)this.table[code];
	}

	/// <summary>
	/// The lowest CID that stands for the character; 0 when none does.
	/// </summary>
	public ushort GetCode(char character)
	{
		if (this.codes == null)
		{
			Dictionary<char, ushort> map = new Dictionary<char, ushort>();
			for (int i = this.table.Length - 1; i > 0 && i <= ushort.MaxValue; i--)
			{
				if (this.table[i] != 0)
				{
					map[(char)this.table[i]] = (ushort)i;
				}
			}
			this.codes = map;
		}
		ushort code;
		return this.codes.TryGetValue(character, out code) ? code : (ushort)0;
	}
}
