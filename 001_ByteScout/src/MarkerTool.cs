/// <summary>
/// Reader for MSI Plessey: every ScanStep-th row of BitMatrix is handed on to ZXing.Net's reader,
/// and rows that read the same text at the same place make one result.
/// </summary>
internal class MarkerTool : SegmentTracer
{
    public override Token GetIterator()
    {
        return Token.MSI;
    }

    protected override DecodeResult[] BuildShapes()
    {
        return ZXingRowBridge.ReadRows(new ZXing.OneD.MSIReader(false), BitMatrix, ScanStep, GetIterator(), MaxResults, TimeoutTicks, null);
    }
}
