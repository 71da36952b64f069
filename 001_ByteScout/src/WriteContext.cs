/*
 * Carries everything a write needs: the target stream, two reusable buffers, an optional
 * encryption filter with its object parameters, and the output mode. The constructor leaves the
 * buffers null, so they must be set before Compressed mode or a filter is used.
 */
using System.IO;

internal struct WriteContext
{
    public MemoryStream outputBuffer;
    public MemoryStream scratchBuffer;
    public Stream output;
    public PdfEncryption filter;
    public int parmOffset;
    public int parmLength;
    public OutputMode mode;
    public bool ready;

    internal WriteContext(Stream output)
    {
        this.output = output;
        this.filter = null;
        this.outputBuffer = null;
        this.scratchBuffer = null;
        this.parmOffset = 0;
        this.parmLength = 0;
        this.mode = OutputMode.Plain;
        this.ready = true;
    }
}
