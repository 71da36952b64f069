/*
 * Holds the settings of one chart axis: orientation, reversal, scaling mode, tick marks, label
 * position, crossing point, gridlines and an optional title. The constructor takes a style id, a
 * locale and a names table from the owning chart's document. The title is a TextLabel that is
 * created only when first needed. ResetTitleLayout places it using the current Scaling, which
 * subclasses set in their own constructors.
 */
using Bytescout.Spreadsheet.Charts;
using System.Globalization;

internal class Axis2
{
	private uint styleId;

	private ChartModel chart;

	private bool reversed;

	private DisplayMode scaling;

	private NameEntry ticks;

	private TextLabel title;

	private double crossingValue;

	private bool hasMajorGridlines;

	private bool hasMinorGridlines;

	private bool hasTitle;

	private CultureInfo culture;

	private AxisOrientation orientation = AxisOrientation.MinMax;

	private ChartLayoutKind majorTickMark = ChartLayoutKind.Outside;

	private ChartLayoutKind minorTickMark = ChartLayoutKind.Inside;

	private TickLabelPosition labelPosition = TickLabelPosition.NextTo;

	private AxisCrossingPoint crossingPoint = AxisCrossingPoint.AutoZero;

	internal Axis2(ChartModel chart)
	{
		this.chart = chart;
		// Each Axis2 that is built calls Formatting.NextId once; StyleId only reads the result
		// back.
		this.styleId = chart.Document.Formatting.NextId();
		this.culture = chart.Document.Worksheets.Locale;
		this.ticks = new NameEntry(chart.Document.Items.Names);
	}

	public AxisOrientation Orientation
	{
		get
		{
			return this.orientation;
		}
		set
		{
			this.orientation = value;
		}
	}

	public TextLabel Title
	{
		get
		{
			// Reading Title creates the label on first access and also turns HasTitle on, so just
			// reading this property makes the title appear.
			if (this.title == null)
			{
				this.title = new TextLabel(this.chart);
				this.ResetTitleLayout();
				this.hasTitle = true;
			}
			return this.title;
		}
	}

	public bool Reversed
	{
		get
		{
			return this.reversed;
		}
		set
		{
			this.reversed = value;
		}
	}

	public DisplayMode Scaling
	{
		get
		{
			return this.scaling;
		}
		set
		{
			this.scaling = value;
		}
	}

	public ChartLayoutKind MajorTickMark
	{
		get
		{
			return this.majorTickMark;
		}
		set
		{
			this.majorTickMark = value;
		}
	}

	public ChartLayoutKind MinorTickMark
	{
		get
		{
			return this.minorTickMark;
		}
		set
		{
			this.minorTickMark = value;
		}
	}

	public NameEntry Ticks
	{
		get
		{
			return this.ticks;
		}
	}

	public TickLabelPosition LabelPosition
	{
		get
		{
			return this.labelPosition;
		}
		set
		{
			this.labelPosition = value;
		}
	}

	public AxisCrossingPoint CrossingPoint
	{
		get
		{
			return this.crossingPoint;
		}
		set
		{
			this.crossingPoint = value;
		}
	}

	public double CrossingValue
	{
		get
		{
			return this.crossingValue;
		}
		set
		{
			this.crossingValue = value;
			// Assigning a crossing value also switches CrossingPoint to ExactValue; a later
			// CrossingPoint assignment can change the mode again while the stored value stays.
			this.crossingPoint = AxisCrossingPoint.ExactValue;
		}
	}

	public bool HasMajorGridlines
	{
		get
		{
			return this.hasMajorGridlines;
		}
		set
		{
			this.hasMajorGridlines = value;
		}
	}

	public bool HasMinorGridlines
	{
		get
		{
			return this.hasMinorGridlines;
		}
		set
		{
			this.hasMinorGridlines = value;
		}
	}

	public bool HasTitle
	{
		get
		{
			return this.hasTitle;
		}
		set
		{
			// Turning the title off keeps the existing TextLabel, so its text and layout come back
			// when HasTitle is set true again; only the first true creates and positions a label.
			if (value && this.title == null)
			{
				this.title = new TextLabel(this.chart);
				this.ResetTitleLayout();
			}
			this.hasTitle = value;
		}
	}

	/// <summary>
	/// Sets Left and Top in points, which also ends the label's auto mode. Category axes get (100,
	/// 500), Value axes get (0, 1500), and any other Scaling leaves the label unmoved. Both callers
	/// create title before calling this.
	/// </summary>
	internal void ResetTitleLayout()
	{
		if (this.Scaling == DisplayMode.Category)
		{
			this.title.Left = 100d;
			this.title.Top = 500d;
			return;
		}
		if (this.Scaling == DisplayMode.Value)
		{
			this.title.Left = 0d;
			this.title.Top = 1500d;
		}
	}

	internal uint StyleId
	{
		get
		{
			return this.styleId;
		}
	}
}
