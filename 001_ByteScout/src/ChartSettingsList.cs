using System.Collections.Generic;

/// <summary>
/// Adds nothing to List&lt;ChartSettings&gt; except a name for the type; a new list starts empty.
/// </summary>
class ChartSettingsList : System.Collections.Generic.List<ChartSettings>
{
    public ChartSettingsList()
        : base()
    {
    }
}
