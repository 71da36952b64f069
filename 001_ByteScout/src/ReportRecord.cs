/// <summary>
/// Carries one report entry's nine values; ToString writes them in declaration order, one per line
/// joined by CRLF, with null strings giving empty lines.
/// </summary>
internal class ReportRecord
{
    public string Key { get; internal set; }

    public string Label { get; internal set; }

    public string Source { get; internal set; }

    public string Target { get; internal set; }

    public long Size { get; internal set; }

    public long Offset { get; internal set; }

    public string Kind { get; internal set; }

    public string Status { get; internal set; }

    public string Detail { get; internal set; }

    public override string ToString()
    {
        return string.Format($"{Key}\r\n{Label}\r\n{Source}\r\n{Target}\r\n{Size}\r\n{Offset}\r\n{Kind}\r\n{Status}\r\n{Detail}");
    }
}
