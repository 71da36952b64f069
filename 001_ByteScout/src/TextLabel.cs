/*
 * A chart text element that stores horizontal values as fractions of the chart's XSize and Top
 * relative to its YPosition, converting back to points on read. While the label is auto, setting
 * the text remeasures its width. The first explicit Left or Top ends auto mode, after which the
 * width stays fixed.
 */
using System.Drawing;

internal class TextLabel : ChartElement
{
	private ChartModel chart;

	private Font2 font = new Font2();

	private bool isAuto = true;

	private string text;

	private bool visible;

	private double left;

	private double top;

	private double width;

	private BorderFormat fill = new BorderFormat();

	private ColorScheme outline = new ColorScheme();

	public string Caption
	{
		get
		{
			return this.text;
		}
		set
		{
			this.text = value;
			if (this.isAuto)
			{
				// Works the same as Text: the measured width in points is divided by XSize, so 100
				// points on a 400-point chart stores 0.25.
				this.width = SpreadsheetConversions.MeasureTextWidthPoints(this.text, this.font.Font) / (double)this.chart.Scale.XSize;
			}
		}
	}

	internal TextLabel(ChartModel chart)
	{
		this.chart = chart;
	}

	public override BorderFormat Fill
	{
		get
		{
			return this.fill;
		}
	}

	public override ColorScheme Outline
	{
		get
		{
			return this.outline;
		}
	}

	public override Font2 Font
	{
		get
		{
			return this.font;
		}
	}

	public override double Left
	{
		get
		{
			return this.left * (double)this.chart.Scale.XSize;
		}
		set
		{
			this.left = value / (double)this.chart.Scale.XSize;
			// Keeps the label inside the right edge: with XSize 400 and width 0.25, setting 350
			// gives 0.875, which is cut to 0.75 and reads back as 300.
			if (this.left + this.width > 1)
			{
				this.left = 1 - this.width;
			}
			this.isAuto = false;
		}
	}

	public override double Top
	{
		get
		{
			return this.top * (double)this.chart.Scale.YPosition;
		}
		set
		{
			this.top = value / (double)this.chart.Scale.YPosition;
			this.isAuto = false;
		}
	}

	internal override string SheetName
	{
		get
		{
			return this.chart.Worksheet.Locale.Name;
		}
	}

	internal override bool IsAuto
	{
		get
		{
			return this.isAuto;
		}
	}

	public override string Text
	{
		get
		{
			return this.text;
		}
		set
		{
			this.text = value;
			if (this.isAuto)
			{
				this.width = SpreadsheetConversions.MeasureTextWidthPoints(this.text, this.font.Font) / (double)this.chart.Scale.XSize;
			}
		}
	}

	public override bool Visible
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

	internal override double Width
	{
		get
		{
			return this.width * (double)this.chart.Scale.XSize;
		}
	}
}
