/// <summary>
/// Anchors a chart to sheet cells with four index and offset pairs, and converts between those
/// anchors and point positions and sizes. It does this by summing the column widths and row heights
/// of the chart's Sheet. Offsets store the leftover points times 12700, truncated to int. XPosition
/// and XSize use columns through the xEnd and yEnd fields; YPosition and YSize use rows through the
/// xStart and yStart fields.
/// </summary>
internal class PlotScale
{
	private ChartModel chart;

	private int xStartIndex;

	private int yStartIndex;

	private int xEndIndex;

	private int yEndIndex;

	private int xStartOffset;

	private int yStartOffset;

	private int xEndOffset;

	private int yEndOffset;

	internal PlotScale(ChartModel chart)
	{
		this.chart = chart;
	}

	/// <summary>
	/// Setting an index leaves the matching offset unchanged; offsets change only through the
	/// position and size setters.
	/// </summary>
	internal int XStartIndex
	{
		get
		{
			return this.xStartIndex;
		}
		set
		{
			this.xStartIndex = value;
		}
	}

	internal int XEndIndex
	{
		get
		{
			return this.xEndIndex;
		}
		set
		{
			this.xEndIndex = value;
		}
	}

	internal int YStartIndex
	{
		get
		{
			return this.yStartIndex;
		}
		set
		{
			this.yStartIndex = value;
		}
	}

	internal int YEndIndex
	{
		get
		{
			return this.yEndIndex;
		}
		set
		{
			this.yEndIndex = value;
		}
	}

	internal int XStartOffset
	{
		get
		{
			return this.xStartOffset;
		}
	}

	internal int YStartOffset
	{
		get
		{
			return this.yStartOffset;
		}
	}

	internal int XEndOffset
	{
		get
		{
			return this.xEndOffset;
		}
	}

	internal int YEndOffset
	{
		get
		{
			return this.yEndOffset;
		}
	}

	public double XPosition
	{
		get
		{
			double position = 0d;
			for (int index = 0; index < this.xEndIndex; index++)
			{
				position += this.chart.Sheet.Columns[index].WidthInPoints;
			}
			position += this.xEndOffset / 12700d;
			return position;
		}
		set
		{
			double position = 0d;
			int index = 0;
			// Walks whole columns while the next one still ends before the target. With 48-point
			// columns and a value of 100, it passes columns 0 and 1 (96 points), stops at index 2
			// and stores (100 - 96) × 12700 = 50800; the getter gives 96 + 4 back. A boundary
			// value such as 96 stays in column 1 with offset 48 × 12700.
			while (position + this.chart.Sheet.Columns[index].WidthInPoints < value)
			{
				position += this.chart.Sheet.Columns[index].WidthInPoints;
				index++;
			}
			this.xEndIndex = index;
			this.xEndOffset = (int)((value - position) * 12700d);
		}
	}

	public double YPosition
	{
		get
		{
			double position = 0d;
			for (int index = 0; index < this.xStartIndex; index++)
			{
				position += this.chart.Sheet.Rows[index].Height;
			}
			position += this.xStartOffset / 12700d;
			return position;
		}
		set
		{
			double position = 0d;
			int index = 0;
			while (position + this.chart.Sheet.Rows[index].Height < value)
			{
				position += this.chart.Sheet.Rows[index].Height;
				index++;
			}
			this.xStartIndex = index;
			this.xStartOffset = (int)((value - position) * 12700d);
		}
	}

	public double XSize
	{
		get
		{
			double start = 0d;
			for (int index = 0; index < this.xEndIndex; index++)
			{
				start += this.chart.Sheet.Columns[index].WidthInPoints;
			}
			start += this.xEndOffset / 12700d;
			double end = 0d;
			for (int index = 0; index < this.yEndIndex; index++)
			{
				end += this.chart.Sheet.Columns[index].WidthInPoints;
			}
			end += this.yEndOffset / 12700d;
			return end - start;
		}
		set
		{
			// The target is measured from the current XPosition, so position must be set first. A
			// later XPosition change moves only the start anchor and so changes the size.
			double target = this.XPosition + value;
			double position = 0d;
			int index = 0;
			while (position + this.chart.Sheet.Columns[index].WidthInPoints < target)
			{
				position += this.chart.Sheet.Columns[index].WidthInPoints;
				index++;
			}
			this.yEndIndex = index;
			this.yEndOffset = (int)((target - position) * 12700d);
		}
	}

	public double YSize
	{
		get
		{
			double start = 0d;
			for (int index = 0; index < this.xStartIndex; index++)
			{
				start += this.chart.Sheet.Rows[index].Height;
			}
			start += this.xStartOffset / 12700d;
			double end = 0d;
			for (int index = 0; index < this.yStartIndex; index++)
			{
				end += this.chart.Sheet.Rows[index].Height;
			}
			end += this.yStartOffset / 12700d;
			return end - start;
		}
		set
		{
			double target = this.YPosition + value;
			double position = 0d;
			int index = 0;
			while (position + this.chart.Sheet.Rows[index].Height < target)
			{
				position += this.chart.Sheet.Rows[index].Height;
				index++;
			}
			this.yStartIndex = index;
			this.yStartOffset = (int)((target - position) * 12700d);
		}
	}
}
