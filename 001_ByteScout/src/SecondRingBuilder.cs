/// <summary>
/// Ring builder restricted to vertical scanning, reported under the vertical dashed-line token.
/// </summary>
class SecondRingBuilder : RingBuilder {
    public SecondRingBuilder()
    {
        this.ScanHorizontal = false;
        this.ScanVertical = true;
    }
    public override Token GetIterator()
    {
        return Token.DashedLineVertical;
    }
}
