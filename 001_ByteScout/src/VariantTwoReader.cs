/// <summary>
/// Selects type Shift.Moi, which differs from VariantOneReader only in its Token.
/// </summary>
class VariantTwoReader : FourStateReaderBase
{
    /// <summary>
    /// Constructs
    /// </summary>
    public VariantTwoReader()
    {
        _plsisType = Shift.Moi;
    }
}
