 /// <summary>
 /// Ring builder restricted to horizontal scanning, reported under the horizontal dashed-line
 /// token.
 /// </summary>
 class FirstRingBuilder : RingBuilder {
    public FirstRingBuilder()
    {
        this.ScanHorizontal = true;
        this.ScanVertical = false;
    }
    public override Token GetIterator()
    {
        return Token.DashedLineHorizontal;
    }
}
