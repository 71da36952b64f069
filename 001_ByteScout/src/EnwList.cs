using System.Collections.Generic;

class EnwList : System.Collections.Generic.List<ChartSettings>
{
    public EnwList()
        : base()
    {
    }
}
