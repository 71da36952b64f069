namespace ByteScout.DocumentParser
{
    /// <summary>
    /// Post-processing of a found value, named by Helpers.AutodetectFieldExpression next to each
    /// expression it proposes: keep the text as found, clear the characters around the value, or
    /// format a money amount always with a decimal separator.
    /// </summary>
    internal enum StringFilter
    {
        KeepCrap = 0,
        ClearCrap,
        FormatMoneyAmountAlwaysSeparator
    }
}
