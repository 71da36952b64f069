/*
 * Holds the settings of a line format (color, pattern, cap, width and an on/off flag) and exposes
 * them two ways: through its own public properties and, explicitly, through IGeometry. Both views
 * read and write the same five fields, so a change made through one is seen at once through the
 * other.
 */
using System.Drawing;

internal class SeriesFormat : IGeometry
{
	private Color color = SystemColors.WindowText;

	private Pattern style;

	private Joint placement;

	private double width = 0.75;

	private bool enabled;

	public Color Color2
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

	public Pattern Style
	{
		get
		{
			return style;
		}
		set
		{
			style = value;
		}
	}

	public Joint Placement
	{
		get
		{
			return placement;
		}
		set
		{
			placement = value;
		}
	}

	public double Width2
	{
		get
		{
			return width;
		}
		set
		{
			width = value;
		}
	}

	public bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}

	// IGeometry over the line format's own members.
	Color IGeometry.Color { get { return color; } set { color = value; } }

	Pattern IGeometry.Pattern { get { return style; } set { style = value; } }

	/// <summary>
	/// The interface's Cap is backed by the placement field, the same one the public Placement
	/// property uses.
	/// </summary>
	Joint IGeometry.Cap { get { return placement; } set { placement = value; } }

	double IGeometry.Width { get { return width; } set { width = value; } }

	/// <summary>
	/// IsClosed is backed by the enabled flag, so setting it through IGeometry also changes the
	/// public Enabled property.
	/// </summary>
	bool IGeometry.IsClosed { get { return enabled; } set { enabled = value; } }
}
