/*
 * Finds lines of text in a binary image by grouping detected blobs and, optionally, recognizing
 * their text. BuildShapes builds a fresh blob detector and fresh recognizers from the tunable
 * fields, then detects blobs. It then takes one of two paths: it clusters blob centers into rows
 * in a Hough accumulator and splits each row into lines (DetectRows, SplitRowIntoLines, AddLine),
 * or it reports each size-filtered blob on its own (DetectSingleBlocks). Both paths append to the
 * shared results list; AddLine also marks the blobs it uses and sets the row angle that later rows
 * must match. Confidence of each result is then lowered by its share of separator characters.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Every call to BuildShapes rebuilds the detector and recognizers and reads the tunable settings
/// at that moment, so a setting changed between calls applies from the next call.
/// </summary>
internal class TextLineDetector : ShapeProvider
{
	#region Fields

	// utils
	BitmapAnalyzer imageOperationsEx;

	// data objects
	BlobDetector contoursFinderComplex;
	LabelTextProvider googleNetDoubleRowLetterStrRecognizer;
	LabelLayout googleNetDoubleRowSequenceRecognizer;
	/// <summary>
	/// Collects every DecodeResult of one BuildShapes call; it is recreated at the start of each
	/// call and filled by AddLine or DetectSingleBlocks.
	/// </summary>
	ArrayList results;

	int imageWidth;
	int imageHeight;

	bool m_forceDetectionOnBinarized;
	/// <summary>
	/// Accumulator image from the last DetectRows run; it stays null until DetectRows has run, and
	/// single-block runs leave it unchanged.
	/// </summary>
	Bitmap detectedBitmap;
	/// <summary>
	/// Row angle that later rows must stay within 3 of; -1 turns the check off, and the first
	/// recognized line overwrites it.
	/// </summary>
	int lastMatchedCode;

	#endregion

	public TextLineDetector()
	{
		// Mode is passed on to each BitGrid built from a rendered line image in AddLine.
		Mode = SubToken.Standard;
	}

	public override Token GetIterator()
	{
		return Token.RecognizerBestLines;
	}

	protected override DecodeResult[] BuildShapes()
	{
		imageWidth = BitMatrix.Width;
		imageHeight = BitMatrix.Height;

		imageOperationsEx = new BitmapAnalyzer(BitMatrix);

		// init blob detector
		contoursFinderComplex = new BlobDetector(spacing, minHeight, maxHeight, 450, 0.33333334f, 0f, false);

		// init recognizers
		googleNetDoubleRowLetterStrRecognizer = new LabelTextProvider();
		googleNetDoubleRowSequenceRecognizer = new LabelLayout(contoursFinderComplex, googleNetDoubleRowLetterStrRecognizer, minItemCount, modelName, separators);

		// init result container
		results = new ArrayList();

		ArrayList blobs = contoursFinderComplex.DetectBlobs(BitMatrix);

		if (IsCancelled())
			throw new CancelledException2();

		DecodeResult[] result = m_combineCharsAtWordLevel ? DetectRows(blobs) : DetectSingleBlocks(blobs);

		// weight results by the share of non-separator characters
		foreach (DecodeResult r in result)
		{
			// Splitting on the separators yields one more piece than there are separators. For "AB
			// CD" with a space separator, 2 pieces give a count of 1, so confidence becomes 4/5 =
			// 0.8; text with no separators keeps its confidence.
			int spaceCharsCount = r.Text.Split(Separators.ToCharArray()).Length - 1;
			if (spaceCharsCount <= 0)
				continue;

			r.Confidence = (1f * (r.Text.Length - spaceCharsCount)) / r.Text.Length;
		}

		return result;
	}

	private DecodeResult[] DetectRows(ArrayList blobs)
	{
		HoughAccumulator accumulator = new HoughAccumulator(imageWidth, imageHeight, 100, imageHeight / 4);

		// Each blob votes once at its center and is stored in the cell, so each row can hand back
		// its own blobs.
		foreach (BlobRegion block in blobs)
			accumulator.Add(block.Center, 1, block);

		detectedBitmap = accumulator.RenderBitmap();

		AccumulatorCell[] rows = accumulator.GetSortedCells();
		// On the bitmap path, rows start out limited to angles near 50; otherwise any angle is
		// accepted until a line is recognized.
		lastMatchedCode = m_forceDetectionOnBinarized ? 50 : -1;

		foreach (AccumulatorCell row in rows)
		{
			// A row needs more than minItemCount blobs; with the default of 15, that means at
			// least 16.
			if (row.Items.Count <= minItemCount)
			{
				continue;
			}

			if (lastMatchedCode != -1 && !VectorMath.IsWithinInt(row.Angle, lastMatchedCode, 3))
				continue;

			// A marked blob already belongs to an emitted line, so a row that shares it is skipped
			// and the same text is not reported twice.
			bool rowContainsAttatchedBlocks = false;
			foreach (BlobRegion block in row.Items)
			{
				if (block.Marked)
				{
					rowContainsAttatchedBlocks = true;
					break;
				}
			}

			if (!rowContainsAttatchedBlocks)
			{
				BlobRegion[] blocks = new BlobRegion[row.Items.Count];
				int i = 0;
				foreach (BlobRegion child in row.Items)
				{
					// Score is set from the accumulator for this row's angle before sorting;
					// SplitRowIntoLines treats the difference between consecutive Scores as the
					// gap between blocks.
					child.Score = accumulator.CrossWithAngle(row, child.Center);
					blocks[i++] = child;
				}
				Array.Sort(blocks);
				SplitRowIntoLines(blocks, row.Angle);

				// Stops scanning rows once MaxResults lines exist; a value of zero or less means
				// no limit.
				if (MaxResults > 0 && results.Count >= MaxResults)
					break;
			}

			if (IsCancelled())
				throw new CancelledException2();
		}

		return (DecodeResult[])results.ToArray(typeof(DecodeResult));
	}

	private void SplitRowIntoLines(BlobRegion[] rowBlocks, int rowCode)
	{
		// Holds the sum of the gaps judged uniform; divided by uniformHeightCounter, it gives
		// their average gap.
		float rowICAvgStdHeight = 0;
		int startIdx = 0;
		int endIdx = 0;
		int symbolsCount = 1;
		int uniformHeightCounter = 0;
		BlobRegion prevBlock = rowBlocks[0];
		int symbolHeightSum = rowBlocks[0].Height;

		// A block much shorter than the running average matches neither branch below, so it is
		// skipped and prevBlock stays on the last accepted block.
		for (int j = 1; j < rowBlocks.Length; ++j)
		{
			if (MaxResults > 0 && results.Count >= MaxResults)
				break;

			BlobRegion nextBlock = rowBlocks[j];

			float symbolHeight = (1f * symbolHeightSum) / symbolsCount;
			if (VectorMath.IsWithin(symbolHeight / nextBlock.Height, 1f, sizeTolerance) || VectorMath.IsWithin(nextBlock.Height / symbolHeight, 1f, sizeTolerance))
			{
				// height of the next letter is close to the average height of the line
				float charsOffset = prevBlock.Score - nextBlock.Score;
				// With no uniform gap yet, the threshold is 15 times the gap itself, so a positive
				// gap always extends the line while a zero or negative gap ends it.
				float charsOffsetStdVal = uniformHeightCounter > 0 ? rowICAvgStdHeight / uniformHeightCounter : charsOffset;
				// Example: with an average gap of 4, any gap below 60 extends the line, and a
				// larger gap closes it and starts a new one at j.
				if (charsOffset < 15f * charsOffsetStdVal)
				{
					endIdx = j;
					symbolHeightSum += nextBlock.Height;
					++symbolsCount;

					// check if offsets between chars are uniform too
					if (VectorMath.IsWithin(charsOffset / charsOffsetStdVal, 1f, gapTolerance) || VectorMath.IsWithin(charsOffsetStdVal / charsOffset, 1f, gapTolerance))
					{
						uniformHeightCounter++;
						rowICAvgStdHeight += charsOffset;
					}
				}
				else
				{
					AddLine(rowBlocks, startIdx, endIdx, charsOffsetStdVal, rowCode);
					startIdx = endIdx = j;
					symbolsCount = 1;
					symbolHeightSum = rowBlocks[j].Height;
					uniformHeightCounter = 0;
					rowICAvgStdHeight = 0;
				}
				prevBlock = nextBlock;
			}
			else if (nextBlock.Height > symbolHeight)
			{
				AddLine(rowBlocks, startIdx, endIdx, rowICAvgStdHeight / uniformHeightCounter, rowCode);
				startIdx = endIdx = j;
				symbolsCount = 1;
				symbolHeightSum = rowBlocks[j].Height;
				uniformHeightCounter = 0;
				rowICAvgStdHeight = 0;
				prevBlock = nextBlock;
			}
		}

		// Emits the line that is still open when the blocks run out.
		AddLine(rowBlocks, startIdx, endIdx, rowICAvgStdHeight / uniformHeightCounter, rowCode);
	}

	private void AddLine(BlobRegion[] rowBlocks, int lineStartIdx, int lineEndIdx, float avgICStdHeight, int rowCode)
	{
		// The index span is the block count minus one, so with minItemCount at 15 a line needs at
		// least 17 blocks.
		if (lineEndIdx - lineStartIdx <= minItemCount)
			return;

		BlobRegion firstBlock = rowBlocks[lineStartIdx];
		BlobRegion lastBlock = rowBlocks[lineEndIdx];

		string lineRecognizedStr;
		Point[] lineRecognizedBorder;
		if (m_forceDetectionOnBinarized)
		{
			BlobRegion[] line = new BlobRegion[lineEndIdx - lineStartIdx + 1];
			for (int j = lineStartIdx, k = 0; j <= lineEndIdx; ++j, ++k)
				line[k] = rowBlocks[j];

			lineRecognizedStr = m_recognizeText ? googleNetDoubleRowSequenceRecognizer.LayoutLabels(BitMatrix, line, avgICStdHeight) : "";

			// Closed polygon that runs down the first block's left edge, across to the last
			// block's right edge, and back to the starting point.
			lineRecognizedBorder = new Point[] 
			{
				firstBlock.TopLeft,
				firstBlock.BottomLeft,
				lastBlock.BottomRight,
				lastBlock.TopRight,
				firstBlock.TopLeft
			};
		}
		else
		{
			// Oriented box from the first block center to the last one, with avgICStdHeight as its
			// across-size argument.
			ProjectionBox summedSequence = new ProjectionBox((GridPoint)firstBlock.Center, ((GridPoint)lastBlock.Center) - (GridPoint)firstBlock.Center, avgICStdHeight);

			int textWidth = 0;
			float letterSpaceSum = 0;
			int symbolsCounterUniformSpace = 0;
			for (int j = lineStartIdx; j <= lineEndIdx; j++)
			{
				BlobRegion letter = rowBlocks[j];

				float leftmost = float.MinValue;
				float rightmost = float.MaxValue;
				summedSequence.Project((GridPoint)letter.TopLeft, ref leftmost, ref rightmost);
				summedSequence.Project((GridPoint)letter.BottomLeft, ref leftmost, ref rightmost);
				summedSequence.Project((GridPoint)letter.TopRight, ref leftmost, ref rightmost);
				summedSequence.Project((GridPoint)letter.BottomRight, ref leftmost, ref rightmost);

				float letterSpaceOffset = leftmost - rightmost;
				if (symbolsCounterUniformSpace == 0)
				{
					letterSpaceSum = letterSpaceOffset;
					symbolsCounterUniformSpace = 1;
				}
				else
				{
					// Keeps a running average of the letter extents: a value within 25% of the
					// average joins it, a larger one restarts it, and a smaller one is ignored.
					float letterSpaceSumStdVal = letterSpaceSum / symbolsCounterUniformSpace;
					if (VectorMath.IsWithin(letterSpaceSumStdVal, letterSpaceOffset, letterSpaceSumStdVal * 0.25f))
					{
						letterSpaceSum += letterSpaceOffset;
						symbolsCounterUniformSpace++;
					}
					else if (letterSpaceOffset > letterSpaceSumStdVal)
					{
						letterSpaceSum = letterSpaceOffset;
						symbolsCounterUniformSpace = 1;
					}
				}

				textWidth += letter.PointCount;
			}

			float letterSpaceAvg = (letterSpaceSum / symbolsCounterUniformSpace);
			// Rejects the line, adding no result, when the box's across span differs from that
			// average by more than half of it.
			if (!VectorMath.IsWithin(summedSequence.GetAcrossSpan(), letterSpaceAvg, letterSpaceAvg * 0.5f))
				return;

			lineRecognizedBorder = summedSequence.GetCornerPoints();

			if (m_recognizeText)
			{
				Rectangle area = summedSequence.GetBoundingRect();
				// The rendered image is at least 8 pixels tall.
				if (area.Height < 8)
					area.Height = 8;
				using (Bitmap summedBitmap = new Bitmap(area.Width, area.Height, PixelFormat.Format24bppRgb))
				{
					BitmapData resObjBMPData = summedBitmap.LockBits(new Rectangle(0, 0, area.Width, area.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
					int resBMPStride = resObjBMPData.Stride;

					// draw line image..
					// create byte[] buffer
					byte[] bluGreRed = new byte[resBMPStride];
					IntPtr resObjBMPScan0 = resObjBMPData.Scan0; // pointer to the data of the new image
																 // for each image line:
					for (int fl = 0; fl < area.Height; ++fl, resObjBMPScan0 = new IntPtr(resObjBMPScan0.ToInt64() + resBMPStride))
					{
						// for each pixel in the line
						for (int j = 0, h = 0; j < area.Width; j++)
						{
							int pixelValue;
							FloatPoint summedSequencePixel = summedSequence.GetCorner(j, fl);
							if (imageOperationsEx.Overlaps((GridPoint)summedSequencePixel))
								pixelValue = 0;
							else
								pixelValue = 255;

							if (pixelValue > 255)
								pixelValue = 255;
							// Indices are taken left to right, so h, h+1 and h+2 receive the same
							// gray value as the blue, green and red bytes.
							bluGreRed[h++] = bluGreRed[h++] = bluGreRed[h++] = (byte)pixelValue;
						}
						System.Runtime.InteropServices.Marshal.Copy(bluGreRed, 0, resObjBMPScan0, resBMPStride);
					}
					summedBitmap.UnlockBits(resObjBMPData);

					using (BitGrid s = new BitGrid(summedBitmap, 1, Mode, BitMatrix.Level))
					{
						lineRecognizedStr = googleNetDoubleRowSequenceRecognizer.SortAndLayout(s, avgICStdHeight);
					}
				}
			}
			else
				lineRecognizedStr = "";
		}

		// A null string means the recognizer rejected the line, so no result is added.
		if (lineRecognizedStr != null)
		{
			if (m_recognizeText)
			{
				// The first recognized line fixes the angle that DetectRows then requires of later
				// rows, and its blocks are marked so rows that share them are skipped.
				if (results.Count == 0)
					lastMatchedCode = rowCode;

				for (int j = lineStartIdx; j <= lineEndIdx; ++j)
					rowBlocks[j].Marked = true;
			}

			DecodeResult dr = new DecodeResult();
			dr.Kind = Token.RecognizerBestLines;
			dr.Text = lineRecognizedStr;
			dr.Points = lineRecognizedBorder;
			dr.Color = Color.Blue;
			// Width runs from point 0 to point 3 and height from point 0 to point 1; on the bitmap
			// path, that spans the first block's left edge to the last block's right edge, with
			// the first block's height.
			dr.Bounds = new Rectangle(lineRecognizedBorder[0].X, lineRecognizedBorder[0].Y, lineRecognizedBorder[3].X - lineRecognizedBorder[0].X, lineRecognizedBorder[1].Y - lineRecognizedBorder[0].Y);
			results.Add(dr);
		}
	}

	private DecodeResult[] DetectSingleBlocks(ArrayList blobs)
	{
		// find letters
		foreach (BlobRegion block in blobs)
		{
			if (block == null)
				continue;

			// Keeps blobs with either side above minHeight and both sides below maxHeight; with
			// the defaults of 5 and 100, a 4x6 blob passes, while 4x5 and 120x10 do not.
			if (block.Width > minHeight || block.Height > minHeight)
			{
				if (block.Width < maxHeight && block.Height < maxHeight)
				{
					// try to recognize
					string blockRecognized = "";
					Rectangle realBlockArea = block.GetBounds();
					// The recognizer may adjust realBlockArea, which is written back to the block
					// when recognition succeeds; with recognition off, the empty text is non-null,
					// so the block is still reported in blue.
					if (m_recognizeText)
						blockRecognized = googleNetDoubleRowLetterStrRecognizer.ReadPageText(BitMatrix, ref realBlockArea);
					DecodeResult dr = new DecodeResult();
					dr.Kind = Token.RecognizerBestLines;
					if (blockRecognized != null)
					{
						block.SetBounds(realBlockArea);
						dr.Color = Color.Blue;
					}
					else
					{
						blockRecognized = "?";
						dr.Color = Color.Orange;
					}
					dr.Text = blockRecognized;
					dr.Points = block.GetOutline();
					Point[] chborders = block.GetOutline();
					dr.Bounds = new Rectangle(chborders[0].X, chborders[0].Y, chborders[3].X - chborders[0].X, chborders[1].Y - chborders[0].Y);
					results.Add(dr);
				}
			}
		}

		// fill detected result
		return (DecodeResult[])results.ToArray(typeof(DecodeResult));
	}

	#region custom fields for tunability
	public int MinHeight
	{
		get { return minHeight; }
		set { minHeight = value; }
	}
	public int MaxHeight
	{
		get { return maxHeight; }
		set { maxHeight = value; }
	}
	public int Spacing
	{
		get { return spacing; }
		set { spacing = value; }
	}
	public int MinItemCount
	{
		get { return minItemCount; }
		set { minItemCount = value; }
	}
	/// <summary>
	/// When this is off, texts are empty and no blocks are marked, so rows in DetectRows are never
	/// skipped for sharing blobs and lastMatchedCode is never taken from a result.
	/// </summary>
	public bool ExtractText
	{
		get { return m_recognizeText; }
		set { m_recognizeText = value; }
	}
	public bool UseClusters
	{
		get { return m_combineCharsAtWordLevel; }
		set { m_combineCharsAtWordLevel = value; }
	}
	public bool UseBitmapPath
	{
		get { return m_forceDetectionOnBinarized; }
		set { m_forceDetectionOnBinarized = value; }
	}
	public string ModelName
	{
		get { return modelName; }
		set { modelName = value; }
	}
	/// <summary>
	/// Used both by the sequence recognizer and by the confidence weighting in BuildShapes.
	/// </summary>
	public string Separators
	{
		get { return separators; }
		set { separators = value; }
	}
	#endregion

	#region internal utils/variables
	/// <summary>
	/// Relative tolerances that SplitRowIntoLines applies to height ratios and gap ratios.
	/// </summary>
	protected float sizeTolerance = 0.3f;
	protected float gapTolerance = 0.3f;


	private int minHeight = 5;
	private int maxHeight = 100;
	private int spacing = 1;
	private int minItemCount = 15;
	private bool m_recognizeText = true;
	private bool m_combineCharsAtWordLevel = true;

	private string modelName = "";
	private string separators = "";
	#endregion

	/// <summary>
	/// Returns the accumulator image from the last DetectRows run, or null if DetectRows has never
	/// run.
	/// </summary>
	public Bitmap GetBitmap()
	{
		return detectedBitmap;
	}
}
