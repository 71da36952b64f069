using BitMiracle.LibTiff.Classic;

class EmptyStreamAdapter : TiffStream
{
    /// <summary>
    /// The empty override leaves the stream open when LibTiff closes the image.
    /// </summary>
    public override void Close(object state)
    {
    }
}
