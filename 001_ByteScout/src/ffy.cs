/*
 * Defines form-widget types that keep their settings in a PdfDictionary2 and copy them when placed
 * on a second annotation. WidgetAppearance keeps nine ActionBase appearance slots. Each slot is
 * loaded lazily from its dictionary entry on first read and written back through a setter that
 * binds the value to the owning context, and StoreAppearance routes eight of them to their cache
 * field by key. Element2 maps four boolean properties onto 1-based bits of Flags3.
 * ChoiceFieldElement derives a checked state from its own or an inherited state name, writes a new
 * state to three entries, and rebuilds two appearance templates in Reset, the second with a
 * centered glyph.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Widget element whose appearance slots are cached ActionBase objects backed by entries in
/// Properties. A null field means both "not loaded yet" and "absent", so a getter repeats the
/// lookup on every read while the entry is missing.
/// </summary>
internal class WidgetAppearance : LayoutElement
{
	/// <summary>
	/// Unlike the other eight slots, this one is read from and written to its own top-level entry
	/// in Properties, never through LoadAppearance, SetAppearance or StoreAppearance.
	/// </summary>
	private ActionBase activeAppearance;

	private ActionBase normalAppearance;

	private ActionBase normalDownAppearance;

	private ActionBase rollOverAppearance;

	private ActionBase rollOverDownAppearance;

	private ActionBase offAppearance;

	private ActionBase offDownAppearance;

	private ActionBase offRollOverAppearance;

	private ActionBase mouseDownAppearance;

	public override ElementKind2 Appearance
	{
		get
		{
			return ElementKind2.Widget;
		}
	}

	internal ActionBase ActiveAppearance
	{
		get
		{
			if (activeAppearance == null)
			{
				PdfDictionary2 dictionary = Properties[ResourceStrings.DecodeString("", 57538)] as PdfDictionary2;
				// An ActionBase is created only when the entry is a PdfDictionary2; otherwise null
				// is returned and the lookup is repeated next time.
				if (dictionary != null)
				{
					activeAppearance = ActionBase.Create(dictionary, Owner);
				}
			}
			return activeAppearance;
		}
		set
		{
			// Null clears both the cache and the stored entry, so a later read cannot reload the
			// old value.
			if (value == null)
			{
				activeAppearance = null;
				Properties.Remove(ResourceStrings.DecodeString("", 63343));
				return;
			}
			// The value is bound to this element's Owner before caching, and its config, not the
			// object itself, is what goes into Properties.
			activeAppearance = value.Bind(Owner);
			Properties.Set(ResourceStrings.DecodeString("", 63343), activeAppearance.GetConfig());
		}
	}

	internal ActionBase NormalAppearance
	{
		get
		{
			if (normalAppearance == null)
			{
				// LoadAppearance fills the field indirectly through StoreAppearance; if nothing is
				// stored for the key, the field stays null.
				LoadAppearance(ResourceStrings.DecodeString("", 58058));
			}
			return normalAppearance;
		}
		set
		{
			SetAppearance(value, ResourceStrings.DecodeString("", 58157));
		}
	}

	internal ActionBase NormalDownAppearance
	{
		get
		{
			if (normalDownAppearance == null)
			{
				LoadAppearance(ResourceStrings.DecodeString("", 57917));
			}
			return normalDownAppearance;
		}
		set
		{
			SetAppearance(value, ResourceStrings.DecodeString("", 59574));
		}
	}

	internal ActionBase RollOverAppearance
	{
		get
		{
			if (rollOverAppearance == null)
			{
				LoadAppearance(ResourceStrings.DecodeString("", 61260));
			}
			return rollOverAppearance;
		}
		set
		{
			SetAppearance(value, ResourceStrings.DecodeString("", 57682));
		}
	}

	internal ActionBase RollOverDownAppearance
	{
		get
		{
			if (rollOverDownAppearance == null)
			{
				LoadAppearance(ResourceStrings.DecodeString("", 63404));
			}
			return rollOverDownAppearance;
		}
		set
		{
			SetAppearance(value, ResourceStrings.DecodeString("", 60581));
		}
	}

	internal ActionBase OffAppearance
	{
		get
		{
			if (offAppearance == null)
			{
				LoadAppearance(ResourceStrings.DecodeString("", 59258));
			}
			return offAppearance;
		}
		set
		{
			SetAppearance(value, ResourceStrings.DecodeString("", 62883));
		}
	}

	internal ActionBase OffDownAppearance
	{
		get
		{
			if (offDownAppearance == null)
			{
				LoadAppearance(ResourceStrings.DecodeString("", 59662));
			}
			return offDownAppearance;
		}
		set
		{
			SetAppearance(value, ResourceStrings.DecodeString("", 60534));
		}
	}

	internal ActionBase OffRollOverAppearance
	{
		get
		{
			if (offRollOverAppearance == null)
			{
				LoadAppearance(ResourceStrings.DecodeString("", 59495));
			}
			return offRollOverAppearance;
		}
		set
		{
			SetAppearance(value, ResourceStrings.DecodeString("", 61747));
		}
	}

	internal ActionBase MouseDownAppearance
	{
		get
		{
			if (mouseDownAppearance == null)
			{
				LoadAppearance(ResourceStrings.DecodeString("", 63213));
			}
			return mouseDownAppearance;
		}
		set
		{
			SetAppearance(value, ResourceStrings.DecodeString("", 59233));
		}
	}

	internal WidgetAppearance(PdfDictionary2 properties, Context context)
		: base(properties, context)
	{
	}

	/// <summary>
	/// An element not yet on a page is reused: it takes the new context and is attached to the
	/// annotation. One already on a page is copied, so the two placements keep separate Properties.
	/// </summary>
	internal override LayoutElement CreateFor(Context context, Annotation annotation)
	{
		if (Page == null)
		{
			Attach(context);
			AttachToPage(annotation, true);
			return this;
		}
		PdfDictionary2 properties = PropertyCopier.ExtractProperties(Properties);
		// This entry and the style dictionary are cloned explicitly so that edits made to the copy
		// do not reach the source.
		PdfObject value = Properties[ResourceStrings.DecodeString("", 62895)];
		if (value != null)
		{
			properties.Set(ResourceStrings.DecodeString("", 62895), value.Clone());
		}
		PdfDictionary2 style = Properties[ResourceStrings.DecodeString("", 57460)] as PdfDictionary2;
		if (style != null)
		{
			properties.Set(ResourceStrings.DecodeString("", 57460), TextStyle.CloneStyle(style));
		}
		WidgetAppearance copy = new WidgetAppearance(properties, context);
		// The copy is attached first to the source's page with false, then to the new annotation
		// with true.
		copy.AttachToPage(Page, false);
		copy.AttachToPage(annotation, true);
		// Each getter on the source loads its slot if needed. Each setter on the copy rebinds the
		// slot to the copy's Owner and writes its config into the copy's Properties, and a null
		// slot clears the copy's entry.
		copy.ActiveAppearance = ActiveAppearance;
		copy.RollOverAppearance = RollOverAppearance;
		copy.NormalAppearance = NormalAppearance;
		copy.NormalDownAppearance = NormalDownAppearance;
		copy.RollOverDownAppearance = RollOverDownAppearance;
		copy.OffDownAppearance = OffDownAppearance;
		copy.MouseDownAppearance = MouseDownAppearance;
		copy.OffAppearance = OffAppearance;
		copy.OffRollOverAppearance = OffRollOverAppearance;
		return copy;
	}

	/// <summary>
	/// Only slots already loaded are propagated; slots still null take the new Owner later, when
	/// their getter creates them with Owner.
	/// </summary>
	internal override void Attach(Context context)
	{
		Owner = context;
		if (activeAppearance != null)
		{
			activeAppearance.Propagate(context);
		}
		if (normalAppearance != null)
		{
			normalAppearance.Propagate(context);
		}
		if (normalDownAppearance != null)
		{
			normalDownAppearance.Propagate(context);
		}
		if (rollOverAppearance != null)
		{
			rollOverAppearance.Propagate(context);
		}
		if (rollOverDownAppearance != null)
		{
			rollOverDownAppearance.Propagate(context);
		}
		if (offAppearance != null)
		{
			offAppearance.Propagate(context);
		}
		if (offDownAppearance != null)
		{
			offDownAppearance.Propagate(context);
		}
		if (offRollOverAppearance != null)
		{
			offRollOverAppearance.Propagate(context);
		}
		if (mouseDownAppearance != null)
		{
			mouseDownAppearance.Propagate(context);
		}
	}

	/// <summary>
	/// Does nothing for this type, whereas ChoiceFieldElement.Reset rebuilds its templates.
	/// </summary>
	internal override void Reset()
	{
	}

	/// <summary>
	/// Looks key up inside the container dictionary. A missing container, or an entry that is not a
	/// PdfDictionary2, leaves the cache untouched.
	/// </summary>
	private void LoadAppearance(string key)
	{
		PdfDictionary2 appearances = Properties[ResourceStrings.DecodeString("", 59617)] as PdfDictionary2;
		if (appearances == null)
		{
			return;
		}
		PdfDictionary2 dictionary = appearances[key] as PdfDictionary2;
		if (dictionary != null)
		{
			StoreAppearance(ActionBase.Create(dictionary, Owner), key);
		}
	}

	private void SetAppearance(ActionBase value, string key)
	{
		// Clearing removes the key from the container and then removes the container itself once
		// it holds nothing, so no empty dictionary is left behind.
		if (value == null)
		{
			StoreAppearance(null, key);
			PdfDictionary2 appearances = Properties[ResourceStrings.DecodeString("", 57778)] as PdfDictionary2;
			if (appearances != null)
			{
				appearances.Remove(key);
				if (appearances.Count == 0)
				{
					Properties.Remove(ResourceStrings.DecodeString("", 57778));
				}
			}
			return;
		}
		ActionBase bound = value.Bind(Owner);
		StoreAppearance(bound, key);
		// A container that is missing or not a PdfDictionary2 is replaced by a new empty one
		// before the entry is written into it.
		if (!(Properties[ResourceStrings.DecodeString("", 57778)] is PdfDictionary2))
		{
			Properties.Set(ResourceStrings.DecodeString("", 57778), new PdfDictionary2());
		}
		(Properties[ResourceStrings.DecodeString("", 57778)] as PdfDictionary2).Set(key, bound.GetConfig());
	}

	private void StoreAppearance(ActionBase value, string key)
	{
		// The hash narrows the choice to one case and the string comparison confirms it, so a
		// different key with the same hash is ignored. Keys without a case are ignored too, and
		// the active slot has no case here.
		switch (Fnv1aHasher.ComputeHash(key))
		{
		case 570421568u:
			if (key == ResourceStrings.DecodeString("", 59413))
			{
				offAppearance = value;
			}
			break;
		case 671087282u:
			if (key == ResourceStrings.DecodeString("", 59813))
			{
				mouseDownAppearance = value;
			}
			break;
		case 771752996u:
			if (key == ResourceStrings.DecodeString("", 57919))
			{
				offDownAppearance = value;
			}
			break;
		case 989862043u:
			if (key == ResourceStrings.DecodeString("", 59460))
			{
				offRollOverAppearance = value;
			}
			break;
		case 3222007936u:
			if (key == ResourceStrings.DecodeString("", 58067))
			{
				normalAppearance = value;
			}
			break;
		case 3238785555u:
			if (key == ResourceStrings.DecodeString("", 58133))
			{
				rollOverAppearance = value;
			}
			break;
		case 3490449840u:
			if (key == ResourceStrings.DecodeString("", 58573))
			{
				rollOverDownAppearance = value;
			}
			break;
		case 3708558887u:
			if (key == ResourceStrings.DecodeString("", 58278))
			{
				normalDownAppearance = value;
			}
			break;
		}
	}
}
/// <summary>
/// Base for fields whose boolean options live in bits of Flags3, numbered from 1.
/// </summary>
internal abstract class Element2 : FormField
{
	internal bool ReadOnly
	{
		get
		{
			// Bit 15 is shifted by 14, so this tests mask 0x4000.
			return GetFlag(15);
		}
		set
		{
			SetFlag(15, value);
		}
	}

	internal bool Required
	{
		get
		{
			return GetFlag(16);
		}
		set
		{
			SetFlag(16, value);
		}
	}

	internal bool NoExport
	{
		get
		{
			return GetFlag(17);
		}
		set
		{
			SetFlag(17, value);
		}
	}

	internal bool DoNotScroll
	{
		get
		{
			return GetFlag(26);
		}
		set
		{
			SetFlag(26, value);
		}
	}

	internal Element2(float x, float y, float width, float height, string name, Context context)
		: base(x, y, width, height, name, context)
	{
		// New fields get a fixed name-valued entry; the dictionary-based constructor keeps
		// whatever the dictionary already holds.
		this.Properties.Set(ResourceStrings.DecodeString("", 57857), new PdfName(ResourceStrings.DecodeString("", 58756)));
	}

	internal Element2(PdfDictionary2 properties, Context context)
		: base(properties, context)
	{
	}

	/// <summary>
	/// Shifts Flags3 right by bit - 1 and tests the low bit; for example, bit 17 tests mask
	/// 0x10000.
	/// </summary>
	private bool GetFlag(byte bit)
	{
		return ((Flags3 >> bit - 1) & 1) != 0;
	}

	private void SetFlag(byte bit, bool value)
	{
		if (value)
		{
			Flags3 |= (uint)(1 << bit - 1);
		}
		else
		{
			// -1 ^ mask is the complement of the mask, so only that bit is cleared; for bit 15 the
			// AND uses 0xFFFFBFFF.
			Flags3 &= (uint)(-1 ^ (1 << bit - 1));
		}
	}
}
internal class ChoiceFieldElement : Element2
{
	public override ElementKind2 Appearance
	{
		get
		{
			return ElementKind2.CheckBox;
		}
	}

	public bool Checked
	{
		get
		{
			// The state name is read from this dictionary first; when it is absent and a parent
			// entry exists, the nearest ancestor holding the name supplies it.
			PdfName state = this.Properties[ResourceStrings.DecodeString("", 57975)] as PdfName;
			if (state == null && this.Properties[ResourceStrings.DecodeString("", 59739)] != null)
			{
				PdfDictionary2 parent = FindAncestor(this.Properties[ResourceStrings.DecodeString("", 59739)] as PdfDictionary2, ResourceStrings.DecodeString("", 57975), ResourceStrings.DecodeString("", 59739));
				if (parent != null)
				{
					state = parent[ResourceStrings.DecodeString("", 57975)] as PdfName;
				}
			}
			if (state != null)
			{
				// Any state name other than the one compared here counts as checked, and having no
				// state at all counts as unchecked.
				return state.GetName() != ResourceStrings.DecodeString("", 61807);
			}
			return false;
		}
		set
		{
			// When the field has its own entry, or has no parent, only this field changes.
			if (this.Properties[ResourceStrings.DecodeString("", 59313)] != null || this.Properties[ResourceStrings.DecodeString("", 61609)] == null)
			{
				ApplyState(value);
				return;
			}
			PdfDictionary2 parent = FindAncestor(this.Properties[ResourceStrings.DecodeString("", 61609)] as PdfDictionary2, ResourceStrings.DecodeString("", 59313), ResourceStrings.DecodeString("", 61609));
			ApplyState(value);
			// Same-named fields on other pages are updated only when the ancestor has this extra
			// entry and the owner is a NodeAccessor. Each page's child under FullName is cast to
			// ChoiceFieldElement and updated, skipping this instance.
			if (parent == null || parent[ResourceStrings.DecodeString("", 60722)] == null || !(this.Owner is NodeAccessor))
			{
				return;
			}
			NodeAccessor pages = (NodeAccessor)this.Owner;
			for (int i = 0; i < pages.Count; i++)
			{
				ChoiceFieldElement field = (ChoiceFieldElement)pages.GetItemAt(i).Children[this.FullName];
				if (field != null && field != this)
				{
					field.ApplyState(value);
				}
			}
		}
	}

	/// <summary>
	/// Follows parentKey links until a dictionary holds key or has no parent link, and returns the
	/// last dictionary reached, which may still lack key. A reference-compared visited list stops
	/// cycles: with A to B to A and neither holding key, B is returned. A null start returns null.
	/// </summary>
	private static PdfDictionary2 FindAncestor(PdfDictionary2 start, string key, string parentKey)
	{
		List<PdfDictionary2> visited = new List<PdfDictionary2>();
		PdfDictionary2 current = start;
		while (current != null && current[key] == null && current[parentKey] != null)
		{
			visited.Add(current);
			PdfDictionary2 next = current[parentKey] as PdfDictionary2;
			if (next == null || visited.Exists(d => ReferenceEquals(d, next)))
			{
				break;
			}
			current = next;
		}
		return current;
	}

	private void ApplyState(bool isChecked)
	{
		// Default names for the two states, used as they are when no appearance dictionary exists.
		PdfName state = isChecked ? new PdfName(ResourceStrings.DecodeString("", 60095)) : new PdfName(ResourceStrings.DecodeString("", 58183));
		PdfDictionary2 appearances = this.Properties[ResourceStrings.DecodeString("", 58103)] as PdfDictionary2;
		if (appearances != null)
		{
			PdfDictionary2 normal = appearances[ResourceStrings.DecodeString("", 58787)] as PdfDictionary2;
			PdfDictionary2 down = appearances[ResourceStrings.DecodeString("", 60899)] as PdfDictionary2;
			if (!isChecked)
			{
				state = new PdfName(ResourceStrings.DecodeString("", 58183));
			}
			else
			{
				// When checked, the name comes from the first key, in GetKeys order, of the normal
				// dictionary, or of the down one if normal is empty. A key equal to the unchecked
				// name is skipped: keys [unchecked, X] give X, and [unchecked] alone falls back to
				// the default checked name.
				string[] keys = null;
				if (normal != null && normal.Count > 0)
				{
					keys = normal.GetKeys();
				}
				else if (down != null && down.Count > 0)
				{
					keys = down.GetKeys();
				}
				if (keys != null && keys.Length != 0 && keys[0] != ResourceStrings.DecodeString("", 58183))
				{
					state = new PdfName(keys[0]);
				}
				else if (keys != null && keys.Length > 1 && keys[1] != ResourceStrings.DecodeString("", 58183))
				{
					state = new PdfName(keys[1]);
				}
				else
				{
					state = new PdfName(ResourceStrings.DecodeString("", 60095));
				}
			}
		}
		// The same PdfName is written under three entries so that they always agree.
		this.Properties.Set(ResourceStrings.DecodeString("", 62196), state);
		this.Properties.Set(ResourceStrings.DecodeString("", 57847), state);
		this.Properties.Set(ResourceStrings.DecodeString("", 62982), state);
	}

	public ChoiceFieldElement(float x, float y, float width, float height, string name)
		: base(x, y, width, height, name, null)
	{
		Fill.Fill = new RgbColor(0, 0, 0);
		// Setting Checked before Reset writes the unchecked state first; Reset then replaces any
		// previous appearance entry with freshly drawn templates.
		Checked = false;
		Reset();
	}

	/// <summary>
	/// The rectangle's Left and Top are used as x and y.
	/// </summary>
	public ChoiceFieldElement(RectangleF bounds, string name)
		: this(bounds.Left, bounds.Top, bounds.Width, bounds.Height, name)
	{
	}

	internal ChoiceFieldElement(PdfDictionary2 properties, Context context)
		: base(properties, context)
	{
	}

	/// <summary>
	/// Follows the same reuse-or-copy rule as WidgetAppearance.CreateFor, but copying entries and
	/// appearance state is delegated to the FormField helpers.
	/// </summary>
	internal override LayoutElement CreateFor(Context context, Annotation annotation)
	{
		if (this.Page == null)
		{
			Attach(context);
			AttachToPage(annotation, true);
			return this;
		}
		PdfDictionary2 properties = PropertyCopier.ExtractProperties(this.Properties);
		FormField.CopyDictionaryEntries(this.Properties, properties);
		ChoiceFieldElement copy = new ChoiceFieldElement(properties, context);
		copy.AttachToPage(this.Page, false);
		copy.AttachToPage(annotation, true);
		FormField.CopyAppearanceState(this, copy);
		return copy;
	}

	/// <summary>
	/// Every brush and appearance that is not null is propagated to the new context.
	/// </summary>
	internal override void Attach(Context context)
	{
		this.Owner = context;
		if (this.FillBrush != null)
		{
			this.FillBrush.Propagate(context);
		}
		if (this.LineBrush != null)
		{
			this.LineBrush.Propagate(context);
		}
		if (TextBrush != null)
		{
			TextBrush.Propagate(context);
		}
		if (ShadowBrush != null)
		{
			ShadowBrush.Propagate(context);
		}
		if (HighlightBrush != null)
		{
			HighlightBrush.Propagate(context);
		}
		if (HoverBrush != null)
		{
			HoverBrush.Propagate(context);
		}
		if (PressedBrush != null)
		{
			PressedBrush.Propagate(context);
		}
		if (DisabledBrush != null)
		{
			DisabledBrush.Propagate(context);
		}
		if (FocusBrush != null)
		{
			FocusBrush.Propagate(context);
		}
		if (SelectedBrush != null)
		{
			SelectedBrush.Propagate(context);
		}
		if (NormalAppearance != null)
		{
			NormalAppearance.Propagate(context);
		}
		if (RollOverAppearance != null)
		{
			RollOverAppearance.Propagate(context);
		}
		if (DownAppearance != null)
		{
			DownAppearance.Propagate(context);
		}
		if (AlternateAppearance != null)
		{
			AlternateAppearance.Propagate(context);
		}
		if (this.BackgroundBrush != null)
		{
			this.BackgroundBrush.Propagate(context);
		}
	}

	/// <summary>
	/// Both templates use the field's size and an identity matrix and get the same background and
	/// border. Only the second receives the check mark, so the two states differ only by that
	/// glyph. The result is Set on Properties, replacing any earlier value.
	/// </summary>
	internal override void Reset()
	{
		PdfDictionary2 appearances = new PdfDictionary2();
		PdfDictionary2 states = new PdfDictionary2();
		PageTemplate offTemplate = new PageTemplate(this.Width11, this.Height10, new float[6] { 1f, 0f, 0f, 1f, 0f, 0f });
		PageTemplate onTemplate = new PageTemplate(this.Width11, this.Height10, new float[6] { 1f, 0f, 0f, 1f, 0f, 0f });
		PaintBackground(offTemplate);
		PaintBorder(offTemplate);
		PaintBackground(onTemplate);
		PaintBorder(onTemplate);
		DrawCheckMark(onTemplate);
		states.Set(ResourceStrings.DecodeString("", 61928), offTemplate.GetDocument());
		states.Set(ResourceStrings.DecodeString("", 59606), onTemplate.GetDocument());
		appearances.Set(ResourceStrings.DecodeString("", 59565), states);
		this.Properties.Set(ResourceStrings.DecodeString("", 61226), appearances);
	}

	/// <summary>
	/// Text is centered both ways in the full box, drawn in EndCap's colour or in black when EndCap
	/// is null. The size is the smaller side minus 2: a 12 by 20 box gives 10, and a side under 2
	/// gives zero or a negative size.
	/// </summary>
	private void DrawCheckMark(PageTemplate template)
	{
		StyleSettings settings = new StyleSettings();
		settings.Mode = TextAlignment2.Center;
		settings.Border = VerticalAlignment2.Center;
		ShapeBase brush = ((this.EndCap == null) ? new SolidFillShape(new RgbColor(0, 0, 0)) : new SolidFillShape(EndCap));
		float size = Math.Min(this.Width11, this.Height10) - 2f;
		PdfFont2 font = new PdfFont2(Bytescout.PDF.StandardFonts.ZapfDingbats, size);
		template.ShowFormattedTextInRect(ResourceStrings.DecodeString("", 58628), font, brush, new RectangleF(0f, 0f, this.Width11, this.Height10), settings);
	}
}
