/*
 * Models a PDF list box form field whose state is its annotation dictionary (Properties). The
 * three selection properties each write a pair of parallel arrays into that dictionary, one of
 * item indices and one of item captions, and then redraw the field. UpdateAppearance rebuilds the
 * whole appearance from scratch: background, border, selection highlights and then the item text.
 * CreateCopy either clones the dictionary into a new list box for another page or rebinds this
 * instance, through __n00adc16d877049d9b92debd8, to the target document.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

/// <summary>
/// Represents a 'List Box' form field annotation.
/// 
/// A list box is an array of text items displayed in a scrollable list from which the user can select one or more items.
/// </summary>
internal class ListBoxAnnotation : Annotation2
{
	public override Bytescout.PDF.AnnotationType Type
	{
		get 
		{
			return Bytescout.PDF.AnnotationType.ListBox;
		}
	}
	/// <summary>
	/// Determines whether listbox supports multiple selection.
	/// </summary>
	public bool MultiSelect
	{
		get
		{
			return bjmb;
		}
		set
		{
			bjmb = value;
		}
	}

	public ListBoxAnnotation(float left, float top, float width, float height, string name) :
		base(left, top, width, height, name, null) { ; }

	public ListBoxAnnotation(RectangleF rectangle, string name) :
		this(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height, name) { ; }

	/// <summary>
	/// Wraps an existing dictionary, so the selection and appearance state come from whatever that
	/// dictionary already holds.
	/// </summary>
	internal ListBoxAnnotation(PdfDictionary2 dictionary, PdfDocument3 documentbase) :
		base(dictionary, documentbase) { ; }

	//---------------------------------------------------------------------

	/// <summary>
	/// Specifies zero-based selected values (item indices).
	/// </summary>
	public int[] SelectedIndices
	{
		get
		{
			// Entries that are not numbers stay 0 in the result, so one stray entry reads as a
			// selection of the first item. Without an array, null is returned rather than an empty
			// array.
			PdfObject selected_object = Properties[StringTable.bdnr(282438)];
			
			if (selected_object != null && selected_object is PdfArray)
			{
				PdfArray selected_indexes = (PdfArray)selected_object;

				int[] selected_values = new int[selected_indexes.Count];
				for (int i = 0; i < selected_indexes.Count; ++i)
				{
					if (selected_indexes[i] is PdfNumber)
						selected_values[i] = (int)(selected_indexes[i] as PdfNumber).GetValue();
				}

				return selected_values;
			}

			return null;
		}
		set
		{
			if (value != null)
			{
				// The index and caption arrays are built in step, so entry k of one always matches
				// entry k of the other.
				PdfArray selected_indexes = new PdfArray();
				PdfArray selected_captions = new PdfArray();

				for (int i = 0; i < value.Length; ++i)
				{
					// Out-of-range indices are dropped silently. With three items, [0, 5, -1]
					// stores only [0], along with the caption of item 0. Duplicate indices are
					// kept.
					if (value[i] >= 0 && value[i] < bjma.Count)
					{
						selected_indexes.Add(new PdfNumber(value[i]));
						selected_captions.Add(new PdfString(bjma[value[i]], false));
					}
				}

				Properties.Set(StringTable.bdnr(282432), selected_indexes);
				Properties.Set(StringTable.bdnr(282434), selected_captions);
			}
			else
			{
				// Null clears both entries, while an empty array stores two empty arrays. Either
				// way the appearance is redrawn below.
				Properties.Remove(StringTable.bdnr(282432));
				Properties.Remove(StringTable.bdnr(282434));
			}

			UpdateAppearance();
		}
	}

	/// <summary>
	/// Specifies selected value texts.
	/// </summary>
	public string[] SelectedValues
	{
		get
		{
			// Each stored index is turned back into the caption at that position. Non-number
			// entries stay null in the result.
			PdfObject selected_object = Properties[StringTable.bdnr(282460)];
			
			if (selected_object != null && selected_object is PdfArray)
			{
				PdfArray selected_indexes = (PdfArray)selected_object;

				string[] selected_values = new string[selected_indexes.Count];
				for (int i = 0; i < selected_indexes.Count; ++i)
				{
					if (selected_indexes[i] is PdfNumber)
					{
						int value_index = (int)(selected_indexes[i] as PdfNumber).GetValue();
						selected_values[i] = bjma[value_index];
					}
				}

				return selected_values;
			}

			return null;
		}
		set
		{
			if (value != null)
			{
				// Get indixes for values
				int[] values_indexes = new int[value.Length];
				for (int i = 0; i < value.Length; ++i)
				{
					values_indexes[i] = -1;

					for (int j = 0; j < bjma.Count; ++j)
					{
						if (bjma.apsy(j) + StringTable.bdnr(282458) + j.ToString() == value[i])
						{
							values_indexes[i] = j;
							break;
						}
					}

					if (values_indexes[i] == -1)
					{
						for (int j = 0; j < bjma.Count; ++j)
						{
							if (bjma[j] == value[i])
							{
								values_indexes[i] = j;
								break;
							}
						}
					}
				}

				PdfArray selected_indexes = new PdfArray();
				PdfArray selected_captions = new PdfArray();

				for (int i = 0; i < values_indexes.Length; ++i)
				{
					// Strings that matched nothing keep -1 and are left out, so the stored arrays
					// can be shorter than the input.
					if (values_indexes[i] > -1)
					{
						selected_indexes.Add(new PdfNumber(values_indexes[i]));
						selected_captions.Add(new PdfString(bjma[values_indexes[i]], false));
					}
				}

				Properties.Set(StringTable.bdnr(282462), selected_indexes);
				Properties.Set(StringTable.bdnr(282456), selected_captions);
			}
			else
			{
				Properties.Remove(StringTable.bdnr(282462));
				Properties.Remove(StringTable.bdnr(282456));
			}

			UpdateAppearance();
		}
	}

	/// <summary>
	/// Specifies selected value keys.
	/// </summary>
	public string[] ExportValues
	{
		get
		{
			PdfObject selected_object = Properties[StringTable.bdnr(282452)];
			
			if (selected_object != null && selected_object is PdfArray)
			{
				PdfArray selected_indexes = (PdfArray)selected_object;

				string[] selected_values = new string[selected_indexes.Count];
				for (int i = 0; i < selected_indexes.Count; ++i)
				{
					if (selected_indexes[i] is PdfNumber)
					{
						int value_index = (int)(selected_indexes[i] as PdfNumber).GetValue();
						// Builds the same composite form that the setter expects. For index 3 that
						// is apsy(3), then the separator, then "3".
						selected_values[i] = bjma.apsy(value_index) + StringTable.bdnr(282454) + value_index.ToString();
					}
				}

				return selected_values;
			}

			return null;
		}
		set
		{
			if (value != null)
			{
				// Get indixes for values
				int[] values_indexes = new int[value.Length];
				for (int i = 0; i < value.Length; ++i)
				{
					values_indexes[i] = -1;

					// Unlike SelectedValues, only the composite form is accepted here. A bare
					// caption finds no index and is dropped.
					for (int j = 0; j < bjma.Count; ++j)
					{
						if (bjma.apsy(j) + StringTable.bdnr(281772) + j.ToString() == value[i])
						{
							values_indexes[i] = j;
							break;
						}
					}
				}

				PdfArray selected_indexes = new PdfArray();
				PdfArray selected_captions = new PdfArray();

				for (int i = 0; i < values_indexes.Length; ++i)
				{
					if (values_indexes[i] > -1)
					{
						selected_indexes.Add(new PdfNumber(values_indexes[i]));
						selected_captions.Add(new PdfString(bjma[values_indexes[i]], false));
					}
				}

				Properties.Set(StringTable.bdnr(282448), selected_indexes);
				Properties.Set(StringTable.bdnr(282450), selected_captions);
			}
			else
			{
				Properties.Remove(StringTable.bdnr(282448));
				Properties.Remove(StringTable.bdnr(282450));
			}

			UpdateAppearance();
		}
	}

	//---------------------------------------------------------------------

	internal override void UpdateAppearance()
	{
		// A new form and dictionary are built on every call and replace any earlier appearance, so
		// nothing from a previous drawing survives. Drawing order matters: later layers paint over
		// earlier ones, so the text ends up above the background and border.
		PdfDictionary2 apdict = new PdfDictionary2();

		ImageContent apform = new ImageContent(this.Width2, this.Height2, new float[] { 1, 0, 0, 1, 0, 0 });
		DrawBackground(apform);
		DrawBorder(apform);
		this.DrawItems(apform);

		apdict.Set(StringTable.bdnr(281774), apform.GetContent());

		Properties.Set(StringTable.bdnr(281768), apdict);
	}

	internal override AnnotationBase CreateCopy(PdfDocument3 documentbase, Page page)
	{
		// A list box already on a page is not moved. Its dictionary is cloned, together with its
		// appearance data, into a new instance, and that instance is attached first to the current
		// page and then to the target page with the other flag value.
		if (Page != null)
		{
			PdfDictionary2 clone_dictionary = AnnotationSerializer.ExportProperties(Properties);
			Annotation3.CopyAppearanceData(Properties, clone_dictionary);
			Annotation2.apsj(Properties, clone_dictionary);
			ListBoxAnnotation listbox = new ListBoxAnnotation(clone_dictionary, documentbase);
			listbox.AttachPage(Page, false);
			listbox.AttachPage(page, true);
			// Reapplies the font and color from this instance, then copies the remaining state
			// from the original.
			listbox.apsk(bjlx, bjly);
			Annotation3.CopyTo(this, listbox);

			return listbox;
		}

		// A list box on no page is reused as it is: it is attached to the target page and rebound
		// to the target document.
		AttachPage(page, true);
		this.__n00adc16d877049d9b92debd8(documentbase);

		return this;
	}

	internal override void __n00adc16d877049d9b92debd8(PdfDocument3 documentbase)
	{
		// Document is set before apsk runs and before any brush or appearance receives
		// documentbase. Each nullable member is checked, so unset brushes are skipped.
		Document = documentbase;
		apsk(bjlx, bjly);

		if (FillBrush != null)
			FillBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (StrokeBrush != null)
			StrokeBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (TextBrush != null)
			TextBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (ShadowBrush != null)
			ShadowBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (GlowBrush != null)
			GlowBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (HighlightBrush != null)
			HighlightBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (BorderBrush != null)
			BorderBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (HoverBrush != null)
			HoverBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (PressedBrush != null)
			PressedBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (DisabledBrush != null)
			DisabledBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (NormalAppearance != null)
			NormalAppearance.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (RolloverAppearance != null)
			RolloverAppearance.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (DownAppearance != null)
			DownAppearance.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (AlternateAppearance != null)
			AlternateAppearance.__nab35ce479c0653a5d6ebe4c7(documentbase);

		if (DefaultBrush != null)
			DefaultBrush.__nab35ce479c0653a5d6ebe4c7(documentbase);
	}

	void DrawItems(ImageContent content)
	{
		// The border takes bjfm on each side, so the usable area is inset by twice that width.
		float border_space = this.GraphicsState.bjfm * 2f;

		// Now add text
		System.Text.StringBuilder allTexts = new System.Text.StringBuilder();
		// Items are joined with newlines and no trailing newline, so a text layout that splits on
		// lines shows one item per line. With no items the text is empty.
		for (int i = 0; i < bjma.Count; ++i)
		{
			allTexts.Append(bjma[i]);
			if (i != bjma.Count - 1)
				allTexts.Append('\n');
		}

		RenderSettings format = new RenderSettings();
		format.Style = HorizontalAlignment.Top;

		switch (bjlz)
		{
			case AutoSizeMode.Center:
				format.Alignment = VerticalAlignment.Center;
				break;
			case AutoSizeMode.Left:
				format.Alignment = VerticalAlignment.Left;
				break;
			case AutoSizeMode.Right:
				format.Alignment = VerticalAlignment.Right;
				break;
		}

		content.RestartLayer();

		// Translates the origin by the field height before anything is drawn in this layer.
		content.ApplyMatrix(1, 0, 0, 1, 0, this.Height2);

		PdfObject si = Properties[StringTable.bdnr(281771)];
		if (si != null && si is PdfArray)
		{
			PdfArray selected_indexes = (PdfArray)si;
			// Row pitch is the font measure plus 1.2, plus another 1.2 per row below. For example,
			// with bjfm = 1 and avho() = 10, the row for index 2 starts at 4.5 + 12.4 × 2 = 29.3,
			// is 11.2 high, starts at x = 1 and is Width2 − 2 wide.
			float line_step = bjlx.avho() + 1.2f;
			float font_selection = border_space + 2.5f;

			// Selection color
			BrushBase selectionColor = new SolidBrush2(new RgbColor(153, 193, 218));
			for (int i = 0; i < selected_indexes.Count; ++i)
			{
				if (selected_indexes[i] is PdfNumber)
				{
					int index = (int)(selected_indexes[i] as PdfNumber).GetValue();
					// Highlights are filled before the text is drawn so that the captions stay
					// visible on top of them. Indices are not range-checked here, so a large index
					// places a rectangle beyond the listed items.
					content.FillRect(selectionColor, this.GraphicsState.bjfm, (font_selection + (line_step + 1.2f) * index), this.Width2 - border_space, line_step);
				}
			}
		}

		// The text rectangle starts at the same offset of border_space + 2.5 as the highlights,
		// keeping rows and captions aligned.
		content.DrawTextInRectWithOptions(allTexts.ToString(), bjlx, new SolidBrush2(bjly), new RectangleF(border_space, border_space + 2.5f, this.Width2 - 2 * border_space, this.Height2 - 2 * border_space), format);
		content.EndLayer();
	}
}
