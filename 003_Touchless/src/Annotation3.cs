/*
 * Annotation base that keeps its data in a PDF dictionary (base.Properties) and exposes it as
 * typed properties. String getters fall back to an empty string, and the three flag properties
 * toggle bits of the "Ff" number, which may be inherited through the "Parent" chain. The four
 * appearance properties lazily cache Appearance objects that are loaded from, and written back to,
 * the "AS" sub-dictionary. FullName reads and writes the same "Parent" chain to build or split a
 * dotted name. Static helpers copy dictionary entries and brush and appearance state between
 * annotations, and DrawBackground and DrawBorder paint a filled box and a styled border into an
 * ImageContent sized Width2 by Height2.
 */
using Bytescout.PDF;
using System;
using System.Runtime.CompilerServices;
using System.Text;

internal abstract class Annotation3 : AnnotationBase2
{
	/// <summary>
	/// Per-key caches for the "AS" entries "N", "D", "R" and "F". Null means the entry is not
	/// loaded or has been removed, so the getters try to load it again on every call while the
	/// cache is null.
	/// </summary>
	private Appearance normalAppearance;

	private Appearance rolloverAppearance;

	private Appearance downAppearance;

	private Appearance alternateAppearance;

	/// <summary>
	/// Held only in memory; unlike the other properties it is never written to the dictionary.
	/// </summary>
	private string appearanceState;

	public string AppearanceState
	{
		get
		{
			return this.appearanceState;
		}
		internal set
		{
			this.appearanceState = value;
		}
	}

	public string Name
	{
		get
		{
			// Returns an empty string when the entry is missing or is not a PdfString. The setter
			// ignores null, so the name cannot be cleared through it.
			PdfString text = base.Properties["Name"] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			return "";
		}
		internal set
		{
			if (value == null)
			{
				return;
			}
			base.Properties.Set("Name", new PdfString(value, false));
		}
	}

	public string FullName
	{
		get
		{
			// Starts from this annotation's own "T". If there is none, a LinkAnnotation2 uses its
			// non-empty DefaultName instead. Each ancestor's "T" is then inserted at the front
			// together with the separator, so with own "c", parent "b" and grandparent "a" the
			// result is "a", sep, "b", sep, "c". Ancestors without "T" are skipped, but the walk
			// still continues past them.
			StringBuilder stringBuilder = new StringBuilder();
			PdfString text = base.Properties["T"] as PdfString;
			if (text != null)
			{
				stringBuilder.Append(text.GetText());
			}
			else
			{
				bool flag = this is LinkAnnotation2;
				if (flag && (this as LinkAnnotation2).DefaultName != "")
				{
					stringBuilder.Append((this as LinkAnnotation2).DefaultName);
				}
			}
			PdfDictionary2 parent = base.Properties["Parent"] as PdfDictionary2;
			while (parent != null)
			{
				PdfString parentText = parent["T"] as PdfString;
				if (parentText != null)
				{
					stringBuilder.Insert(0, parentText.GetText() + StringTable.Get(281611));
				}
				parent = (parent["Parent"] as PdfDictionary2);
			}
			return stringBuilder.ToString();
		}
		internal set
		{
			if (value == null)
			{
				return;
			}
			// Splits on '.', so "a.b.c" gives ["a","b","c"]. The last segment belongs to this
			// annotation and the earlier ones go to ancestors. A trailing dot such as "a.b."
			// leaves an empty last segment, and then "TU" is removed instead of set.
			string[] array = value.Split(new char[]
			{
				"."[0]
			});
			bool flag = array[array.Length - 1] != "";
			if (flag)
			{
				string text = "";
				// When both entries exist, text becomes what is left of T's string form after
				// removing TU's string form, and it is appended again after the new segment. For
				// example, with "x" and "x_1" the kept suffix is "_1", so "T" becomes the new
				// segment followed by "_1".
				bool flag2 = base.Properties["TU"] != null && base.Properties["T"] != null;
				if (flag2)
				{
					string value2 = base.Properties["TU"].ToString();
					text = base.Properties["T"].ToString().Replace(value2, "");
				}
				base.Properties.Set("TU", new PdfString(array[array.Length - 1], false));
				// "T" is only rewritten if it already exists, while "TU" is always set on this
				// branch.
				bool flag3 = base.Properties["T"] != null;
				if (flag3)
				{
					base.Properties.Set("T", new PdfString(array[array.Length - 1] + text, false));
				}
			}
			else
			{
				base.Properties.Remove("TU");
			}
			// Ancestors receive only "TU", never "T". Once the chain runs out, any remaining
			// leading segments are dropped.
			PdfDictionary2 parent = base.Properties["Parent"] as PdfDictionary2;
			// The parent is advanced inside this loop, so each remaining segment writes to the
			// next ancestor up the chain.
			for (int i = array.Length - 2; i >= 0; i--)
			{
				bool flag4 = parent == null;
				if (flag4)
				{
					break;
				}
				parent.Set("TU", new PdfString(array[i], false));
				parent = (parent["Parent"] as PdfDictionary2);
			}
		}
	}

	internal string Contents
	{
		get
		{
			// Stored under the "DefaultName" key. The setter turns null into an empty string, so
			// unlike Name and Title it always writes an entry.
			PdfString text = base.Properties["DefaultName"] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			return "";
		}
		set
		{
			string text = value;
			while (text == null)
			{
				value = "";
				break;
			}
			base.Properties.Set("DefaultName", new PdfString(value, false));
		}
	}

	public override bool ReadOnly
	{
		get
		{
			// ReadOnly, Hidden2 and Printable map to 1-based bits 1, 2 and 3 (values 1, 2 and 4)
			// of Flags2. A set reads the possibly inherited value and writes the result into this
			// dictionary's own "Ff".
			return this.GetFlag(1);
		}
		set
		{
			this.SetFlag(1, value);
		}
	}

	public bool Hidden2
	{
		get
		{
			return this.GetFlag(2);
		}
		set
		{
			this.SetFlag(2, value);
		}
	}

	public bool Printable
	{
		get
		{
			return this.GetFlag(3);
		}
		set
		{
			this.SetFlag(3, value);
		}
	}

	public Appearance NormalAppearance
	{
		get
		{
			Appearance result;
			// The loop body runs at most once. It loads from "AS" when the cache is empty, and if
			// no entry exists the getter returns null.
			while ((result = this.normalAppearance) == null)
			{
				this.LoadAppearance("N");
				break;
			}
			return this.normalAppearance;
		}
		set
		{
			this.SetAppearance(value, "N");
		}
	}

	public Appearance RolloverAppearance
	{
		get
		{
			Appearance result;
			// Uses key "D". StoreAppearance routes "D" to rolloverAppearance, so the key here and
			// the mapping there must change together.
			while ((result = this.rolloverAppearance) == null)
			{
				this.LoadAppearance("D");
				break;
			}
			return this.rolloverAppearance;
		}
		set
		{
			this.SetAppearance(value, "D");
		}
	}

	public Appearance DownAppearance
	{
		get
		{
			Appearance result;
			// Uses key "R", which StoreAppearance routes to downAppearance.
			while ((result = this.downAppearance) == null)
			{
				this.LoadAppearance("R");
				break;
			}
			return this.downAppearance;
		}
		set
		{
			this.SetAppearance(value, "R");
		}
	}

	public Appearance AlternateAppearance
	{
		get
		{
			Appearance result;
			while ((result = this.alternateAppearance) == null)
			{
				this.LoadAppearance("F");
				break;
			}
			return this.alternateAppearance;
		}
		set
		{
			this.SetAppearance(value, "F");
		}
	}

	internal string Title
	{
		get
		{
			// Same "TU" entry that the FullName setter writes. A null value is ignored.
			PdfString text = base.Properties["TU"] as PdfString;
			if (text != null)
			{
				return text.GetText();
			}
			return "";
		}
		set
		{
			bool flag = value == null;
			if (!flag)
			{
				base.Properties.Set("TU", new PdfString(value, false));
			}
		}
	}

	internal uint Flags2
	{
		get
		{
			// When this dictionary has no "Ff" but has a "Parent", the loop climbs to the nearest
			// ancestor that has "Ff", or to the topmost ancestor. If no number is found the result
			// is 0. The setter writes only locally, so from then on it shadows any inherited
			// value.
			PdfNumber number = base.Properties["Ff"] as PdfNumber;
			bool flag = number == null && base.Properties["Parent"] != null;
			if (flag)
			{
				PdfDictionary2 parent = base.Properties["Parent"] as PdfDictionary2;
				while (parent["Ff"] == null && parent["Parent"] != null)
				{
					parent = (parent["Parent"] as PdfDictionary2);
				}
				number = (parent["Ff"] as PdfNumber);
			}
			bool flag2 = number != null;
			if (flag2)
			{
				return (uint)number.GetValue();
			}
			return 0u;
		}
		set
		{
			base.Properties.Set("Ff", new PdfNumber(value));
		}
	}

	internal Annotation3(float leftSideBound, float topSideBound, float rightSideBound, float bottomSideBound, string name, PdfDocument3 document) : base(leftSideBound, topSideBound, rightSideBound, bottomSideBound, document)
	{
		// An empty name is rejected as well as null, both with ArgumentNullException.
		if (string.IsNullOrEmpty(name))
		{
			throw new System.ArgumentNullException(StringTable.Get(281714));
		}
		this.Name = name;
	}

	/// <summary>
	/// Wraps an existing dictionary and writes nothing to it.
	/// </summary>
	internal Annotation3(PdfDictionary2 objectDictionary, PdfDocument3 document) : base(objectDictionary, document)
	{
	}

	internal static void CopyAppearanceData(PdfDictionary2 source, PdfDictionary2 target)
	{
		// Each listed key is cloned only when present in the source. "Kids" is set as the same
		// object, so source and target share it. "Tabs" and "TU" are copied only when they are
		// dictionaries, after conversion by the helpers.
		string[] array = new string[]
		{
			"AP",
			"AA",
			"A",
			"BS",
			"Border",
			"P",
			"F",
			"Subtype"
		};
		for (int i = 0; i < array.Length; i++)
		{
			PdfObject entry = source[array[i]];
			while (entry != null)
			{
				target.Set(array[i], entry.Clone());
				break;
			}
		}
		PdfDictionary2 kids = source["Kids"] as PdfDictionary2;
		bool flag = kids != null;
		if (flag)
		{
			target.Set("Kids", kids);
		}
		PdfDictionary2 tabs = source["Tabs"] as PdfDictionary2;
		bool flag2 = tabs != null;
		if (flag2)
		{
			target.Set("Tabs", BorderSettings.ExtractBorderData(tabs));
		}
		PdfDictionary2 tooltip = source["TU"] as PdfDictionary2;
		bool flag3 = tooltip != null;
		if (flag3)
		{
			target.Set("TU", AnnotationInfo.ExtractTextData(tooltip));
		}
	}

	internal void DrawBackground(ImageContent content)
	{
		// Fills the whole box with StrokeStyle when it is set, and draws nothing otherwise.
		bool flag = this.StrokeStyle != null;
		if (flag)
		{
			BrushBase image = new SolidBrush2(this.StrokeStyle);
			content.FillRectangle(image, new System.Drawing.RectangleF(0f, 0f, this.Width2, this.Height2));
		}
	}

	internal void DrawBorder(ImageContent content)
	{
		// The pen takes its colour from FillStyle and its width from GraphicsState.Thickness.
		// Underline draws a single line along y = Height2 - width/2 and stops there. Every other
		// style strokes a rectangle inset by half the width, so the stroke stays inside the box:
		// with width 2 on 100x50 the rectangle is (1, 1, 98, 48).
		ColorModel fillStyle = this.FillStyle;
		if (fillStyle == null)
		{
			return;
		}
		Annotation4 pen = new PathSink(this.FillStyle);
		pen.LineWidth = this.GraphicsState.Thickness;
		if (this.GraphicsState.LineEnding == BorderStyleKind.Underline)
		{
			content.StrokeLine(pen, 0f, this.Height2 - pen.LineWidth / 2f, this.Width2, this.Height2 - pen.LineWidth / 2f);
			return;
		}
		System.Drawing.RectangleF rect = new System.Drawing.RectangleF(pen.LineWidth / 2f, pen.LineWidth / 2f, this.Width2 - pen.LineWidth, this.Height2 - pen.LineWidth);
		if (this.GraphicsState.LineEnding == BorderStyleKind.Dashed)
		{
			pen.DashPattern = this.GraphicsState.DashPattern;
		}
		content.StrokeRectangle(pen, rect);
		// Inset adds two mid-grey lines of the same width along the y = 1.5w and x = 1.5w edges.
		if (this.GraphicsState.LineEnding == BorderStyleKind.Inset)
		{
			Annotation4 shadowPen = new PathSink(new RgbColor(128, 128, 128));
			shadowPen.LineWidth = this.GraphicsState.Thickness;
			content.StrokeLine(shadowPen, shadowPen.LineWidth, 1.5f * shadowPen.LineWidth, this.Width2 - shadowPen.LineWidth, 1.5f * shadowPen.LineWidth);
			content.StrokeLine(shadowPen, 1.5f * shadowPen.LineWidth, 1.5f * shadowPen.LineWidth, 1.5f * shadowPen.LineWidth, this.Height2 - shadowPen.LineWidth);
		}
		// Only Inset and Beveled continue from here, adding a light-grey band between the insets t
		// and 2t along the y = Height2 and x = Width2 sides.
		if (this.GraphicsState.LineEnding != BorderStyleKind.Inset && this.GraphicsState.LineEnding != BorderStyleKind.Beveled)
		{
			return;
		}
		float thickness = this.GraphicsState.Thickness;
		GraphicsPath2 path = new GraphicsPath2();
		path.MoveTo(thickness, this.Height2 - thickness);
		path.LineTo(2f * thickness, this.Height2 - 2f * thickness);
		path.LineTo(this.Width2 - 2f * thickness, this.Height2 - 2f * thickness);
		path.LineTo(this.Width2 - 2f * thickness, 2f * thickness);
		path.LineTo(this.Width2 - thickness, thickness);
		path.LineTo(this.Width2 - thickness, this.Height2 - thickness);
		path.CloseFigure();
		BrushBase shadingFill = new SolidBrush2(new RgbColor(192, 192, 192));
		content.FillPath(shadingFill, path);
	}

	internal static void CopyTo(Annotation3 source, Annotation3 target)
	{
		// Reading the source appearances may lazily load them. Each appearance setter copies into
		// the target's Document, and a null value removes the target's "AS" entry.
		target.FillBrush = source.FillBrush;
		target.StrokeBrush = source.StrokeBrush;
		target.TextBrush = source.TextBrush;
		target.ShadowBrush = source.ShadowBrush;
		target.GlowBrush = source.GlowBrush;
		target.HighlightBrush = source.HighlightBrush;
		target.BorderBrush = source.BorderBrush;
		target.HoverBrush = source.HoverBrush;
		target.PressedBrush = source.PressedBrush;
		target.DisabledBrush = source.DisabledBrush;
		target.NormalAppearance = source.NormalAppearance;
		target.RolloverAppearance = source.RolloverAppearance;
		target.DownAppearance = source.DownAppearance;
		target.AlternateAppearance = source.AlternateAppearance;
		target.DefaultBrush = source.DefaultBrush;
	}

	private bool GetFlag(byte bit)
	{
		// Bit is 1-based. With Flags2 = 132 and bit 3, 132 >> 2 = 33, which is odd, so the result
		// is true.
		return (this.Flags2 >> (bit - 1)) % 2u != 0u;
	}

	private void SetFlag(byte bit, bool value)
	{
		bool flag = value;
		if (flag)
		{
			// Setting bit 1 on 132 gives 133, and clearing bit 3 on 132 gives 128.
			this.Flags2 |= 1u << (bit - 1);
		}
		else
		{
			this.Flags2 &= ~(1u << (bit - 1));
		}
	}

	private void LoadAppearance(string key)
	{
		// A missing "AS" dictionary, or a missing or non-dictionary entry under the key, leaves
		// the cache null.
		PdfDictionary2 states = base.Properties["AS"] as PdfDictionary2;
		bool flag = states == null;
		if (flag)
		{
			return;
		}
		PdfDictionary2 dictionary = states[key] as PdfDictionary2;
		bool flag2 = dictionary == null;
		if (!flag2)
		{
			this.StoreAppearance(new Appearance(dictionary, base.Document), key);
		}
	}

	private void SetAppearance(Appearance appearance, string key)
	{
		// Clears the cache and removes the key. "AS" itself is dropped once empty, so no empty
		// dictionary is left behind.
		if (appearance == null)
		{
			this.StoreAppearance(null, key);
			PdfDictionary2 states = base.Properties["AS"] as PdfDictionary2;
			if (states == null)
			{
				return;
			}
			states.Remove(key);
			if (states.Count == 0)
			{
				base.Properties.Remove("AS");
			}
			return;
		}
		// Caches a copy made for this annotation's document and stores its dictionary. "AS" is
		// created, or replaced if its current value is not a dictionary.
		Appearance copy = (Appearance)appearance.Copy(base.Document);
		this.StoreAppearance(copy, key);
		bool flag = !(base.Properties["AS"] is PdfDictionary2);
		if (flag)
		{
			base.Properties.Set("AS", new PdfDictionary2());
		}
		((PdfDictionary2)base.Properties["AS"]).Set(key, copy.GetDictionary());
	}

	private void StoreAppearance(Appearance appearance, string key)
	{
		// Any key other than "N", "D", "R" or "F" is ignored.
		bool flag = key == "N";
		if (flag)
		{
			this.normalAppearance = appearance;
		}
		else
		{
			bool flag2 = key == "D";
			if (flag2)
			{
				this.rolloverAppearance = appearance;
			}
			else
			{
				bool flag3 = key == "R";
				if (flag3)
				{
					this.downAppearance = appearance;
				}
				else
				{
					bool flag4 = key == "F";
					if (flag4)
					{
						this.alternateAppearance = appearance;
					}
				}
			}
		}
	}
}
