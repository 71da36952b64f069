/// <summary>
/// Undoes row-based prediction on data from another stream, producing one row per DecodeNext call
/// through the base class's Buffer. A row is columns × colors × bits per component, rounded up to
/// whole bytes. The previous row is kept in a second array that swaps with Buffer on each call.
/// Predictor 1 copies rows unchanged, 2 undoes horizontal differencing for 8-bit samples, and 10 to
/// 15 read a filter byte before every row and apply the filter it names.
/// </summary>
internal class PredictorStream : BufferedDecodeStream
{
    private const byte PredictorNone = 1;
    private const byte PredictorTiff = 2;
    private const byte PngNone = 10;
    private const byte PngSub = 11;
    private const byte PngUp = 12;
    private const byte PngAverage = 13;
    private const byte PngPaeth = 14;
    private const byte PngOptimum = 15;
    private readonly System.IO.Stream _input;
    private byte[] _previousRow;
    private int _columns;
    private int _colors;
    private int _bitsPerComponent;
    private int _bytesPerPixel;
    private int _predictor;
    internal PredictorStream(System.IO.Stream input, PredictorParams2 predictorParams)
    {
        _input = input;
        SetPredictor(predictorParams.Predictor);
        SetBitsPerComponent(predictorParams.BitsPerComponent);
        SetColors(predictorParams.Colors);
        _columns = predictorParams.Columns < 1 ? 1 : predictorParams.Columns;
        // The pixel width used by the filters; sub-byte pixels, such as 1 color at 1 bit, still
        // count as 1 byte, while 3 colors at 16 bits give 6.
        _bytesPerPixel = System.Math.Max(1, BytesForBits(_colors * _bitsPerComponent));
        // checked makes an overflowing product throw OverflowException rather than yield a wrong
        // size; e.g. 5 columns × 3 colors × 8 bits = 120 bits = 15 bytes.
        int rowLength = BytesForBits(checked(_columns * _colors * _bitsPerComponent));
        _previousRow = new byte[rowLength];
        Buffer = new byte[rowLength];
    }
    protected override int DecodeNext()
    {
        // The row just returned becomes the row above for the Up, Average and Paeth filters, and
        // its old array is reused for the new row; both arrays start zeroed, so the first row sees
        // zeros above it.
        byte[] swap = _previousRow;
        _previousRow = Buffer;
        Buffer = swap;
        if (_predictor == PredictorNone)
        {
            int read = ReadRow();
            if (read <= 0)
            {
                return -1;
            }
            return read;
        }
        if (_predictor == PredictorTiff)
        {
            int read = ReadRow();
            if (read <= 0)
            {
                return -1;
            }
            // Other depths come back without undoing the differences. With 3 colors, each byte
            // adds the already-restored byte three positions earlier, wrapping modulo 256.
            if (_bitsPerComponent == 8)
            {
                for (int i = 0; i < read; i++)
                {
                    int left = i - _colors;
                    if (left >= 0)
                    {
                        Buffer[i] += Buffer[left];
                    }
                }
            }
            return read;
        }
        if (_predictor < PngNone || _predictor > PngOptimum)
        {
            return -1;
        }
        int filterByte = _input.ReadByte();
        if (filterByte < 0)
        {
            return -1;
        }
        // The per-row byte chooses the filter, not the predictor value: bytes 0 to 4 map to None,
        // Sub, Up, Average and Paeth, and any larger byte leaves the row unchanged.
        int filter = filterByte + PngNone;
        int length = ReadRow();
        if (length <= 0)
        {
            return -1;
        }
        // A short final row is padded with whatever more the input yields and with zeros after
        // that, so the filters always run over a full row.
        if (length < Buffer.Length)
        {
            byte[] rest = new byte[Buffer.Length - length];
            int restRead = _input.Read(rest, 0, rest.Length);
            for (int o = length; o < Buffer.Length; o++)
            {
                if (restRead > o - length)
                {
                    Buffer[o] = rest[o - length];
                }
                else
                {
                    Buffer[o] = 0;
                }
            }
            length = Buffer.Length;
        }
        for (int p = 0; p < length; p++)
        {
            if (filter == PngNone)
            {
                break;
            }
            if (filter == PngSub)
            {
                if (p - _bytesPerPixel >= 0)
                {
                    Buffer[p] += Buffer[p - _bytesPerPixel];
                }
                continue;
            }
            if (filter == PngUp)
            {
                Buffer[p] += _previousRow[p];
                continue;
            }
            if (filter == PngAverage)
            {
                int left = 0;
                if (p - _bytesPerPixel >= 0)
                {
                    left = Buffer[p - _bytesPerPixel] & 255;
                }
                int up = 0;
                if (_previousRow != null)
                {
                    up = _previousRow[p] & 255;
                }
                // Sums before halving, so left 200 and up 100 give 150, not a wrapped value.
                byte average = (byte)(left + up >> 1 & 255);
                Buffer[p] += average;
                continue;
            }
            if (filter != PngPaeth)
            {
                continue;
            }
            int a = 0;
            if (p - _bytesPerPixel >= 0)
            {
                a = Buffer[p - _bytesPerPixel] & 255;
            }
            int b = 0;
            if (_previousRow != null)
            {
                b = _previousRow[p] & 255;
            }
            int c = 0;
            if (p - _bytesPerPixel >= 0 && _previousRow != null)
            {
                c = _previousRow[p - _bytesPerPixel] & 255;
            }
            // Picks whichever of left, up and upper-left lies closest to left + up − upper-left,
            // preferring left and then up on ties; e.g. a 10, b 20 and c 15 give estimate 15,
            // which chooses c.
            int estimate = a + b - c;
            int distanceA = System.Math.Abs(estimate - a);
            int distanceB = System.Math.Abs(estimate - b);
            int distanceC = System.Math.Abs(estimate - c);
            int predicted = distanceA <= distanceB && distanceA <= distanceC ? a : distanceB <= distanceC ? b : c;
            Buffer[p] += (byte)(predicted & 255);
        }
        return length;
    }
    private int ReadRow()
    {
        int total = 0;
        while (total < Buffer.Length)
        {
            int read = _input.Read(Buffer, total, Buffer.Length - total);
            if (read <= 0)
            {
                break;
            }
            total += read;
        }
        return total;
    }
    private void SetPredictor(int value)
    {
        if (value == PredictorNone || value == PredictorTiff || value == PngNone || value == PngSub || value == PngUp || value == PngAverage || value == PngPaeth || value == PngOptimum)
        {
            _predictor = value;
            return;
        }
        // Unknown values fall back to 1, so the data passes through unchanged.
        _predictor = 1;
    }
    private void SetBitsPerComponent(int value)
    {
        if (value == 1 || value == 2 || value == 4 || value == 8 || value == 16)
        {
            _bitsPerComponent = value;
            return;
        }
        _bitsPerComponent = 8;
    }
    private void SetColors(int value)
    {
        if (value >= 1 && value <= 4)
        {
            _colors = value;
            return;
        }
        _colors = 1;
    }
    private static int BytesForBits(int bits)
    {
        int bytes = bits / 8;
        if (bits % 8 > 0)
        {
            bytes++;
        }
        return bytes;
    }
}
