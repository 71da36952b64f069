/// <summary>
/// Reader for Code 39 with its modulo 43 check character: every ScanStep-th row of BitMatrix is handed on to ZXing.Net's reader,
/// and rows that read the same text at the same place make one result.
/// </summary>
internal class CurveTool : SegmentTracer
{
    public override Token GetIterator()
    {
        return Token.Code39;
    }

    protected override DecodeResult[] BuildShapes()
    {
        return ZXingRowBridge.ReadRows(new ZXing.OneD.Code39Reader(true, false), BitMatrix, ScanStep, GetIterator(), MaxResults, TimeoutTicks, null);
    }
}
