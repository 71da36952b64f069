/// <summary>
/// Holds what is known about one located Aztec symbol: the mode message fields, the sizes looked up
/// from AztecUtils by layer count, and the module grid that LocateSymbol fills and ReadDataBits
/// reads. ParseCompact and ParseFull build it: each finds the orientation from the three-module
/// corner marks, reads the mode ring in order, error-corrects it and decodes the word and layer
/// counts. A compact ring that only corrects after each word is XORed with 10 is taken as a rune,
/// and its byte is kept in payload. The other methods relate module coordinates to the 16-module
/// reference grid.
/// </summary>
internal class AztecSymbol
{
	/// <summary>
	/// Modules per side; stays 0 for a rune, so a rune's module grid is empty.
	/// </summary>
	public readonly int size;

	/// <summary>
	/// Number of data words, taken from the mode message plus one.
	/// </summary>
	public readonly int dataWordCount;

	/// <summary>
	/// Raw mode message value, or the rune byte for a rune.
	/// </summary>
	public readonly int payload;

	public readonly int totalBits;

	public readonly int wordSize;

	public readonly int layers;

	public readonly SymbolKind Type;

	/// <summary>
	/// Square array with num blocks per side: 1 for compact and rune symbols, FullBlockCounts for
	/// full ones.
	/// </summary>
	public readonly SampleGrid[][] blocks;

	public readonly OptionalPoint[][] anchors;

	public readonly bool[][] modules;

	public float score;

	private AztecSymbol(SymbolKind kind, int words, int layerCount, int value, float confidence)
	{
		dataWordCount = words;
		payload = value;
		score = confidence;
		layers = layerCount;
		int num = 0;
		Type = kind;
		switch (Type)
		{
		case SymbolKind.Full:
			wordSize = AztecUtils.FullWordSizes[layers];
			totalBits = AztecUtils.FullBitCounts[layers];
			size = AztecUtils.FullSizes[layers];
			num = AztecUtils.FullBlockCounts[layers];
			break;
		case SymbolKind.Compact:
			wordSize = AztecUtils.CompactWordSizes[layers];
			totalBits = AztecUtils.CompactBitCounts[layers];
			size = AztecUtils.CompactSizes[layers];
			num = 1;
			break;
		default:
			num = 1;
			break;
		}
		blocks = new SampleGrid[num][];
		anchors = new OptionalPoint[num][];
		for (int i = 0; i < num; i++)
		{
			blocks[i] = new SampleGrid[num];
			anchors[i] = new OptionalPoint[num];
		}
		modules = new bool[size][];
		for (int i = 0; i < size; i++)
		{
			modules[i] = new bool[size];
		}
	}

	/// <summary>
	/// True for full symbols on any row or column that is a multiple of 16 from the centre; the C#
	/// remainder is 0 for negative multiples too, so both sides count, e.g. size 41, x 4 gives (4 -
	/// 20) % 16 = 0.
	/// </summary>
	public bool IsAlignmentModule(OptionalPoint point)
	{
		if (Type != SymbolKind.Full)
		{
			return false;
		}
		if ((point.X - size / 2) % 16 != 0)
		{
			return (point.Y - size / 2) % 16 == 0;
		}
		return true;
	}

	/// <summary>
	/// Maps a block index to a module offset from the centre in steps of 16, with indices below the
	/// centre moved up by one; with 5 blocks, x 0 gives -16 and x 3 gives 16.
	/// </summary>
	public OptionalPoint ToGridPoint(int x, int y)
	{
		int center = blocks.Length / 2;
		if (x < center)
		{
			x++;
		}
		if (y < center)
		{
			y++;
		}
		return new OptionalPoint((x - center) * 16, (y - center) * 16);
	}

	/// <summary>
	/// Picks the block holding a module; a negative offset from the centre is moved one further
	/// block down before clamping. With size 41 and 5 blocks, x 30 gives 10/16 = 0, then block 2; x
	/// 10 gives -10/16 - 1 = -1, then block 1.
	/// </summary>
	public SampleGrid FindBlock(int x, int y)
	{
		if (blocks.Length == 1)
		{
			return blocks[0][0];
		}
		int num = size / 2;
		int num2 = blocks.Length / 2;
		int num3 = x - num;
		num3 = ((num3 >= 0) ? (num3 / 16) : (num3 / 16 - 1));
		num3 += num2;
		if (num3 < 0)
		{
			num3 = 0;
		}
		if (num3 == blocks.Length)
		{
			num3--;
		}
		int num4 = y - num;
		num4 = ((num4 >= 0) ? (num4 / 16) : (num4 / 16 - 1));
		num4 += num2;
		if (num4 < 0)
		{
			num4 = 0;
		}
		if (num4 == blocks.Length)
		{
			num4--;
		}
		return blocks[num4][num3];
	}

	/// <summary>
	/// Reads 40 mode bits from the ring of a 15x15 window, leaving out the middle module of each
	/// side, as 10 four-bit words with 6 check words. The corrected 16-bit value holds the word
	/// count in its low 11 bits and the layer count above them, so 0x0805 gives 6 words and 2
	/// layers.
	/// </summary>
	public static AztecSymbol ParseFull(bool[][] samples, DetectedSymbol symbol)
	{
		CornerTracker tracker = FindOrientation(samples, 15);
		if (!tracker.IsOriented)
		{
			return null;
		}
		tracker.Attach(symbol);
		int[] array = ReadModeWords(tracker, samples, 11, true);
		BchDecoder decoder = new BchDecoder(array, 6, 4, AztecUtils.Polynomials[4], 1);
		float confidence;
		decoder.Decode(out confidence);
		if (!decoder.Succeeded)
		{
			return null;
		}
		array = decoder.CorrectedWord;
		ushort mode = (ushort)(array[0] * 4096 + array[1] * 256 + array[2] * 16 + array[3]);
		int words = (mode & 0x7FF) + 1;
		int layerCount = (mode >> 11) + 1;
		return new AztecSymbol(SymbolKind.Full, words, layerCount, mode, confidence);
	}

	/// <summary>
	/// Reads 28 bits from an 11x11 window as 7 words with 5 check words; the low 6 bits of the byte
	/// give the word count and the top 2 bits the layer count, so 0x41 gives 2 words and 2 layers.
	/// </summary>
	public static AztecSymbol ParseCompact(bool[][] samples, DetectedSymbol symbol)
	{
		CornerTracker tracker = FindOrientation(samples, 11);
		if (!tracker.IsOriented)
		{
			return null;
		}
		int[] array = ReadModeWords(tracker, samples, 7, false);
		tracker.Attach(symbol);
		BchDecoder decoder = new BchDecoder(array, 5, 4, AztecUtils.Polynomials[4], 1);
		float confidence;
		decoder.Decode(out confidence);
		if (!decoder.Succeeded)
		{
			// If the ring fails to correct, it is tried once more with each word XORed with 10;
			// success then means a rune, whose byte is built from the first two words.
			for (int i = 0; i < array.Length; i++)
			{
				array[i] ^= 10;
			}
			decoder = new BchDecoder(array, 5, 4, AztecUtils.Polynomials[4], 1);
			decoder.Decode(out confidence);
			if (!decoder.Succeeded)
			{
				return null;
			}
			array = decoder.CorrectedWord;
			byte rune = (byte)(array[0] * 16 + array[1]);
			return new AztecSymbol(SymbolKind.Rune, 1, 0, rune, confidence);
		}
		array = decoder.CorrectedWord;
		byte mode = (byte)(array[0] * 16 + array[1]);
		int words = (mode & 0x3F) + 1;
		int layerCount = (mode >> 6) + 1;
		return new AztecSymbol(SymbolKind.Compact, words, layerCount, mode, confidence);
	}

	/// <summary>
	/// Registers the three-module L at each window corner, in the order top-left, bottom-left,
	/// bottom-right, top-right, together with that corner's position; the tracker decides from
	/// these whether, and how, the symbol is oriented.
	/// </summary>
	private static CornerTracker FindOrientation(bool[][] samples, int length)
	{
		CornerTracker tracker = new CornerTracker();
		tracker.AddCorner(new bool[3]
		{
			samples[0][1],
			samples[0][0],
			samples[1][0]
		}, new OptionalPoint(0, 0));
		tracker.AddCorner(new bool[3]
		{
			samples[length - 2][0],
			samples[length - 1][0],
			samples[length - 1][1]
		}, new OptionalPoint(0, length - 1));
		tracker.AddCorner(new bool[3]
		{
			samples[length - 1][length - 2],
			samples[length - 1][length - 1],
			samples[length - 2][length - 1]
		}, new OptionalPoint(length - 1, length - 1));
		tracker.AddCorner(new bool[3]
		{
			samples[1][length - 1],
			samples[0][length - 1],
			samples[0][length - 2]
		}, new OptionalPoint(length - 1, 0));
		return tracker;
	}

	/// <summary>
	/// Walks the four sides of the ring starting next to the tracker's origin, turning at each
	/// corner, and stores bits from the end of the array backward; skipCenter leaves out the middle
	/// module of each side.
	/// </summary>
	private static int[] ReadModeWords(CornerTracker tracker, bool[][] samples, int length, bool skipCenter)
	{
		int num = 4 * (length - (skipCenter ? 1 : 0));
		bool[] array = new bool[num--];
		GridVector direction = tracker.GetDirection();
		OptionalPoint point = tracker.Origin + direction;
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < length; j++)
			{
				point += direction;
				if (!skipCenter || j != length / 2)
				{
					array[num--] = samples[point.Y][point.X];
				}
			}
			point += 2 * direction;
			direction = tracker.Turn(direction);
			point += direction;
		}
		// Packing from index 0 into the last word, low bit first, makes the first bit read the top
		// bit of word 0.
		int[] words = new int[array.Length / 4];
		int index = 0;
		for (int k = words.Length - 1; k >= 0; k--)
		{
			for (int bit = 0; bit < 4; bit++)
			{
				if (array[index])
				{
					words[k] |= 1 << bit;
				}
				index++;
			}
		}
		return words;
	}
}
