/// <summary>
/// Holds the plot area's axes, margins, border and fill. Both constructors seed the same margin
/// fractions and assign axes by position: the first two are X and Y, a third is Z, or a third and
/// fourth are secondary X and Y. Any other length leaves the optional axes null.
/// </summary>
internal class PlotArea {
    private Axis2 xAxis;
    private Axis2 yAxis;
    private Axis2 zAxis;
    private Axis2 secondaryXAxis;
    private Axis2 secondaryYAxis;
    private PageMargins margins = new PageMargins();
    private BorderFormat border = new BorderFormat();
    private ChartStyle fill = new ChartStyle();
    internal PlotArea(CacheEvents events, params Axis2[] axes) {
        margins.Header = 0.0165;
        margins.Footer = 0.025;
        margins.Bottom = 0.87525;
        margins.Top = 0.95;
        // At least two axes are required; with fewer, the array access throws
        // IndexOutOfRangeException.
        xAxis = axes[0];
        yAxis = axes[1];
        // With five or more axes, only the first two are kept.
        if (axes.Length == 3) {
            zAxis = axes[2];
        } else if (axes.Length == 4) {
            secondaryXAxis = axes[2];
            secondaryYAxis = axes[3];
        }
    }
    internal PlotArea(params Axis2[] axes) {
        margins.Header = 0.0165;
        margins.Footer = 0.025;
        margins.Bottom = 0.87525;
        margins.Top = 0.95;
        xAxis = axes[0];
        yAxis = axes[1];
        if (axes.Length == 3) {
            zAxis = axes[2];
        } else if (axes.Length == 4) {
            secondaryXAxis = axes[2];
            secondaryYAxis = axes[3];
        }
    }
    public PageMargins Margins {
        get {
            return margins;
        }
    }
    internal Axis2 XAxis {
        get {
            return xAxis;
        }
    }
    internal Axis2 YAxis {
        get {
            return yAxis;
        }
    }
    internal Axis2 SecondaryXAxis {
        get {
            return secondaryXAxis;
        }
    }
    internal Axis2 SecondaryYAxis {
        get {
            return secondaryYAxis;
        }
    }
    /// <summary>
    /// Null unless exactly three axes were passed.
    /// </summary>
    internal Axis2 ZAxis {
        get {
            return zAxis;
        }
    }
    public BorderFormat Border {
        get {
            return border;
        }
    }
    public ChartStyle Fill {
        get {
            return fill;
        }
    }
}
