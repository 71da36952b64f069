/*
 * Decodes a whole run-length stream into memory by draining a RunLengthStream in 4096-byte chunks.
 */
using System.IO;
internal class RunLengthDecoding
{
    public static System.IO.MemoryStream DecodeRunLength(System.IO.Stream input)
    {
        System.IO.MemoryStream output = new System.IO.MemoryStream();
        RunLengthStream decoder = new RunLengthStream(input);
        byte[] buffer = new byte[4096];
        int read;
        while ((read = decoder.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
        // Writing leaves Position at the end, so a caller must rewind before reading.
        return output;
    }
}
