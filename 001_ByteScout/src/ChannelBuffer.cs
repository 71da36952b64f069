/// <summary>
/// An image held as separate planes, one byte a pixel in each, rows one after another from the top.
/// PixelFlags.Alpha keeps only the alpha plane; PixelFlags.Argb keeps alpha, red, green and blue.
/// </summary>
internal class ChannelBuffer
{
    internal enum PixelFlags
    {
        Alpha = 1,
        Argb = 2
    }

    private byte[] alphaChannel;
    private byte[] redChannel;
    private byte[] greenChannel;
    private byte[] blueChannel;

    public ChannelBuffer(int width, int height, PixelFlags flags)
    {
        int pixels = width * height;
        alphaChannel = new byte[pixels];
        if (flags == PixelFlags.Argb)
        {
            redChannel = new byte[pixels];
            greenChannel = new byte[pixels];
            blueChannel = new byte[pixels];
        }
    }

    public byte[] AlphaChannel
    {
        get { return alphaChannel; }
    }

    public byte[] RedChannel
    {
        get { return redChannel; }
    }

    public byte[] GreenChannel
    {
        get { return greenChannel; }
    }

    public byte[] BlueChannel
    {
        get { return blueChannel; }
    }
}
