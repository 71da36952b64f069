/*
 * Decodes an LZW-compressed stream fully into memory, undoing any predictor; both the predictor
 * settings and the code-width offset come from the same parameter dictionary, which may be null.
 */
using System.IO;
internal static class StreamDecoding
{
    public static System.IO.MemoryStream DecodeToMemory(System.IO.Stream input, PdfDictionary2 parameters)
    {
        System.IO.MemoryStream output = new System.IO.MemoryStream();
        PredictedLzwStream decoder = new PredictedLzwStream(input, new PredictorParams2(parameters), new EarlyChangeOption(parameters));
        byte[] buffer = new byte[4096];
        int read;
        while ((read = decoder.Read(buffer, 0, buffer.Length)) > 0)
        {
            output.Write(buffer, 0, read);
        }
        return output;
    }
}
