/*
 * Wraps a ReportSnapshot as a data source, exposing its header, resolved node, timestamps and
 * filter; GetFilter hands the snapshot's filter to the base class.
 */
using System;
internal class ReportSource :DataSourceBase
{
    internal readonly ReportSnapshot Source;
    public ReportSource(ReportSnapshot snapshot) {
        Source = snapshot;
    }
    public ReportHeader GetHeader()
    {
        return new ReportHeader(Source.Header);
    }
    public object ResolveNode()
    {
        ReportNode node = Source.Node;
            // Kind 0 yields null and kind 1 a converted value; any other kind falls through to an
            // EmptyResult.
            if (node.Kind == 0)
            {
                return null;
            }
            else if (node.Kind == 1)
            {
                return new ValueResult(NodeConverter.Convert(node.Value));
            }
        return new EmptyResult();
    }
    public DateTime LastUpdated
    {
        get{
            return Source.Updated.ToDateTime();
        }
    }
    public TimeStamp OptionalUpdated
    {
        get{
            // A missing optional time gives null rather than a TimeStamp.
            if(Source.OptionalUpdated != null) {
                return new TimeStamp(Source.OptionalUpdated.ToDateTime());
            }
            return null;
        }
    }
    public ReportFilter Filter
    {
        get{
            return Source.Filter;
        }
    }
    protected override ReportFilter GetFilter()
    {
        return Filter;
    }
}
