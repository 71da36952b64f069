/*
 * Reads a start and end integer from the current element's attributes, parsing with the invariant
 * culture so digits are read the same under any locale.
 */
using System;
using System.Xml;
using System.Globalization;
internal class Range
{
	/// <summary>
	/// Either bound keeps -1 when its attribute is absent.
	/// </summary>
	private int start = -0x1;

	private int end = -0x1;

	public Range(XmlReader reader)
	{
		while (reader.MoveToNextAttribute())
		{
			if (reader.Name == ResourceStrings.DecodeString("", 61611))
			{
				start = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
				continue;
			}
			if (!(reader.Name == ResourceStrings.DecodeString("", 57569)))
			{
				continue;
			}
			end = int.Parse(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public int Start
	{
		get
		{
			return start;
		}
		set
		{
			start = value;
		}
	}

	public int End
	{
		get
		{
			return end;
		}
		set
		{
			end = value;
		}
	}
}
