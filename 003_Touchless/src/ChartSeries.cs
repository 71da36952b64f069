/*
 * Holds one named series of float values for a chart, with a minimum and a maximum. Every property
 * stores and returns its value as given, with no copying or checks.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

class ChartSeries
{
    private string title;
    private List<float> values;
    private float minimum;
    private float maximum;

    public string Title
    {
        set { title = value; }
        get { return title; }
    }

    /// <summary>
    /// The list reference itself is stored and returned, so every caller shares the same list and
    /// can change it.
    /// </summary>
    public List<float> Values
    {
        set { values = value; }
        get { return values; }
    }

    public float Maximum
    {
        set { maximum = value; }
        get { return maximum; }
    }

    public float Minimum
    {
        set { minimum = value; }
        get { return minimum; }
    }

}
