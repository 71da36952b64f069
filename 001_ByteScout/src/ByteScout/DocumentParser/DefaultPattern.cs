namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Patterns of the "currency" and "date" data types of ParseTypedValue. The number inside the
    /// ≡ marks takes the separators of the template's culture (ExpressionContext.FormatNumberMacro).
    /// </summary>
    internal static class DefaultPattern
    {
        internal const string CurrencyPattern = @"≡[-+]?\d{1,3}(?:,\d{3})*(?:\.\d+)?≡";

        internal const string DatePattern =
            @"\b\d{1,4}[./-]\d{1,2}[./-]\d{1,4}\b" +
            @"|\b\d{1,2}\.?\s+(?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)[a-z]*\.?,?\s+\d{4}\b" +
            @"|\b(?:Jan|Feb|Mar|Apr|May|Jun|Jul|Aug|Sep|Oct|Nov|Dec)[a-z]*\.?\s+\d{1,2},?\s+\d{4}\b";
    }
}
