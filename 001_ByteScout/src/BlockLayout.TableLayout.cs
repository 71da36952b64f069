/*
 * Turns positioned text runs into a grid of cells. ComputeLayout first trims each run's box by its
 * leading and trailing widths, then groups the boxes by segment. Next it derives sorted column
 * boundary positions in ColumnWidths, either from BreakPositions, from one chosen reference row,
 * or from a sweep over every box. Finally it places each run into a Cell through FindLineBreak.
 * ApplyGaps, BuildGridLines and FindBreakIndices shape the boundaries, and AreCellsCompatible
 * judges whether two groups can be merged by comparing obstacles, sizes and colors. Box counts are
 * checked against LayoutRuns.Count three times, and any mismatch throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

	internal partial class BlockLayout : IDisposable
	{
		/// <summary>
		/// Returns Envelope as it was last set; ComputeLayout assigns it only when BreakPositions
		/// is empty.
		/// </summary>
		public RectangleF EnvelopeBounds
		{
			get
			{
				return Envelope.AsRectangleF;
			}
		}

		/// <summary>
		/// Union of the PreviousOutput segments' bounds; with a null or empty list, or no bounds
		/// found, the box is built from the untouched double extremes.
		/// </summary>
		public RectangleF PrimaryBounds
		{
			get
			{
				return ComputeBounds(PreviousOutput);
			}
		}

		public RectangleF SecondaryBounds
		{
			get
			{
				return ComputeBounds(SecondaryItems);
			}
		}

		/// <summary>
		/// Returns false at once when there are no segments, and otherwise true only if
		/// ColumnWidths ends non-empty. Passing true for a skips MergeColumns.
		/// </summary>
		public bool ComputeLayout(bool a = false)
		{
			List<List<double>> b2 = null;
			ColumnWidths.Clear();
			if (FilterByClip)
			{
				ClearRuns();
			}
			List<CellRenderItem> list = GetRuns(AlternateOrder);
			for (int i = 0; i < list.Count; i++)
			{
				CellRenderItem run = list[i];
				BoundingBox cellBox = run.RenderingCell;
				cellBox.Style = run;
				// Progress is reported every 200 runs in a 60 to 80 band: with 1000 runs, i = 200
				// gives 60 + 0.2 * 100 * 0.2 = 64.
				if (i % 200 == 0)
				{
					SetPosition(60.0 + i / (float)list.Count * 100f * 0.2);
				}
				// Vertical text has its vertical extent adjusted instead, and the horizontal trim
				// is skipped.
				if (run.Segment.IsVerticalText)
				{
					cellBox.Bottom += run.Segment.GetScaledLeadingWidth();
					cellBox.Top -= run.Segment.GetScaledTrailingWidth();
					continue;
				}
				// Left moves right by the leading width and Right moves left by the trailing
				// width; Math.Max keeps the box from inverting. For Left 10, Right 20, leading 6
				// and trailing 7, num5 = 16 and num6 = 13, so both edges end at 16.
				double num5 = cellBox.Left + run.Segment.GetScaledLeadingWidth();
				double num6 = cellBox.Right - run.Segment.GetScaledTrailingWidth();
				cellBox.Right = Math.Max(num5, num6);
				cellBox.Left = num5;
			}
			int num7 = CountSegments();
			if (num7 == 0)
			{
				return false;
			}
			// list2 holds one list of line boxes per segment group. num8 is the running count of
			// earlier boxes, passed as the global base index, and a missing box becomes an empty
			// BoundingBox so the counts stay aligned.
			List<List<BoundingBox>> list2 = new List<List<BoundingBox>>();
			int num8 = 0;
			for (int j = 0; j < num7; j++)
			{
				int num9 = CountSegmentsAt(j);
				List<BoundingBox> list3 = new List<BoundingBox>();
				for (int k = 0; k < num9; k++)
				{
					BoundingBox lineBox = GetLineBox(j, k, num8) ?? new BoundingBox();
					list3.Add(lineBox);
				}
				list2.Add(list3);
				num8 += num9;
			}
			if (num8 != LayoutRuns.Count)
			{
				throw new Exception(string.Format("#1 check: Objects in tables ({0}) not matching total groups ({1})", num8, LayoutRuns.Count));
			}
			int num10 = 0;
			List<List<BoundingBox>> list4 = null;
			List<int> list5 = null;
			// Explicit break positions skip all detection; list4 and list5 stay null on this path.
			if (BreakPositions.Count > 0)
			{
				ColumnWidths.AddRange(BreakPositions);
			}
			else
			{
				// The adjustments below run on clones, leaving list2's boxes as they were for the
				// counts and placement later on.
				list4 = new List<List<BoundingBox>>();
				foreach (List<BoundingBox> item in list2)
				{
					List<BoundingBox> list6 = new List<BoundingBox>();
					foreach (BoundingBox item2 in item)
					{
						BoundingBox item3 = item2.Clone();
						list6.Add(item3);
					}
					list4.Add(list6);
				}
				Envelope = PdfUtil.GetEnvelope(list4);
				if (AutoSelectBest)
				{
					// Every row is first resplit at the Gaps boxes; ApplyGaps returns the row
					// unchanged when there is nothing to apply.
					int num11 = -1;
					for (int l = 0; l < list4.Count; l++)
					{
						List<BoundingBox> list7 = list4[l];
						list7 = ApplyGaps(list7, Envelope);
						list4[l] = list7;
					}
					// Scanning from the last row with a strict greater-than means ties keep the
					// later row: distinct counts [3, 5, 5] pick row 2.
					for (int num12 = list4.Count - 1; num12 >= 0; num12--)
					{
						List<BoundingBox> colsInRow = list4[num12];
						int num13 = CountDistinctLines(colsInRow);
						if (num13 != 0 && num13 > num10)
						{
							num11 = num12;
							num10 = num13;
						}
					}
					// Among rows with at least num10 boxes, a row replaces the choice only when
					// its num10-th box strictly contains the previously accepted one. The first
					// qualifying row always wins, because the bounds start at the double extremes.
					double num14 = double.MinValue;
					double num15 = double.MaxValue;
					if (num10 > 0)
					{
						for (int m = 0; m < list4.Count; m++)
						{
							List<BoundingBox> list8 = list4[m];
							if (list8.Count >= num10)
							{
								BoundingBox box = list8[num10 - 1];
								if (box.Right > num14 && box.Left < num15)
								{
									num11 = m;
									num14 = box.Right;
									num15 = box.Left;
								}
							}
						}
					}
					if (num10 > 0)
					{
						// Grouped modes take the reference row's left edges directly and map each
						// group to a reference row; other modes sweep all rows outward from the
						// reference row.
						if (GroupMode == Interpolation.Grouped || GroupMode == Interpolation.GroupedRows)
						{
							List<BoundingBox> list9 = list4[num11];
							for (int n = 0; n < list9.Count; n++)
							{
								ColumnWidths.Add(list9[n].Left);
							}
							list5 = FindBreakIndices(list4);
						}
						else
						{
							ColumnWidths.AddRange(BuildGridLines(list4, true, num11));
						}
					}
				}
				else
				{
					for (int num16 = 0; num16 < list4.Count; num16++)
					{
						List<BoundingBox> list10 = list4[num16];
						list10 = ApplyGaps(list10, Envelope);
						list4[num16] = list10;
					}
					// Aligns rows by position index. A box that lies left of the box at the same
					// index in another row, and either ends before it or enters it by less than
					// MinGap, gets a placeholder with its own horizontal and the other box's
					// vertical extent inserted into that row. Each insertion shifts the rest of
					// that row one index to the right.
					for (int num17 = 0; num17 < list4.Count; num17++)
					{
						List<BoundingBox> list11 = list4[num17];
						for (int num18 = 0; num18 < list11.Count; num18++)
						{
							BoundingBox box = list11[num18];
							for (int num19 = 0; num19 < list4.Count; num19++)
							{
								if (num19 == num17)
								{
									continue;
								}
								List<BoundingBox> list12 = list4[num19];
								if (list12.Count <= num18)
								{
									continue;
								}
								BoundingBox otherBox = list12[num18];
								if (box.Left < otherBox.Left && (box.Right < otherBox.Left || (box.Right > otherBox.Left && box.Right < otherBox.Right && PdfUtil.HorizontalOverlap(box, otherBox) < MinGap)))
								{
									otherBox = new BoundingBox(new double[4]
									{
										box.Left,
										otherBox.Top,
										box.Right,
										otherBox.Bottom
									});
									list12.Insert(num18, otherBox);
								}
							}
						}
					}
					// Picks the longest row; ties keep the first one. Only its length is used
					// below.
					int num20 = -1;
					int num21 = 0;
					for (int num22 = 0; num22 < list4.Count; num22++)
					{
						List<BoundingBox> list13 = list4[num22];
						if (num21 < list13.Count)
						{
							num20 = num22;
							num21 = list13.Count;
						}
					}
					List<BoundingBox> list14 = new List<BoundingBox>();
					if (num20 > -1)
					{
						foreach (BoundingBox item4 in list4[num20])
						{
							list14.Add(item4);
						}
					}
					num10 = list14.Count;
					// Each boundary is the smallest Left among the rows that have a box at that
					// index. Rows with lefts [10, 50] and [12, 48, 90] yield 10, 48 and 90.
					for (int num23 = 0; num23 < num10; num23++)
					{
						double num24 = double.MaxValue;
						foreach (List<BoundingBox> item5 in list4)
						{
							if (num23 <= item5.Count - 1 && item5[num23].Left < num24)
							{
								num24 = item5[num23].Left;
							}
						}
						ColumnWidths.Add(num24);
					}
					list4.Clear();
					list14.Clear();
				}
				// Sorting first lets DistinctValues drop values below BoxLeft and repeats, leaving
				// ascending unique boundaries.
				ColumnWidths.Sort();
				ColumnWidths = DistinctValues(ColumnWidths);
			}
			// num10 becomes the slot count per group: in Grouped modes the widest reference row
			// that any group maps to, otherwise the boundary count for non-Custom modes.
			if (GroupMode == Interpolation.Grouped || GroupMode == Interpolation.GroupedRows)
			{
				num10 = 0;
				if (list5 != null)
				{
					foreach (int item6 in list5)
					{
						if (list4[item6].Count > num10)
						{
							num10 = list4[item6].Count;
						}
					}
				}
			}
			else if (GroupMode == Interpolation.Custom)
			{
				num10 = 0;
				if (b2 != null)
				{
					foreach (List<double> item7 in b2)
					{
						if (item7.Count > num10)
						{
							num10 = item7.Count;
						}
					}
				}
			}
			else
			{
				num10 = ColumnWidths.Count;
			}
			// Recounts the boxes as a second check. num8 is reset here so it can serve again as
			// the running base index for FindLineBreak.
			int count = list2.Count;
			int num25 = (num8 = 0);
			foreach (List<BoundingBox> item8 in list2)
			{
				num25 += item8.Count;
			}
			if (num25 != LayoutRuns.Count)
			{
				throw new Exception(string.Format("#2 check: Objects in tables ({0}) not matching total groups ({1})", num25, LayoutRuns.Count));
			}
			int num26 = 0;
			// PreserveOrder fixes the slot count to the boundary-derived width; otherwise it is
			// the largest box count in any group.
			if (PreserveOrder)
			{
				num26 = num10;
			}
			else
			{
				foreach (List<BoundingBox> item9 in list2)
				{
					if (item9.Count > num26)
					{
						num26 = item9.Count;
					}
				}
			}
			// Every group starts with the same number of cells, each holding Index -1, which marks
			// an empty slot.
			Columns = new List<Column>(count);
			for (int num27 = 0; num27 < count; num27++)
			{
				Column column = new Column(num26);
				for (int num28 = 0; num28 < num26; num28++)
				{
					column.Add(new Cell(-1, this));
				}
				Columns.Add(column);
			}
			for (int num29 = 0; num29 < count; num29++)
			{
				int num30 = 0;
				int count2 = list2[num29].Count;
				List<double> list15;
				// Fixed and None share one boundary list; Grouped modes use the left edges of the
				// reference row mapped to this group.
				if (GroupMode == Interpolation.Fixed || GroupMode == Interpolation.None)
				{
					list15 = ColumnWidths;
				}
				else if (GroupMode == Interpolation.Grouped || GroupMode == Interpolation.GroupedRows)
				{
					list15 = new List<double>();
					foreach (BoundingBox item10 in list4[list5[num29]])
					{
						list15.Add(item10.Left);
					}
				}
				else
				{
					list15 = b2[num29];
				}
				int num31 = 0;
				int num32 = 0;
				// num30 is passed by ref and compared with count2 so the loop stops once the
				// group's boxes are used up. A -1 result leaves the slot empty, and num31 counts
				// the filled slots.
				while (num32 < num26)
				{
					int val = FindLineBreak(num29, num32, num8, ref num30, list15);
					Columns[num29][num32].Index = val;
					if (val > -1)
					{
						num31++;
					}
					if (num30 <= count2 - 1)
					{
						num32++;
						continue;
					}
					break;
				}
				// When runs remain unplaced, every group gets the same number of extra empty cells
				// so all groups stay equal in length. The leftovers are then placed in consecutive
				// new slots starting at num26.
				if (num31 < count2)
				{
					int num33 = count2 - num31;
					foreach (List<Cell> item11 in Columns)
					{
						for (int num34 = 0; num34 < num33; num34++)
						{
							item11.Add(new Cell(-1, this));
						}
					}
					int num35 = num26;
					for (int num36 = num31; num36 < count2; num36++)
					{
						int val2 = FindLineBreak(num29, num26, num8, ref num30, list15);
						if (val2 != -1)
						{
							Columns[num29][num35++].Index = val2;
							num31++;
						}
					}
				}
				// Advancing num8 only by the cells actually placed makes the final check confirm
				// that each run landed in exactly one cell.
				num8 += num31;
			}
			if (num8 != LayoutRuns.Count)
			{
				throw new Exception(string.Format("Number of scanned cells for table ({0}) not matching total groups ({1})", num8, LayoutRuns.Count));
			}
			// Empty groups are dropped before the optional merge, so MergeColumns only sees groups
			// that hold runs.
			RemoveEmptyColumns();
			if (!a && RenderMode != RotateMode.None)
			{
				MergeColumns();
			}
			list2.Clear();
			// The result reflects only whether boundaries exist, not whether cells were placed.
			if (ColumnWidths.Count > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns reference row indices for row clusters; Pairs gets one (cluster id, box count)
		/// entry per row.
		/// </summary>
		private List<int> FindBreakIndices(List<List<BoundingBox>> a)
		{
			int num4 = 0;
			ColumnData columnData = default(ColumnData);
			columnData.Pairs = new List<KeyValuePair<int, int>>();
			Dictionary<double, int> dictionary = new Dictionary<double, int>();
			for (int i = 0; i < a.Count - 1; i++)
			{
				List<BoundingBox> list = a[i];
				List<BoundingBox> list2 = a[i + 1];
				foreach (BoundingBox item in list)
				{
					dictionary[item.Left] = 1;
				}
				int value;
				// Left edges are keyed by exact double value; value 2 marks an edge present in
				// both adjacent rows.
				foreach (BoundingBox item2 in list2)
				{
					if (dictionary.TryGetValue(item2.Left, out value))
					{
						dictionary[item2.Left] = 2;
					}
					else
					{
						dictionary[item2.Left] = 1;
					}
				}
				int num6 = 0;
				foreach (KeyValuePair<double, int> item3 in dictionary)
				{
					if (item3.Value == 2)
					{
						num6++;
					}
				}
				columnData.Pairs.Add(new KeyValuePair<int, int>(num4, list.Count));
				// A new cluster starts when fewer than half of the distinct edges are shared.
				// Lefts {10, 50, 90} followed by {10, 50, 70} share 2 of 4, which is 0.5, so the
				// rows stay together.
				if (num6 / (double)dictionary.Count < 0.5)
				{
					num4++;
				}
				dictionary.Clear();
			}
			columnData.Pairs.Add(new KeyValuePair<int, int>(num4, a[a.Count - 1].Count));
			columnData.Lines = new List<int>();
			int num7 = 0;
			int num8 = 0;
			int num9 = 0;
			// Every run of consecutive Pairs with the same cluster id is handed to
			// CollectTopIndices as a start and end index range.
			for (int num10 = 0; num10 < columnData.Pairs.Count; num10++)
			{
				KeyValuePair<int, int> keyValuePair = columnData.Pairs[num10];
				if (keyValuePair.Key != num7)
				{
					num7 = keyValuePair.Key;
					num9 = num10 - 1;
					CollectTopIndices(num8, num9, ref columnData);
					num8 = num10;
				}
				if (num10 == columnData.Pairs.Count - 1)
				{
					CollectTopIndices(num8, num10, ref columnData);
				}
			}
			return columnData.Lines;
		}

		internal int ColumnCount
		{
			get
			{
				return Columns.Count;
			}
		}

		internal int GetRowCount(int a)
		{
			return Columns[a].Count;
		}

		/// <summary>
		/// Fails when b is out of range or b has more cells than a, then compares over a's full
		/// cell range.
		/// </summary>
		internal bool CanSpanCells(int a, int b)
		{
			if (b > ColumnCount - 1)
			{
				return false;
			}
			int num3 = GetRowCount(a);
			int num4 = GetRowCount(b);
			if (num4 > num3)
			{
				return false;
			}
			return AreCellsCompatible(a, b, 0, num3 - 1, 0, num4 - 1);
		}

		/// <summary>
		/// Walks rows c through d. Positions where both groups are empty are skipped, and an empty
		/// cell in group a borrows the nearest cell in that group. Only positions where group b has
		/// a cell are compared, and the result is true only if at least one pair was compared and
		/// none was flagged as incompatible.
		/// </summary>
		internal bool AreCellsCompatible(int a, int b, int c, int d, int f, int g)
		{
			bool result = false;
			int num4 = 0;
			int num6 = 0;
			int num7 = 0;
			for (int i = c; i <= d; i++)
			{
				CellRenderItem cellA = FindNode(a, i);
				CellRenderItem cellB = FindNode(b, i);
				if (cellA == null && cellB == null)
				{
					continue;
				}
				if (cellA == null)
				{
					cellA = FindNearestCell(a, i);
					if (cellA == null)
					{
						continue;
					}
				}
				BoundingBox cellBox = cellA.RenderingCell;
				if (cellB != null)
				{
					num6++;
					BoundingBox cellBox2 = cellB.RenderingCell;
					bool flag2 = false;
					// An annotation flags the pair when it overlaps either cell horizontally, its
					// Top lies more than 1 beyond cellA's Top, and its Top or Bottom lies less
					// than 1 beyond cellB's Top. The first flagging annotation ends the scan.
					if (Annotations2 != null && CheckObstacles)
					{
						foreach (BoundingBox item in Annotations2)
						{
							flag2 = (PdfUtil.RangeOverlap(item.Left, item.Right, cellBox.Left, cellBox.Right) > 0 || PdfUtil.RangeOverlap(item.Left, item.Right, cellBox2.Left, cellBox2.Right) > 0) && item.Top - cellBox.Top > 1.0 && (item.Top - cellBox2.Top < 1.0 || item.Bottom - cellBox2.Top < 1.0);
							if (flag2 && CompareColors)
							{
								// The annotation's Tag is an object array with the Color at index
								// 1. A cell whose segment already has that fill color cancels the
								// flag for its side.
								Color c2 = (Color)((object[])item.Tag)[1];
								if (item.Top - cellBox.Top > 1.0 && cellA.Segment.HasFillColor(c2))
								{
									flag2 = false;
								}
								if (flag2 && (item.Top - cellBox2.Top < 1.0 || item.Bottom - cellBox2.Top < 1.0) && cellB.Segment.HasFillColor(c2))
								{
									flag2 = false;
								}
							}
							// Without color comparison, an annotation taller than 5 flags the pair
							// when it covers over 30% of one cell and under 5% of the other: 40%
							// against 2% flags, and 40% against 10% does not.
							if (!flag2 && !CompareColors && item.Height > 5.0)
							{
								double num8 = PdfUtil.OverlapPercent(cellBox, item);
								double num9 = PdfUtil.OverlapPercent(cellBox2, item);
								flag2 = ((!(num8 > 30.0) || !(num9 < 5.0)) ? (num8 < 5.0 && num9 > 30.0) : true);
							}
							if (flag2)
							{
								break;
							}
						}
					}
					// Size, color and fill checks run in turn, each only if no earlier check has
					// flagged the pair.
					if (!flag2 && CompareStyles)
					{
						flag2 = !cellA.Segment.IsSameSizeNear(cellB.Segment);
					}
					if (!flag2 && CompareWeights)
					{
						flag2 = !cellA.Segment.HasSameColor(cellB.Segment);
					}
					if (!flag2 && CompareColors)
					{
						flag2 = !cellA.Segment.HasSameFillColor(cellB.Segment);
					}
					if (!flag2)
					{
						num7++;
					}
					if (flag2)
					{
						num4++;
					}
				}
			}
			if (num4 == 0 && num6 > 0 && num7 == num6)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Tries the next row, then the previous row, and then the first non-empty cell in the
		/// group.
		/// </summary>
		private CellRenderItem FindNearestCell(int a, int b)
		{
			CellRenderItem result = null;
			if (b < Columns[a].Count - 1)
			{
				result = FindNode(a, b + 1);
			}
			if (result == null && b > 0)
			{
				result = FindNode(a, b - 1);
			}
			if (result != null)
			{
				return result;
			}
			for (int i = 0; i < Columns[a].Count; i++)
			{
				result = FindNode(a, i);
				if (result != null)
				{
					break;
				}
			}
			return result;
		}

		internal bool AreRowsCompatible(int a, int b)
		{
			if (b > ColumnCount - 1)
			{
				return false;
			}
			int num3 = GetRowCount(a);
			int num4 = GetRowCount(b);
			return AreCellsCompatible(a, b, 0, num3 - 1, 0, num4 - 1);
		}

		/// <summary>
		/// Drops values below BoxLeft and any value already matched in the output, keeping input
		/// order.
		/// </summary>
		private List<double> DistinctValues(List<double> a)
		{
			List<double> list = new List<double>();
			double num = BoxLeft;
			for (int i = 0; i < a.Count; i++)
			{
				ValueHolder dcl = new ValueHolder();
				dcl.Target = a[i];
				if (!(dcl.Target < num) && !list.Exists(dcl.Matches))
				{
					list.Add(dcl.Target);
				}
			}
			return list;
		}

		private RectangleF ComputeBounds(List<TextSegment> a)
		{
			double val = double.MaxValue;
			double val2 = double.MinValue;
			double val3 = double.MaxValue;
			double val4 = double.MinValue;
			if (a != null)
			{
				foreach (TextSegment item in a)
				{
					BoundingBox bounds = GetBounds2(item, false);
					if (bounds != null)
					{
						if (bounds.Left < val)
						{
							val = bounds.Left;
						}
						if (bounds.Right > val2)
						{
							val2 = bounds.Right;
						}
						if (bounds.Top < val3)
						{
							val3 = bounds.Top;
						}
						if (bounds.Bottom > val4)
						{
							val4 = bounds.Bottom;
						}
					}
				}
			}
			BoundingBox union = new BoundingBox(val, val3, val2, val4);
			return union.AsRectangleF;
		}

		/// <summary>
		/// Sweeps boxes into column extents. Tag true marks a box as consumed, and c selects the
		/// reference row; a negative c seeds from the first box in BoxComparerFine order and forces
		/// growing mode. With b true, untagged boxes keep spawning new columns until all are
		/// consumed.
		/// </summary>
		private double[] BuildGridLines(List<List<BoundingBox>> a, bool b, int c)
		{
			List<double> list = new List<double>();
			int num = 0;
			CompressionType direction = CompressionType.None;
			// A reference row near the top (first box Top below BoxHeight plus half RotatedHeight)
			// pre-tags rows 0 through c and sweeps forward from c. Otherwise it pre-tags rows c
			// through the end and sweeps backward.
			if (AutoSelectBest && c >= 0)
			{
				if (a[c][0].Top < BoxHeight + (double)RotatedHeight / 2.0)
				{
					direction = CompressionType.Forward;
					for (int num3 = c; num3 >= 0; num3--)
					{
						List<BoundingBox> list2 = a[num3];
						foreach (BoundingBox item in list2)
						{
							item.Tag = true;
						}
						num += list2.Count;
					}
				}
				else
				{
					direction = CompressionType.Backward;
					for (int i = c; i < a.Count; i++)
					{
						List<BoundingBox> list3 = a[i];
						foreach (BoundingBox item2 in list3)
						{
							item2.Tag = true;
						}
						num += list3.Count;
					}
				}
			}
			List<BoundingBox> list4 = new List<BoundingBox>();
			foreach (List<BoundingBox> item3 in a)
			{
				foreach (BoundingBox item4 in item3)
				{
					list4.Add(item4);
				}
			}
			list4.Sort(new BoxComparerFine());
			int count = list4.Count;
			List<BoundingBox> list5 = null;
			// For c >= 0, list5 is the reference row itself, so columns appended below also extend
			// that row.
			if (c < 0)
			{
				list5 = new List<BoundingBox>();
				BoundingBox seed = list4[0];
				seed.Tag = true;
				list5.Add(seed);
				num++;
				b = true;
			}
			else
			{
				list5 = a[c];
			}
			int num6 = 0;
			for (int num7 = 0; num7 < 999999999; num7++)
			{
				int count2 = list5.Count;
				for (int j = num6; j < count2; j++)
				{
					BoundingBox column = list5[j];
					// Without growing mode the columns are widened to tile the page: the first
					// starts at 0, each one ends 1 before the next, and the last ends at
					// double.MaxValue.
					if (!b)
					{
						if (j == 0)
						{
							column.Left = 0.0;
						}
						else if (j < count2 - 1)
						{
							BoundingBox next = list5[j + 1];
							column.Right = next.Left - 1.0;
						}
						else
						{
							column.Right = double.MaxValue;
						}
					}
					// Without a direction, every row from 0 up to the end is swept; the reference
					// row itself is always skipped.
					int num8 = 0;
					int num9 = a.Count;
					int num10 = 1;
					if (direction == CompressionType.Forward)
					{
						num8 = c;
						num10 = 1;
					}
					else if (direction == CompressionType.Backward)
					{
						num8 = c;
						// Backward runs from c down to 0, since the loop stops when num11 reaches
						// num9=-1; row 0 is swept too.
						num10 = -1;
						num9 = -1;
					}
					int num11 = num8;
					while (num11 != num9)
					{
						if (c < 0 || c != num11)
						{
							List<BoundingBox> list6 = a[num11];
							for (int num12 = 0; num12 < list6.Count; num12++)
							{
								BoundingBox box = list6[num12];
								if (box.Tag != null && (bool)box.Tag)
								{
									continue;
								}
								// A box joins the column when it overlaps it by more than MinGap
								// in either direction. An edge that sticks out beyond the
								// tolerance moves the column edge halfway out: Left 100 and box
								// Left 90 give 95.
								double num13 = PdfUtil.HorizontalOverlap(box, column);
								double num14 = PdfUtil.HorizontalOverlap(column, box);
								if (!(num13 > MinGap) && !(num14 > MinGap))
								{
									continue;
								}
								if (PdfUtil.CompareWithTolerance(box.Left, column.Left, Tolerance * 0.01) == Sign2.Negative)
								{
									column.Left = (column.Left + box.Left) / 2.0;
								}
								if (PdfUtil.CompareWithTolerance(box.Right, column.Right, Tolerance * 0.01) == Sign2.Positive)
								{
									column.Right = (column.Right + box.Right) / 2.0;
								}
								box.Tag = true;
								num++;
							}
						}
						num11 += num10;
					}
					// With Both, the previous right and this left are averaged: columns [10, 40]
					// and [50, 80] give 10, 45, 80.
					if (list.Count == 0)
					{
						list.Add(column.Left);
						if (SnapMode == Endian.Right || SnapMode == Endian.Both)
						{
							list.Add(column.Right);
						}
					}
					else
					{
						switch (SnapMode)
						{
						case Endian.Left:
							list.Add(column.Left);
							break;
						case Endian.Right:
							list.Add(column.Right);
							break;
						case Endian.Both:
							list[list.Count - 1] = (list[list.Count - 1] + column.Left) / 2.0;
							list.Add(column.Right);
							break;
						}
					}
				}
				// Each later pass handles only the newly appended column, since num6 moves to the
				// previous count.
				if (!b || num >= count)
				{
					break;
				}
				BoundingBox unused = null;
				foreach (BoundingBox item5 in list4)
				{
					if (item5.Tag == null || !(bool)item5.Tag)
					{
						unused = item5;
						break;
					}
				}
				if (unused == null)
				{
					break;
				}
				num6 = count2;
				unused.Tag = true;
				num++;
				list5.Add(unused);
			}
			return list.ToArray();
		}

		/// <summary>
		/// Counts changes of left edge against the previous distinct edge, starting from 0, so a
		/// first edge within tolerance of 0 is not counted. Lefts 10, 10, 40 give 2.
		/// </summary>
		private int CountDistinctLines(List<BoundingBox> a)
		{
			int num = 0;
			double num2 = 0.0;
			for (int i = 0; i < a.Count; i++)
			{
				double left = a[i].Left;
				if (PdfUtil.CompareWithTolerance(left, num2, Tolerance * 0.01) != Sign2.Zero)
				{
					num++;
					num2 = left;
				}
			}
			return num;
		}

		/// <summary>
		/// Resplits a row at the Gaps boxes that cover more than 60% of a page-wide band at the
		/// row's height. The row comes back unchanged for Fixed or Custom, no gaps, an empty row,
		/// or when no pieces survive.
		/// </summary>
		private List<BoundingBox> ApplyGaps(List<BoundingBox> a, BoundingBox b)
		{
			switch (GroupMode)
			{
			case Interpolation.Fixed:
			case Interpolation.Custom:
				return a;
			}
			if (Gaps == null)
			{
				return a;
			}
			if (Gaps.Count <= 0 || a.Count <= 0)
			{
				return a;
			}
			BoundingBox rowBounds = PdfUtil.GetBounds(a);
			BoundingBox band = new BoundingBox(BoxLeft, rowBounds.Top, BoxLeft + (double)RotatedWidth, rowBounds.Bottom);
			List<BoundingBox> list = new List<BoundingBox>();
			double num = band.Left;
			double num2 = GetTolerance();
			// Each cut runs from the previous cut position to the gap's Left. Math.Min and
			// Math.Max keep pieces valid when Gaps is not ordered left to right, and pieces
			// narrower than GetTolerance are dropped.
			foreach (BoundingBox item in Gaps)
			{
				if (band.IntersectsBox(item) && PdfUtil.OverlapPercent(band, item) > 60.0)
				{
					BoundingBox piece = new BoundingBox(Math.Min(num, item.Left), band.Top, Math.Max(num, item.Left), band.Bottom);
					num = item.Left;
					if (!(piece.Width < num2))
					{
						list.Add(piece);
					}
				}
			}
			if (list.Count > 0 && num < band.Right)
			{
				BoundingBox lastPiece = new BoundingBox(num, band.Top, band.Right, band.Bottom);
				if (lastPiece.Width > num2)
				{
					list.Add(lastPiece);
				}
			}
			list.Sort();
			// After sorting, each piece is stretched to the next piece's Left. Pieces that are too
			// narrow or duplicated are then removed, except the last one.
			for (int i = 0; i < list.Count - 1; i++)
			{
				list[i].Right = Math.Max(list[i].Left, list[i + 1].Left);
			}
			int num3 = 0;
			while (num3 < list.Count - 1)
			{
				if (list[num3].Width < num2 || list[num3].IsSameBox(list[num3 + 1]))
				{
					list.RemoveAt(num3);
				}
				else
				{
					num3++;
				}
			}
			// A first piece whose boundary does not pass the envelope's Left is discarded. The
			// next piece is then clamped to start at the envelope's Left when it straddles it.
			if (list.Count > 0)
			{
				double num4 = list[0].Right;
				if (list.Count > 1)
				{
					num4 = list[1].Left;
				}
				if (PdfUtil.CompareWithTolerance(num4, b.Left, Tolerance) != Sign2.Positive)
				{
					list[0] = null;
					list.RemoveAt(0);
					if (list.Count > 0 && list[0].Left < b.Left && (list.Count == 1 || list[1].Right > b.Left) && b.Left < list[0].Right)
					{
						list[0].Left = b.Left;
					}
				}
				else if (list[0].Left < b.Left && (list.Count == 1 || list[1].Right > b.Left) && list[0].Right > b.Left)
				{
					list[0].Left = b.Left;
				}
				if (list.Count > 0 && list[0].Width < num2)
				{
					list[0] = null;
					list.RemoveAt(0);
				}
				// A last piece starting at or past the row's right edge is removed, and its Right
				// is given to the piece before it.
				if (list.Count > 0)
				{
					BoundingBox item2 = list[list.Count - 1];
					double left = item2.Left;
					if (PdfUtil.CompareWithTolerance(left, rowBounds.Right, Tolerance) != Sign2.Negative)
					{
						double right = item2.Right;
						list.RemoveAt(list.Count - 1);
						if (list.Count > 0)
						{
							list[list.Count - 1].Right = right;
						}
					}
				}
			}
			// Gaps between pieces wider than 1.1 are closed to exactly 1.
			for (int j = 0; j < list.Count - 1; j++)
			{
				if (list[j + 1].Left - 1.1 > list[j].Right)
				{
					list[j].Right = list[j + 1].Left - 1.0;
				}
			}
			if (list.Count == 0)
			{
				return a;
			}
			foreach (BoundingBox item3 in list)
			{
				item3.Tag = false;
			}
			foreach (BoundingBox item4 in a)
			{
				item4.Tag = false;
			}
			// Tag serves as a used flag while pieces and row boxes are paired in order. A piece
			// starting at or left of a box is unioned with it and clipped at the next box. A box
			// starting left of a piece is split at the piece's Left. Otherwise the piece is
			// trimmed to end at the box's Left.
			List<BoundingBox> list2 = new List<BoundingBox>();
			foreach (BoundingBox item5 in list)
			{
				if (!(bool)item5.Tag)
				{
					for (int k = 0; k < a.Count; k++)
					{
						BoundingBox box = a[k];
						if ((bool)box.Tag)
						{
							continue;
						}
						BoundingBox nextBox = ((k < a.Count - 1) ? a[k + 1] : null);
						if (!(PdfUtil.HorizontalOverlap(item5, box) > 0.0))
						{
							continue;
						}
						if (PdfUtil.CompareWithTolerance(item5.Left, box.Left, Tolerance * 0.01) != Sign2.Positive && (nextBox == null || nextBox.Left > item5.Left))
						{
							BoundingBox joined = item5.Union(box);
							item5.Tag = true;
							box.Tag = true;
							if (nextBox != null && nextBox.Left < joined.Right)
							{
								joined.Right = nextBox.Left;
							}
							list2.Add(joined);
							break;
						}
						if (box.Left < item5.Left)
						{
							BoundingBox leftPart = box.Clone();
							leftPart.Right = item5.Left;
							list2.Add(leftPart);
							list2.Add(item5.Clone());
							item5.Tag = true;
							box.Tag = true;
							break;
						}
						if (box.Right >= item5.Left)
						{
							BoundingBox trimmed = item5.Clone();
							trimmed.Right = box.Left;
							if (trimmed.Width > num2)
							{
								list2.Add(trimmed);
								item5.Tag = true;
								break;
							}
						}
					}
				}
			}
			// Unpaired pieces and boxes are kept as clones, then sorted and merged. Each Right
			// becomes 1 less than the next Left, so the result tiles the row with gaps of 1.
			foreach (BoundingBox item6 in list)
			{
				if (!(bool)item6.Tag)
				{
					list2.Add(item6.Clone());
				}
			}
			foreach (BoundingBox item7 in a)
			{
				if (!(bool)item7.Tag)
				{
					list2.Add(item7.Clone());
				}
			}
			list2.Sort(new BoxComparerDefault());
			list2 = MergeAdjacent(list2);
			for (int l = 0; l < list2.Count - 1; l++)
			{
				list2[l].Right = list2[l + 1].Left - 1.0;
			}
			return list2;
		}

		/// <summary>
		/// Removes a box equal to its successor or folds it into the next box when IsNearLeft
		/// holds. The index does not advance after a change, so chains collapse into one box.
		/// </summary>
		private List<BoundingBox> MergeAdjacent(List<BoundingBox> a)
		{
			int num = 0;
			while (num < a.Count - 1)
			{
				if (a[num].IsSameBox(a[num + 1]))
				{
					a.RemoveAt(num);
				}
				else if (a[num].IsNearLeft(a[num + 1]))
				{
					BoundingBox merged = a[num + 1];
					merged = merged.Union(a[num]);
					a[num + 1] = merged;
					a.RemoveAt(num);
				}
				else
				{
					num++;
				}
			}
			return a;
		}
	}
