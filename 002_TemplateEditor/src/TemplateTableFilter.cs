using ByteScout.DocumentParser;

/// <summary>
/// Finds the editor's row merging combo box item ({key, text}) that a table's properties hold. The editor stores an
/// item's text (element 1) in the table, so that is what is matched.
/// </summary>
internal class TemplateTableFilter
{
    internal TemplateTableProperties TableProperties;

    internal bool MatchesRowMergingRule(string[] item) => item[1] == TableProperties.RowMergingRule;
}
