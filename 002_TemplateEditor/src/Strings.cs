// The results window's texts are not in the first commit: each returns its own name, as the hidden-string stand-ins do.
internal static class Strings
{
    internal static string Elapsed => nameof(Elapsed);
    internal static string Error => nameof(Error);
    internal static string Export => nameof(Export);
    internal static string FieldName => nameof(FieldName);
    internal static string FieldValue => nameof(FieldValue);
    internal static string Fields => nameof(Fields);
    internal static string OutputFunctionFile => nameof(OutputFunctionFile);
    internal static string RegexMatchTimeout => nameof(RegexMatchTimeout);
    internal static string RowHeader => nameof(RowHeader);
    internal static string SaveResultsTo => nameof(SaveResultsTo);
    internal static string WithWarnings => nameof(WithWarnings);
}
