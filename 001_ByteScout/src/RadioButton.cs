/*
 * Draws and stores a radio-button widget whose "on" state is named after its group name. That name
 * is both a key in the normal appearance dictionary and the value written to the state entries.
 * Reset builds two appearance streams: a bare circle for the off state, and a circle with a dot
 * stored under the group name. Checked writes the state into the widget's own properties and its
 * parent, and GroupName renames those keys and values together. When loaded from a dictionary, the
 * group name is recovered from the normal appearance keys. CreateFor attaches the widget itself
 * the first time and clones it into a new widget once it already sits on a page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

internal class RadioButton : Element2
{
	private string groupName;
	public override ElementKind2 Appearance
	{
		get
		{
			return ElementKind2.RadioButton;
		}
	}
	public bool Checked
	{
		get
		{
			// Order of checks: the widget's own state name, then the parent's value compared with
			// the group name, then the default-state entry. A missing default-state entry counts
			// as checked.
			PdfName state = this.Properties[ResourceStrings.DecodeString("", 63245)] as PdfName;
			if (state != null)
			{
				return state.GetName() != ResourceStrings.DecodeString("", 63461);
			}
			PdfDictionary2 parent = this.Properties[ResourceStrings.DecodeString("", 58180)] as PdfDictionary2;
			if (parent != null)
			{
				PdfName parentValue = parent[ResourceStrings.DecodeString("", 57826)] as PdfName;
				if (parentValue != null && this.groupName == parentValue.GetName())
				{
					return true;
				}
				return false;
			}
			PdfName defaultState = this.Properties[ResourceStrings.DecodeString("", 59637)] as PdfName;
			if (defaultState == null)
			{
				return true;
			}
			if (defaultState.GetName() == ResourceStrings.DecodeString("", 63461))
			{
				return false;
			}
			return true;
		}
		set
		{
			PdfName state;
			if (value)
			{
				// The on state is written as the group name itself, matching the key that Reset
				// uses for the dotted appearance.
				state = new PdfName(this.groupName);
			}
			else
			{
				state = new PdfName(ResourceStrings.DecodeString("", 60843));
			}
			PdfDictionary2 properties = this.Properties;
			properties.Set(ResourceStrings.DecodeString("", 62415), state);
			PdfDictionary2 parent = this.Properties[ResourceStrings.DecodeString("", 60169)] as PdfDictionary2;
			if (parent != null)
			{
				// The same state name goes into two parent entries, so the parent's value follows
				// this button.
				parent.Set(ResourceStrings.DecodeString("", 62935), state);
				parent.Set(ResourceStrings.DecodeString("", 60282), state);
			}
		}
	}
	public string GroupName
	{
		get
		{
			return this.groupName;
		}
		set
		{
			// Null or empty names are rejected. The on appearance moves from the old key to the
			// new one. The parent value and the widget's own state are renamed only when they
			// currently equal the old name. An exception anywhere in the block is caught and ends
			// the rename, so groupName changes only after every earlier step has succeeded.
			if (string.IsNullOrEmpty(value))
			{
				throw new ArgumentNullException();
			}
			try
			{
				PdfDictionary2 normal = (this.Properties[ResourceStrings.DecodeString("", 60939)] as PdfDictionary2)[ResourceStrings.DecodeString("", 58645)] as PdfDictionary2;
				PdfObject onAppearance = normal[this.groupName];
				normal.Remove(this.groupName);
				PdfDictionary2 parent = this.Properties[ResourceStrings.DecodeString("", 58176)] as PdfDictionary2;
				if (parent != null)
				{
					PdfName parentValue = parent[ResourceStrings.DecodeString("", 60329)] as PdfName;
					if (parentValue != null && parentValue.GetName() == this.groupName)
					{
						parent.Set(ResourceStrings.DecodeString("", 60329), new PdfName(value));
						parent.Set(ResourceStrings.DecodeString("", 61674), new PdfName(value));
					}
				}
				PdfName state = this.Properties[ResourceStrings.DecodeString("", 57916)] as PdfName;
				if (state != null && state.GetName() == this.groupName)
				{
					this.Properties.Set(ResourceStrings.DecodeString("", 57916), new PdfName(value));
				}
				this.groupName = value;
				normal.Set(this.groupName, onAppearance);
			}
			catch
			{
			}
		}
	}
	public RadioButton(float left, float top, float width, float height, string name, string group) : base(left, top, width, height, name, null)
	{
		if (string.IsNullOrEmpty(group))
		{
			throw new ArgumentNullException(ResourceStrings.DecodeString("", 62007));
		}
		Fill.Fill = new RgbColor(0, 0, 0);
		this.ReadOnly = true;
		// groupName must be set before Reset, which keys the on appearance by it. Checked = false
		// then writes the off state.
		this.groupName = group;
		this.Reset();
		base.Required = true;
		this.Checked = false;
	}
	public RadioButton(RectangleF bounds, string name, string group) : this(bounds.Left, bounds.Top, bounds.Width, bounds.Height, name, group)
	{
	}
	internal RadioButton(PdfDictionary2 dictionary, Context context) : base(dictionary, context)
	{
		// Falls back to a fixed name when there is no appearance dictionary, no normal dictionary
		// or no keys. A single key is used as it is. With two or more keys, the first is used
		// unless it equals a fixed name, in which case the second is used: for keys {A, B} where A
		// is that name, the result is B.
		PdfDictionary2 appearance = dictionary[ResourceStrings.DecodeString("", 59753)] as PdfDictionary2;
		if (appearance == null)
		{
			this.groupName = ResourceStrings.DecodeString("", 60499);
			return;
		}
		PdfDictionary2 normal = appearance[ResourceStrings.DecodeString("", 58590)] as PdfDictionary2;
		if (normal == null)
		{
			this.groupName = ResourceStrings.DecodeString("", 60499);
			return;
		}
		string[] keys = normal.GetKeys();
		if (keys.Length == 0)
		{
			this.groupName = ResourceStrings.DecodeString("", 60499);
			return;
		}
		if (keys.Length == 1)
		{
			this.groupName = keys[0];
			return;
		}
		this.groupName = ((keys[0] == ResourceStrings.DecodeString("", 58603)) ? keys[1] : keys[0]);
	}
	internal override LayoutElement CreateFor(Context context, Annotation annotation)
	{
		// On the first call this instance attaches to the context and the annotation. Later calls
		// leave it in place and build a copy from its properties.
		if (this.Page == null)
		{
			this.Attach(context);
			this.AttachToPage(annotation, true);
			return this;
		}
		PdfDictionary2 properties = PropertyCopier.ExtractProperties(this.Properties);
		FormField.CopyDictionaryEntries(this.Properties, properties);
		RadioButton copy = new RadioButton(properties, context);
		// The copy is attached to the current page first and then to the annotation, and finally
		// takes this button's appearance state.
		copy.AttachToPage(this.Page, false);
		copy.AttachToPage(annotation, true);
		FormField.CopyAppearanceState(this, copy);
		return copy;
	}
	internal override void Attach(Context context)
	{
		// Passes the context to each non-null brush and appearance; null ones are skipped.
		this.Owner = context;
		if (this.FillBrush != null)
		{
			this.FillBrush.Propagate(context);
		}
		if (this.LineBrush != null)
		{
			this.LineBrush.Propagate(context);
		}
		if (this.TextBrush != null)
		{
			this.TextBrush.Propagate(context);
		}
		if (this.ShadowBrush != null)
		{
			this.ShadowBrush.Propagate(context);
		}
		if (this.HighlightBrush != null)
		{
			this.HighlightBrush.Propagate(context);
		}
		if (this.HoverBrush != null)
		{
			this.HoverBrush.Propagate(context);
		}
		if (this.PressedBrush != null)
		{
			this.PressedBrush.Propagate(context);
		}
		if (this.DisabledBrush != null)
		{
			this.DisabledBrush.Propagate(context);
		}
		if (this.FocusBrush != null)
		{
			this.FocusBrush.Propagate(context);
		}
		if (this.SelectedBrush != null)
		{
			this.SelectedBrush.Propagate(context);
		}
		if (this.NormalAppearance != null)
		{
			this.NormalAppearance.Propagate(context);
		}
		if (this.RollOverAppearance != null)
		{
			this.RollOverAppearance.Propagate(context);
		}
		if (this.DownAppearance != null)
		{
			this.DownAppearance.Propagate(context);
		}
		if (this.AlternateAppearance != null)
		{
			this.AlternateAppearance.Propagate(context);
		}
		if (this.BackgroundBrush != null)
		{
			this.BackgroundBrush.Propagate(context);
		}
	}
	internal override void Reset()
	{
		// Every call regenerates both streams and replaces the whole appearance dictionary, so
		// earlier appearance entries are lost.
		PdfDictionary2 appearance = new PdfDictionary2();
		PdfDictionary2 normal = new PdfDictionary2();
		PageTemplate offState = new PageTemplate(this.Width, this.Height, new float[]
		{
			1f,
			0f,
			0f,
			1f,
			0f,
			0f
		});
		PageTemplate onState = new PageTemplate(this.Width, this.Height, new float[]
		{
			1f,
			0f,
			0f,
			1f,
			0f,
			0f
		});
		this.DrawCircle(offState);
		normal.Set(ResourceStrings.DecodeString("", 61367), offState.GetDocument());
		this.DrawCircle(onState);
		this.DrawDot(onState);
		normal.Set(this.groupName, onState.GetDocument());
		appearance.Set(ResourceStrings.DecodeString("", 59212), normal);
		this.Properties.Set(ResourceStrings.DecodeString("", 61965), appearance);
	}
	private void DrawCircle(PageTemplate template)
	{
		if (this.StartCap != null)
		{
			ShapeBase fill = new SolidFillShape(this.StartCap);
			template.FillCircle(fill, this.Width / 2f, this.Height / 2f, Math.Min(this.Width, this.Height) / 2f - this.Outline.Thickness);
		}
		if (this.EndCap != null)
		{
			ShapeBase2 stroke = new PathShape2(this.EndCap);
			stroke.LineWidth = this.Outline.Thickness;
			template.StrokeCircle(stroke, this.Width / 2f, this.Height / 2f, Math.Min(this.Width, this.Height) / 2f - this.Outline.Thickness);
		}
	}
	private void DrawDot(PageTemplate template)
	{
		// The dot uses a quarter of the smaller side, less the thickness: 14/4 − 1 = 2.5 for the
		// 20×14 example. It is filled with EndCap when set, and otherwise with a default
		// SolidFillShape.
		ShapeBase fill = (this.EndCap == null) ? new SolidFillShape() : new SolidFillShape(this.EndCap);
		template.FillCircle(fill, this.Width / 2f, this.Height / 2f, Math.Min(this.Width, this.Height) / 4f - this.Outline.Thickness);
	}
}
