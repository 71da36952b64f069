/// <summary>
/// Gives annotation-like elements a shared set of properties, each stored as an entry in the
/// inherited Properties dictionary. Every getter reads its entry with an as-cast and falls back to
/// a default when the entry is missing or of another type: null, an empty string, today's date,
/// 100, or a lazily built object. Setters turn values into PDF objects and write them back, and
/// several of them remove the entry instead when given null or empty text. Only the Color, Author
/// and Opacity setters end with a call to Reset. The three constructors pass their arguments
/// straight to LayoutElement.
/// </summary>
internal abstract class DocumentElement : LayoutElement
{
    /// <summary>
    /// Cache for Popup, filled on the first access that finds the nested dictionary.
    /// </summary>
    private ContainerElement popup;

    /// <summary>
    /// Returns null when the entry is absent; otherwise the converter turns the stored component
    /// array into a ColorModel. A null value removes the entry rather than storing an empty array.
    /// </summary>
    public ColorModel Color
    {
        get
        {
            if (Properties[ResourceStrings.DecodeString("", 60129)] == null)
            {
                return null;
            }
            return AnnotationConverters.ColorComponentsToColor(Properties[ResourceStrings.DecodeString("", 60129)] as PdfArray);
        }

        set
        {
            if (value == null)
            {
                Properties.Remove(ResourceStrings.DecodeString("", 57520));
            }
            else
            {
                Properties.Set(ResourceStrings.DecodeString("", 57520), AnnotationConverters.ColorToComponents(value));
            }
            Reset();
        }
    }

    /// <summary>
    /// Returns an empty string when the entry is missing or is not a PdfString, so callers never
    /// see null.
    /// </summary>
    public string Author
    {
        get
        {
            PdfString author = Properties[ResourceStrings.DecodeString("", 63000)] as PdfString;
            if (author != null)
            {
                return author.GetText();
            }
            return "";
        }

        set
        {
            // Null and empty text both remove the entry, so reading back after setting "" gives ""
            // through the missing-entry path.
            if (string.IsNullOrEmpty(value))
            {
                Properties.Remove(ResourceStrings.DecodeString("", 61510));
            }
            else
            {
                Properties.Set(ResourceStrings.DecodeString("", 61510), new PdfString(value));
            }
            Reset();
        }
    }

    public System.DateTime ModifiedDate
    {
        // A missing entry yields DateTime.Today, which is midnight of the current day, not a
        // parsed value; a present entry goes through ParseDateOrMin.
        get
        {
            PdfString date = Properties[ResourceStrings.DecodeString("", 60138)] as PdfString;
            if (date == null)
            {
                return System.DateTime.Today;
            }
            return DataFormatting.ParseDateOrMin(date.GetText());
        }

        set
        {
            // The formatted timestamp is stored as raw ASCII bytes with the false flag, and this
            // setter does not call Reset.
            string timestamp = DataFormatting.FormatTimestamp(value);
            Properties.Set(ResourceStrings.DecodeString("", 60104), new PdfString(System.Text.Encoding.ASCII.GetBytes(timestamp), false));
        }
    }

    public string Contents
    {
        get
        {
            PdfString contents = Properties[ResourceStrings.DecodeString("", 62948)] as PdfString;
            if (contents != null)
            {
                return contents.GetText();
            }
            return "";
        }

        set
        {
            // Null is turned into an empty string, so unlike Author, Subject and Title the entry
            // is always written and never removed.
            if (value == null)
            {
                value = "";
            }

            Properties.Set(ResourceStrings.DecodeString("", 57577), new PdfString(value));
        }
    }

    public string Subject
    {
        get
        {
            PdfString subject = Properties[ResourceStrings.DecodeString("", 60074)] as PdfString;
            if (subject == null)
            {
                return "";
            }

            return subject.GetText();
        }

        set
        {
            if (string.IsNullOrEmpty(value))
            {
                Properties.Remove(ResourceStrings.DecodeString("", 62383));
            }
            else
            {
                Properties.Set(ResourceStrings.DecodeString("", 62383), new PdfString(value));
            }
        }
    }

    /// <summary>
    /// The entry holds a fraction and the property exposes a percentage: a stored 0.5 reads as 50,
    /// and setting 50 stores 0.5. A missing entry reads as fully opaque, 100.
    /// </summary>
    public float Opacity
    {
        get
        {
            PdfNumber opacity = Properties[ResourceStrings.DecodeString("", 58233)] as PdfNumber;
            if (opacity != null)
            {
                return (float)(opacity.GetValue() * 100.0);
            }

            return 100.0f;
        }

        set
        {
            // Both bounds are inclusive, so 0 and 100 are accepted and anything outside them
            // throws before the dictionary is touched.
            if (value < 0.0f || value > 100.0f)
            {
                throw new OpacityRangeException();
            }

            Properties.Set(ResourceStrings.DecodeString("", 60222), new PdfNumber(value / 100.0f));
            Reset();
        }
    }

    public System.DateTime CreationDate
    {
        get
        {
            PdfString date = Properties[ResourceStrings.DecodeString("", 60683)] as PdfString;
            if (date == null)
            {
                return System.DateTime.Today;
            }
            return DataFormatting.ParseDateOrMin(date.GetText());
        }

        set
        {
            string timestamp = DataFormatting.FormatTimestamp(value);
            Properties.Set(ResourceStrings.DecodeString("", 57941), new PdfString(System.Text.Encoding.ASCII.GetBytes(timestamp), false));
        }
    }

    public string Title
    {
        get
        {
            PdfString title = Properties[ResourceStrings.DecodeString("", 58552)] as PdfString;
            if (title == null)
            {
                return "";
            }
            return title.GetText();
        }

        // Null or empty text removes the entry and returns early, so no empty string entry is
        // written.
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                Properties.Remove(ResourceStrings.DecodeString("", 59732));
                return;
            }

            Properties.Set(ResourceStrings.DecodeString("", 59732), new PdfString(value));
        }
    }

    /// <summary>
    /// Built only once from the nested dictionary and attached to this element's Page with false as
    /// the second argument. While the entry is missing the result is null and the lookup is retried
    /// on the next access.
    /// </summary>
    internal ContainerElement Popup
    {
        get
        {
            if (popup == null)
            {
                PdfDictionary2 popupProperties = Properties[ResourceStrings.DecodeString("", 58469)] as PdfDictionary2;
                if (popupProperties != null)
                {
                    popup = new ContainerElement(popupProperties, Owner);
                    popup.AttachToPage(Page, false);
                }
            }

            return popup;
        }
    }

    /// <summary>
    /// Reads two separate string entries and combines them into one StreamKind through the
    /// converter.
    /// </summary>
    internal StreamKind Flags2
    {
        get
        {
            return AnnotationConverters.ByteStringsToStreamKind(Properties[ResourceStrings.DecodeString("", 62129)] as PdfString, Properties[ResourceStrings.DecodeString("", 59387)] as PdfString);
        }

        // Writes the converted kind and then one of two fixed ASCII strings into a second entry.
        // None and Default pick the first string; every other kind picks the second.
        set
        {
            PdfString kind = AnnotationConverters.StreamKindToByteString(value);
            Properties.Set(ResourceStrings.DecodeString("", 63019), kind);
            if (value == StreamKind.None || value == StreamKind.Default)
            {
                Properties.Set(ResourceStrings.DecodeString("", 62653), new PdfString(System.Text.Encoding.ASCII.GetBytes(ResourceStrings.DecodeString("", 61110)), false));
                return;
            }

            Properties.Set(ResourceStrings.DecodeString("", 62653), new PdfString(System.Text.Encoding.ASCII.GetBytes(ResourceStrings.DecodeString("", 58279)), false));
        }
    }

    /// <summary>
    /// Context-only form; the coordinate and dictionary forms below also forward everything
    /// unchanged to LayoutElement.
    /// </summary>
    internal DocumentElement(Context context)
        : base(context)
    {
    }

    internal DocumentElement(float left, float top, float width, float height, Context context)
        : base(left, top, width, height, context)
    {
    }

    internal DocumentElement(PdfDictionary2 properties, Context context)
        : base(properties, context)
    {
    }
}
