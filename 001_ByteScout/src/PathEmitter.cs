/*
 * Appends content operators to a stream that stays wrapped in a single q … Q pair, reusing the
 * closing pair on each call.
 */
using System.IO;

/// <summary>
/// A utiliy class for drawing element operations.
/// </summary>
internal static class PathEmitter {

    public static void WriteSegment(MemoryStream stream, IContentOperator op) {
        // This relies on the stream being written only here, so a non-empty stream ends in '\r'
        // 'Q'. That pair is overwritten and rewritten after the new operator. For example,
        // ClosePath gives q\rh\rQ, and a following Fill gives q\rh\rf\rQ.
        if (stream.Length == 0) {
            stream.Position = stream.Length;
            stream.WriteByte((byte)'q');
            stream.WriteByte((byte)'\r');
        } else {
            stream.Position = stream.Length - 2;
            stream.WriteByte((byte)'\r');
        }
        op.EncodeToStream(stream);
        stream.WriteByte((byte)'\r');
        stream.WriteByte((byte)'Q');
    }
}
