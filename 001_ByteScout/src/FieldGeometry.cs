/*
 * Models a positioned, sized annotation element whose style state lives in its property
 * dictionary. Position and size forward to the base element. The colour, border and brush
 * properties are cached lazily: each getter builds its object from a nested dictionary on first
 * use. Each setter writes back to the dictionary, and the size and style setters call Reset. The
 * ten state brushes share LoadBrush, SetBrush and StoreBrush, which route a key string to its
 * cached field. The background brush has its own accessor.
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Messaging;
using System.Runtime.ConstrainedExecution;
using System.Security.Principal;
using System.Runtime.CompilerServices;
using System;
using System.Security.Policy;
using System.Runtime.Remoting.Activation;
using System.Security.Permissions;
using System.Configuration.Assemblies;
using System.Security.AccessControl;
using System.Reflection;
using System.Security;
using System.Runtime.Versioning;

/// <summary>
/// Abstract base for annotation geometry. Cached fields stay null until their getter first runs, so
/// an unread property never touches the dictionary.
/// </summary>
internal abstract class FieldGeometry : LayoutElement
{
    /// <summary>
    /// Filled by LoadOutline on the first read of Outline. Size and style accessors reach it only
    /// through that property.
    /// </summary>
    private StrokeState outline;
    private TextStyle fill;
    /// <summary>
    /// Brush caches. Null means either not yet loaded or absent from the dictionary, so a getter
    /// retries the lookup on every read until an entry appears.
    /// </summary>
    private ActionBase fillBrush;
    private ActionBase lineBrush;
    private ActionBase textBrush;
    private ActionBase shadowBrush;
    private ActionBase highlightBrush;
    private ActionBase hoverBrush;
    private ActionBase pressedBrush;
    private ActionBase disabledBrush;
    private ActionBase focusBrush;
    private ActionBase selectedBrush;
    private ActionBase backgroundBrush;
    /// <summary>
    /// Position changes pass straight to the base and, unlike the size and style setters, do not
    /// call Reset.
    /// </summary>
    public float OffsetX
    {
        get
        {
            return base.X;
        }
        set
        {
            base.X = value;
        }
    }

    public float OffsetY
    {
        get
        {
            return base.Y;
        }
        set
        {
            base.Y = value;
        }
    }

    /// <summary>
    /// Setting the width stores the value first and then calls Reset, so Reset sees the new size.
    /// </summary>
    public float Width11
    {
        get
        {
            return base.Width;
        }
        set
        {
            base.Width = value;
            this.Reset();
        }
    }

    public float Height10
    {
        get
        {
            return base.Height;
        }
        set
        {
            base.Height = value;
            this.Reset();
        }
    }

    /// <summary>
    /// Reads and writes go through Fill, so the first access adds a "BE" entry if the dictionary
    /// has none.
    /// </summary>
    public ColorModel StartCap
    {
        get
        {
            return this.Fill.Stroke;
        }
        set
        {
            this.Fill.Stroke = value;
            this.Reset();
        }
    }

    public ColorModel EndCap
    {
        get
        {
            return this.Fill.Fill;
        }
        set
        {
            this.Fill.Fill = value;
            this.Reset();
        }
    }

    /// <summary>
    /// Goes through Outline, so even a read can create the "MK" entry.
    /// </summary>
    public Placement Font
    {
        get
        {
            return this.Outline.Units;
        }
        set
        {
            this.Outline.Units = value;
            this.Reset();
        }
    }

    /// <summary>
    /// The getter casts Thickness to int, which drops any fractional part: a stored 1.75 reads back
    /// as 1.
    /// </summary>
    public int Weight
    {
        get
        {
            return (int)this.Outline.Thickness;
        }
        set
        {
            this.Outline.Thickness = value;
            this.Reset();
        }
    }

    /// <summary>
    /// Lazily wraps the stored dictionary with ActionBase.Create bound to the owner. If the entry
    /// is missing or is not a dictionary, the result is null and the next read looks again.
    /// </summary>
    public ActionBase BackgroundBrush
    {
        get
        {
            if (this.backgroundBrush == null)
            {
                PdfDictionary2 action = base.Properties[ResourceStrings.DecodeString("", 58337)] as PdfDictionary2;
                if (action != null)
                {
                    this.backgroundBrush = ActionBase.Create(action, base.Owner);
                }
            }
            return this.backgroundBrush;
        }
        set
        {
            // Null clears both the cache and the "BC" entry, leaving no empty placeholder.
            if (value == null)
            {
                this.backgroundBrush = null;
                base.Properties.Remove("BC");
                return;
            }
            // The cache holds the bound object returned by Bind, not the caller's instance, and
            // its config is what gets stored.
            this.backgroundBrush = value.Bind(base.Owner);
            base.Properties.Set("BC", this.backgroundBrush.GetConfig());
        }
    }

    /// <summary>
    /// Every state brush below follows this pattern: load through LoadBrush on a null cache, and
    /// write through SetBrush with the same key.
    /// </summary>
    public ActionBase FillBrush
    {
        get
        {
            if (this.fillBrush == null)
            {
                // LoadBrush fills fillBrush through StoreBrush only when a matching dictionary
                // entry exists. Otherwise the field stays null.
                this.LoadBrush(ResourceStrings.DecodeString("", 61502));
            }
            return this.fillBrush;
        }
        set
        {
            this.SetBrush(value, ResourceStrings.DecodeString("", 61502));
        }
    }

    public ActionBase LineBrush
    {
        get
        {
            if (this.lineBrush == null)
            {
                this.LoadBrush(ResourceStrings.DecodeString("", 58687));
            }
            return this.lineBrush;
        }
        set
        {
            this.SetBrush(value, ResourceStrings.DecodeString("", 58687));
        }
    }

    public ActionBase TextBrush
    {
        get
        {
            if (this.textBrush == null)
            {
                this.LoadBrush("D");
            }
            return this.textBrush;
        }
        set
        {
            this.SetBrush(value, "D");
        }
    }

    public ActionBase ShadowBrush
    {
        get
        {
            if (this.shadowBrush == null)
            {
                this.LoadBrush(ResourceStrings.DecodeString("", 58262));
            }
            return this.shadowBrush;
        }
        set
        {
            this.SetBrush(value, ResourceStrings.DecodeString("", 58262));
        }
    }

    public ActionBase HighlightBrush
    {
        get
        {
            if (this.highlightBrush == null)
            {
                this.LoadBrush(ResourceStrings.DecodeString("", 61078));
            }
            return this.highlightBrush;
        }
        set
        {
            this.SetBrush(value, ResourceStrings.DecodeString("", 61078));
        }
    }

    public ActionBase HoverBrush
    {
        get
        {
            if (this.hoverBrush == null)
            {
                this.LoadBrush(ResourceStrings.DecodeString("", 61407));
            }
            return this.hoverBrush;
        }
        set
        {
            this.SetBrush(value, ResourceStrings.DecodeString("", 61407));
        }
    }

    public ActionBase PressedBrush
    {
        get
        {
            if (this.pressedBrush == null)
            {
                this.LoadBrush(ResourceStrings.DecodeString("", 62215));
            }
            return this.pressedBrush;
        }
        set
        {
            this.SetBrush(value, ResourceStrings.DecodeString("", 62215));
        }
    }

    public ActionBase DisabledBrush
    {
        get
        {
            if (this.disabledBrush == null)
            {
                this.LoadBrush(ResourceStrings.DecodeString("", 62431));
            }
            return this.disabledBrush;
        }
        set
        {
            this.SetBrush(value, ResourceStrings.DecodeString("", 62431));
        }
    }

    public ActionBase FocusBrush
    {
        get
        {
            if (this.focusBrush == null)
            {
                this.LoadBrush(ResourceStrings.DecodeString("", 62727));
            }
            return this.focusBrush;
        }
        set
        {
            this.SetBrush(value, ResourceStrings.DecodeString("", 62727));
        }
    }

    public ActionBase SelectedBrush
    {
        get
        {
            if (this.selectedBrush == null)
            {
                this.LoadBrush(ResourceStrings.DecodeString("", 63722));
            }
            return this.selectedBrush;
        }
        set
        {
            this.SetBrush(value, ResourceStrings.DecodeString("", 63722));
        }
    }

    /// <summary>
    /// The first read creates and registers an outline if none exists, so this getter can change
    /// Properties.
    /// </summary>
    internal StrokeState Outline
    {
        get
        {
            if (this.outline == null)
            {
                this.LoadOutline();
            }
            return this.outline;
        }
    }

    /// <summary>
    /// Same lazy create-and-register behaviour as Outline, using the "BE" entry.
    /// </summary>
    internal TextStyle Fill
    {
        get
        {
            if (this.fill == null)
            {
                this.LoadFill();
            }
            return this.fill;
        }
    }

    /// <summary>
    /// A new element is tagged with Type /Annot at construction.
    /// </summary>
    internal FieldGeometry(float x, float y, float width, float height, Context context) : base(x, y, width, height, context)
    {
        base.Properties.Set("Type", new PdfName("Annot"));
    }

    /// <summary>
    /// Wraps an existing dictionary as it is, without adding a Type entry.
    /// </summary>
    internal FieldGeometry(PdfDictionary2 dictionary, Context context) : base(dictionary, context)
    {
    }

    /// <summary>
    /// Prefers the existing "MK" dictionary. A missing or non-dictionary value is replaced by a
    /// fresh StrokeState whose properties are stored under "MK".
    /// </summary>
    private void LoadOutline()
    {
        PdfDictionary2 dictionary;
        if ((dictionary = (base.Properties["MK"] as PdfDictionary2)) != null)
        {
            this.outline = new StrokeState(dictionary);
            return;
        }
        this.outline = new StrokeState();
        base.Properties.Set("MK", this.outline.GetProperties());
    }

    /// <summary>
    /// Mirrors LoadOutline for the "BE" entry and TextStyle.
    /// </summary>
    private void LoadFill()
    {
        PdfDictionary2 dictionary;
        if ((dictionary = (base.Properties["BE"] as PdfDictionary2)) != null)
        {
            this.fill = new TextStyle(dictionary);
            return;
        }
        this.fill = new TextStyle();
        base.Properties.Set("BE", this.fill.GetProperties());
    }

    /// <summary>
    /// Reads the brush container and then the entry under key. If either level is missing or not a
    /// dictionary, it returns without touching the cache.
    /// </summary>
    private void LoadBrush(string key)
    {
        PdfDictionary2 dictionary;
        if ((dictionary = (base.Properties[ResourceStrings.DecodeString("z87:BP|cP=ldF\\l:77R}>}(~>5}.~*4}|6=>(+|}7I~CLZ", 58556)] as PdfDictionary2)) == null)
        {
            return;
        }
        PdfDictionary2 dictionary2;
        if ((dictionary2 = (dictionary[key] as PdfDictionary2)) == null)
        {
            return;
        }
        // The created action is bound to the owner and stored in the field that StoreBrush picks
        // for key.
        this.StoreBrush(ActionBase.Create(dictionary2, base.Owner), key);
    }

    /// <summary>
    /// Keeps the cache and the "SD" sub-dictionary in step. Null removes the key and then drops
    /// "SD" once it is empty. Any other value is bound and stored under "SD".
    /// </summary>
    private void SetBrush(ActionBase action, string key)
    {
        if (action == null)
        {
            this.StoreBrush(null, key);
            // With no "SD" dictionary there is nothing to remove, so only the cache is cleared.
            if ((base.Properties["SD"] as PdfDictionary2) == null)
            {
                return;
            }
            (base.Properties["SD"] as PdfDictionary2).Remove(key);
            // Removing the last brush deletes the whole "SD" entry. For example, clearing the only
            // stored brush leaves Count at 0, so "SD" goes too.
            if ((base.Properties["SD"] as PdfDictionary2).Count != 0)
            {
                return;
            }
            base.Properties.Remove("SD");
            return;
        }
        ActionBase bound = action.Bind(base.Owner);
        this.StoreBrush(bound, key);
        // A missing or non-dictionary "SD" value is replaced with an empty dictionary before the
        // key is set.
        if (!(base.Properties["SD"] is PdfDictionary2))
        {
            base.Properties.Set("SD", new PdfDictionary2());
        }
        (base.Properties["SD"] as PdfDictionary2).Set(key, bound.GetConfig());
    }

    /// <summary>
    /// Maps a key to its cache field by switching on the key's hash. Each case then compares the
    /// full string, so a different key with the same hash changes nothing. A key with no case is
    /// ignored.
    /// </summary>
    private void StoreBrush(ActionBase action, string key)
    {
        switch (Fnv1aHasher.ComputeHash(key))
        {
            // Each case pairs one hash with one key string and one field. Adding a brush needs a
            // new field, a new case with the key's hash and matching string, and a property using
            // that key.
            case 3222007936u:
                if (key == ResourceStrings.DecodeString("", 61502))
                {
                    this.fillBrush = action;
                }
                return;
            case 3708558887u:
                if (key == ResourceStrings.DecodeString("", 58687))
                {
                    this.lineBrush = action;
                }
                return;
            case 3238785555u:
                // This key is a plain literal, so the comparison needs no decoding.
                if (key == "D")
                {
                    this.textBrush = action;
                }
                return;
            case 3490449840u:
                if (key == ResourceStrings.DecodeString("", 58262))
                {
                    this.shadowBrush = action;
                }
                return;
            case 1641231970u:
                if (key == ResourceStrings.DecodeString("", 61078))
                {
                    this.highlightBrush = action;
                }
                return;
            case 1088262091u:
                if (key == ResourceStrings.DecodeString("", 61407))
                {
                    this.hoverBrush = action;
                }
                return;
            case 570421568u:
                if (key == ResourceStrings.DecodeString("", 62215))
                {
                    this.pressedBrush = action;
                }
                return;
            case 771752996u:
                if (key == ResourceStrings.DecodeString("", 62431))
                {
                    this.disabledBrush = action;
                }
                return;
            case 989862043u:
                if (key == ResourceStrings.DecodeString("", 62727))
                {
                    this.focusBrush = action;
                }
                return;
            case 671087282u:
                if (key == ResourceStrings.DecodeString("", 63722))
                {
                    this.selectedBrush = action;
                }
                return;
        }
    }
}
