using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// The Adobe-Japan1 table of the content interpreter: the Unicode character of each CID (the
/// index), 0 where there is none. It is read once from the CID-to-Unicode file of the system's
/// PDF encoding data (Debian's poppler-data), one hexadecimal value a line; without that file the
/// table is empty, and Japan1 codes are then left as they are.
/// </summary>
internal static class Placeholder
{
	private const string Japan1File = "/usr/share/poppler/cidToUnicode/Adobe-Japan1";

	public static readonly int[] Japan1ToUnicode = Load(Japan1File);

	internal static int[] Load(string path)
	{
		List<int> table = new List<int>();
		if (!File.Exists(path))
		{
			return table.ToArray();
		}
		foreach (string line in File.ReadAllLines(path))
		{
			int value;
			string text = line.Trim();
			if (text.Length > 4)
			{
				// A CID that stands for several characters keeps the first.
				text = text.Substring(0, 4);
			}
			if (!int.TryParse(text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
			{
				value = 0;
			}
			table.Add(value);
		}
		return table.ToArray();
	}
}
