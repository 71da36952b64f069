/*
 * Parses the "DCE" field as a byte and casts it to WeightRange. It creates a Weight from that
 * range or sets the range on the card's existing Weight. Convert.ToByte throws on non-numeric text
 * or values above 255, and the enum cast does not check that the value is a defined member.
 */
using System;
using Bytescout.BarCodeReader;

[Parser("DCE")]
class WeightRangeParser : ParserBase
{
    public WeightRangeParser(IdentificationCard containingMember, AAMVAVersion fileAAMVAVersion, Country vehicleCountry)
        : base(containingMember, fileAAMVAVersion, vehicleCountry)
    {
    }

    public override void Parse(String value)
    {
        byte range = Convert.ToByte(value);
        if (ContainingMember.Weight == null)
        {
            ContainingMember.Weight = Bytescout.BarCodeReader.Weight.FromRange((WeightRange)range);
            return;
        }
        ContainingMember.Weight.WeightRange = (WeightRange?)range;
    }
}
