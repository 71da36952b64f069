/// <summary>
/// Stacks the steps for LZW data: an LzwDecoder over the input, wrapped in a PredictorStream
/// whenever Predictor is not 1, with Read and ReadByte passed straight to the outermost stream.
/// </summary>
internal class PredictedLzwStream : ReadOnlyStreamBase
{
    private readonly System.IO.Stream _source;
    internal PredictedLzwStream(System.IO.Stream input, PredictorParams2 predictorParams, EarlyChangeOption earlyChange)
    {
        _source = new LzwDecoder(input, earlyChange.EarlyChange);
        if (predictorParams.Predictor != 1)
        {
            _source = new PredictorStream(_source, predictorParams);
        }
    }
    public override int Read(byte[] buffer, int offset, int count)
    {
        return _source.Read(buffer, offset, count);
    }
    public override int ReadByte()
    {
        return _source.ReadByte();
    }
}
