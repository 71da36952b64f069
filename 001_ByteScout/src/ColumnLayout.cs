/*
 * Finds text columns on a page of positioned text blocks, using an occupancy grid and two interval
 * trees for neighbour queries. The constructor normalizes the blocks, takes their tallest height
 * as the unit for every tolerance, and builds the grid over their union bounds. BuildColumns is
 * the entry point: it cuts the area into row bands, splits those into column bands, and cuts each
 * band into lines. Adjacent lines are then grouped into columns, similar neighbouring columns are
 * optionally merged, and each column gets its separator positions in Gaps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

internal class ColumnLayout
{
	public ColumnLayout(List<TextBlock2> blocks)
	{
		this.items = blocks;
		foreach (TextBlock2 block in blocks)
		{
			block.Normalize();
		}
		this.maxHeight = GeometryHelpers.GetMaxHeight(blocks);
		this.bounds = GeometryHelpers.GetUnionBounds(blocks);
		// The grid cell is one thirteenth of the tallest block, so a max height of 26 gives cells
		// 2 units wide and high.
		float cellSize = this.maxHeight / 13f;
		this.bands = new OccupancyGrid(blocks, this.bounds, cellSize);
	}

	public int MaxGapLines
	{
		get
		{
			return this.maxGapLines;
		}
		set
		{
			this.maxGapLines = value;
		}
	}

	public float RowGapRatio
	{
		get
		{
			return this.rowGapRatio;
		}
		set
		{
			this.rowGapRatio = value;
		}
	}

	public float ColumnGapRatio
	{
		get
		{
			return this.columnGapRatio;
		}
		set
		{
			this.columnGapRatio = value;
		}
	}

	public void BuildColumns()
	{
		// The trees are built only here, so FindNeighbor, ItemsIntersecting and everything that
		// calls them need BuildColumns to have started first.
		this.columnTree = new ColumnIntervalTree(this.items);
		this.rowTree = new RowIntervalTree(this.items);
		RectangleF area = this.bounds;
		this.SplitRows(area);
		foreach (RectangleF rowBand in this.rowBands)
		{
			this.AddLineFragments(rowBand);
		}
		this.columns.Sort(new Comparison<BlockGroup>(ColumnLayout.CompareColumns));
		if (this.MergeAdjacentColumns)
		{
			this.MergeColumns();
		}
		foreach (BlockGroup column in this.columns)
		{
			// Gaps holds the left edge, the midpoint between each pair of consecutive ranges, and
			// the right edge. Ranges [10,50] and [70,120] in bounds 10 to 120 give 10, 60, 120.
			column.Gaps.Add(column.Bounds.Left);
			for (int i = 1; i < column.Ranges.Count; i++)
			{
				column.Gaps.Add((column.Ranges[i - 1].Max + column.Ranges[i].Min) / 2f);
			}
			column.Gaps.Add(column.Bounds.Right);
		}
	}

	protected TextBlock2 FindNeighborAt(Side side, RectangleF area)
	{
		return this.FindNeighbor(side, new TextBlock2
		{
			Bounds = area
		});
	}

	/// <summary>
	/// Vertical sides search candidates from columnTree and horizontal sides search rowTree. Each
	/// keeps only blocks strictly past the anchor's edge and returns the nearest by Y or X, or null
	/// when there is none.
	/// </summary>
	protected TextBlock2 FindNeighbor(Side side, TextBlock2 anchor)
	{
		switch (side)
		{
		case Side.Top:
			return Enumerable.FirstOrDefault(Enumerable.OrderByDescending(Enumerable.Where(this.columnTree.Query(anchor), (TextBlock2 block) => block.Bounds.Y < anchor.Bounds.Top), (TextBlock2 block) => block.Bounds.Y));
		case Side.Bottom:
			return Enumerable.FirstOrDefault(Enumerable.OrderBy(Enumerable.Where(this.columnTree.Query(anchor), (TextBlock2 block) => block.Bounds.Y > anchor.Bounds.Bottom), (TextBlock2 block) => block.Bounds.Y));
		case Side.Left:
			return Enumerable.FirstOrDefault(Enumerable.OrderByDescending(Enumerable.Where(this.rowTree.Query(anchor), (TextBlock2 block) => block.Bounds.X < anchor.Bounds.Left), (TextBlock2 block) => block.Bounds.X));
		case Side.Right:
			return Enumerable.FirstOrDefault(Enumerable.OrderBy(Enumerable.Where(this.rowTree.Query(anchor), (TextBlock2 block) => block.Bounds.X > anchor.Bounds.Right), (TextBlock2 block) => block.Bounds.X));
		}
		return null;
	}

	protected IEnumerable<TextBlock2> ItemsIntersecting(RectangleF area)
	{
		return Enumerable.Where(this.rowTree.Query(new TextBlock2
		{
			Bounds = area
		}), (TextBlock2 block) => block.Bounds.IntersectsWith(area));
	}

	/// <summary>
	/// Turns grid counts into coordinate spans, one for each run of non-empty cells, with an
	/// exclusive end at the first empty cell. Counts [0,2,3,0,1] give cell runs 1 to 3 and 4 to 5,
	/// mapped through ToY or ToX and shifted by offset.
	/// </summary>
	protected IEnumerable<Span> EnumerateSpans(float offset, int[] counts, bool vertical)
	{
		int state = -1;
		int start = -1;
		for (int i = 0; i < counts.Length; i++)
		{
			if (state == -1 && counts[i] > 0)
			{
				start = i;
				state = 1;
			}
			else if (state == 1 && counts[i] == 0)
			{
				float min = (vertical ? this.bands.ToY(start) : this.bands.ToX(start)) + offset;
				float max = (vertical ? this.bands.ToY(i) : this.bands.ToX(i)) + offset;
				yield return new Span
				{
					Min = min,
					Max = max
				};
				state = -1;
			}
		}
		// A run that reaches the last cell is closed at counts.Length.
		if (state == 1)
		{
			float min2 = (vertical ? this.bands.ToY(start) : this.bands.ToX(start)) + offset;
			float max2 = (vertical ? this.bands.ToY(counts.Length) : this.bands.ToX(counts.Length)) + offset;
			yield return new Span
			{
				Min = min2,
				Max = max2
			};
		}
		yield break;
	}

	private void MergeColumns()
	{
		// Walks backward over the sorted list so that RemoveAt(i) shifts no column still to be
		// visited. A merged column can then merge again with the one above it.
		for (int i = this.columns.Count - 1; i > 0; i--)
		{
			BlockGroup firstPar = this.columns[i - 1];
			BlockGroup secondPar = this.columns[i];
			if (secondPar.Ranges.Count >= 3)
			{
				if (Math.Abs(firstPar.Ranges.Count - secondPar.Ranges.Count) <= 3 && Math.Abs(firstPar.Bounds.Right - secondPar.Bounds.Right) <= 10f)
				{
					int matches = 0;
					// Every gap midpoint of one column is compared with every gap midpoint of the
					// other, so one gap can match several.
					for (int j = 1; j < firstPar.Ranges.Count; j++)
					{
						List<Span> firstRanges = firstPar.Ranges;
						for (int k = 1; k < secondPar.Ranges.Count; k++)
						{
							List<Span> secondRanges = secondPar.Ranges;
							if (Math.Abs((firstRanges[j - 1].Max + firstRanges[j].Min) / 2f - (secondRanges[k - 1].Max + secondRanges[k].Min) / 2f) <= 10f)
							{
								matches++;
							}
						}
					}
					// Left edges more than 20 apart with a vertical gap of at most one max height:
					// the upper column takes the lower one's ranges and horizontal extent, and all
					// its gaps count as matching.
					if (Math.Abs(firstPar.Bounds.Left - secondPar.Bounds.Left) > 20f && secondPar.Bounds.Top - firstPar.Bounds.Bottom <= this.maxHeight)
					{
						firstPar.Ranges.Clear();
						firstPar.Ranges = new List<Span>(secondPar.Ranges);
						firstPar.Bounds.X = secondPar.Bounds.Left;
						firstPar.Bounds.Width = secondPar.Bounds.Width;
						matches = firstPar.Ranges.Count - 1;
					}
					BlockGroup wider;
					BlockGroup narrower;
					// Equal range counts make secondPar the wider one.
					if (firstPar.Ranges.Count > secondPar.Ranges.Count)
					{
						wider = firstPar;
						narrower = secondPar;
					}
					else
					{
						wider = secondPar;
						narrower = firstPar;
					}
					// Merging needs more than two matched gaps, plus either half the narrower
					// column's range count or a vertical gap of at most one max height.
					if ((matches > 2 && matches >= narrower.Ranges.Count / 2) || (secondPar.Bounds.Top - firstPar.Bounds.Bottom <= this.maxHeight && matches > 2))
					{
						narrower.Ranges.Clear();
						narrower.Ranges = new List<Span>(wider.Ranges);
						firstPar.Lines.AddRange(secondPar.Lines);
						firstPar.Bounds.X = secondPar.Bounds.Left;
						firstPar.Bounds.Width = secondPar.Bounds.Width;
						firstPar.Bounds.Height = secondPar.Bounds.Bottom - firstPar.Bounds.Top;
						this.columns.RemoveAt(i);
					}
				}
			}
		}
	}

	public void SplitRows(RectangleF area)
	{
		List<RectangleF> list = new List<RectangleF>();
		bool split = false;
		foreach (RectangleF rowBand in this.GetRowBands(area))
		{
			IEnumerable<RectangleF> columnBands = this.GetColumnBands(rowBand);
			if (Enumerable.Count(columnBands) > 1)
			{
				split = true;
			}
			foreach (RectangleF item in columnBands)
			{
				list.Add(item);
			}
		}
		// When no row band splits into more than one column band, the whole area stays a single
		// band. This also covers an area whose row bands come out empty.
		if (!split)
		{
			list.Clear();
			list.Add(area);
		}
		this.rowBands.AddRange(list);
	}

	private IEnumerable<RectangleF> GetRowBands(RectangleF area)
	{
		// With max height 10 and ratio 1.7 the limit is 17, so spans [0,12], [20,30], [50,60] join
		// as 0 to 30 (gap 8) and 50 to 60 stays separate (gap 20).
		float maxGap = this.maxHeight * this.RowGapRatio;
		List<Span> spans = Enumerable.ToList(this.EnumerateSpans(area.Y, this.bands.RowSums(area), true));
		if (spans.Count == 0)
		{
			yield break;
		}
		Span first = spans[0];
		Span last = spans[0];
		for (int i = 1; i < spans.Count; i++)
		{
			Span current = spans[i];
			if (current.Min - last.Max > maxGap)
			{
				yield return new RectangleF(area.X, first.Min, area.Width, last.Max - first.Min);
				first = current;
			}
			last = current;
		}
		yield return new RectangleF(area.X, first.Min, area.Width, last.Max - first.Min);
	}

	private IEnumerable<RectangleF> GetColumnBands(RectangleF area)
	{
		// Column spans split on the same rule, using ColumnGapRatio times the max height.
		float maxGap = this.maxHeight * this.ColumnGapRatio;
		List<Span> spans = Enumerable.ToList(this.EnumerateSpans(area.X, this.bands.ColumnSums(area), false));
		if (spans.Count == 0)
		{
			yield break;
		}
		Span first = spans[0];
		Span last = spans[0];
		for (int i = 1; i < spans.Count; i++)
		{
			Span current = spans[i];
			if (current.Min - last.Max > maxGap)
			{
				// The probe starts at the span right of the wide gap and is two max heights wide
				// over the full band height. When the blocks there show distinct left neighbours,
				// the gap is kept inside the band rather than splitting it.
				RectangleF probe = new RectangleF(current.Min, area.Y, this.maxHeight * 2f, area.Height);
				if (!this.HasDistinctLeftNeighbors(area, probe))
				{
					yield return new RectangleF(first.Min, area.Y, last.Max - first.Min, area.Height);
					first = current;
				}
			}
			last = current;
		}
		yield return new RectangleF(first.Min, area.Y, last.Max - first.Min, area.Height);
	}

	/// <summary>
	/// Returns false as soon as two probed blocks share a left neighbour inside area. Distinct
	/// neighbours, one per row, are read as cells of one table, so the caller keeps the gap as a
	/// column separator inside the band; a shared neighbour makes the caller split the band there.
	/// </summary>
	private bool HasDistinctLeftNeighbors(RectangleF area, RectangleF probe)
	{
		List<TextBlock2> list = Enumerable.ToList(this.ItemsIntersecting(probe));
		HashSet<TextBlock2> hashSet = new HashSet<TextBlock2>();
		foreach (TextBlock2 block in list)
		{
			float x = block.Bounds.X;
			float y = block.Bounds.Y;
			float width = 0.1f;
			float height = 0.1f;
			// A 0.1-unit square at the block's top-left corner, and below one at its bottom-left
			// corner, find the left neighbour at each end. Neighbours outside area are ignored.
			RectangleF topCorner = new RectangleF(x, y, width, height);
			TextBlock2 topNeighbor = this.FindNeighborAt(Side.Left, topCorner);
			if (topNeighbor != null && area.IntersectsWith(topNeighbor.Bounds))
			{
				if (hashSet.Contains(topNeighbor))
				{
					return false;
				}
				hashSet.Add(topNeighbor);
			}
			RectangleF bottomCorner = new RectangleF(block.Bounds.X, block.Bounds.Bottom - 0.1f, 0.1f, 0.1f);
			TextBlock2 bottomNeighbor = this.FindNeighborAt(Side.Left, bottomCorner);
			// A bottom neighbour that is the top neighbour again is skipped, so one block facing
			// the same neighbour at both corners is not read as sharing it.
			if (bottomNeighbor != topNeighbor && bottomNeighbor != null && area.IntersectsWith(bottomNeighbor.Bounds))
			{
				if (hashSet.Contains(bottomNeighbor))
				{
					return false;
				}
				hashSet.Add(bottomNeighbor);
			}
		}
		return true;
	}

	public void AddLineFragments(RectangleF area)
	{
		// Each vertical run of occupied cells in the band becomes one TextLine, whose
		// HorizontalBounds is the whole band.
		int[] counts = this.bands.RowSums(area);
		IEnumerable<Span> enumerable = this.EnumerateSpans(area.Y, counts, true);
		List<TextLine> list = new List<TextLine>();
		foreach (Span span in enumerable)
		{
			TextLine line = new TextLine
			{
				HorizontalBounds = area
			};
			float x = area.X;
			float y = span.Min;
			float width = area.Width;
			float height = span.Max - span.Min;
			RectangleF rectangleF = new RectangleF(x, y, width, height);
			// The search rectangle shrinks 2 units on each side, and vertically too once the span
			// is taller than 2. Blocks that only graze the span's edges then stay out of the line.
			float inflateY = (rectangleF.Height <= 2f) ? 0f : -2f;
			rectangleF.Inflate(-2f, inflateY);
			foreach (TextBlock2 item in this.ItemsIntersecting(rectangleF))
			{
				line.Add(item);
			}
			line.BuildRanges();
			list.Add(line);
		}
		// Each pair of adjacent lines shares one match cost, stored as Weight on the upper line
		// and Spacing on the lower.
		for (int i = 1; i < list.Count; i++)
		{
			float cost = list[i].ComputeMatchCost(list[i - 1]);
			list[i - 1].Next = list[i];
			list[i - 1].Weight = cost;
			list[i].Prev = list[i - 1];
			list[i].Spacing = cost;
		}
		this.GroupLines(list);
		this.fragments.AddRange(list);
	}

	private void GroupLines(List<TextLine> lines)
	{
		// Fewer than two lines in a band produce no column.
		if (lines.Count < 2)
		{
			return;
		}
		// Links are taken in descending Weight order. The last line's Next is null, so its link
		// creates no merge.
		List<TextLine> sorted = Enumerable.ToList(Enumerable.OrderByDescending(lines, (TextLine line) => line.Weight));
		for (int i = 0; i < sorted.Count; i++)
		{
			BlockGroup group = this.GetOrCreateGroup(sorted[i]);
			BlockGroup nextGroup = this.GetOrCreateGroup(sorted[i].Next);
			if (group != null && nextGroup != null && group != nextGroup)
			{
				this.MergeGroups(group, nextGroup);
			}
		}
		foreach (BlockGroup group2 in Enumerable.Distinct(Enumerable.Select(sorted, (TextLine line) => line.Group)))
		{
			// Only groups with more than one range and more than one line become columns.
			if (group2.Ranges.Count > 1 && group2.Lines.Count > 1)
			{
				this.columns.Add(group2);
			}
		}
	}

	private void MergeGroups(BlockGroup upper, BlockGroup lower)
	{
		float y = upper.Bounds.Y;
		float y2 = lower.Bounds.Y;
		if (y > y2)
		{
			BlockGroup swap = upper;
			upper = lower;
			lower = swap;
		}
		// Groups further apart than MaxGapLines max heights stay separate, for example more than
		// 36 units with max height 12 and the default of 3.
		if (lower.Bounds.Top - upper.Bounds.Bottom > this.maxHeight * this.MaxGapLines)
		{
			return;
		}
		if (!upper.IsCompatibleWith(lower))
		{
			return;
		}
		// The lower group's lines move into the upper group, which is the one with the smaller Y.
		foreach (TextLine line in lower.Lines)
		{
			upper.AddLine(line);
		}
	}

	private BlockGroup GetOrCreateGroup(TextLine line)
	{
		if (line == null)
		{
			return null;
		}
		if (line.Group != null)
		{
			return line.Group;
		}
		BlockGroup group = new BlockGroup();
		group.AddLine(line);
		return group;
	}

	private static int CompareColumns(BlockGroup first, BlockGroup second)
	{
		// Columns sort by Y, and by X when the Y values are equal within float.Epsilon.
		float difference = first.Bounds.Y - second.Bounds.Y;
		if (Math.Abs(difference) < float.Epsilon)
		{
			difference = first.Bounds.X - second.Bounds.X;
		}
		if (difference < 0f)
		{
			return -1;
		}
		if (difference > 0f)
		{
			return 1;
		}
		return 0;
	}

	internal bool MergeAdjacentColumns
	{
		get
		{
			return this.mergeAdjacentColumns;
		}
		set
		{
			this.mergeAdjacentColumns = value;
		}
	}

	private ColumnIntervalTree columnTree;

	private RowIntervalTree rowTree;

	public List<TextBlock2> items;

	private float maxHeight;

	/// <summary>
	/// The grid's cells are one thirteenth of maxHeight, and its row and column sums drive all band
	/// and line splitting.
	/// </summary>
	public OccupancyGrid bands;

	/// <summary>
	/// Holds the bands built by SplitRows, and BuildColumns cuts each of them into lines.
	/// </summary>
	public List<RectangleF> rowBands = new List<RectangleF>();

	public List<BlockGroup> columns = new List<BlockGroup>();

	public List<TextLine> fragments = new List<TextLine>();

	private RectangleF bounds;

	private const float RightEdgeTolerance = 10f;

	private const float GapTolerance = 10f;

	private int maxGapLines = 3;

	private float rowGapRatio = 1.7f;

	private float columnGapRatio = 1.5f;

	private bool mergeAdjacentColumns = true;
}
