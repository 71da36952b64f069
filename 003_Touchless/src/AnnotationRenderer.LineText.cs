/*
 * Groups a page's text segments into cells, merges segments on one line into a single cell and
 * draws text back out of those cells. BuildLines fills Items from Previous. It inserts spaces
 * sized from the measured gap and, when aguc is set, inline style tags plus span or font tags.
 * Each image segment gets its own named cell. Readers reach cells through GetItem or ItemAtOffset
 * and follow Index chains to join continued cells. Other helpers rasterize the page, test column
 * membership, clip characters against the clip rectangle and turn segment matrices into page-space
 * corners.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

internal partial class AnnotationRenderer : IDisposable
{
	/// <summary>
	/// Runs once for each fill of Previous: it consumes Previous and sets it to null. When b is
	/// true the cells keep their source order; otherwise they are re-sorted by vertical position at
	/// the end.
	/// </summary>
	protected void BuildLines(bool a, bool b)
	{
		// Items doubles as a built flag, so a second call returns at once and leaves the existing
		// cells alone.
		if (Items != null) {
			return;
		}
		bool axisAligned = IsAxisAligned();
		TextSegment previous = null;
		TextSegment current = null;
		RenderCellInfo cell = null;
		bool spaceBefore = false;
		Items = new List<RenderCellInfo>();
		int imageCount = 0;
		for (int index = 0; index < Previous.Count; index++) {
			// Reports progress every 200 segments, mapped into the 40 to 60 range; index 500 of
			// 1000 gives 40 + 0.5 * 100 * 0.2 = 50.
			if (index % 200 == 0) {
				SetPosition(40d + ((float)index / (float)Previous.Count) * 100f * 0.2d);
			}
			current = Previous[index].agct();
			// Segments without biby take the text path; segments with biby go to the image branch
			// below, which names them ".image".
			if (!current.biby) {
				// The && terms bind before ||. So this skips empty segments without bici. It also
				// skips, on a non-axis-aligned rebuild without aguf, segments whose start point
				// lies outside agug..agui horizontally or ClipTop..ClipBottom vertically.
				if (current.bibo == 0 && !current.bici || NeedsRebuild && !axisAligned && !aguf && (current.bich.biaz < agug || current.bich.biaz > agui || current.bich.biba < ClipTop || current.bich.biba > ClipBottom)) {
					continue ;
				}
				current.bibn = PdfHelpers.afec(current.bibn);
				// When the font flag bicw is set and its dictionary has no /Encoding entry, each
				// character is remapped through agog before any merging.
				if (current.bicd.bicw && current.bicd.bhvy["/Encoding"] == null) {
					StringBuilder decoded = new StringBuilder();
					string text = current.bibn;
					for (int position = 0; position < text.Length; position++) {
						char ch = text[position];
						decoded.Append(current.bicd.agog(ch));
					}
					current.bibn = decoded.ToString();
				}
				// On a non-axis-aligned rebuild with aguf, the segment is trimmed in place to the
				// characters inside the clip rectangle. A segment with no such character is
				// dropped.
				if (NeedsRebuild && !axisAligned && aguf) {
					int firstIndex = -1;
					bool matched = false;
					ExtractMatchingGlyphs(ref current, true, out firstIndex, out matched);
					if (!matched) {
						continue ;
					}
				}
			}
			else if (current.bibz) {
				current = null;
				continue ;
			}
			if (current.biby) {
				// With KeepStamps set, an image segment adds nothing and the open text cell keeps
				// running.
				if (KeepStamps) {
					current = null;
				}
				else {
					// An image ends any open text cell: its style tags are closed and the cell is
					// pushed before the image cell.
					if (previous != null) {
						if (aguc) {
							string closing = "";
							if (previous.bicd.bidh) {
								closing = closing + "</B>";
							}
							if (previous.bicd.bidi) {
								closing = closing + "</I>";
							}
							if (previous.bice) {
								closing = closing + "</U>";
							}
							if (previous.bicf) {
								closing = closing + "</S>";
							}
							if (agub) {
								closing = closing + "</SPAN>";
							}
							else {
								closing = closing + "</font>";
							}
							for (int position = 0; position < closing.Length; position++) {
								cell.Source.agbo.Add(double.MinValue);
							}
							cell.Source.agci(closing);
						}
						Items.Add(cell);
					}
					// Numbers images from 1 within this build; the count goes into the generated
					// name.
					imageCount++;
					double[] bounds = new double[4];
					// The bounds array holds top, left, width, height. This first pass (false)
					// feeds renderBox through afad; the second pass (true) feeds layoutBox
					// unchanged.
					ComputeBounds(current.bich, out bounds[0], out bounds[1], out bounds[2], out bounds[3], false);
					DoubleRect renderBox = new DoubleRect();
					renderBox.afip = current;
					renderBox.Top = PdfHelpers.afad(bounds[0]);
					if (bounds[1] < 0d) {
						renderBox.Left = PdfHelpers.afad(bounds[1]);
						renderBox.Right = PdfHelpers.afad(bounds[1] + bounds[2]);
					}
					else {
						renderBox.Right = PdfHelpers.afad(bounds[1] + bounds[2]);
						renderBox.Left = PdfHelpers.afad(bounds[1]);
					}
					renderBox.Bottom = PdfHelpers.afad(bounds[0] + bounds[3]);
					// Example: FileName "scan", PageIndex 2, third image, Kind png gives
					// "scan.page2.image3.png".
					current.bibn = (Document.FileName + ".page") + PageIndex.ToString() + ".image" + imageCount.ToString() + "." + Enum.GetName(typeof(PdfHelpers.ImageType), this.Kind);
					DoubleRect layoutBox = new DoubleRect();
					layoutBox.afip = current;
					ComputeBounds(current.bich, out bounds[0], out bounds[1], out bounds[2], out bounds[3], true);
					layoutBox.Top = bounds[0];
					if (bounds[1] < 0d) {
						layoutBox.Left = bounds[1];
						layoutBox.Right = bounds[1] + bounds[2];
					}
					else {
						layoutBox.Right = bounds[1] + bounds[2];
						layoutBox.Left = bounds[1];
					}
					layoutBox.Bottom = bounds[0] + bounds[3];
					Items.Add(new RenderCellInfo(current, renderBox, layoutBox));
					// Clearing previous makes the next text segment open a fresh cell instead of
					// merging across the image.
					previous = null;
					current = null;
				}
			}
			else {
				// With no open cell, an empty or whitespace-only segment without bici is dropped.
				// Its agdb result is kept in spaceBefore for the next gap decision.
				if (previous == null) {
					if (current.bibo == 0 || PdfHelpers.afde(current.bibn)) {
						if (!current.bici) {
							spaceBefore = current.agdb(previous);
							current = null;
							continue ;
						}
					}
					// BuildFragment opens the cell that later same-line segments merge into.
					cell = BuildFragment(current);
				}
				else {
					if (current.bibo == 0 || PdfHelpers.afde(current.bibn)) {
						if (!current.bici) {
							spaceBefore = current.agdb(previous);
							current = null;
							continue ;
						}
					}
					// Gap from the previous segment's end matrix bicg to this start, corrected by
					// agdy and ageh; a negative value means the segments overlap.
					double gap = current.bich.afuw(previous.bicg);
					double correction = current.agdy() + previous.ageh();
					gap = gap + correction;
					bool sameLine = current.agdb(previous);
					if (current.bici == false && PdfHelpers.afde(current.bibn)) {
						if (sameLine) {
							continue ;
						}
					}
					bool canMerge = true;
					bool forceMerge = false;
					// Offsets act as column dividers. A same-line pair that passes CanMerge is
					// force-merged unless an offset lies strictly between them; previous right
					// 100, current left 120 and offset 110 split them.
					if (sameLine) {
						canMerge = CanMerge(previous, current);
						if (canMerge && this.Offsets.Count > 0) {
							forceMerge = true;
							DoubleRect previousBounds = this.GetBounds2(previous, false);
							DoubleRect currentBounds = this.GetBounds2(current, false);
							foreach (double offset in this.Offsets) {
								if (previousBounds.Right < offset && currentBounds.Left > offset) {
									canMerge = false;
									forceMerge = false;
									break ;
								}
							}
						}
					}
					// Merging needs the same line and no bici on either side. It also needs either
					// a forced merge or CanMerge with a positive gap no larger than agee() * agut;
					// with agee 5 and agut 3, gaps up to 15 merge.
					if (sameLine && !current.bici && !previous.bici && (forceMerge || canMerge && gap > double.Epsilon && gap <= previous.agee() * this.agut)) {
						if (gap >= 0d) {
							double spaceWidth = (previous.agee() * widthScale);
							previous.bicg.afvd();
							bool singleSpace = false;
							// The gap is divided by one space width, rounded to one decimal and
							// then truncated by the cast. Gap 12 with width 5 gives 2.4 and 2
							// spaces. Gap 4.6 gives 0.9, then 0, but 5 - 4.6 < 0.46 makes it a
							// single-space case.
							int spaces = (int)Math.Round(gap / spaceWidth, 1, MidpointRounding.AwayFromZero);
							if (spaces == 0 && ((spaceWidth - gap) < gap / 10d)) {
								singleSpace = true;
							}
							if (! singleSpace) {
								for (int count = 0; count < spaces; count++) {
									cell.Source.agbo.Add(previous.bicb.agfy);
									cell.Source.agci(" ");
								}
							}
							else {
								// A near-one-space gap adds a space only when the dropped
								// whitespace segment before it had set spaceBefore.
								if (singleSpace && spaceBefore) {
									cell.Source.agbo.Add(previous.bicb.agfy);
									cell.Source.agci(" ");
								}
							}
						}
						else {
							// For overlap, leading spaces of the current segment are stripped
							// while its start, advanced by one character width (|agbo[0]| * agfu *
							// agfr / 100), still falls before the previous end.
							if (gap < 0d && current.agbo.Count > 0) {
								double charWidth = Math.Abs(current.agbo[0]) * current.bicb.agfu * (previous.bicb.agfr / 100d);
								Matrix2 start = current.bich.afvd();
								while (PdfHelpers.afax(current.bibp, ' ') && start.afvf(charWidth).afuw(previous.bicg) < 0d) {
									current.bibp.Remove(0, 1);
									current.agbo.RemoveAt(0);
									if (current.agbo.Count == 0) {
										break ;
									}
									charWidth = Math.Abs(current.agbo[0]) * current.bicb.agfu * (previous.bicb.agfr / 100d);
								}
							}
						}
						// Closes the previous styles. If ageq reports a style change, the span or
						// font element is closed and a new one opened with the current color, size
						// and family; otherwise the same inline tags are reopened.
						if (aguc) {
							string tags = "";
							if (previous.bicd.bidh) {
								tags = tags + "</B>";
							}
							if (previous.bicd.bidi) {
								tags = tags + "</I>";
							}
							if (previous.bice) {
								tags = tags + "</U>";
							}
							if (previous.bicf) {
								tags = tags + "</S>";
							}
							if (! current.ageq(previous, true)) {
								if (agub) {
									tags = tags + "</SPAN><SPAN style=\"" + BuildColorStyle(current) + BuildFontSizeStyle(current) + FontFamilyStyle(current.bicd) + "\">";
									if (current.bicd.bidi) {
										tags = tags + "<I>";
									}
									if (current.bicd.bidh) {
										tags = tags + "<B>";
									}
									if (current.bice) {
										tags = tags + "<U>";
									}
									if (current.bicf) {
										tags = tags + "<S>";
									}
								}
								else {
									tags = tags + "</font><font face=\"" + ResolveFontName(current.bicd) + "\" color=\"" + BuildHexColor(current) + "\" size=\"" + FormatFontSize(current) + "\">";
									if (current.bicd.bidi) {
										tags = tags + "<i>";
									}
									if (current.bicd.bidh) {
										tags = tags + "<b>";
									}
									if (current.bice) {
										tags = tags + "<u>";
									}
									if (current.bicf) {
										tags = tags + "<s>";
									}
								}
							}
							else {
							if (current.bicd.bidi) {
								tags = tags + "<I>";
							}
							if (current.bicd.bidh) {
								tags = tags + "<B>";
							}
							if (current.bice) {
								tags = tags + "<U>";
							}
							if (current.bicf) {
								tags = tags + "<S>";
							}
							}
							// Each tag character gets a double.MinValue entry so agbo stays
							// index-aligned with the text. BuildLineText drops those positions
							// from plain output.
							cell.Source.agci(tags);
							for (int position = 0; position < tags.Length; position++) {
								cell.Source.agbo.Add(double.MinValue);
							}
						}
						// Appends the segment's characters with their per-character values,
						// keeping both lists the same length.
						cell.Source.agci(current.bibn);
						cell.Source.agbo.AddRange(current.agbo.ToArray());
						if (current.bicj) {
							cell.Source.bicg = current.bicg.afvd();
						}
						// Widens both boxes of the cell. RenderingCell uses scaled coordinates,
						// with x as (x - aguk) * ScaleX and y flipped as (RotatedHeight - (y -
						// agul)) * agwe. LayoutCell keeps raw coordinates. Biaz 110, aguk 10 and
						// ScaleX 2 give right 200.
						double extra = current.agep();
						double right = (Math.Max(current.bich.biaz, current.bicg.biaz) - aguk) * ScaleX;
						if (current.bibt && current.agal != FieldType.Symbol) {
							right += extra;
						}
						if (right > cell.RenderingCell.Right) {
							cell.RenderingCell.Right = right;
						}
						double left = (Math.Min(current.bich.biaz, current.bicg.biaz) - aguk) * ScaleX;
						if (left < cell.RenderingCell.Left) {
							cell.RenderingCell.Left = left;
						}
						double bottom = ((RotatedHeight - (Math.Min(current.bich.biba, current.bicg.biba) - agul))) * agwe;
						if (!current.bibt && current.agal != FieldType.Symbol) {
							bottom += extra;
						}
						if (bottom > cell.RenderingCell.Bottom) {
							cell.RenderingCell.Bottom = bottom;
						}
						double top = ((RotatedHeight - (Math.Max(current.bich.biba, current.bicg.biba) - agul))) * agwe;
						if (top < cell.RenderingCell.Top) {
							cell.RenderingCell.Top = top;
						}
						right = Math.Max(current.bich.biaz, current.bicg.biaz);
						if (current.bibt && current.agal != FieldType.Symbol) {
							right += extra;
						}
						if (right > cell.LayoutCell.Right) {
							cell.LayoutCell.Right = right;
						}
						left = Math.Min(current.bich.biaz, current.bicg.biaz);
						if (left < cell.LayoutCell.Left) {
							cell.LayoutCell.Left = left;
						}
						bottom = Math.Min(current.bich.biba, current.bicg.biba);
						if (current.bibt && current.agal != FieldType.Symbol) {
							bottom += extra;
						}
						if (bottom < cell.LayoutCell.Bottom) {
							cell.LayoutCell.Bottom = bottom;
						}
						top = Math.Max(current.bich.biba, current.bicg.biba);
						if (! current.bibt && current.agal != FieldType.Symbol) {
							top += extra;
						}
						if (top > cell.LayoutCell.Top) {
							cell.LayoutCell.Top = top;
						}
					}
					else {
						// A segment that cannot merge closes the open cell's tags, pushes it and
						// starts a new cell from itself.
						if (aguc) {
							string closing = "";
							if (previous.bicd.bidh) {
								closing = closing + "</B>";
							}
							if (previous.bicd.bidi) {
								closing = closing + "</I>";
							}
							if (previous.bice) {
								closing = closing + "</U>";
							}
							if (previous.bicf) {
								closing = closing + "</S>";
							}
							if (agub) {
								closing = closing + "</SPAN>";
							}
							else {
								closing = closing + "</font>";
							}
							for (int position = 0; position < closing.Length; position++) {
								cell.Source.agbo.Add(double.MinValue);
							}
							cell.Source.agci(closing);
						}
						Items.Add(cell);
						cell = BuildFragment(current);
					}
				}
				// Only kept text segments become previous, so dropped whitespace never anchors a
				// gap measurement.
				previous = current;
				spaceBefore = false;
			}
		}
		// Flushes the last open text cell, which the loop never pushes itself.
		if (previous != null) {
			if (aguc) {
				string closing = "";
				if (previous.bicd.bidh) {
					closing = closing + "</B>";
				}
				if (previous.bicd.bidi) {
					closing = closing + "</I>";
				}
				if (previous.bice) {
					closing = closing + "</U>";
				}
				if (previous.bicf) {
					closing = closing + "</S>";
				}
				if (agub) {
					closing = closing + "</SPAN>";
				}
				else {
					closing = closing + "</font>";
				}
				cell.Source.agci(closing);
				for (int position = 0; position < closing.Length; position++) {
					cell.Source.agbo.Add(double.MinValue);
				}
			}
			Items.Add(cell);
		}
		Previous.Clear();
		Previous = null;
		// Walks backward so RemoveAt keeps the remaining indices valid. Text cells that ended
		// empty or whitespace-only without bici are removed, while image cells stay.
		for (int position = Items.Count - 1; position >= 0; position--) {
			RenderCellInfo item = Items[position];
			if (!item.Source.biby && !item.Source.bici) {
				if (item.Source.bibo == 0 || PdfHelpers.afde(item.Source.bibn)) {
					Items.RemoveAt(position);
				}
			}
		}
		if (b) {
			return;
		}
		// Insertion sort against LayoutCell with tolerance OffsetY * 0.01. An item moves past a
		// sorted cell while its top compares Less than that cell's bottom or rounds equal to it.
		// Two images with bica set are ordered by top. Otherwise the item stops at the first cell
		// whose top its bottom is not Less than.
		List<RenderCellInfo> sorted = new List<RenderCellInfo>();
		foreach (RenderCellInfo item in Items) {
			item.Source.agdy();
			int insertAt = 0;
			while (insertAt < sorted.Count) {
				RenderCellInfo other = sorted[insertAt];
				other.Source.agdy();
				if (CompareResult.Less == PdfHelpers.afae(item.LayoutCell.Top, other.LayoutCell.Bottom, OffsetY * 0.01) || PdfHelpers.afac(item.LayoutCell.Top) == PdfHelpers.afac(other.LayoutCell.Bottom)) {
					insertAt++;
				}
				else {
					if (item.Source.biby && (item.Source.bica != -1) && other.Source.biby && (other.Source.bica != -1) && CompareResult.Less == PdfHelpers.afae(item.LayoutCell.Top, other.LayoutCell.Top, OffsetY * 0.01)) {
						insertAt++;
					}
					else {
						if (CompareResult.Less != PdfHelpers.afae(item.LayoutCell.Bottom, other.LayoutCell.Top, OffsetY * 0.01)) {
							break ;
						}
						insertAt++;
					}
				}
			}
			sorted.Insert(insertAt, item);
		}
		Items.Clear();
		Items = sorted;
	}

	/// <summary>
	/// Image documents return their frame directly. Otherwise a temporary PageRenderer, with
	/// cropping, stamps, rebuild and image extraction off, paints into a white 24-bit bitmap at a
	/// pixels per inch.
	/// </summary>
	private Bitmap RenderPageBitmap(float a)
	{
		Bitmap b = null;
		if (Document.aeis == DocumentKind.Image) {
			b = Document.GetFrameBitmap(PageIndex);
			return b;
		}
		PageRenderer c = PageRenderer.CreatePage(PageIndex, Document, PdfHelpers.ImageType.png);
		try {
			c.CropEnabled = false;
			c.ExpandStamps = false;
			c.NeedsRebuild = false;
			c.ExtractImages = false;
			// Page points become pixels at a dpi; width 595 at 96 gives 595 / 72 * 96 + 0.5 =
			// 793.83, rounded to 794.
			int d = (int)Math.Round(c.RotatedWidth / 72d * a + 0.5d, 0);
			int e = (int)Math.Round(c.RotatedHeight / 72d * a + 0.5d, 0);
			b = new Bitmap(d, e, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			Graphics f = Graphics.FromImage(b);
			f.Clear(Color.White);
			c.Dpi = d;
			c.SecondaryFont = ColorTransform.Normal;
			c.FallbackFont = ColorTransform.Normal;
			c.LineStyle = LineStyle.None;
			c.RenderPage(ref f, ref b);
			// Tags the bitmap with the requested resolution so consumers can map pixels back to
			// points.
			b.SetResolution(a, a);
			f.Dispose();
		}
		finally {
			// The renderer is disposed even when rendering throws.
			if (c != null) {
				((IDisposable)c).Dispose();
			}
		}
		return b;
	}

	/// <summary>
	/// Returns c + d, using d's incoming value, as the column index, or -1. Without FixedColumns
	/// the cell lookup uses (b, c) and d advances even when no cell is found. With FixedColumns, e
	/// holds column starts, b picks the column and d advances only when the cell counts as a new
	/// column.
	/// </summary>
	private int FindColumnIndex(int a, int b, int c, ref int d, List<double> e)
	{
		int result = c + d;
		if (!FixedColumns) {
			RenderCellInfo item = ItemAtOffset(b, c);
			d++;
			if (item == null) {
				return -1;
			}
			return result;
		}
		bool newColumn = false;
		RenderCellInfo cell = ItemAtOffset(d, c);
		if (cell == null) {
			return -1;
		}
		double left = cell.RenderingCell.Left;
		double right = cell.RenderingCell.Right;
		// Reversed edges are swapped so the overlap measures below always see left <= right.
		if (left > right) {
			PdfHelpers.afet(ref left, ref right);
		}
		// A column index past the last start in e always opens a new column.
		if (b > e.Count - 1) {
			newColumn = true;
		}
		else {
			double columnStart = (double)e[b];
			// The last column has no following start, so its end is double.MaxValue.
			double columnEnd = (b + 1) > e.Count - 1 ? double.MaxValue : (double)e[b + 1];
			if (right < columnStart) {
				newColumn = true;
			}
			else {
				// The cell counts as a new column if its overlap with the column reaches agrr. It
				// also counts if that overlap plus its part left of the column start reaches agrr,
				// or if the column's share inside the cell does.
				int overlap = PdfHelpers.afba(left, right, columnStart, columnEnd);
				newColumn = overlap >= agrr;
				if (! newColumn) {
					int before = PdfHelpers.afba(left, right, 0d, columnStart);
					newColumn = (overlap + before) >= agrr;
				}
				if (! newColumn && overlap > 0) {
					newColumn = PdfHelpers.afba(columnStart, columnEnd, left, right) >= agrr;
				}
			}
		}
		if (newColumn) {
			d++;
			return result;
		}
		return -1;
	}

	public string GetTextAt(int a, int b)
	{
		return GetTextAtCell(a, b, false);
	}

	public string GetTextAtCell(int a, int b, bool c)
	{
		return GetLineText(GetItem(a, b));
	}

	public string GetLineText(RenderCellInfo a)
	{
		return GetFullLineText(a, true, false);
	}

	/// <summary>
	/// A cell with Index &gt; -1 heads a chain. Each link is read, filtered unless bici, and joined
	/// through ItemAtOffset(Index, 0) until Index &lt;= -1. A lone cell is read once through
	/// BuildLineText with c and then filtered.
	/// </summary>
	public string GetFullLineText(RenderCellInfo a, bool b, bool c)
	{
		string d = "";
		if (a != null && a.Index > -1) {
			System.Text.StringBuilder f = new System.Text.StringBuilder();
			while (a != null) {
				string g = GetLineTextOnly(a, b);
				if (!a.Source.bici) {
					g = ApplyTextFilters(g);
				}
				if (!string.IsNullOrEmpty(g)) {
					if (f.Length > 0) {
						// With Hidden2, links join with one space unless the text already ends in
						// a space. A single letter in the last link is glued on, so "Hello" then
						// "s" gives "Hellos"; otherwise LineSeparator joins them.
						if (Hidden2) {
							bool h = false;
							if ((f[f.Length - 1]) != ' ') {
								h = true;
							}
							if (h && (a.Index == -1) && (g.Length == 1) && char.IsLetter(g[0])) {
								h = false;
							}
							if (h) {
								f.Append(' ');
							}
						}
						else {
							f.Append(LineSeparator);
						}
					}
					f.Append(g);
				}
				if (a.Index <= -1) {
					break ;
				}
				a = ItemAtOffset(a.Index, 0);
			}
			d = f.ToString();
		}
		else {
			d = BuildLineText(a, b, c);
			d = ApplyTextFilters(d);
		}
		return d;
	}

	/// <summary>
	/// Filter order is fixed: afcp only when agud is set, afec always, then afeq when EscapeOutput
	/// is on.
	/// </summary>
	private string ApplyTextFilters(string a)
	{
		bool b = agud;
		if (b) {
			string c = PdfHelpers.afcp(a);
			a = c;
		}
		a = PdfHelpers.afec(a);
		if (EscapeOutput) {
			a = PdfHelpers.afeq(a);
		}
		return a;
	}

	/// <summary>
	/// Returns "" when no cell exists, whereas GetRawText returns null.
	/// </summary>
	public string GetLabelAt(int a, int b)
	{
		RenderCellInfo c = GetItem(a, b);
		if (c != null) {
			return GetLineContent(c);
		}
		return "";
	}

	/// <summary>
	/// Looks up the cell at ItemAtOffset(b, c); null when absent.
	/// </summary>
	private DoubleRect GetGlyphBox(int a, int b, int c)
	{
		RenderCellInfo d = ItemAtOffset(b, c);
		if (d != null) {
			return d.RenderingCell;
		}
		return null;
	}

	private DoubleRect GetLineBox(int a, int b, int c)
	{
		RenderCellInfo d = ItemAtOffset(b, c);
		if (d != null) {
			return d.LayoutCell;
		}
		return null;
	}

	/// <summary>
	/// Returns the cell's rendered width, or 0 when no cell exists.
	/// </summary>
	private double GetLineOffsetAt(int a, int b, int c)
	{
		RenderCellInfo d = ItemAtOffset(b, c);
		if (d != null) {
			return d.RenderingCell.Width;
		}
		return 0d;
	}

	private string GetLineContent(RenderCellInfo a)
	{
		return GetLineTextOnly(a, true);
	}

	private string GetLineTextOnly(RenderCellInfo a, bool b)
	{
		return BuildLineText(a, b, false);
	}

	/// <summary>
	/// With c set, text comes from the clip test alone and the segment is left unchanged. Otherwise
	/// a character is kept when its agbo value is not double.MinValue and ForceRefresh is on or its
	/// magnitude exceeds agem().
	/// </summary>
	private string BuildLineText(RenderCellInfo a, bool b, bool c)
	{
		if (a == null) {
			return "";
		}
		string text = "";
		double threshold = a.Source.agem();
		if (c) {
			text = ExtractSelectedText(ref a.Source, false);
			return text;
		}
		for (int position = 0; position < a.Source.bibo; position++) {
			if (a.Source.agbo[position] != double.MinValue) {
				if (ForceRefresh || (!ForceRefresh && (Math.Abs(a.Source.agbo[position]) > threshold))) {
					text = text + a.Source.bibp[position].ToString();
					continue ;
				}
			}
			// A skipped position that starts the six characters "<BR />" becomes a CRLF, and the
			// loop jumps past the rest of the tag.
			if ((a.Source.bibp[position] == '<') && (a.Source.bibp[position + 1] == 'B') && (a.Source.bibp[position + 2] == 'R') && (a.Source.bibp[position + 3] == ' ') && (a.Source.bibp[position + 4] == '/') && (a.Source.bibp[position + 5] == '>')) {
				position += 5;
				text = text + "\r\n";
			}
		}
		// Cells with bici get a final pass through ages when b is set.
		if (b && a.Source.bici) {
			text = a.Source.ages(text);
		}
		return text;
	}

	private string ExtractSelectedText(ref TextSegment a, bool b)
	{
		int firstIndex = -1;
		bool matched = false;
		return ExtractMatchingGlyphs(ref a, b, out firstIndex, out matched);
	}

	/// <summary>
	/// Walks the characters, advancing a copy of the start matrix by bibr + |agbo[m]| for each.
	/// Each step forms a box from the old point to the new x, bottomed at j, and tests it against
	/// the clip rectangle. Intersect needs any overlap and Contain needs full containment; other
	/// modes match nothing. c receives the first matched index and d whether any matched.
	/// </summary>
	private string ExtractMatchingGlyphs(ref TextSegment a, bool b, out int c, out bool d)
	{
		double threshold = a.agem();
		Matrix2 position = a.bich.afvd();
		c = -1;
		d = false;
		double skipped = 0d;
		double i = a.bich[2, 0];
		double j = a.bich[2, 1];
		AdjustForRotation(Rotation, a, ref i, ref j);
		System.Text.StringBuilder k = new System.Text.StringBuilder();
		List<double> l = new List<double>();
		System.Drawing.RectangleF n = System.Drawing.RectangleF.FromLTRB((float)agug, (float)ClipTop, (float)agui, (float)ClipBottom);
		// When cropping a flipped page with negative agul, the clip rectangle is mirrored below
		// zero by RotatedHeight.
		if (this.cropEnabled && agul < 0d && this.flipped) {
			n = System.Drawing.RectangleF.FromLTRB((float)agug, (float)(-ClipTop - RotatedHeight), (float)agui, (float)(-ClipBottom - RotatedHeight));
		}
		for (int m = 0; m < a.agbo.Count; m ++) {
			bool o = false;
			double p = position.biaz;
			double q = position.biba;
			position = position.afvf(a.bibr + Math.Abs(a.agbo[m]));
			double r = position.biaz;
			System.Drawing.RectangleF s = System.Drawing.RectangleF.FromLTRB((float)p, (float)q, (float)r, (float)j);
			if (Alignment == IntersectMode.Intersect) {
				o = s.IntersectsWith(n);
			}
			else {
				if (Alignment == IntersectMode.Contain) {
					o = n.Contains(s);
				}
			}
			if (o) {
				if (ForceRefresh || (!ForceRefresh && (Math.Abs(a.agbo[m]) > threshold))) {
					if (c == -1) {
						c = m;
					}
					k.Append(a.bibp[m]);
					l.Add(a.agbo[m]);
					d = true;
				}
			}
			else {
				// Unmatched advances count toward skipped only before the first kept character, so
				// the rewritten start lands on that character.
				double t = (a.bibr + a.agbo[m]);
				if (l.Count == 0) {
					skipped += t;
				}
			}
		}
		// A bici segment with no matching character falls back to testing its whole start-to-end
		// box.
		if (d == false && a.bici) {
			System.Drawing.RectangleF u = System.Drawing.RectangleF.FromLTRB((float)a.bich.biaz, (float)a.bich.biba, (float)a.bicg.biaz, (float)a.bicg.biba);
			if (Alignment == IntersectMode.Intersect) {
				d = u.IntersectsWith(n);
			}
			else {
				if (Alignment == IntersectMode.Contain) {
					d = n.Contains(u);
				}
			}
		}
		// When b is set and something matched, the segment is rewritten in place: start shifted by
		// skipped, text and per-character values replaced by the kept ones.
		if (d && b) {
			a.bich = a.bich.afvf(skipped);
			a.bibn = k.ToString();
			a.agbo.Clear();
			foreach (double v in l) {
				a.agbo.Add(v);
			}
			l.Clear();
			l = null;
		}
		return k.ToString();
	}

	internal string GetTextForRange(int a, int b, int c)
	{
		RenderCellInfo item = ItemAtOffset(b, c);
		return GetRawText(item);
	}

	public string GetRawText(RenderCellInfo a)
	{
		if (a == null) {
			return null;
		}
		return a.Source.bibn;
	}

	/// <summary>
	/// Returns the widest RenderingCell along the Index chain, reading Items directly by index; 0
	/// for null.
	/// </summary>
	public double GetMaxOffset(RenderCellInfo a)
	{
		double b = 0d;
		if (a == null) {
			return b;
		}
		b = a.RenderingCell.Width;
		while (a.Index > -1) {
			a = Items[a.Index];
			if (a.RenderingCell.Width > b) {
				b = a.RenderingCell.Width;
			}
		}
		return b;
	}

	/// <summary>
	/// Returns null for an index past the fragment list and for image cells.
	/// </summary>
	private RenderCellInfo GetLineAt(int a)
	{
		List<RenderCellInfo> fragments = GetFragments(ague);
		RenderCellInfo line = null;
		if (a < fragments.Count) {
			line = fragments[a];
		}
		if (line == null) {
			return null;
		}
		if (line.Source.biby) {
			return null;
		}
		return line;
	}

	/// <summary>
	/// Maps the unit square through the segment's start matrix, shifted by OffsetX and OffsetY2,
	/// then moves the corners into page space with y flipped about RotatedHeight + offsetTop.
	/// </summary>
	protected PdfPoint[] GetGlyphCorners(TextSegment a)
	{
		Matrix2 matrix = a.bich.afvd();
		matrix[2, 0] += OffsetX;
		matrix[2, 1] = matrix[2, 1] + OffsetY2;
		PdfPoint[] corners = new PdfPoint[] {new PdfPoint(0d, 1d), new PdfPoint(1d, 1d), new PdfPoint(1d, 0d), new PdfPoint(0d, 0d)};
		corners[0] = matrix.afvc(corners[0]);
		corners[1] = matrix.afvc(corners[1]);
		corners[2] = matrix.afvc(corners[2]);
		corners[3] = matrix.afvc(corners[3]);
		// The offsets blend agul and aguk by |cos| and |sin| of the angle. With cosine ±1,
		// offsetTop is agul and offsetLeft is aguk; with sine ±1 they swap.
		double offsetTop = Math.Abs(Math.Cos(PdfHelpers.aezt(Rotation))) * agul + Math.Abs(Math.Sin(PdfHelpers.aezt(Rotation))) * aguk;
		double offsetLeft = Math.Abs(Math.Sin(PdfHelpers.aezt(Rotation))) * agul + Math.Abs(Math.Cos(PdfHelpers.aezt(Rotation))) * aguk;
		for (int index = 0; index < 4; index++) {
			corners[index].bico -= offsetLeft;
			corners[index].bicp = RotatedHeight + offsetTop - corners[index].bicp;
		}
		return corners;
	}

	/// <summary>
	/// Same page-space transform as GetGlyphCorners, applied to the axis-aligned box spanned by the
	/// start and end points.
	/// </summary>
	protected PdfPoint[] GetBoxCorners(TextSegment a)
	{
		Matrix2 start = a.bich.afvd();
		Matrix2 end = a.bicg.afvd();
		PdfPoint[] corners = new PdfPoint[] {new PdfPoint(start.biaz, end.biba), new PdfPoint(start.biaz, start.biba), new PdfPoint(end.biaz, start.biba), new PdfPoint(end.biaz, end.biba)};
		double offsetTop = Math.Abs(Math.Cos(PdfHelpers.aezt(Rotation))) * agul + Math.Abs(Math.Sin(PdfHelpers.aezt(Rotation))) * aguk;
		double offsetLeft = Math.Abs(Math.Sin(PdfHelpers.aezt(Rotation))) * agul + Math.Abs(Math.Cos(PdfHelpers.aezt(Rotation))) * aguk;
		for (int index = 0; index < 4; index++) {
			corners[index].bico -= offsetLeft;
			corners[index].bicp = RotatedHeight + offsetTop - corners[index].bicp;
		}
		return corners;
	}

	protected double ComputeGlyphOffset(Matrix2 a, Matrix2 b, TextSegment c, double d, double e)
	{
		Matrix2 fontMatrix = c.bicd.agku.afvd();
		// Type3 fonts with bidl strictly between 1 and 160 scale by 100, and any font with bidl
		// above 160 by 1000. A value of exactly 160 scales by neither.
		if (c.bicd.bidl > 1d && c.bicd.bidl < 160d && c.bicd.Type == PDFCore.Font.FontType.Type3) {
			fontMatrix[0, 0] = (fontMatrix[0, 0] * 100d);
			fontMatrix[1, 1] = (fontMatrix[1, 1] * 100d);
		}
		else {
			if (c.bicd.bidl > 160d) {
				fontMatrix[0, 0] = (fontMatrix[0, 0] * 1000d);
				fontMatrix[1, 1] = (fontMatrix[1, 1] * 1000d);
			}
		}
		// x is scaled by agfu * agfr / 100 and y by agfu. The products keep a's and b's own
		// translations.
		fontMatrix[0, 0] = (fontMatrix[0, 0] * (c.bicb.agfu * (c.bicb.agfr / 100d)));
		fontMatrix[1, 1] = (fontMatrix[1, 1] * c.bicb.agfu);
		Matrix2 startMatrix = fontMatrix * a.afvd();
		startMatrix[2, 0] = (a[2, 0] * 1d);
		startMatrix[2, 1] = (a[2, 1] * 1d);
		Matrix2 endMatrix = fontMatrix * b;
		endMatrix[2, 0] = (b[2, 0] * 1d);
		endMatrix[2, 1] = (b[2, 1] * 1d);
		double fontSize = GetScaledFontSize(c);
		double deltaX = (endMatrix[2, 0] - startMatrix[2, 0]) * ScaleX;
		double deltaY = (endMatrix[2, 1] - startMatrix[2, 1]) * agwe;
		double length = Math.Sqrt(Math.Pow(deltaX, 2d) + Math.Pow(deltaY, 2d));
		double skew = ComputeSkewOffsetX(startMatrix.bibd, length, fontSize);
		// d cancels out, so the result is agwe * (e - a[2,1]) + Ratio2 + skew. With e 700, a[2,1]
		// 650 and agwe 2, the base part is 100.
		return agwe * (e - d - (a[2, 1] - d)) + Ratio2 + skew;
	}
}
