/// <summary>
/// Reader for Code 93: every ScanStep-th row of BitMatrix is handed on to ZXing.Net's reader,
/// and rows that read the same text at the same place make one result.
/// </summary>
internal class TextTool : SegmentTracer
{
    public override Token GetIterator()
    {
        return Token.Code93;
    }

    protected override DecodeResult[] BuildShapes()
    {
        return ZXingRowBridge.ReadRows(new ZXing.OneD.Code93Reader(), BitMatrix, ScanStep, GetIterator(), MaxResults, TimeoutTicks, null);
    }
}
