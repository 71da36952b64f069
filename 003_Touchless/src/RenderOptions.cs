using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

/// <summary>
/// Holds two text values and six rendering flags; each setter stores its value as given, with no
/// checks or side effects.
/// </summary>
class RenderOptions
{
	/// <summary>
	/// Label and Caption start as empty strings rather than null, and the six flags start false.
	/// </summary>
	private string label = "";

	public string Label
	{
		get
		{
			return this.label;
		}
		set
		{
			this.label = value;
		}
	}

	private bool showBorder;

	private bool showGrid;

	private bool visible;

	private bool enabled;

	private bool locked;

	private bool selected;

	public bool ShowBorder
	{
		get
		{
			return this.showBorder;
		}
		set
		{
			this.showBorder = value;
		}
	}

	public bool ShowGrid
	{
		get
		{
			return this.showGrid;
		}
		set
		{
			this.showGrid = value;
		}
	}

	public bool Visible
	{
		get
		{
			return this.visible;
		}
		set
		{
			this.visible = value;
		}
	}

	public bool Enabled
	{
		get
		{
			return this.enabled;
		}
		set
		{
			this.enabled = value;
		}
	}

	public bool Locked
	{
		get
		{
			return this.locked;
		}
		set
		{
			this.locked = value;
		}
	}

	public bool Selected
	{
		get
		{
			return this.selected;
		}
		set
		{
			this.selected = value;
		}
	}

	private string caption = "";

	public string Caption
	{
		get
		{
			return this.caption;
		}
		set
		{
			this.caption = value;
		}
	}
}
