/*
 * Category axis: an Axis2 whose constructor sets Scaling to Category. It adds an enabled flag, a
 * label text direction, a label offset limited to 0 through 1000 (default 100), and a visibility
 * flag stored inverted, so IsVisible starts false.
 */
using Bytescout.Spreadsheet.Charts;
using System;
using System.ComponentModel;

internal class CategoryAxis : Axis2
{
	private TextDirectionKind labels;

	private bool enabled = true;

	private int labelOffset = 100;

	private bool hidden = true;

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

	public TextDirectionKind Labels
	{
		get
		{
			return this.labels;
		}
		set
		{
			this.labels = value;
		}
	}

	public int LabelOffset
	{
		get
		{
			return this.labelOffset;
		}
		set
		{
			if (value < 0 || value > 1000)
			{
				throw new ArgumentOutOfRangeException();
			}
			this.labelOffset = value;
		}
	}

	public bool IsVisible
	{
		get
		{
			return !this.hidden;
		}
		set
		{
			this.hidden = !value;
		}
	}

	internal CategoryAxis(ChartModel chart) : base(chart)
	{
		base.Scaling = DisplayMode.Category;
	}
}
