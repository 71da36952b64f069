/*
 * Finds QR-code regions in the bit matrix and turns each into a DecodeResult with text, outline,
 * bounds and confidence. BuildShapes records the matrix size, then BuildResults fills the shared
 * quads list through Scan, which runs CurveRouter instances over ranges of rows. When splitting is
 * enabled and the first scan's routers report failure, the rows and matrix are flipped and scanned
 * again, and the new quads are mapped back. Quads whose centre lies in an earlier quad are
 * dropped. The rest are sorted by position and, when merging is enabled, complete sets of numbered
 * cells are joined.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

class ShapeBuilder : ShapeProvider
{
	private int width;
	private int height;
	private bool mergeEnabled;
	private BitmapAnalyzer analyzer;
	/// <summary>
	/// Shared by every router in Scan and read afterwards in list order, so list order decides
	/// which overlapping quad survives.
	/// </summary>
	private LinkedList<Quad> quads;
	private bool splitEnabled = true;
	/// <summary>
	/// Row sampling step: Scan visits row indexes 0, stepSize, 2*stepSize and so on.
	/// </summary>
	protected int stepSize = 1;
	public override Token GetIterator()
	{
		return Token.QRCode;
	}
	protected override DecodeResult[] BuildShapes()
	{
		width = BitMatrix.Width;
		height = BitMatrix.Height;
		return BuildResults();
	}
	public bool MergeEnabled
	{
		get { return mergeEnabled; }
		set { mergeEnabled = value; }
	}
	public bool SplitEnabled
	{
		get
		{
			return splitEnabled;
		}
		set
		{
			splitEnabled = value;
		}
	}
	private DecodeResult[] BuildResults()
	{
		analyzer = new BitmapAnalyzer(BitMatrix);
		quads = new LinkedList<Quad>();
		BitRow[] rows = new BitRow[height];
		for (int rowIndex = 0; rowIndex < height; rowIndex += stepSize)
		{
			 rows[rowIndex] = (BitMatrix.GetColumn(rowIndex));
		}
		bool found = false;
		Scan(rows, out found);
		if (SplitEnabled & found)
		{
			for (int index = 0; index < rows.Length; index++)
			{
				rows[index] = rows[index].Reverse();
			}
			BitMatrix.FlipHorizontal();
			// Marks the quads from the first pass so the loop after the second scan can tell them
			// apart. Unmarked quads come from the flipped scan and get their X mirrored back.
			// Marked ones are only reset.
			foreach (Quad quad in quads)
			{
				quad.Marked = true;
			}
			Scan(rows, out found);
			foreach (Quad quad in quads)
			{
				if (!quad.Marked)
				{
					quad.TopLeft = Mirror(quad.TopLeft, analyzer.Width);
					quad.TopRight = Mirror(quad.TopRight, analyzer.Width);
					quad.BottomLeft = Mirror(quad.BottomLeft, analyzer.Width);
					quad.BottomRight = Mirror(quad.BottomRight, analyzer.Width);
				}
				else
				{
					quad.Marked = false;
				}
			}
		}
		var  results = new List<DecodeResult>();
		DecodeResult result;
		foreach (Quad quad in quads)
		{
			if (!IsInsideOther(quad))
			{
				result = new DecodeResult();
				result.Kind = Token.QRCode;
				var text  = new StringBuilder();
				if (quad.Values != null)
				{
					foreach (DataValue value in quad.Values)
					{
						var  valueText = value.ToString();
						text.Append(valueText);
						// Values starting with "<T>R=" carry a cell index and cell count, parsed
						// from between the markers. The merge step below uses them to group cells.
						if (valueText.StartsWith("<T>R="))
						{
							var  countStart = valueText.IndexOf("</T>C=");
							var  cellStart = valueText.IndexOf(";<C>");
							result.CellIndex = Convert.ToInt32(valueText.Substring(6, countStart - 6));
							result.CellCount = Convert.ToInt32(valueText.Substring(countStart + 4, cellStart - (countStart + 4)));
						}
					}
				}
				result.Text = text.ToString();
				result.Color = Color.Blue;
				result.Points = new Point[5]
				{
					(Point)quad.TopLeft,
					(Point)quad.TopRight,
					(Point)quad.BottomRight,
					(Point)quad.BottomLeft,
					(Point)quad.TopLeft
				};
				// GraphicsPath point types: 0 starts a figure and 1 draws a line, so the five
				// points make one closed outline.
				var  pointTypes = new byte[5];
				pointTypes[0] = 0x0;
				pointTypes[1] = 0x1;
				pointTypes[2] = 0x1;
				pointTypes[3] = 0x1;
				pointTypes[4] = 0x1;
				var  path = new GraphicsPath(result.Points, pointTypes);
				result.Bounds = Rectangle.Round(path.GetBounds());
				result.Confidence = quad.Score;
				results.Add(result);
			}
		}
		// Orders results top to bottom, then left to right, using each result's first point. For
		// example, (50,10) sorts before (5,20), and (5,10) sorts before (50,10).
		results.Sort(
			new Comparison<DecodeResult>(
				delegate(DecodeResult first, DecodeResult second)
				{
					Point firstPoint = first.Points[0];
					Point secondPoint = second.Points[0];
					var  firstY = firstPoint.Y;
					var  secondY = secondPoint.Y;
					int order;
					var  key = firstY;
					order = key.CompareTo(secondY);
					if (order == 0)
					{
						key = firstPoint.X;
						order = key.CompareTo(secondPoint.X);
					}
					return order;
				}
			));
		// Results with CellCount -1 pass through unchanged, and out-of-range indexes are dropped.
		// A count larger than the number of results cannot form a full set, so that cell stays
		// alone. The others are slotted by index into an array keyed by count, so a repeated index
		// overwrites the earlier cell.
		if (mergeEnabled)
		{
			var  merged = new List<DecodeResult>();
			var  groups = new SortedDictionary<int, DecodeResult[]>();
			foreach (DecodeResult cell in results)
			{
				if (cell.CellCount != -1)
				{
					if (cell.CellIndex >= 1 && cell.CellIndex <= cell.CellCount)
					{
						if (cell.CellCount > results.Count)
						{
							merged.Add(cell);
						}
						else
						{
							if (!groups.ContainsKey(cell.CellCount))
							{
								groups.Add(cell.CellCount, new DecodeResult[cell.CellCount]);
							}
							groups[cell.CellCount][cell.CellIndex - 1] = cell;
						}
					}
				}
				else
				{
					merged.Add(cell);
				}
			}
			foreach (DecodeResult[] group in groups.Values)
			{
				bool complete = true;
				foreach (DecodeResult part in group)
				{
					if (part == null)
					{
						complete = false;
					}
				}
				// A full set becomes one result. The text is the parts joined after their cell
				// markers, the box is the union of their outlines, and the confidence is the
				// product of their confidences, for example 0.9 × 0.8 = 0.72.
				if (complete)
				{
					var  row = new DecodeResult();
					var  left = int.MaxValue;
					var  top = int.MaxValue;
					var  right = int.MinValue;
					var  bottom = int.MinValue;
					row.Text = "";
					row.Confidence = 1.0f;
					foreach (DecodeResult part in group)
					{
						var  cellStart = part.Text.IndexOf(";<C>");
						row.Text += part.Text.Substring(cellStart + 9);
						ExtendBounds(part.Points, ref left, ref top, ref right, ref bottom);
						row.Confidence *= part.Confidence;
					}
					row.Points = new Point[5]
					{
						new Point(left, top),
						new Point(right, top),
						new Point(right, bottom),
						new Point(left, bottom),
						new Point(left, top)
					};
					row.Color = Color.Blue;
					merged.Add(row);
				}
				else
				{
					// An incomplete set keeps its present parts as separate results.
					foreach (DecodeResult part in group)
					{
						if (part != null)
						{
							merged.Add(part);
						}
					}
				}
			}
			results = merged;
		}
		return results.ToArray();
	}
	private void Scan(BitRow[] rows, out bool found)
	{
		// Ranges of 30 row steps are run in parallel. Without a threshold, the whole height runs
		// as a single range on one thread.
		var  chunkSize = 30;
		int rangeCount;
		int parallelism;
		rangeCount = height / stepSize;
		parallelism = -1;
		if (!BitMatrix.HasThreshold)
		{
			chunkSize = int.MaxValue;
			parallelism = 1;
		}
		var  anyFailed = false;
		ParallelRunner.ForRanges(0, rangeCount, parallelism, chunkSize,
			delegate(ParallelRunner.IndexRange range)
			{
				// Each range gets its own router, while all routers share the quads list. An
				// encoding is passed only when it differs from Latin-1.
				var  router = new CurveRouter(analyzer, BitMatrix, quads, Latin1Encoding == TextEncoding ? null : TextEncoding);
				// Each range starts up to 5 steps earlier, so shapes crossing a range boundary are
				// still seen.
				for (var  index = Math.Max(0, range.Start - 5); index < range.End; index++)
				{
					if (MaxResults <= 0 || quads.Count < MaxResults)
					{
						var  rowIndex = index * stepSize;
						router.RegisterSegments(rowIndex, rows[rowIndex]);
					}
					if (IsCancelled())
					{
						break;
					}
				}
				if (router.Failed )
				{
					anyFailed = true;
				}
			}
		);
		if (IsCancelled())
		{
			throw new CancelledException2();
		}
		found = anyFailed;
	}
	private FloatPoint Mirror(FloatPoint point, int extent)
	{
		// Mirrors X across the width, so with a width of 100, X = 10 becomes 89.
		point.X = extent - point.X - 1.0f;
		return point;
	}
	private void ExtendBounds(Point[] points, ref int left, ref int top, ref int right, ref int bottom)
	{
		// The caller starts with MaxValue/MinValue, so the first point sets all four edges.
		foreach (Point point in points)
		{
			if (left > point.X)
			{
				left = point.X;
			}
			if (top > point.Y)
			{
				top = point.Y;
			}
			if (right < point.X)
			{
				right = point.X;
			}
			if (bottom < point.Y)
			{
				bottom = point.Y;
			}
		}
	}
	private bool IsInsideOther(Quad quad)
	{
		// Only quads before this one are checked. If an earlier quad contains this quad's centre
		// (the midpoint of TopLeft and BottomRight), the later quad is treated as a duplicate.
		for (var  node = quads.First; node != null; node = node.Next)
		{
			if (node.Value == quad)
			{
				break;
			}
			var  stuffedOnLine = false;
			if ((stuffedOnLine = node.Value.Contains((GridPoint)((quad.TopLeft + quad.BottomRight) / 2f))))
			{
				return true;
			}
		}
		return false;
	}
}
