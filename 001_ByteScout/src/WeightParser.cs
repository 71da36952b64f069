/*
 * Parses the weight field registered under "DAW". It first looks for a three-digit kilogram value
 * followed by whitespace and stores it as metric; otherwise the whole string is converted to a
 * short and stored as imperial. If the card has no Weight yet, one is created; otherwise the
 * existing Weight is updated.
 */
using System;
using System.Text.RegularExpressions;
using Bytescout.BarCodeReader;

[Parser("DAW")]
class WeightParser : ParserBase
{
    public WeightParser(IdentificationCard containingMember, AAMVAVersion fileAAMVAVersion, Country vehicleCountry)
        : base(containingMember, fileAAMVAVersion, vehicleCountry)
    {
    }

    public override void Parse(string value)
    {
        if (TryParseMetric(value))
        {
            return;
        }
        // Input such as "180" becomes imperial 180. Text that is not a plain integer, including
        // "080kg" with no trailing whitespace, makes Convert.ToInt16 throw FormatException.
        short weight = Convert.ToInt16(value);

        if (ContainingMember.Weight == null)
        {
            ContainingMember.Weight = Bytescout.BarCodeReader.Weight.FromImperial(weight);
            return;
        }
        ContainingMember.Weight.SetImperial(weight);
    }

    private bool TryParseMetric(string value)
    {
        // Exactly three digits are required, so "080kg " matches as 80 kg and "80kg " does not
        // match.
        Regex r = new Regex("((?<weightInKilograms>\\d{3})kg)\\s");
        Match m = r.Match(value);
        // Both paths return on the first pass, so only the first match is used.
        while (m.Success)
        {
            short weight = Convert.ToInt16(m.Groups["weightInKilograms"].Value);
            if (ContainingMember.Weight == null)
            {
                ContainingMember.Weight = Bytescout.BarCodeReader.Weight.FromMetric(weight);
                return true;
            }
            ContainingMember.Weight.SetMetric(weight);
            return true;
        }
        return false;
    }
}
