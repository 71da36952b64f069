/*
 * Finds pairs of roughly perpendicular straight edges in a bit grid and turns them into quads that
 * an AlignmentLocator confirms, returning them as DecodeResults. Trace sizes the search, then
 * BuildSegments makes two passes over the grid and hands each triple of adjacent lines to
 * ClassifyEdges. ClassifyEdges grows the active Segments from edge points with similar gradient
 * angle and files finished ones in SegmentsByLength. ResolvePaths then pairs those segments,
 * longest first; for each accepted pair, ConnectSegments refits both edges with PathTracer2 and
 * builds a parallelogram from where they cross, which TryExtendPath grows until the intersector
 * returns a quad. Reset clears Segments, SegmentsByLength, Quads and the depth counter at the
 * start of every BuildSegments run, and a nonzero Deadline aborts the run between passes.
 */
using System;
using System.Collections.Generic;

namespace ByteScout.DocumentParser
{
	internal class PathTracer
	{
		/// <summary>
		/// A run of edge points that share a side flag and a gradient angle, collected along
		/// successive scan lines. A segment built with only start and end is a chain link: its
		/// points and neighbors lists stay null.
		/// </summary>
		internal class Segment
		{
			public GridPoint Start;
			public GridPoint End;
			public float AngleSum;  // sum of angles
			public float AverageAngle;  // average angle
			public bool IsLeftSide;
			private LinkedList<GridPoint> points; // points added after the start
			private LinkedList<Segment> neighbors; // connected segments
			private int count;

			public Segment(GridPoint start, GridPoint end)
			{
				this.Start = start;
				this.End = end;
			}

			public Segment(GridPoint point, float angle, bool isLeftSide)
			{
				this.Start = this.End = point;
				this.AngleSum = this.AverageAngle = angle;
				this.count = 1;
				this.IsLeftSide = isLeftSide;
				points = new LinkedList<GridPoint>();
				neighbors = new LinkedList<Segment>();
			}

			/// <summary>
			/// Returns the sideways distance from End to the point when the point can extend this
			/// segment, otherwise -1. For example, with End (10,5) and point (11,6) in a row pass,
			/// span is 1 and offset is 1; with an angle difference of 0.1 the result is 1.
			/// </summary>
			public int MatchOffset(GridPoint point, float angle, bool isLeftSide, bool byRow)
			{
				if (IsLeftSide != isLeftSide)
				{
					return -1;
				}
				int span = byRow ? point.Y - this.End.Y : point.X - this.End.X;
				// The body does not use i, so the loop amounts to a single test that the point
				// lies on a later line than End (span of at least 1).
				for (int i = 0; span > i; i++)
				{
					int offset = byRow ? point.X - this.End.X : point.Y - this.End.Y;
					if (offset < 0)
					{
						offset = -offset;
					}
					if (offset < 3)
					{
						float diff = this.AverageAngle - angle;
						if (diff < 0)
						{
							diff = -diff;
						}
						// Angles wrap around, so an average of 3.0 and an angle of -3.0 differ by
						// 2π - 6.0 ≈ 0.28 rad and still match.
						if (diff > System.Math.PI)
						{
							diff = (float)(2 * System.Math.PI) - diff;
						}
						if (diff < 0.8f)
						{
							return offset;
						}
					}
				}
				return -1;
			}

			/// <summary>
			/// The incoming angle is first moved by 2π to within π of the current average, so the
			/// running mean does not jump across ±π. For example, with an average of 3.0, an angle
			/// of -3.0 is added as about 3.28.
			/// </summary>
			public void Add(GridPoint p, float angle)
			{
				float diff = this.AverageAngle - angle;
				if (diff > System.Math.PI)
				{
					angle += (float)(2 * System.Math.PI);
				}
				else if (diff < -System.Math.PI)
				{
					angle -= (float)(2 * System.Math.PI);
				}
				AngleSum += angle;
				count++;
				AverageAngle = AngleSum / count;
				this.End = p;
				points.AddLast(p);
			}

			public int GetDelta(bool vertical)
			{
				return vertical ? this.End.Y - this.Start.Y : this.End.X - this.Start.X;
			}

			public float GetLength()
			{
				return (this.End - this.Start).Length;
			}

			public void AddNeighbor(Segment neighbor)
			{
				neighbors.AddLast(neighbor);
			}

			public LinkedList<Segment> GetNeighbors()
			{
				return neighbors;
			}

			/// <summary>
			/// Stores in neighbors every candidate that MeasureCandidate accepts, keeping the order
			/// of the candidates list.
			/// </summary>
			public void AddCandidates(LinkedList<Segment> candidates, bool vertical, int minDelta, double maxGap)
			{
				foreach (Segment candidate in candidates)
				{
					if (MeasureCandidate(candidate, vertical, minDelta, maxGap) != -1)
					{
						AddNeighbor(candidate);
					}
				}
			}

			/// <summary>
			/// Returns the cross-axis distance between other's End and this Start if other spans at
			/// least minDelta, lies closer than maxGap and, when this segment has a positive
			/// extent, points nearly the same way (normalised product within 0.2 of 1). Otherwise
			/// returns -1. A gap of 0 is a valid result.
			/// </summary>
			public int MeasureCandidate(Segment other, bool vertical, int minDelta, double maxGap)
			{
				int delta = other.GetDelta(vertical);
				if (delta < minDelta)
				{
					return -1;
				}
				int gap = vertical ? other.End.X - this.Start.X : other.End.Y - this.Start.Y;
				if (gap < 0)
				{
					gap = -gap;
				}
				int ownDelta = this.GetDelta(vertical);
				bool close = gap < maxGap;
				if (ownDelta > 0 & close)
				{
					Direction2 own = (Direction2)(this.End - this.Start);
					Direction2 theirs = (Direction2)(other.End - other.Start);
					if (!VectorMath.IsWithin(own * theirs / own.Length / theirs.Length, 1f, 0.2f))
					{
						close = false;
					}
				}
				if (!close)
				{
					return -1;
				}
				return gap;
			}

			/// <summary>
			/// Follows neighbors greedily. At each step the neighbor with the smallest measured gap
			/// is chosen, and ties keep the earlier one. A link from that neighbor's Start to point
			/// is appended to chain, and the walk recurses from it until no neighbor qualifies.
			/// </summary>
			public void ExtendChain(GridPoint point, bool vertical, int minDelta, ref LinkedList<Segment> chain, double maxGap)
			{
				Segment best = null;
				int bestGap = int.MaxValue;
				foreach (Segment neighbor in neighbors)
				{
					int gap = this.MeasureCandidate(neighbor, vertical, minDelta, maxGap);
					if (gap != -1 && gap < bestGap)
					{
						bestGap = gap;
						best = neighbor;
					}
				}
				if (bestGap < int.MaxValue)
				{
					Segment link = new Segment(best.Start, point);
					chain.AddLast(link);
					best.ExtendChain(point, vertical, minDelta, ref chain, maxGap);
				}
			}

			/// <summary>
			/// Picks a point from the interior of the collected points instead of the geometric
			/// middle, so a curved run yields a point that lies on it.
			/// </summary>
			public GridPoint GetMidPoint()
			{
				LinkedList<GridPoint> list = this.points;
				if (list != null)
				{
					// The outer loop returns on its first pass, so it only guards against an empty
					// list. The enumerator advances Count/2 times, so with 6 points it returns the
					// third one.
					int total = this.points.Count;
					for (int i = 0; total > i; i++)
					{
						LinkedList<GridPoint>.Enumerator enumerator = this.points.GetEnumerator();
						for (int step = 0; step < this.points.Count / 2; step++)
						{
							enumerator.MoveNext();
						}
						return enumerator.Current;
					}
				}
				// Used for chain links, whose points list is null, and for segments with no points
				// after the start.
				return (this.Start + this.End) / 2;
			}

			public override string ToString()
			{
				return this.Start + ResourceStrings.DecodeString("\u6269", 61357) + this.End;
			}
		}

		/// <summary>
		/// In ResolvePaths, when all is false only the first MinSampleCount - 1 segments visited
		/// start pairings.
		/// </summary>
		internal int MinSampleCount;
		internal bool CheckOpposite;
		/// <summary>
		/// Fraction of the longer segment's length within which some endpoints of a pair must lie.
		/// </summary>
		internal double ToleranceScale;
		/// <summary>
		/// Endpoint distance that decides which endpoint pair becomes the corner candidate in
		/// ResolvePaths.
		/// </summary>
		internal double SnapDistance = 8;
		/// <summary>
		/// Zero or negative means no limit on the number of quads.
		/// </summary>
		internal int MaxPathCount = -1;
		protected int Step = 1;
		/// <summary>
		/// Bounds on the length ratio of a pair. Partners come from the same or longer buckets, so
		/// the ratio is at least 1 and, with the defaults, only MaxRatio can reject a pair.
		/// </summary>
		protected float MinRatio = 0.6f;
		protected float MaxRatio = 6f;
		/// <summary>
		/// Pairs pass when their normalised direction product lies within this distance of 0, that
		/// is, when the segments are close to perpendicular.
		/// </summary>
		protected float ParallelTolerance = 0.15f;
		protected int MinLength = 20;

		/// <summary>
		/// Defaults to 0, which gives TryExtendPath a single attempt (k = 0).
		/// </summary>
		private int maxIterations;
		private float toleranceRatio = 0.025f;

		public int MaxIterations
		{
			get
			{
				return maxIterations;
			}
			set
			{
				this.maxIterations = value;
			}
		}

		public float ToleranceRatio
		{
			get
			{
				return toleranceRatio;
			}
			set
			{
				this.toleranceRatio = value;
			}
		}

		protected int LineCount;
		protected int PointCount;
		protected int MinSize;
		protected int MaxSize;
		protected BitGrid Bits;
		protected AlignmentLocator Intersector;
		private int depth;
		/// <summary>
		/// Deadline in DateTime ticks. 0 disables the timeout.
		/// </summary>
		internal long Deadline;

		protected bool IsTimedOut()
		{
			return Deadline != 0L && Deadline < DateTime.Now.Ticks;
		}

		protected BitmapAnalyzer Grid;
		internal LinkedList<Segment> Segments;
		internal Dictionary<int, LinkedList<Segment>> SegmentsByLength;
		protected LinkedList<Quad> Quads;

		/// <summary>
		/// Sizes are percentages of the smaller grid dimension. For example, a 400×300 grid with
		/// minPercent 10 and maxPercent 90 keeps segments longer than 30 and shorter than 270.
		/// </summary>
		public DecodeResult[] Trace(BitGrid grid, AlignmentLocator intersector, int minPercent, int maxPercent)
		{
			this.Bits = grid;
			this.Intersector = intersector;
			this.PointCount = grid.Height;
			LineCount = grid.Width;
			int size = LineCount > PointCount ? PointCount : LineCount;
			this.MinSize = size * minPercent / 100;
			this.MaxSize = size * maxPercent / 100;
			return BuildSegments();
		}

		protected void Reset()
		{
			Grid = new BitmapAnalyzer(Bits);
			Segments = new LinkedList<Segment>();
			SegmentsByLength = new Dictionary<int, LinkedList<Segment>>();
			Quads = new LinkedList<Quad>();
			depth = 0;
		}

		/// <summary>
		/// The first pass walks GetColumn lines, with h as X and index as Y. The second walks
		/// GetOutputColumn lines, with h as Y and index as X. Each call needs the lines before and
		/// after the current one, so the index starts at 1.
		/// </summary>
		internal virtual DecodeResult[] BuildSegments()
		{
			this.Reset();
			BitRow previous = Bits.GetColumn(0);
			BitRow current = Bits.GetColumn(1);
			int row = 2;
			while (PointCount > row)
			{
				BitRow next = Bits.GetColumn(row);
				this.ClassifyEdges(row - 1, previous, current, next, true);
				previous = current;
				current = next;
				row += this.Step;
			}
			if (IsTimedOut())
			{
				throw new CancelledException2();
			}
			previous = Bits.GetOutputColumn(0);
			current = Bits.GetOutputColumn(1);
			for (int column = 2; column < this.LineCount; column += this.Step)
			{
				BitRow next = Bits.GetOutputColumn(column);
				this.ClassifyEdges(column - 1, previous, current, next, false);
				previous = current;
				current = next;
			}
			if (IsTimedOut())
			{
				throw new CancelledException2();
			}
			return this.ResolvePaths(SegmentsByLength, true);
		}

		/// <summary>
		/// Builds pairs from the longest bucket down. Each segment is matched only against buckets
		/// of equal or greater length (j from i down to 0), so each unordered pair of distinct
		/// lengths is tried once. A segment paired with itself fails the perpendicular test.
		/// </summary>
		internal virtual DecodeResult[] ResolvePaths(Dictionary<int, LinkedList<Segment>> byLength, bool all)
		{
			System.Collections.ArrayList results = new System.Collections.ArrayList();
			int[] lengths = new int[byLength.Count];
			byLength.Keys.CopyTo(lengths, 0);
			Array.Sort(lengths); // in ascending order
			Array.Reverse(lengths); // longest segment first
			int visited = 0;
			for (int i = 0; i < lengths.Length; i++)
			{
				if (MaxPathCount > 0 && Quads.Count >= MaxPathCount)
				{
					break;
				}
				int length = lengths[i];
				foreach (Segment first in byLength[length])
				{
					visited++;
					if (all || visited < MinSampleCount)
					{
						for (int j = i; j >= 0; j--)
						{
							if (MaxPathCount > 0 && Quads.Count >= MaxPathCount)
							{
								break;
							}
							int otherLength = lengths[j];
							// For example, a segment of length 30 pairs with one of length 150
							// (ratio 5) but not with one of length 200 (ratio 6.67) under the
							// default MaxRatio.
							float ratio = otherLength / (float)length;
							if (ratio >= MinRatio && ratio <= MaxRatio)
							{
								foreach (Segment second in byLength[otherLength])
								{
									Direction2 v = (Direction2)(first.Start - first.End);
									Direction2 w = (Direction2)(second.Start - second.End);
									if (VectorMath.IsWithin(v * w / v.Length / w.Length, 0f, ParallelTolerance))
									{
										double d1 = (first.Start - second.Start).Length;
										double d2 = (first.Start - second.End).Length;
										double d3 = (first.End - second.Start).Length;
										double d4 = (first.End - second.End).Length;
										float firstLength = v.Length;
										float secondLength = w.Length;
										double scale = ToleranceScale;
										// The pair must touch near one end. With lengths 100 and
										// 60 and a ToleranceScale of 0.1, some endpoint distance
										// must be under 10.
										double limit = firstLength > secondLength ? firstLength * scale : secondLength * scale;
										if (d1 < limit || d2 < limit || d3 < limit || d4 < limit)
										{
											GridPoint center = GridPoint.Invalid;
											GridPoint from;
											GridPoint to = from = center;
											// Checked in the order d1, d2, d3. The chosen from/to
											// are always the endpoint pair complementary to the
											// first close pair, and the final branch takes the
											// Starts, which complement d4.
											if (d1 < SnapDistance)
											{
												center = (first.End + second.End) / 2;
												from = first.End;
												to = second.End;
											}
											else if (d2 < SnapDistance)
											{
												center = (first.End + second.Start) / 2;
												from = first.End;
												to = second.Start;
											}
											else if (d3 < SnapDistance)
											{
												center = (first.Start + second.End) / 2;
												from = first.Start;
												to = second.End;
											}
											else
											{
												center = (first.Start + second.Start) / 2;
												from = first.Start;
												to = second.Start;
											}
											bool accepted = false;
											// For pairs of similar length (ratio under 4), samples
											// the line between from and to and accepts only a
											// mixed fill strictly between 20% and 90%. For
											// example, 12 hits in 40 steps (0.3) passes, and 38 in
											// 40 (0.95) fails. Very unequal pairs pass without
											// sampling.
											if (CheckOpposite)
											{
												float longer = (first.End - first.Start).Length;
												float shorter = (second.End - second.Start).Length;
												if (longer < shorter)
												{
													float swap = longer;
													longer = shorter;
													shorter = swap;
												}
												if (longer / shorter < 4f)
												{
													LineStepper stepper = new LineStepper(from, to);
													int total = 0;
													int hits = 0;
													while (!stepper.IsDone())
													{
														total++;
														if (Grid.Overlaps(stepper.Current))
														{
															hits++;
														}
														stepper.Advance();
													}
													float fill = hits / (float)total;
													if (fill > 0.20f & fill < 0.9f)
													{
														accepted = true;
													}
												}
												else
												{
													accepted = true;
												}
											}
											else
											{
												accepted = true;
											}
											if (accepted)
											{
												// A pair whose center already falls inside a found
												// quad is skipped, so the same area is not traced
												// twice.
												bool covered = false;
												foreach (Quad quad in Quads)
												{
													if (quad.Contains(center))
													{
														covered = true;
														break;
													}
												}
												if (!covered)
												{
													this.ConnectSegments(first, second);
												}
												// This break leaves only the loop over second; the
												// enclosing loops repeat the limit check.
												if (MaxPathCount > 0 && Quads.Count >= MaxPathCount)
												{
													break;
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			results = new System.Collections.ArrayList();
			if (Quads != null)
			{
				foreach (Quad quad in Quads)
				{
					DecodeResult result = new DecodeResult();
					result.Kind = Token.DataMatrix;
					string text = "";
					if (quad.Values != null)
					{
						foreach (DataValue value in quad.Values)
						{
							text += value.ToString();
						}
					}
					result.Text = text;
					result.Color = System.Drawing.Color.Blue;
					// The polygon repeats TopLeft to close it. Its type bytes mark the first point
					// as a start and the rest as line segments, and the rounded bounds of that
					// path become Bounds.
					result.Points = new System.Drawing.Point[] { quad.TopLeft, quad.TopRight, quad.BottomLeft, quad.BottomRight, quad.TopLeft };
					byte[] types = new byte[5] { 0, 1, 1, 1, 1 };
					System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(result.Points, types);
					result.Bounds = System.Drawing.Rectangle.Round(path.GetBounds());
					result.Confidence = quad.Score;
					// A quad is reported only if it has a score of at least 0.001 or decoded text
					// of at least two characters.
					if (quad.Score >= 0.001f || result.Text.Length >= 2)
					{
						results.Add(result);
					}
				}
			}
			return (DecodeResult[])results.ToArray(typeof(DecodeResult));
		}

		/// <summary>
		/// For each segment, traces a curve from its midpoint in the direction across the segment.
		/// The direction is ±Y when the segment is horizontal and ±X otherwise, with the sign taken
		/// from IsLeftSide. The forward and backward samples and a fitted line come from that
		/// trace. Any empty sample or parallel lines end the attempt without adding a quad.
		/// </summary>
		internal virtual void ConnectSegments(Segment first, Segment second)
		{
			// Counts every attempt, including ones that end early; Depth exposes the count.
			this.depth++;
			PathTracer2 tracer = new PathTracer2(Grid);
			GridPoint midPoint = first.GetMidPoint();
			Offset delta = first.Start - first.End;
			Offset direction = delta.IsHorizontal() ? new Offset(0, first.IsLeftSide ? -1 : 1) : new Offset(first.IsLeftSide ? -1 : 1, 0);
			tracer.TraceCurve(midPoint, direction, 3f, true);
			FloatPoint forward = tracer.SearchForwardSample(0);
			FloatPoint backward = tracer.SearchBackwardSample(0);
			backward -= ((Direction2)delta).Normalized;
			if (forward.IsEmpty || backward.IsEmpty)
			{
				return;
			}
			LineEquation line = tracer.GetCurveBounds();

			PathTracer2 tracer2 = new PathTracer2(Grid);
			GridPoint midPoint2 = second.GetMidPoint();
			Offset delta2 = second.Start - second.End;
			Offset direction2 = delta2.IsHorizontal() ? new Offset(0, second.IsLeftSide ? -1 : 1) : new Offset(second.IsLeftSide ? -1 : 1, 0);
			tracer2.TraceCurve(midPoint2, direction2, 3f, true);
			FloatPoint forward2 = tracer2.SearchForwardSample(0);
			FloatPoint backward2 = tracer2.SearchBackwardSample(0);
			if (forward2.IsEmpty || backward2.IsEmpty)
			{
				return;
			}
			backward2 -= ((Direction2)delta2).Normalized;
			LineEquation line2 = tracer2.GetCurveBounds();

			// corner where both traced lines cross
			FloatPoint corner = line.Intersect(line2);
			if (corner.IsUndefined)
			{
				return;
			}
			FloatPoint far;
			// Of each trace's two samples, the one farther from the corner becomes that edge's far
			// end.
			if ((forward - corner).Length > (backward - corner).Length)
			{
				far = forward;
			}
			else
			{
				far = backward;
			}
			FloatPoint far2;
			if ((forward2 - corner).Length > (backward2 - corner).Length)
			{
				far2 = forward2;
			}
			else
			{
				far2 = backward2;
			}
			// keep the corners in clockwise order
			Direction2 side = far - corner;
			Direction2 side2 = far2 - corner;
			// If the cross product is positive, the two far ends are swapped. For example, with
			// corner (0,0), far (10,0) and far2 (0,10), the cross product is 100, so far becomes
			// (0,10) and far2 becomes (10,0).
			if (side.X * side2.Y - side.Y * side2.X > 0f)
			{
				FloatPoint swap = far;
				far = far2;
				far2 = swap;
			}
			// Completes the parallelogram. In the example above this gives (10,0) + (0,10) =
			// (10,10).
			FloatPoint opposite = far2 + (far - corner);
			this.TryExtendPath(corner, far, far2, opposite);
		}

		/// <summary>
		/// Tries MaxIterations + 1 enlarging versions of the parallelogram, with origin fixed. Each
		/// step moves the side ends outward by side length × ToleranceRatio and moves the opposite
		/// corner by both steps. For example, a side of 100 with a ratio of 0.025 grows 2.5 px per
		/// step. The first quad the intersector returns is stored.
		/// </summary>
		protected virtual bool TryExtendPath(FloatPoint origin, FloatPoint first, FloatPoint second, FloatPoint opposite)
		{
			Direction2 side = first - origin;
			float growth = side.Length * this.ToleranceRatio;
			Direction2 g = side.Normalized * growth;
			Direction2 h = (second - origin).Normalized * growth;
			for (int k = 0; k <= this.MaxIterations; k++)
			{
				FloatPoint n = origin;
				FloatPoint o = first + g * k;
				FloatPoint p = second + h * k;
				FloatPoint q = opposite + (g + h) * k;
				Quad quad = this.Intersector.detect(n, o, p, q);
				if (quad != null)
				{
					Quads.AddLast(quad);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Scans one line for transitions between set and unset cells. Each transition gets a 3×3
		/// Sobel gradient, which either extends the closest matching active segment or starts a new
		/// one. Afterwards, segments that have stopped growing are moved to SegmentsByLength.
		/// </summary>
		internal virtual void ClassifyEdges(int index, BitRow previous, BitRow current, BitRow next, bool byRow)
		{
			bool last = current[1];
			for (int h = 2; h < current.Length - 1; h++)
			{
				bool value = current[h];
				bool changed = last ^ value;
				if (changed)
				{
					// Moves h onto the unset cell next to a rising transition, so the 3×3 window
					// is always centred on the unset side. A falling transition is already there.
					if (value)
					{
						h--;
					}
					int n = previous[h - 1] ? 1 : 0;
					int o = previous[h] ? 1 : 0;
					int p = previous[h + 1] ? 1 : 0;
					int q = current[h - 1] ? 1 : 0;
					int s = current[h + 1] ? 1 : 0;
					int v = next[h - 1] ? 1 : 0;
					int w = next[h] ? 1 : 0;
					int x = next[h + 1] ? 1 : 0;
					// Moves h back onto the set cell, so the recorded point lies on the set side.
					// The h++ below undoes the falling-edge step before the scan continues.
					if (value)
					{
						h++;
					}
					else
					{
						h--;
					}
					// For example, with the three h+1 cells set and the three h-1 cells clear, gx
					// = 2 + 2 = 4 and gy = 0, so in a row pass the angle is atan2(0, 4) = 0.
					int gx = (p + x) - n - v + 2 * (s - q);
					int gy = (v + x) - n - p + 2 * (w - o);
					// Gradients with |gx| + |gy| below 2 are treated as noise and dropped.
					if ((gx > 0 ? gx : -gx) + (gy > 0 ? gy : -gy) >= 2)
					{
						// The arguments are swapped in the second pass so that both passes give
						// the angle in the grid's X/Y frame.
						double angle = byRow ? Math.Atan2(gy, gx) : Math.Atan2(gx, gy);
						GridPoint point = byRow ? new GridPoint(h, index) : new GridPoint(index, h);
						int best = int.MaxValue;
						Segment match = null;
						// The point goes to the segment with the smallest sideways offset. Ties
						// keep the earliest active segment.
						foreach (Segment segment in Segments)
						{
							int offset = segment.MatchOffset(point, (float)angle, value, byRow);
							if (offset != -1 && offset < best)
							{
								best = offset;
								match = segment;
							}
						}
						if (match != null)
						{
							match.Add(point, (float)angle);
						}
						else
						{
							Segments.AddLast(new Segment(point, (float)angle, value));
						}
					}
					if (!value)
					{
						h++;
					}
				}
				last = value;
			}
			LinkedList<Segment> finished = new LinkedList<Segment>();
			foreach (Segment segment in Segments)
			{
				// A segment finishes when its End is more than 3 lines behind, or when the pass
				// reaches its last index. In that case every active segment finishes, and none
				// carries into the other pass.
				if ((byRow && (index == this.Grid.Height - 2 || segment.End.Y < index - 3)) || (!byRow && (index == this.Grid.Width - 2 || segment.End.X < index - 3)))
				{
					finished.AddLast(segment);
				}
			}
			foreach (Segment segment in finished)
			{
				Segments.Remove(segment);
				int length = (int)(segment.End - segment.Start).Length;
				// Lengths are truncated to int and used as bucket keys. A segment must exceed
				// MinLength and MinSize and stay below MaxSize; otherwise it is dropped.
				if (length > this.MinLength && length > this.MinSize && length < this.MaxSize)
				{
					if (!SegmentsByLength.ContainsKey(length))
					{
						SegmentsByLength.Add(length, new LinkedList<Segment>());
					}
					SegmentsByLength[length].AddLast(segment);
				}
			}
		}

		public int Depth
		{
			get
			{
				return depth;
			}
		}
	}

}
