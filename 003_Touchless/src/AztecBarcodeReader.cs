/*
 * Finds and decodes Aztec symbols in a binarized image, and turns each one into an annotation
 * holding its text, outline and score. FindSymbols walks the rows. ScanRow checks each
 * finder-pattern match on a row, builds a located symbol around each new hit and passes it to
 * LocateSymbol. LocateSymbol reads the mode message and samples every module into the
 * AztecSymbol's module grid. ReadDataBits then reads and error-corrects the data spiral, and
 * ToValues turns the result into values. Each FindSymbols call creates the scanners, matchers,
 * candidate list and the results and visited lists as fields, and the other methods share them, so
 * those methods only work when called from inside FindSymbols.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class AztecBarcodeReader : CodecBase
{
	/// <summary>
	/// Rows advanced per pass of the scan loop; 1 checks every row, and larger values skip rows
	/// between scans.
	/// </summary>
	protected int scanStep = 1;

	/// <summary>
	/// Fraction of a match's width by which its centre may sit off the midpoint of its outer edges;
	/// see ScanRow.
	/// </summary>
	protected float moduleTolerance = 0.1f;

	/// <summary>
	/// Used in ScanRow as a pixel limit: a match whose centre is off by less than this is kept even
	/// when it is outside moduleTolerance.
	/// </summary>
	protected int maxRetries = 2;

	private int width;

	private int height;

	private EdgeSearcher searcher;

	private LinkedList<Contour> results;

	/// <summary>
	/// Symbols already located, whether or not they decoded; a later hit whose centre falls inside
	/// one is skipped, so the same symbol is not located again.
	/// </summary>
	private LinkedList<Contour> visited;

	private IEdgeScanner rowScanner;

	private IEdgeScanner finderScanner;

	private ChainMatcher horizontalMatcher;

	private ChainMatcher verticalMatcher;

	/// <summary>
	/// Finder hits seen on recent rows; a hit equal to one already listed only replaces that entry
	/// and is not located again.
	/// </summary>
	private LinkedList<Candidate> candidates;

	public override ShapeKind GetVersionCode()
	{
		return ShapeKind.Aztec;
	}

	/// <summary>
	/// Caches the layout size before scanning, since FindSymbols bounds its row loop by height.
	/// </summary>
	protected override Annotation5[] CreateSegments()
	{
		width = Layout.Width;
		height = Layout.Height;
		return FindSymbols();
	}

	private Annotation5[] FindSymbols()
	{
		searcher = new EdgeSearcher(Layout);
		rowScanner = new EdgeScanner(DetectedSymbol.Patterns, true, false, 2, -1f, -1f);
		finderScanner = new EdgeScanner(DetectedSymbol.Patterns, true, false, 2, -1f, -1f);
		horizontalMatcher = new ChainMatcher(Layout, DetectedSymbol.Patterns[0], false, 2);
		verticalMatcher = new ChainMatcher(Layout, DetectedSymbol.Patterns[0], false, 2);
		results = new LinkedList<Contour>();
		visited = new LinkedList<Contour>();
		candidates = new LinkedList<Candidate>();
		// Row index, stepped by scanStep; the loop ends once it reaches height.
		int num = 0;
		while (true)
		{
			if (num >= height)
			{
				break;
			}
			// The timeout is checked once per row, so a row already being scanned finishes before
			// the exception is thrown.
			if (HasTimedOut())
			{
				throw new EngineStateException();
			}
			int row = num;
			BitSet line = Layout.GetRow(num);
			ScanRow(row, line);
			num += scanStep;
			// Attempts of zero or less means no limit; otherwise the scan stops as soon as that
			// many symbols have been decoded.
			if (Attempts > 0 && results.Count >= Attempts)
			{
				break;
			}
		}
		ArrayList arrayList = new ArrayList();
		// ScanRow adds results at the front, so annotations come out in reverse order of
		// discovery.
		foreach (Contour item in results)
		{
			Annotation5 annotation = new Annotation5();
			string text = "";
			if (item.Values != null)
			{
				Value[] array = item.Values;
				foreach (Value value in array)
				{
					text += value.ToString();
				}
			}
			annotation.Kind = ShapeKind.Aztec;
			annotation.Label = text;
			// The first corner is repeated at the end to close the quadrilateral.
			annotation.Outline = new Point[5]
			{
				(Point)item.BottomLeft,
				(Point)item.BottomRight,
				(Point)item.TopRight,
				(Point)item.TopLeft,
				(Point)item.BottomLeft
			};
			annotation.Highlight = Color.Blue;
			// GraphicsPath point types: 0 starts the figure at the first point and 1 draws a line
			// to each point after it.
			byte[] types = new byte[5]
			{
				0,
				1,
				1,
				1,
				1
			};
			GraphicsPath graphicsPath = new GraphicsPath(annotation.Outline, types);
			// Bounds is the rounded axis-aligned box around an outline that may be rotated.
			annotation.Bounds = Rectangle.Round(graphicsPath.GetBounds());
			annotation.Scale = item.Score;
			arrayList.Add(annotation);
		}
		return (Annotation5[])arrayList.ToArray(typeof(Annotation5));
	}

	/// <summary>
	/// Runs locate, read and decode for each new finder match on one row; a failure at any step
	/// only moves on to the next match.
	/// </summary>
	private void ScanRow(int row, BitSet line)
	{
		rowScanner.SetLine(line);
		while (rowScanner.Next() != null)
		{
			OptionalPoint left = new OptionalPoint(rowScanner.Left, row);
			OptionalPoint right = new OptionalPoint(rowScanner.Right, row);
			OptionalPoint center = new OptionalPoint(rowScanner.Center, left.Y);
			// Offset between the centre the scanner found and the midpoint of the outer edges,
			// e.g. left 100, right 150 and centre 123 give |125 - 123| = 2.
			int num = (left.X + right.X) / 2 - center.X;
			if (num < 0)
			{
				num = -num;
			}
			// A match is dropped only if the offset is outside 10% of its width and is also at
			// least maxRetries pixels; in the example the width is 50, so an offset up to 5 can
			// pass.
			if (!Tolerance.IsWithin(num, 0f, (float)(right.X - left.X) * moduleTolerance) && num >= maxRetries)
			{
				continue;
			}
			Candidate candidate = new Candidate(null, left.X, right.X, left.Y);
			LinkedListNode<Candidate> linkedListNode = candidates.Find(candidate);
			if (linkedListNode != null)
			{
				linkedListNode.Value = candidate;
				continue;
			}
			candidates.AddLast(candidate);
			bool flag = false;
			// Skips hits inside a symbol already located on an earlier row or earlier on this one.
			foreach (Contour item in visited)
			{
				if (item.Contains(center))
				{
					flag = true;
					break;
				}
			}
			if (flag)
			{
				continue;
			}
			OptionalPoint first;
			OptionalPoint second;
			DetectionState state = new DetectionState();
			DetectedSymbol symbol = null;
			// TryLocate must succeed before the threshold range is set and the symbol is built
			// from the same left, right and centre.
			if (!Corner.TryLocate(searcher, left, right, center, finderScanner, state, out first, out second))
			{
				continue;
			}
			searcher.FindThresholdRange(left, right);
			symbol = (DetectedSymbol)Corner.Build(searcher, left, right, center, horizontalMatcher, verticalMatcher, state);
			if (symbol == null)
			{
				continue;
			}
			// Recorded as visited before decoding, so a symbol that fails later steps is not tried
			// again on later rows.
			visited.AddFirst(symbol);
			// LocateSymbol may replace symbol with a refitted outline, so the values and score
			// below go on the refitted one.
			AztecSymbol aztecSymbol = LocateSymbol(searcher, ref symbol);
			if (aztecSymbol == null)
			{
				continue;
			}
			BitArray data = null;
			float confidence = 1f;
			// A rune carries its value in the mode message, so no data bits are read and
			// confidence stays 1.
			if (aztecSymbol.Type != SymbolKind.Rune)
			{
				data = ReadDataBits(aztecSymbol, out confidence);
			}
			Value[] array = ToValues(aztecSymbol, data);
			if (array == null)
			{
				continue;
			}
			symbol.Values = array;
			symbol.Score = confidence;
			results.AddFirst(symbol);
			visited.AddFirst(symbol);
		}
		// Called once, after every match on this row has been handled.
		Candidate.ExtractStale(candidates, row);
	}

	/// <summary>
	/// Reads the mode message around the core, trying the compact layout first and then the full
	/// one, and on success fills aztecSymbol.modules and moves symbol's corners out to the whole
	/// symbol; returns null if neither parse works.
	/// </summary>
	private AztecSymbol LocateSymbol(EdgeSearcher edges, ref DetectedSymbol symbol)
	{
		// 15x15 fits the full-layout window; the compact attempt only fills the top-left 11x11.
		bool[][] samples = ArrayUtils.CreateJaggedBools(15, 15);
		// Maps a 7x7 grid onto the found corners; sampling starts two modules outside it, so the
		// 11x11 window holds the core plus the ring that ParseCompact reads.
		SampleGrid grid = new SampleGrid(7, 7, symbol.TopLeft, symbol.BottomLeft, symbol.TopRight, symbol.BottomRight, true);
		grid.CopyInterpolatedSamples(edges, samples, new OptionalPoint(-2, -2), new OptionalPoint(0, 0), 11, 11);
		int count = 0;
		// Counts dark cells among the 40 border cells of the 11x11 window: top row left to right,
		// right column downward, bottom row right to left, left column upward.
		for (int k = 0; k < 10; k++)
		{
			if (samples[0][k])
			{
				count++;
			}
			if (samples[k][10])
			{
				count++;
			}
			if (samples[10][10 - k])
			{
				count++;
			}
			if (samples[10 - k][0])
			{
				count++;
			}
		}
		AztecSymbol aztecSymbol = null;
		// With 3 or fewer dark border cells the compact ring is treated as absent, and only the
		// full parse is tried.
		if (count > 3)
		{
			aztecSymbol = AztecSymbol.ParseCompact(samples, symbol);
		}
		if (aztecSymbol == null)
		{
			// Points two modules outside the 7x7 grid on its middle row and column are pushed
			// outward to the nearest edge along each axis, giving a larger core for
			// Corner.FromEdges to fit.
			OptionalPoint left = (OptionalPoint)grid.InterpolatePoint(-2, 3);
			OptionalPoint right = (OptionalPoint)grid.InterpolatePoint(8, 3);
			OptionalPoint top = (OptionalPoint)grid.InterpolatePoint(3, -2);
			OptionalPoint bottom = (OptionalPoint)grid.InterpolatePoint(3, 8);
			left = (OptionalPoint)edges.FindEdgeMidpoint((FloatPoint)left, new FloatVector(-1f, 0f), symbol.ModuleWidth, false);
			right = (OptionalPoint)edges.FindEdgeMidpoint((FloatPoint)right, new FloatVector(1f, 0f), symbol.ModuleWidth, false);
			top = (OptionalPoint)edges.FindEdgeMidpoint((FloatPoint)top, new FloatVector(0f, -1f), symbol.ModuleHeight, false);
			bottom = (OptionalPoint)edges.FindEdgeMidpoint((FloatPoint)bottom, new FloatVector(0f, 1f), symbol.ModuleHeight, false);
			SymbolAccumulator accumulator = new SymbolAccumulator();
			symbol = (DetectedSymbol)Corner.FromEdges(edges, left, right, top, bottom, accumulator);
			if (symbol != null)
			{
				// The refitted core is treated as 11x11 and sampled from two modules outside it,
				// giving the 15x15 window that ParseFull reads.
				grid = new SampleGrid(11, 11, symbol.TopLeft, symbol.BottomLeft, symbol.TopRight, symbol.BottomRight, true);
				grid.CopyInterpolatedSamples(edges, samples, new OptionalPoint(-2, -2), new OptionalPoint(0, 0), 15, 15);
				aztecSymbol = AztecSymbol.ParseFull(samples, symbol);
			}
		}
		if (aztecSymbol == null)
		{
			return null;
		}
		if (aztecSymbol.Type == SymbolKind.Rune)
		{
			return aztecSymbol;
		}
		if (aztecSymbol.blocks.Length == 1)
		{
			// A single block is sampled straight from the centre and axes, and the corners are set
			// half the symbol size out from the centre.
			SampleGrid sampleGrid = new SampleGrid(symbol.GetCenter(), symbol.AxisX, symbol.AxisY);
			int size = aztecSymbol.size;
			sampleGrid.CopySamples(edges, aztecSymbol.modules, new OptionalPoint(-size / 2, -size / 2), new OptionalPoint(0, 0), size, size);
			symbol.BottomLeft = sampleGrid.PointAt((float)(-size) / 2f, (float)size / 2f);
			symbol.BottomRight = sampleGrid.PointAt((float)size / 2f, (float)size / 2f);
			symbol.TopLeft = sampleGrid.PointAt((float)(-size) / 2f, (float)(-size) / 2f);
			symbol.TopRight = sampleGrid.PointAt((float)size / 2f, (float)(-size) / 2f);
		}
		else
		{
			// Larger symbols are sampled block by block between anchor points 16 modules apart, so
			// skew and distortion are corrected locally.
			int size = aztecSymbol.size;
			int half = (size - 1) / 2;
			FloatVector axisX = symbol.AxisX;
			FloatVector axisY = symbol.AxisY;
			// rings is half divided by 16, rounded up; e.g. size 41 gives half 20, rings 2 and
			// points 5.
			int rings = half / 16 + ((half % 16 != 0) ? 1 : 0);
			int points = rings * 2 + 1;
			int[] offsets = new int[points];
			FloatPoint[][] anchors = new FloatPoint[points][];
			offsets[0] = 0;
			// margin is the width of the outer blocks; for size 41 it is (40 - 2*16)/2 = 4, so
			// offsets become 0, 4, 20, 36, 40 and end at size - 1.
			int margin = (size - 1 - (points - 3) * 16) / 2;
			for (int l = 0; l < points; l++)
			{
				if (l == 1)
				{
					offsets[l] = margin;
				}
				else if (l > 1)
				{
					offsets[l] = offsets[l - 1] + 16;
				}
				anchors[l] = new FloatPoint[points];
				for (int m = 0; m < points; m++)
				{
					anchors[l][m] = FloatPoint.Empty;
				}
			}
			// Replaces the value the loop left in the last slot (52 in the example), so the final
			// offset lands on the outer edge.
			offsets[points - 1] = offsets[points - 2] + margin;
			OptionalPoint cell = new OptionalPoint(rings, rings);
			anchors[rings][rings] = symbol.GetCenter();
			float moduleWidth = symbol.ModuleWidth;
			float moduleHeight = symbol.ModuleHeight;
			SampleGrid sampleGrid = new SampleGrid(11, 11, symbol.TopLeft, symbol.BottomLeft, symbol.TopRight, symbol.BottomRight, true);
			// All four axes must be traced before the quadrants, since FillQuadrant builds each
			// anchor from anchors already placed on the axes.
			TraceAxis(anchors[rings][rings], sampleGrid.InterpolatePoint(11, 5), axisX, axisY, moduleWidth, moduleHeight, half, anchors, cell, new GridVector(1, 0));
			TraceAxis(anchors[rings][rings], sampleGrid.InterpolatePoint(5, 11), axisY, axisX, moduleHeight, moduleWidth, half, anchors, cell, new GridVector(0, 1));
			TraceAxis(anchors[rings][rings], sampleGrid.InterpolatePoint(-1, 5), -axisX, axisY, moduleWidth, moduleHeight, half, anchors, cell, new GridVector(-1, 0));
			TraceAxis(anchors[rings][rings], sampleGrid.InterpolatePoint(5, -1), -axisY, axisX, moduleHeight, moduleWidth, half, anchors, cell, new GridVector(0, -1));
			FillQuadrant(anchors[rings][rings], -axisX, -axisY, moduleWidth, moduleHeight, rings, anchors, cell, new GridVector(-1, -1));
			FillQuadrant(anchors[rings][rings], -axisX, axisY, moduleWidth, moduleHeight, rings, anchors, cell, new GridVector(-1, 1));
			FillQuadrant(anchors[rings][rings], axisX, -axisY, moduleWidth, moduleHeight, rings, anchors, cell, new GridVector(1, -1));
			FillQuadrant(anchors[rings][rings], axisX, axisY, moduleWidth, moduleHeight, rings, anchors, cell, new GridVector(1, 1));
			// Anchors are module centres, so each outer corner lies half a module further out
			// along both axes.
			symbol.TopLeft = anchors[0][0] - axisX * 0.5f - axisY * 0.5f;
			symbol.TopRight = anchors[0][points - 1] + axisX * 0.5f - axisY * 0.5f;
			symbol.BottomLeft = anchors[points - 1][0] - axisX * 0.5f + axisY * 0.5f;
			symbol.BottomRight = anchors[points - 1][points - 1] + axisX * 0.5f + axisY * 0.5f;
			for (int n = 1; n < points; n++)
			{
				for (int m = 1; m < points; m++)
				{
					// Neighbouring blocks share a boundary row and column: each copies width+1 by
					// height+1 samples, so offsets 4 to 20 sample columns 4 through 20.
					int blockWidth = offsets[m] - offsets[m - 1];
					int blockHeight = offsets[n] - offsets[n - 1];
					SampleGrid block = new SampleGrid(blockWidth, blockHeight, anchors[n - 1][m - 1], anchors[n][m - 1], anchors[n - 1][m], anchors[n][m], false);
					block.CopyInterpolatedSamples(edges, aztecSymbol.modules, new OptionalPoint(0, 0), new OptionalPoint(offsets[m - 1], offsets[n - 1]), blockWidth + 1, blockHeight + 1);
				}
			}
		}
		return aztecSymbol;
	}

	/// <summary>
	/// Walks outward from the core along one axis, refining one module per step; the point refined
	/// at num lies num+1 modules from the centre. Every 16th module, and the last one, is stored as
	/// an anchor in the next cell. With length 20, module 16 goes one cell out and module 20 two
	/// cells out, matching offsets 36 and 40.
	/// </summary>
	private void TraceAxis(FloatPoint origin, FloatPoint start, FloatVector step, FloatVector cross, float moduleWidth, float moduleHeight, int length, FloatPoint[][] anchors, OptionalPoint cell, GridVector direction)
	{
		cell = cell + direction;
		start = start + step;
		FloatPoint point = start;
		for (int num = 6; num < length; num++)
		{
			// Odd and even module counts are refined with different flag values.
			bool flag = num % 2 != 0;
			point = searcher.RefineCorner(start, flag, moduleWidth, moduleHeight, step, cross);
			if ((num + 1) % 16 == 0)
			{
				anchors[cell.Y][cell.X] = point;
				cell += direction;
			}
			// The step is re-estimated as the distance from origin divided by the modules covered,
			// so small pitch errors do not build up along the axis.
			step = step.Normalized * (point - origin).Length / (float)(num + 1);
			start = point + step;
		}
		anchors[cell.Y][cell.X] = point;
	}

	/// <summary>
	/// Fills one quadrant of anchors row by row outward from the centre. Each new corner is
	/// predicted as the fourth point of a parallelogram from three known neighbours, and it is
	/// refined unless it is in the outermost row or column, which lies on the symbol's edge.
	/// </summary>
	private void FillQuadrant(FloatPoint origin, FloatVector axisX, FloatVector axisY, float moduleWidth, float moduleHeight, int rings, FloatPoint[][] anchors, OptionalPoint cell, GridVector direction)
	{
		for (int n = 0; n < rings; n++)
		{
			for (int m = 0; m < rings; m++)
			{
				int x = rings + m * direction.X;
				int y = rings + n * direction.Y;
				FloatPoint point = anchors[y][x + direction.X] + (anchors[y + direction.Y][x] - anchors[y][x]);
				anchors[y + direction.Y][x + direction.X] = point;
				if (m != rings - 1 && n != rings - 1)
				{
					anchors[y + direction.Y][x + direction.X] = searcher.RefineCorner(point, true, moduleWidth, moduleHeight, axisX, axisY);
				}
			}
		}
	}

	/// <summary>
	/// Reads the data spiral from the outermost layer inward, two modules at a time, then
	/// error-corrects the words and returns only the data words as bits; returns null if correction
	/// fails or yields too few words.
	/// </summary>
	private BitArray ReadDataBits(AztecSymbol aztecSymbol, out float confidence)
	{
		confidence = 1f;
		if (aztecSymbol.Type == SymbolKind.Rune)
		{
			return null;
		}
		BitArray bitArray = new BitArray(aztecSymbol.totalBits);
		int num = 0;
		OptionalPoint position = new OptionalPoint(0, 0);
		GridVector step = new GridVector(1, 0);
		GridVector advance = new GridVector(0, 1);
		// Pairs per side are layer*4 + extra, so the innermost layer of a full symbol reads 1*4 +
		// 12 = 16 pairs per side.
		int extra = (aztecSymbol.Type == SymbolKind.Full) ? 12 : 9;
		for (int layer = aztecSymbol.layers; layer > 0; layer--)
		{
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < layer * 4 + extra; j++)
				{
					// Stops writing once totalBits are filled; after that the loops only move
					// position.
					if (num < bitArray.Count)
					{
						bitArray[num++] = aztecSymbol.modules[position.Y][position.X];
						// The second bit of a pair is the module one step across, and alignment
						// modules are skipped on both axes.
						OptionalPoint next = position + step;
						if (aztecSymbol.IsAlignmentModule(next))
						{
							next += step;
						}
						bitArray[num++] = aztecSymbol.modules[next.Y][next.X];
						position += advance;
						if (aztecSymbol.IsAlignmentModule(position))
						{
							position += advance;
						}
					}
				}
				position += advance;
				if (aztecSymbol.IsAlignmentModule(position))
				{
					position += advance;
				}
				// Both directions turn together at each corner, so the next side is read the same
				// way round.
				step = AztecUtils.Rotate(step);
				advance = AztecUtils.Rotate(advance);
			}
			// Moves diagonally past two non-alignment modules to reach the start of the next inner
			// layer.
			int moved = 0;
			while (moved < 2)
			{
				position += new GridVector(1, 1);
				if (!aztecSymbol.IsAlignmentModule(position))
				{
					moved++;
				}
			}
		}
		int[] array = AztecUtils.ToWords(bitArray, aztecSymbol.wordSize, aztecSymbol.totalBits % aztecSymbol.wordSize);
		// Words beyond dataWordCount are the check words, and the polynomial is chosen by word
		// size.
		BchDecoder decoder = new BchDecoder(array, array.Length - aztecSymbol.dataWordCount, aztecSymbol.wordSize, AztecUtils.Polynomials[aztecSymbol.wordSize], 1);
		decoder.Decode(out confidence);
		if (!decoder.Succeeded)
		{
			return null;
		}
		if (decoder.CorrectedWord.Length < aztecSymbol.dataWordCount)
		{
			return null;
		}
		int[] array2 = new int[aztecSymbol.dataWordCount];
		System.Array.Copy(decoder.CorrectedWord, array2, aztecSymbol.dataWordCount);
		bitArray = AztecUtils.ToBits(array2, aztecSymbol.wordSize);
		return bitArray;
	}

	/// <summary>
	/// A rune becomes one byte taken from the mode message; other symbols decode their bits, and a
	/// null from ReadDataBits gives null, so ScanRow drops the symbol.
	/// </summary>
	private Value[] ToValues(AztecSymbol aztecSymbol, BitArray bits)
	{
		if (aztecSymbol.Type == SymbolKind.Rune)
		{
			return new Value[1]
			{
				new EncodedValue(new byte[1]
				{
					(byte)aztecSymbol.payload
				}, Encoding)
			};
		}
		if (bits != null)
		{
			return AztecDecoder.DecodeBits(bits, Encoding);
		}
		return null;
	}
}
