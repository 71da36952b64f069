/// <summary>
/// Reader for Code 39: every ScanStep-th row of BitMatrix is handed on to ZXing.Net's reader,
/// and rows that read the same text at the same place make one result.
/// </summary>
internal class FreehandTool : SegmentTracer
{
    public override Token GetIterator()
    {
        return Token.Code39;
    }

    protected override DecodeResult[] BuildShapes()
    {
        return ZXingRowBridge.ReadRows(new ZXing.OneD.Code39Reader(false, false), BitMatrix, ScanStep, GetIterator(), MaxResults, TimeoutTicks, null);
    }
}
