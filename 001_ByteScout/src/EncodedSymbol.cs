/// <summary>
/// One Aztec symbol: its layout, taken from the mode message around the bull's-eye, and the module
/// grid sampled from the image.
/// </summary>
internal class EncodedSymbol
{
    /// <summary>
    /// Modules on a side.
    /// </summary>
    public readonly int Size;

    /// <summary>
    /// Data words (the rest of the words are check words).
    /// </summary>
    public readonly int DataWords;

    /// <summary>
    /// The mode message's value; for a rune, the rune's byte.
    /// </summary>
    public readonly int ModeValue;

    /// <summary>
    /// Bits in the data layers.
    /// </summary>
    public readonly int DataBits;

    /// <summary>
    /// Bits in a word.
    /// </summary>
    public readonly int WordSize;

    public readonly int Layers;

    public readonly Engine Kind;

    /// <summary>
    /// Sampling blocks between the reference grid lines (one for compact symbols and runes).
    /// </summary>
    public readonly Curve[][] Blocks;

    /// <summary>
    /// The modules, [row][column].
    /// </summary>
    public readonly bool[][] Modules;

    private EncodedSymbol(Engine kind, int words, int layerCount, int value) {
        DataWords = words;
        ModeValue = value;
        Layers = layerCount;
        int blocks;
        Kind = kind;
        switch (Kind) {
        case Engine.Full:
            WordSize = BitMath.FullWordSizes[Layers];
            DataBits = BitMath.FullBitCounts[Layers];
            Size = BitMath.FullSizes[Layers];
            blocks = BitMath.FullBlockCounts[Layers];
            break;
        case Engine.Compact:
            WordSize = BitMath.CompactWordSizes[Layers];
            DataBits = BitMath.CompactBitCounts[Layers];
            Size = BitMath.CompactSizes[Layers];
            blocks = 1;
            break;
        default:
            blocks = 1;
            break;
        }

        Blocks = new Curve[blocks][];
        for (int i = 0; i < blocks; i++) {
            Blocks[i] = new Curve[blocks];
        }

        Modules = new bool[Size][];
        for (int i = 0; i < Size; i++) {
            Modules[i] = new bool[Size];
        }
    }

    /// <summary>
    /// Whether the module lies on a reference grid line: in full symbols, every row and column a
    /// multiple of 16 from the centre.
    /// </summary>
    public bool IsOnReferenceGrid(GridPoint point) {
        if (Kind != Engine.Full) {
            return false;
        }

        if ((point.X - Size / 2) % 16 != 0) {
            return (point.Y - Size / 2) % 16 == 0;
        }

        return true;
    }

    /// <summary>
    /// Reads a full symbol's mode message from the ring two modules outside the 11 x 11 core
    /// (samples is 15 x 15) and turns the pattern to the symbol's orientation.
    /// </summary>
    public static EncodedSymbol ReadFull(bool[][] samples, ModulePattern pattern) {
        FormatBitDecoder corners = FindOrientation(samples, 15);
        if (!corners.IsAligned) {
            return null;
        }

        corners.ResetFlags(pattern);
        int[] words = ReadModeWords(corners, samples, 11, true);
        BchDecoder decoder = new BchDecoder(words, 6, 4, BitMath.FieldPolynomials[4], 1);
        float confidence;
        decoder.DecodeWithConfidence(out confidence);
        if (!decoder.Succeeded) {
            return null;
        }

        words = decoder.CorrectedWord;
        // Four 4-bit words give 16 bits: layers - 1 in the top 5, data words - 1 in the low 11.
        ushort mode = (ushort)(words[0] * 4096 + words[1] * 256 + words[2] * 16 + words[3]);
        int dataWords = (mode & 0x7FF) + 1;
        int layers = (mode >> 11) + 1;
        return new EncodedSymbol(Engine.Full, dataWords, layers, mode);
    }

    /// <summary>
    /// Reads a compact symbol's mode message from the ring two modules outside the 7 x 7 core
    /// (samples is 11 x 11). A message that fails its check but passes with every word XORed with
    /// 10 is a rune, whose byte the first two words give.
    /// </summary>
    public static EncodedSymbol ReadCompact(bool[][] samples, ModulePattern pattern) {
        FormatBitDecoder corners = FindOrientation(samples, 11);
        if (!corners.IsAligned) {
            return null;
        }

        int[] words = ReadModeWords(corners, samples, 7, false);
        corners.ResetFlags(pattern);
        BchDecoder decoder = new BchDecoder(words, 5, 4, BitMath.FieldPolynomials[4], 1);
        float confidence;
        decoder.DecodeWithConfidence(out confidence);
        if (!decoder.Succeeded) {
            for (int i = 0; i < words.Length; i++) {
                words[i] ^= 10;
            }

            decoder = new BchDecoder(words, 5, 4, BitMath.FieldPolynomials[4], 1);
            decoder.DecodeWithConfidence(out confidence);
            if (!decoder.Succeeded) {
                return null;
            }

            words = decoder.CorrectedWord;
            byte rune = (byte)(words[0] * 16 + words[1]);
            return new EncodedSymbol(Engine.Rune, 1, 0, rune);
        }

        words = decoder.CorrectedWord;
        // 8 bits: layers - 1 in the top 2, data words - 1 in the low 6.
        byte mode = (byte)(words[0] * 16 + words[1]);
        int dataWords = (mode & 0x3F) + 1;
        int layers = (mode >> 6) + 1;
        return new EncodedSymbol(Engine.Compact, dataWords, layers, mode);
    }

    /// <summary>
    /// Hands the three modules at each corner of the sample ring to the corner decoder, which
    /// works out the orientation from them.
    /// </summary>
    private static FormatBitDecoder FindOrientation(bool[][] samples, int length) {
        FormatBitDecoder corners = new FormatBitDecoder();
        corners.TryStore(new bool[] {samples[0][1], samples[0][0], samples[1][0]}, new GridPoint(0, 0));
        corners.TryStore(new bool[] {samples[length - 2][0], samples[length - 1][0], samples[length - 1][1]},
            new GridPoint(0, length - 1));
        corners.TryStore(new bool[] {samples[length - 1][length - 2], samples[length - 1][length - 1], samples[length - 2][length - 1]},
            new GridPoint(length - 1, length - 1));
        corners.TryStore(new bool[] {samples[1][length - 1], samples[0][length - 1], samples[0][length - 2]},
            new GridPoint(length - 1, 0));
        return corners;
    }

    /// <summary>
    /// Reads the mode message round the ring from the first corner, side by side, into 4-bit
    /// words. The first module read is the last bit. Full symbols skip the middle module of each
    /// side (a reference grid line): 40 bits, against 28 in compact ones.
    /// </summary>
    private static int[] ReadModeWords(FormatBitDecoder corners, bool[][] samples, int length, bool skipCenter) {
        int last = 4 * (length - (skipCenter ? 1 : 0));
        bool[] bits = new bool[last--];
        Offset direction = corners.GetDirection();
        GridPoint point = corners.Origin + direction;
        for (int side = 0; side < 4; side++) {
            for (int i = 0; i < length; i++) {
                point += direction;
                if (!skipCenter || i != length / 2) {
                    bits[last--] = samples[point.Y][point.X];
                }
            }

            point += 2 * direction;
            direction = corners.ApplyRotation(direction);
            point += direction;
        }

        int[] words = new int[bits.Length / 4];
        int index = 0;
        for (int k = words.Length - 1; k >= 0; k--) {
            for (int bit = 0; bit < 4; bit++) {
                if (bits[index]) {
                    words[k] |= 1 << bit;
                }

                index++;
            }
        }

        return words;
    }
}
