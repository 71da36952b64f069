/*
 * Holds a name paired with a System.Drawing.Color in a mutable struct, so each assignment copies
 * both values.
 */
using System.Drawing;
internal struct NamedColor
{
	private string name;
	private Color color;

	public NamedColor(string name, Color color)
	{
		this.name = name;
		this.color = color;
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public Color Color
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
		}
	}
}
