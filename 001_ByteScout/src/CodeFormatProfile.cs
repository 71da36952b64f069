/// <summary>
/// Accepts counts from 32 to 62 that are two more than a multiple of five (32, 37, …, 62) and
/// values strictly between 2 and 25, uses no wide units, and decodes through SymbolClassifier.
/// </summary>
internal class CodeFormatProfile : BarcodeLineReader {
    public override Token GetIterator() {
        return Token.Postnet;
    }

    protected override bool UsesWideUnits() {
        return false;
    }

    protected override bool IsValidCount(int count) {
        int minimum = 32;
        if (count >= minimum && count <= 62) {
            return (count - 2) % 5 == 0;
        }
        return false;
    }

    protected override bool IsWithinLimit(float value) {
        return value > 2f && value < 25f;
    }

    protected override ITextWriter CreateDecoder() {
        return new SymbolClassifier();
    }
}
