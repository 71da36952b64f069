/// <summary>
/// Axis settings with added width, height and visibility values, which start at zero, zero and
/// visible.
/// </summary>
internal class PanelOptions : Axis2
{

    private double width;
    private double height;
    private bool visible = true;
    /// <summary>
    /// Construction sets label scaling and turns major gridlines on.
    /// </summary>
    internal PanelOptions(ChartModel a) : base(a) { this.Scaling = DisplayMode.Label; this.HasMajorGridlines = true; }


    public bool Visible { get { return this.visible; } set { this.visible = value; } }

    public double Width { get { return this.width; } set { this.width = value; } }

    public double Height { get { return this.height; } set { this.height = value; } }

}
