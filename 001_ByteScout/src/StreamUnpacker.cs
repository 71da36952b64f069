/// <summary>
/// Builds a Jpeg2000Decoder over the input and returns its Output stream.
/// </summary>
internal class StreamUnpacker
{
    public static System.IO.MemoryStream Unpack(System.IO.Stream input)
    {
        Jpeg2000Decoder decoder = new Jpeg2000Decoder(input);
        return decoder.Output;
    }
}
