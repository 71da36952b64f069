using ByteScout.DocumentParser;

/// <summary>
/// Finds the editor's combo box item ({key, text}) that a field's properties hold. The editor stores an item's
/// text (element 1) in the field, so that is what is matched.
/// </summary>
internal class TemplateFieldFilter
{
    internal TemplateFieldProperties FieldProperties;

    internal bool MatchesDataTypeOrFallback(string[] item) => MatchesDataType(item);

    internal bool MatchesDataTypeOrDefault(string[] item) => MatchesDataType(item);

    internal bool MatchesDataTypeOrAlternate(string[] item) => MatchesDataType(item);

    internal bool MatchesDateFormat(string[] item) => item[1] == FieldProperties.DateFormat;

    internal bool MatchesDateFormatValue(string[] item) => MatchesDateFormat(item);

    private bool MatchesDataType(string[] item) => item[1] == FieldProperties.DataType;
}
