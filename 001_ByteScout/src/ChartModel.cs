/*
 * Holds one chart's settings: type, series options, title, legend, blank-cell display, 3-D view
 * values and the plot area with its axes. Setting ChartType rebuilds the plot area with the axis
 * set that type needs, and may adjust the first series or the view values. It therefore needs at
 * least one series and an existing PlotScale. Static helpers group chart types into kinds and test
 * membership in listed 3-D families. GetAxis and the Component properties read axes back out of
 * the plot area.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Charts;
using System;

internal class ChartModel
{
	private SeriesOptionsCollection seriesList = new SeriesOptionsCollection();

	private LayoutSettings options = new LayoutSettings();

	private bool showAxes = true;

	/// <summary>
	/// Each view default lies inside the range its setter enforces; for example, elevation 15 is
	/// within -90 to 90.
	/// </summary>
	private int elevation = 15;

	private int heightPercent = 30;

	private int rotation = 20;

	private int zoom = 100;

	private int perspective = 100;

	/// <summary>
	/// The ChartType setter clears this for Column3D and surface types, and no other type sets it
	/// back, so it stays false after switching type unless assigned directly.
	/// </summary>
	private bool rightAngleAxes = true;

	private SeriesIndex categoryTitle = new SeriesIndex();

	private SeriesIndex valueTitle = new SeriesIndex();

	private SeriesIndex seriesTitle = new SeriesIndex();

	private ChartSeriesCollection layout;

	private ChartType chartType;

	private CacheEvents document;

	private Worksheet sheet;

	private Workbook worksheet;

	private Scale2 seriesSource;

	private string title;

	private bool hasTitle;

	private bool legendHidden;

	private DisplayBlanksAs blankCellDisplay;

	/// <summary>
	/// A new PlotArea replaces this each time ChartType is set, so axes fetched before a type
	/// change belong to the discarded plot area.
	/// </summary>
	private PlotArea components;

	private bool hasDataTable;

	private TextLabel2 legend;

	private PlotScale scale;

	public SeriesOptionsCollection SeriesList
	{
		get
		{
			return this.seriesList;
		}
	}

	public Scale2 SeriesSource
	{
		get
		{
			return this.seriesSource;
		}
		set
		{
			this.seriesSource = value;
		}
	}

	public string Title
	{
		get
		{
			return this.title;
		}
		set
		{
			this.title = value;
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
			this.hasTitle = value;
		}
	}

	public bool HasLegend
	{
		get
		{
			return !this.legendHidden;
		}
		// Stored inverted so that the default false field means the legend is shown.
		set
		{
			this.legendHidden = !value;
		}
	}

	public DisplayBlanksAs BlankCellDisplay
	{
		get
		{
			return this.blankCellDisplay;
		}
		set
		{
			this.blankCellDisplay = value;
		}
	}

	public PlotArea Components
	{
		get
		{
			return this.components;
		}
	}

	public LayoutSettings Options
	{
		get
		{
			return this.options;
		}
	}

	public bool ShowAxes
	{
		get
		{
			return this.showAxes;
		}
		set
		{
			this.showAxes = value;
		}
	}

	public bool HasDataTable
	{
		get
		{
			return this.hasDataTable;
		}
		set
		{
			this.hasDataTable = value;
		}
	}

	public int Elevation
	{
		get
		{
			return this.elevation;
		}
		set
		{
			// Bounds are inclusive: -90 and 90 are accepted, while 91 throws
			// ArgumentOutOfRangeException and leaves the old value in place.
			if (value < -90 || value > 90)
			{
				throw new ArgumentOutOfRangeException();
			}
			this.elevation = value;
		}
	}

	public int HeightPercent
	{
		get
		{
			return this.heightPercent;
		}
		set
		{
			if (value < 0 || value > 100)
			{
				throw new ArgumentOutOfRangeException();
			}
			this.heightPercent = value;
		}
	}

	public int Rotation
	{
		get
		{
			return this.rotation;
		}
		set
		{
			if (value < 0 || value > 360)
			{
				throw new ArgumentOutOfRangeException();
			}
			this.rotation = value;
		}
	}

	public int Zoom
	{
		get
		{
			return this.zoom;
		}
		set
		{
			if (value < 5 || value > 500)
			{
				throw new ArgumentOutOfRangeException();
			}
			this.zoom = value;
		}
	}

	public int Perspective
	{
		get
		{
			return this.perspective;
		}
		set
		{
			if (value < 20 || value > 2000)
			{
				throw new ArgumentOutOfRangeException();
			}
			this.perspective = value;
		}
	}

	public bool RightAngleAxes
	{
		get
		{
			return this.rightAngleAxes;
		}
		set
		{
			this.rightAngleAxes = value;
		}
	}

	public SeriesIndex CategoryTitle
	{
		get
		{
			return this.categoryTitle;
		}
	}

	public SeriesIndex ValueTitle
	{
		get
		{
			return this.valueTitle;
		}
	}

	public SeriesIndex SeriesTitle
	{
		get
		{
			return this.seriesTitle;
		}
	}

	public ChartSeriesCollection Layout
	{
		get
		{
			return this.layout;
		}
	}

	public ChartType ChartType
	{
		get
		{
			return this.chartType;
		}
		set
		{
			this.chartType = value;
			// The type is stored first; each case then builds a fresh axis array, and the pie and
			// stock cases also write to SeriesList[0], which must already exist.
			switch (value)
			{
				case ChartType.BarClustered:
				case ChartType.BarStacked:
				case ChartType.BarStacked100:
				{
					// Bar types list PanelOptions before CategoryAxis, the reverse of the order
					// used by the default case.
					this.components = new PlotArea(new Axis2[]
					{
						new PanelOptions(this),
						new CategoryAxis(this)
					});
					break;
				}
				case ChartType.XYScatter:
				case ChartType.XYScatterSmooth:
				case ChartType.XYScatterSmoothNoMarkers:
				case ChartType.XYScatterLines:
				case ChartType.XYScatterLinesNoMarkers:
				case ChartType.Bubble:
				{
					// Scatter and Bubble types get two PanelOptions and no CategoryAxis.
					this.components = new PlotArea(new Axis2[]
					{
						new PanelOptions(this),
						new PanelOptions(this)
					});
					break;
				}
				case ChartType.Pie:
				case ChartType.Pie3D:
				case ChartType.PieOfPie:
				case ChartType.PieExploded:
				case ChartType.Pie3DExploded:
				case ChartType.BarOfPie:
				case ChartType.Doughnut:
				case ChartType.DoughnutExploded:
				{
					// Pie and doughnut types pass a two-slot array whose entries are both null,
					// use the constructor that also takes the document, and make the first series
					// visible.
					this.components = new PlotArea(this.document, new Axis2[2]);
					this.SeriesList[0].IsVisible = true;
					break;
				}
				case ChartType.StockHLC:
				case ChartType.StockOHLC:
				{
					this.components = new PlotArea(new Axis2[]
					{
						new CategoryAxis(this),
						new PanelOptions(this)
					});
					// Stock types turn on the first series' border; the volume variants below
					// build four axes, repeating the CategoryAxis and PanelOptions pair.
					this.SeriesList[0].HasBorder = true;
					break;
				}
				case ChartType.StockVHLC:
				case ChartType.StockVOHLC:
				{
					this.components = new PlotArea(new Axis2[]
					{
						new CategoryAxis(this),
						new PanelOptions(this),
						new CategoryAxis(this),
						new PanelOptions(this)
					});
					this.SeriesList[0].HasBorder = true;
					break;
				}
				case ChartType.Column3D:
				case ChartType.Surface:
				case ChartType.SurfaceWireframe:
				{
					// Column3D and surface types get a third axis, a ChartAxis, and rightAngleAxes
					// is cleared before the axes are built.
					this.rightAngleAxes = false;
					this.components = new PlotArea(new Axis2[]
					{
						new CategoryAxis(this),
						new PanelOptions(this),
						new ChartAxis(this)
					});
					break;
				}
				case ChartType.SurfaceTopView:
				case ChartType.SurfaceTopViewWireframe:
				{
					this.rightAngleAxes = false;
					this.components = new PlotArea(new Axis2[]
					{
						new CategoryAxis(this),
						new PanelOptions(this),
						new ChartAxis(this)
					});
					// Top views overwrite the view values through the checked setters. Each value
					// is in range (Elevation 90 is the upper limit), so none throws. Other types
					// do not restore these values.
					this.Elevation = 90;
					this.Zoom = 100;
					this.Rotation = 0;
					this.Perspective = 100;
					this.HeightPercent = 0;
					break;
				}
				default:
				{
					this.components = new PlotArea(new Axis2[]
					{
						new CategoryAxis(this),
						new PanelOptions(this)
					});
					break;
				}
			}
		}
	}

	/// <summary>
	/// True only for the 14 listed types: the 3-D column, bar, area, line and pie variants plus
	/// Bubble3DEffect. Surface types return false here.
	/// </summary>
	public bool IsTwoAxisType()
	{
		switch (this.chartType)
		{
			case ChartType.Pie3D:
			case ChartType.Line3D:
			case ChartType.Column3D:
			case ChartType.Area3D:
			case ChartType.Column3DClustered:
			case ChartType.Column3DStacked:
			case ChartType.Column3DStacked100:
			case ChartType.Bar3DClustered:
			case ChartType.Bar3DStacked:
			case ChartType.Bar3DStacked100:
			case ChartType.Pie3DExploded:
			case ChartType.Area3DStacked:
			case ChartType.Area3DStacked100:
			case ChartType.Bubble3DEffect:
			{
				return true;
			}
			default:
			{
				return false;
			}
		}
	}

	/// <summary>
	/// True only for the four surface types; Column3D and the other 3-D types listed above return
	/// false.
	/// </summary>
	public bool Is3DType()
	{
		switch (this.chartType)
		{
			case ChartType.Surface:
			case ChartType.SurfaceWireframe:
			case ChartType.SurfaceTopView:
			case ChartType.SurfaceTopViewWireframe:
			{
				return true;
			}
			default:
			{
				return false;
			}
		}
	}

	public Axis2 CategoryComponent
	{
		get
		{
			return this.Components.XAxis;
		}
	}

	public Axis2 ValueComponent
	{
		get
		{
			return this.Components.YAxis;
		}
	}

	/// <summary>
	/// The as cast yields null when ZAxis is not a ChartAxis.
	/// </summary>
	public ChartAxis DataComponent
	{
		get
		{
			return this.Components.ZAxis as ChartAxis;
		}
	}

	public TextLabel2 Legend
	{
		get
		{
			// Created on first read and kept, so repeated reads return the same TextLabel2.
			if (this.legend == null)
			{
				this.legend = new TextLabel2(this);
			}
			return this.legend;
		}
	}

	public PlotScale Scale
	{
		get
		{
			return this.scale;
		}
	}

	internal Worksheet Sheet
	{
		get
		{
			return this.sheet;
		}
		set
		{
			this.sheet = value;
		}
	}

	/// <summary>
	/// Holds the Workbook, while Sheet holds the Worksheet. ChartCollection.Register sets both and
	/// leaves Sheet null for workbook-level collections. PlotScale's position and size members read
	/// Sheet's columns and rows.
	/// </summary>
	internal Workbook Worksheet
	{
		get
		{
			return this.worksheet;
		}
		set
		{
			this.worksheet = value;
		}
	}

	internal CacheEvents Document
	{
		get
		{
			return this.document;
		}
	}

	/// <summary>
	/// Maps a type to its kind. BarOfPie and PieOfPie both map to PieOfPie, not to Bar or Pie. Any
	/// type not listed, such as ConeCol or CylinderCol, falls through to Bar.
	/// </summary>
	internal static ChartKind GetCategory(ChartType type)
	{
		switch (type)
		{
			case ChartType.Area:
			case ChartType.Area3D:
			case ChartType.AreaStacked:
			case ChartType.AreaStacked100:
			case ChartType.Area3DStacked:
			case ChartType.Area3DStacked100:
			{
				return ChartKind.Area;
			}
			case ChartType.BarClustered:
			case ChartType.BarStacked:
			case ChartType.BarStacked100:
			case ChartType.Bar3DClustered:
			case ChartType.Bar3DStacked:
			case ChartType.Bar3DStacked100:
			{
				return ChartKind.Bar;
			}
			case ChartType.Bubble:
			case ChartType.Bubble3DEffect:
			{
				return ChartKind.Bubble;
			}
			case ChartType.Column3D:
			case ChartType.ColumnClustered:
			case ChartType.ColumnStacked:
			case ChartType.ColumnStacked100:
			case ChartType.Column3DClustered:
			case ChartType.Column3DStacked:
			case ChartType.Column3DStacked100:
			{
				return ChartKind.Column;
			}
			case ChartType.Doughnut:
			case ChartType.DoughnutExploded:
			{
				return ChartKind.Doughnut;
			}
			case ChartType.Line:
			case ChartType.Line3D:
			case ChartType.LineStacked:
			case ChartType.LineStacked100:
			case ChartType.LineMarkers:
			case ChartType.LineMarkersStacked:
			case ChartType.LineMarkersStacked100:
			{
				return ChartKind.Line;
			}
			case ChartType.Pie:
			case ChartType.Pie3D:
			case ChartType.PieExploded:
			case ChartType.Pie3DExploded:
			{
				return ChartKind.Pie;
			}
			case ChartType.PieOfPie:
			case ChartType.BarOfPie:
			{
				return ChartKind.PieOfPie;
			}
			case ChartType.Radar:
			case ChartType.RadarMarkers:
			case ChartType.RadarFilled:
			{
				return ChartKind.Radar;
			}
			case ChartType.StockHLC:
			case ChartType.StockOHLC:
			case ChartType.StockVHLC:
			case ChartType.StockVOHLC:
			{
				return ChartKind.Stock;
			}
			case ChartType.Surface:
			case ChartType.SurfaceWireframe:
			case ChartType.SurfaceTopView:
			case ChartType.SurfaceTopViewWireframe:
			{
				return ChartKind.Surface;
			}
			case ChartType.XYScatter:
			case ChartType.XYScatterSmooth:
			case ChartType.XYScatterSmoothNoMarkers:
			case ChartType.XYScatterLines:
			case ChartType.XYScatterLinesNoMarkers:
			{
				return ChartKind.Scatter;
			}
			default:
			{
				return ChartKind.Bar;
			}
		}
	}

	/// <summary>
	/// True for the listed 3-D, surface, cylinder, cone and pyramid types; flat types such as Pie,
	/// Line or ColumnClustered return false.
	/// </summary>
	internal static bool IsValidType(ChartType type)
	{
		switch (type)
		{
			case ChartType.Pie3D:
			case ChartType.Line3D:
			case ChartType.Column3D:
			case ChartType.Area3D:
			case ChartType.Column3DClustered:
			case ChartType.Column3DStacked:
			case ChartType.Column3DStacked100:
			case ChartType.Bar3DClustered:
			case ChartType.Bar3DStacked:
			case ChartType.Bar3DStacked100:
			case ChartType.Pie3DExploded:
			case ChartType.Area3DStacked:
			case ChartType.Area3DStacked100:
			case ChartType.Surface:
			case ChartType.SurfaceWireframe:
			case ChartType.SurfaceTopView:
			case ChartType.SurfaceTopViewWireframe:
			case ChartType.CylinderColClustered:
			case ChartType.CylinderColStacked:
			case ChartType.CylinderColStacked100:
			case ChartType.CylinderBarClustered:
			case ChartType.CylinderBarStacked:
			case ChartType.CylinderBarStacked100:
			case ChartType.CylinderCol:
			case ChartType.ConeColClustered:
			case ChartType.ConeColStacked:
			case ChartType.ConeColStacked100:
			case ChartType.ConeBarClustered:
			case ChartType.ConeBarStacked:
			case ChartType.ConeBarStacked100:
			case ChartType.ConeCol:
			case ChartType.PyramidColClustered:
			case ChartType.PyramidColStacked:
			case ChartType.PyramidColStacked100:
			case ChartType.PyramidBarClustered:
			case ChartType.PyramidBarStacked:
			case ChartType.PyramidBarStacked100:
			case ChartType.PyramidCol:
			{
				return true;
			}
			default:
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Both internal constructors chain here, so the ChartSeriesCollection and PlotScale hold a
	/// reference to this chart before any ChartType assignment runs.
	/// </summary>
	private ChartModel(CacheEvents document)
	{
		this.document = document;
		this.layout = new ChartSeriesCollection(this);
		this.scale = new PlotScale(this);
	}

	/// <summary>
	/// Builds a chart from given axes without adding a series or setting ChartType, so chartType
	/// keeps its default and SeriesList starts empty.
	/// </summary>
	internal ChartModel(CacheEvents document, params Axis2[] axes) : this(document)
	{
		this.components = new PlotArea(document, axes);
	}

	internal ChartModel(CacheEvents document, ChartType type) : this(document)
	{
		// The series is added before ChartType is set because the pie and stock cases of that
		// setter write to SeriesList[0].
		this.seriesList.Add(new SeriesOptions());
		this.ChartType = type;
	}

	/// <summary>
	/// Vaxis returns the plot area's XAxis, Vaxis2 its ZAxis and Haxis its YAxis; any other
	/// selector gives null, so callers must check the result.
	/// </summary>
	public Axis2 GetAxis(AxisSelector axis)
	{
		switch (axis)
		{
			case AxisSelector.Vaxis:
			{
				return this.components.XAxis;
			}
			case AxisSelector.Vaxis2:
			{
				return this.components.ZAxis;
			}
			case AxisSelector.Haxis:
			{
				return this.components.YAxis;
			}
			default:
			{
				return null;
			}
		}
	}
}
