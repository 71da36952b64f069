/*
 * Keeps static drawing state and a queue of chart series: AddSeries builds a SeriesInfo from a
 * name, the values and the marker points and appends it, and TakePendingSeries hands back
 * everything queued so far.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

internal static class ChartStyles
{
    private static string title = "";
    private static int counter = 0;
    private static Bitmap image;
    private static Bitmap overlay;
    public static Bitmap Canvas;
    private static int scale = 1;
    private static Graphics graphics;
    private static Graphics overlayGraphics;
    private static Pen pen = new Pen(Color.Black);
    private static SolidBrush brush = new SolidBrush(Color.Black);
    private static Pen arrowPen = new Pen(Color.Black) { CustomEndCap = new AdjustableArrowCap(3f, 3f) };
    private static List<SeriesInfo> pendingSeries = new List<SeriesInfo>();

    /// <summary>
    /// Swaps in a fresh empty list before returning the old one, so series added afterwards go to
    /// the new list and never change what the caller received; an empty list comes back when
    /// nothing was queued.
    /// </summary>
    public static List<SeriesInfo> TakePendingSeries()
    {
        List<SeriesInfo> removedElements = pendingSeries;
        pendingSeries = new List<SeriesInfo>();
        return removedElements;
    }

    public static void AddSeries(string name, IEnumerable<float> values, params FloatPoint[] lines)
    {
        SeriesInfo r = new SeriesInfo() { Name = name, Markers = lines };
        foreach (float value in values)
            r.Values.Add(value);
        pendingSeries.Add(r);
    }
}

internal class SeriesInfo
{
    public string Name;
    public FloatPoint[] Markers;
    public List<float> Values = new List<float>();
    public override string ToString()
    {
        return Name;
    }
}
