/// <summary>
/// Reader for Code 128 (the GS1-128 form included): every ScanStep-th row of BitMatrix is handed on to ZXing.Net's reader,
/// and rows that read the same text at the same place make one result.
/// </summary>
internal class PictureTool : SegmentTracer
{
    public override Token GetIterator()
    {
        return Token.Code128;
    }

    protected override DecodeResult[] BuildShapes()
    {
        return ZXingRowBridge.ReadRows(new ZXing.OneD.Code128Reader(), BitMatrix, ScanStep, GetIterator(), MaxResults, TimeoutTicks, null);
    }
}
