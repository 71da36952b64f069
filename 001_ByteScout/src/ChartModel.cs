using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Charts;
using System;

internal class ChartModel
{
	private SeriesOptionsCollection seriesList = new SeriesOptionsCollection();

	private LayoutSettings options = new LayoutSettings();

	private bool showAxes = true;

	private int elevation = 15;

	private int heightPercent = 30;

	private int rotation = 20;

	private int zoom = 100;

	private int perspective = 100;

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
			switch (value)
			{
				case ChartType.Bar_clustered:
				case ChartType.Bar_stacked:
				case ChartType.Bar_stacked_100:
				case ChartType.XY_scatter:
				{
					this.components = new PlotArea(new Axis2[]
					{
						new PanelOptions(this),
						new CategoryAxis(this)
					});
					break;
				}
				case ChartType.Bubble:
				{
					this.components = new PlotArea(new Axis2[]
					{
						new PanelOptions(this),
						new PanelOptions(this)
					});
					break;
				}
				case ChartType.Pie:
				case ChartType._3D_pie:
				case ChartType.Pie_of_pie:
				case ChartType.Pie_exploded:
				case ChartType._3D_pie_exploded:
				case ChartType.Bar_of_pie:
				case ChartType.Donut:
				case ChartType.Donut_exploded:
				{
					this.components = new PlotArea(this.document, new Axis2[2]);
					this.SeriesList[0].IsVisible = true;
					break;
				}
				case ChartType.Stock_hlc:
				case ChartType.Stock_ohlc:
				{
					this.components = new PlotArea(new Axis2[]
					{
						new CategoryAxis(this),
						new PanelOptions(this)
					});
					this.SeriesList[0].HasBorder = true;
					break;
				}
				case ChartType.Stock_vhlc:
				case ChartType.Stock_vohlc:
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
				case ChartType._3D_column:
				case ChartType.Surface:
				case ChartType.Surface_wireframe:
				{
					this.rightAngleAxes = false;
					this.components = new PlotArea(new Axis2[]
					{
						new CategoryAxis(this),
						new PanelOptions(this),
						new ChartAxis(this)
					});
					break;
				}
				case ChartType.Surface_contour:
				case ChartType.Surface_contour_wireframe:
				{
					this.rightAngleAxes = false;
					this.components = new PlotArea(new Axis2[]
					{
						new CategoryAxis(this),
						new PanelOptions(this),
						new ChartAxis(this)
					});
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

	public bool IsTwoAxisType()
	{
		switch (this.chartType)
		{
			case ChartType._3D_pie:
			case ChartType._3D_line:
			case ChartType._3D_column:
			case ChartType._3D_area:
			case ChartType._3D_column_clustered:
			case ChartType._3D_column_stacked:
			case ChartType._3D_column_stacked_100:
			case ChartType._3D_bar_clustered:
			case ChartType._3D_bar_stacked:
			case ChartType._3D_bar_stacked_100:
			case ChartType._3D_pie_exploded:
			case ChartType._3D_area_stacked:
			case ChartType._3D_area_stacked_100:
			case ChartType.Bubble_with_3D_effect:
			{
				return true;
			}
			default:
			{
				return false;
			}
		}
	}

	public bool Is3DType()
	{
		switch (this.chartType)
		{
			case ChartType.Surface:
			case ChartType.Surface_wireframe:
			case ChartType.Surface_contour:
			case ChartType.Surface_contour_wireframe:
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

	internal static ChartKind GetCategory(ChartType type)
	{
		switch (type)
		{
			case ChartType.Area:
			case ChartType._3D_area:
			case ChartType.Area_stacked:
			case ChartType.Area_stacked_100:
			case ChartType._3D_area_stacked:
			case ChartType._3D_area_stacked_100:
			{
				return ChartKind.Area;
			}
			case ChartType.Bar_clustered:
			case ChartType.Bar_stacked:
			case ChartType.Bar_stacked_100:
			case ChartType._3D_bar_clustered:
			case ChartType._3D_bar_stacked:
			case ChartType._3D_bar_stacked_100:
			{
				return ChartKind.Bar;
			}
			case ChartType.Bubble:
			case ChartType.Bubble_with_3D_effect:
			{
				return ChartKind.Bubble;
			}
			case ChartType._3D_column:
			case ChartType.Column_clustered:
			case ChartType.Column_stacked:
			case ChartType.Column_stacked_100:
			case ChartType._3D_column_clustered:
			case ChartType._3D_column_stacked:
			case ChartType._3D_column_stacked_100:
			{
				return ChartKind.Column;
			}
			case ChartType.Donut:
			case ChartType.Donut_exploded:
			{
				return ChartKind.Doughnut;
			}
			case ChartType.Line:
			case ChartType._3D_line:
			case ChartType.Line_stacked:
			case ChartType.Line_stacked_100:
			case ChartType.Line_markers:
			case ChartType.Line_stacked_markers:
			case ChartType.Line_stacked_100_markers:
			{
				return ChartKind.Line;
			}
			case ChartType.Pie:
			case ChartType._3D_pie:
			case ChartType.Pie_exploded:
			case ChartType._3D_pie_exploded:
			{
				return ChartKind.Pie;
			}
			case ChartType.Pie_of_pie:
			case ChartType.Bar_of_pie:
			{
				return ChartKind.PieOfPie;
			}
			case ChartType.Radar:
			case ChartType.Radar_markers:
			case ChartType.Radar_filled:
			{
				return ChartKind.Radar;
			}
			case ChartType.Stock_hlc:
			case ChartType.Stock_ohlc:
			case ChartType.Stock_vhlc:
			case ChartType.Stock_vohlc:
			{
				return ChartKind.Stock;
			}
			case ChartType.Surface:
			case ChartType.Surface_wireframe:
			case ChartType.Surface_contour:
			case ChartType.Surface_contour_wireframe:
			{
				return ChartKind.Surface;
			}
			case ChartType.XY_scatter:
			case ChartType.XY_scatter_smooth:
			case ChartType.XY_scatter_smooth_no_markers:
			case ChartType.XY_scatter_lines:
			case ChartType.XY_scatter_lines_no_markers:
			{
				return ChartKind.Scatter;
			}
			default:
			{
				return ChartKind.Bar;
			}
		}
	}

	internal static bool IsValidType(ChartType type)
	{
		switch (type)
		{
			case ChartType._3D_pie:
			case ChartType._3D_line:
			case ChartType._3D_column:
			case ChartType._3D_area:
			case ChartType._3D_column_clustered:
			case ChartType._3D_column_stacked:
			case ChartType._3D_column_stacked_100:
			case ChartType._3D_bar_clustered:
			case ChartType._3D_bar_stacked:
			case ChartType._3D_bar_stacked_100:
			case ChartType._3D_pie_exploded:
			case ChartType._3D_area_stacked:
			case ChartType._3D_area_stacked_100:
			case ChartType.Surface:
			case ChartType.Surface_wireframe:
			case ChartType.Surface_contour:
			case ChartType.Surface_contour_wireframe:
			case ChartType.Cylinder_col_clustered:
			case ChartType.Cylinder_col_stacked:
			case ChartType.Cylinder_col_stacked_100:
			case ChartType.Cylinder_bar_clustered:
			case ChartType.Cylinder_bar_stacked:
			case ChartType.Cylinder_bar_stacked_100:
			case ChartType.Cylinder_col:
			case ChartType.Cone_col_clustered:
			case ChartType.Cone_col_stacked:
			case ChartType.Cone_col_stacked_100:
			case ChartType.Cone_bar_clustered:
			case ChartType.Cone_bar_stacked:
			case ChartType.Cone_bar_stacked_100:
			case ChartType.Cone_col:
			case ChartType.Pyramid_col_clustered:
			case ChartType.Pyramid_col_stacked:
			case ChartType.Pyramid_col_stacked_100:
			case ChartType.Pyramid_bar_clustered:
			case ChartType.Pyramid_bar_stacked:
			case ChartType.Pyramid_bar_stacked_100:
			case ChartType.Pyramid_col:
			{
				return true;
			}
			default:
			{
				return false;
			}
		}
	}

	private ChartModel(CacheEvents document)
	{
		this.document = document;
		this.layout = new ChartSeriesCollection(this);
		this.scale = new PlotScale(this);
	}

	internal ChartModel(CacheEvents document, params Axis2[] axes) : this(document)
	{
		this.components = new PlotArea(document, axes);
	}

	internal ChartModel(CacheEvents document, ChartType type) : this(document)
	{
		this.seriesList.Add(new SeriesOptions());
		this.ChartType = type;
	}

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
