using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Decides whether a name is reserved. Names that start with one prefix are judged by regular
/// expressions alone. Other names are lowercased, must match a pattern, and must then equal an
/// entry in a list built from NameIds through StringTable.bdnr.
/// </summary>
class NameFilter
{
	private static readonly int[] NameIds = new int[]
	{
		284213, 284175, 284188, 284185, 284268, 284266, 284256, 284287, 284277, 284228,
		284225, 284244, 284242, 284580, 284606, 284593, 284555, 284545, 284560, 284649,
		284641, 284670, 284663, 284616, 284638, 284631, 284457, 284451, 284471, 284422,
		284441, 284524, 284516, 284543, 284492, 284482, 284496, 283814, 283833, 283826,
		283782, 283806, 283793, 283883, 283903, 283891, 283851, 283869, 283856, 283693,
		283687, 283708, 283706, 283662, 283655, 283679, 283665, 283752, 283750, 283772,
		283765, 283723, 283741, 283730, 284068, 284095, 284081, 284062, 284048, 284139,
		284157, 284145, 284103, 284116, 283947, 283962, 283918, 283915, 283933, 283931,
		283923, 284010, 284027, 283982, 283971, 283984, 285351, 285367, 285313, 285329,
		285409, 285430, 285384, 285378, 285403, 285231, 285220, 285244, 285242, 285196,
		285195, 285213, 285204, 285290, 285308, 285298, 285248, 285275, 285613, 285610,
		285607, 285628, 285623, 285582, 285578, 285596, 285590, 285674, 285665, 285684,
		285645, 285638, 285661, 285652, 285484, 285478, 285496, 285493, 285449, 285443,
		285471, 285460, 285548, 285547, 285567, 285553, 285512, 285510, 285532, 285527,
		284846
	};

	private List<string> names;

	/// <summary>
	/// Builds the list on first use and reuses it afterwards, so the StringTable.bdnr lookups
	/// happen once per instance.
	/// </summary>
	private List<string> GetNames()
	{
		if (this.names == null)
		{
			this.names = new List<string>();
			foreach (int id in NameIds)
			{
				this.names.Add(StringTable.bdnr(id));
			}
		}
		return this.names;
	}

	public bool IsReservedName(string kind)
	{
		if (kind.StartsWith(StringTable.bdnr(284834)))
		{
			string pattern = StringTable.bdnr(284860);
			// The count must be exactly one, so a name the pattern matches twice falls through to
			// the second pattern.
			if (Regex.Matches(kind, pattern).Count == 1)
			{
				return true;
			}
			string shortPattern = StringTable.bdnr(284807);
			return Regex.Matches(kind, shortPattern).Count == 1;
		}
		// Lowercasing happens only on this path; the prefixed path above matches the text as
		// given.
		kind = kind.ToLower();
		string pattern2 = StringTable.bdnr(284906);
		if (Regex.Matches(kind, pattern2).Count == 0)
		{
			return false;
		}
		// List.Contains compares the entries in turn using string equality.
		return this.GetNames().Contains(kind);
	}
}
