// The editor's message texts are not in the first commit: each returns its own name, as the hidden-string stand-ins do.
internal static class Messages
{
    internal static string ExpressionNotDetected => nameof(ExpressionNotDetected);
    internal static string ExpressionTimedOut => nameof(ExpressionTimedOut);
    internal static string Last => nameof(Last);
    internal static string NewTemplate => nameof(NewTemplate);
    internal static string NoZoneDetected => nameof(NoZoneDetected);
    internal static string NStPage => nameof(NStPage);
    internal static string NZonesDetected => nameof(NZonesDetected);
    internal static string OpenTestDocument => nameof(OpenTestDocument);
    internal static string OpenTestFormDocument => nameof(OpenTestFormDocument);
    internal static string TemplateLoadFailed => nameof(TemplateLoadFailed);
}
