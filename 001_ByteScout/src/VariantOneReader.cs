/// <summary>
/// Selects type Shift._39FiveDigits: exactly 204 elements and 14 digits.
/// </summary>
class VariantOneReader : FourStateReaderBase
{
    /// <summary>
    /// Constructs
    /// </summary>
    public VariantOneReader()
    {
        _plsisType = Shift._39FiveDigits;
    }
}
