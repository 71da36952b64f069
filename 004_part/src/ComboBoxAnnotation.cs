/// <summary>
/// Models a combo-box form widget stored in a PDF dictionary, reading and writing its selected
/// text, index and value, and drawing its appearance stream. Each accessor first checks whether the
/// widget dictionary lacks one looked-up key but links onward through a second key. If so, it walks
/// that chain to the first dictionary holding the first key and uses that dictionary's option list
/// through ChoiceOptions; otherwise it uses the widget's own dictionary and Items. Setters match
/// the input against export values or display items, store an index array and a string, and then
/// refresh or rebuild the appearance. Setters that work on the resolved field also push the change
/// to other combo boxes on the owning form that share this FieldPath, while BuildAppearance,
/// BuildPlaceholderAppearance, WriteSelection and DrawValue render text into a ContentStream sized
/// to Width and Height.
/// </summary>
internal class ComboBoxAnnotation : AnnotationBase {
    public override Bytescout.PDF.AnnotationType Type {
        get {
            return Bytescout.PDF.AnnotationType.ComboBox;
        }
    }
    /// <summary>
    /// WriteSelection reads this flag to pick the text it draws: SelectedText when true, otherwise
    /// the part of IndexedValue before its last separator.
    /// </summary>
    public bool UseExportValue {
        get {
            return useExportValue;
        }
        set {
            useExportValue = value;
        }
    }
    /// <summary>
    /// Returns the stored selection string as plain text, or an empty string when nothing is stored
    /// or the entry is not a PdfString.
    /// </summary>
    public string SelectedText {
        get {
            if (Dictionary[StringLookup.Get("", 62446)] == null && Dictionary[StringLookup.Get("", 57738)] != null) {
                PdfDictionary field = Dictionary[StringLookup.Get("", 57738)] as PdfDictionary;
                // Walks up the linked dictionaries until one holds the key or none links further,
                // so the string is read from the dictionary that actually owns the field data.
                while (field[StringLookup.Get("", 62446)] == null && field[StringLookup.Get("", 57738)] != null) {
                    field = field[StringLookup.Get("", 57738)] as PdfDictionary;
                }
                PdfString fieldText = field[StringLookup.Get("", 58397)] as PdfString;
                if (fieldText == null) {
                    return "";
                }
                return fieldText.GetText();
            }
            PdfString text = Dictionary[StringLookup.Get("", 58397)] as PdfString;
            if (text == null) {
                return "";
            }
            return text.GetText();
        }
        set {
            // A null input becomes an empty string, so the concatenation comparisons and the
            // PdfString constructor below always receive a value.
            if (value == null) {
                value = "";
            }
            if (Dictionary[StringLookup.Get("", 57531)] == null && Dictionary[StringLookup.Get("", 58727)] != null) {
                PdfDictionary field = Dictionary[StringLookup.Get("", 58727)] as PdfDictionary;
                while (field[StringLookup.Get("", 57531)] == null && field[StringLookup.Get("", 58727)] != null) {
                    field = field[StringLookup.Get("", 58727)] as PdfDictionary;
                }
                // The option list is read from the resolved field dictionary, not from the widget,
                // because in this branch the widget holds none of the field data.
                ChoiceOptions options = new ChoiceOptions(field[StringLookup.Get("", 61631)] as NumberArray);
                int found = -1;
                for (int index = 0; index < options.Count; index++) {
                    // The first pass accepts the form IndexedValue produces, an export value plus
                    // a separator plus the index. For example, export value "B" at index 1 matches
                    // "B" + separator + "1", and value is then reduced to "B".
                    if (options.GetExportValue(index) + StringLookup.Get("", 59059) + index.ToString() == value) {
                        found = index;
                        value = options.GetExportValue(index);
                        break;
                    }
                }
                // The second pass runs only when the first finds nothing, and matches the input
                // against display texts; with duplicate display texts the lowest index wins.
                if (found == -1) {
                    for (int index = 0; index < options.Count; index++) {
                        if (options[index] == value) {
                            found = index;
                            break;
                        }
                    }
                }
                // A matched option is delegated to SelectedValue, which stores the index and
                // refreshes the appearance; this early return also skips the used-character
                // bookkeeping at the end of the setter.
                if (found > -1) {
                    SelectedValue = value;
                    return;
                }
                // Input that matches no option is stored as free text under a single key on the
                // resolved field.
                field.SetItem(StringLookup.Get("", 58669), new PdfString(value, false));
            } else {
                int found = -1;
                for (int index = 0; index < Items.Count; index++) {
                    if (Items.GetExportValue(index) + StringLookup.Get("", 59059) + index.ToString() == value) {
                        found = index;
                        value = Items.GetExportValue(index);
                        break;
                    }
                }
                if (found == -1) {
                    for (int index = 0; index < Items.Count; index++) {
                        if (Items[index] == value) {
                            found = index;
                            break;
                        }
                    }
                }
                if (found > -1) {
                    SelectedValue = value;
                    return;
                }
                // On the widget's own dictionary, unmatched free text is written under two keys,
                // and the index array is left as it was.
                Dictionary.SetItem(StringLookup.Get("", 58669), new PdfString(value, false));
                Dictionary.SetItem(StringLookup.Get("", 57648), new PdfString(value, false));
            }
            // Adds the characters of the stored text to the font's used-character set, so the font
            // keeps the glyphs this text needs.
            Font.UsedCharacters.AddText(value);
        }
    }
    /// <summary>
    /// Creates an unattached widget with no page and sets IsCombo so the base class treats it as a
    /// combo box.
    /// </summary>
    public ComboBoxAnnotation(float left, float top, float width, float height, string name) : base(left, top, width, height, name, (Page)null) {
        IsCombo = true;
    }
    public ComboBoxAnnotation(System.Drawing.RectangleF bounds, string name) : this(bounds.Left, bounds.Top, bounds.Width, bounds.Height, name) {
    }
    /// <summary>
    /// Wraps an existing widget dictionary that has been read from a page, keeping whatever
    /// selection data it already holds.
    /// </summary>
    internal ComboBoxAnnotation(PdfDictionary dictionary, Page owner) : base(dictionary, owner) {
    }
    /// <summary>
    /// Returns the first entry of the stored index array, truncated to int. It returns 0 when the
    /// array is missing or empty, so "no selection" and "first item" read the same.
    /// </summary>
    public int SelectedIndex {
        get {
            if (Dictionary[StringLookup.Get("", 63657)] == null && Dictionary[StringLookup.Get("", 61537)] != null) {
                PdfDictionary field = Dictionary[StringLookup.Get("", 61537)] as PdfDictionary;
                while (field[StringLookup.Get("", 63657)] == null && field[StringLookup.Get("", 61537)] != null) {
                    field = field[StringLookup.Get("", 61537)] as PdfDictionary;
                }
                NumberArray fieldIndices = field[StringLookup.Get("", 61761)] as NumberArray;
                if (fieldIndices == null || fieldIndices.Count <= 0) {
                    return 0;
                }
                return (int)(fieldIndices[0] as NumberObject).GetValue();
            }
            NumberArray indices = Dictionary[StringLookup.Get("", 61761)] as NumberArray;
            if (indices == null || indices.Count <= 0) {
                return 0;
            }
            return (int)(indices[0] as NumberObject).GetValue();
        }
        // The index is checked against the options only in the resolved-field branch, where an
        // out-of-range value is silently ignored.
        set {
            if (Dictionary[StringLookup.Get("", 60024)] == null && Dictionary[StringLookup.Get("", 59069)] != null) {
                PdfDictionary field = Dictionary[StringLookup.Get("", 59069)] as PdfDictionary;
                while (field[StringLookup.Get("", 60024)] == null && field[StringLookup.Get("", 59069)] != null) {
                    field = field[StringLookup.Get("", 59069)] as PdfDictionary;
                }
                ChoiceOptions options = new ChoiceOptions(field[StringLookup.Get("", 63582)] as NumberArray);
                if (value < 0 || value >= options.Count) {
                    return;
                }
                // The option's display text is passed on, and SelectedValue searches for the first
                // option with that text. For example, with options "A", "B", "A", setting index 2
                // stores index 0.
                SelectedValue = options[value];
                return;
            }
            // On the widget's own dictionary, the raw index is written first, even when it is out
            // of range. When it is in range, SelectedValue then overwrites it with the index it
            // finds.
            NumberArray indices = new NumberArray();
            indices.Add(new NumberObject(value));
            Dictionary.SetItem(StringLookup.Get("", 57427), indices);
            if (value >= 0 && value < Items.Count) {
                SelectedValue = Items[value];
            }
        }
    }
    /// <summary>
    /// Maps the stored index to its display text, returning an empty string when there is no index
    /// or the index falls outside the option list.
    /// </summary>
    public string SelectedValue {
        get {
            if (Dictionary[StringLookup.Get("", 57803)] == null && Dictionary[StringLookup.Get("", 63264)] != null) {
                PdfDictionary field = Dictionary[StringLookup.Get("", 63264)] as PdfDictionary;
                while (field[StringLookup.Get("", 57803)] == null && field[StringLookup.Get("", 63264)] != null) {
                    field = field[StringLookup.Get("", 63264)] as PdfDictionary;
                }
                NumberArray fieldIndices = field[StringLookup.Get("", 60242)] as NumberArray;
                if (fieldIndices == null || fieldIndices.Count <= 0) {
                    return "";
                }
                ChoiceOptions options = new ChoiceOptions(field[StringLookup.Get("", 62071)] as NumberArray);
                int fieldIndex = (int)(fieldIndices[0] as NumberObject).GetValue();
                if (fieldIndex < 0 || fieldIndex >= options.Count) {
                    return "";
                }
                return options[fieldIndex];
            }
            NumberArray indices = Dictionary[StringLookup.Get("", 60242)] as NumberArray;
            if (indices == null || indices.Count <= 0) {
                return "";
            }
            int index = (int)(indices[0] as NumberObject).GetValue();
            if (index >= 0 && index < Items.Count) {
                return Items[index];
            }
            return "";
        }
        // Uses the same two-pass matching as SelectedText, but input that matches no option is
        // ignored instead of being stored as free text.
        set {
            if (Dictionary[StringLookup.Get("", 63183)] == null && Dictionary[StringLookup.Get("", 62132)] != null) {
                PdfDictionary field = Dictionary[StringLookup.Get("", 62132)] as PdfDictionary;
                while (field[StringLookup.Get("", 63183)] == null && field[StringLookup.Get("", 62132)] != null) {
                    field = field[StringLookup.Get("", 62132)] as PdfDictionary;
                }
                ChoiceOptions options = new ChoiceOptions(field[StringLookup.Get("", 60996)] as NumberArray);
                int found = -1;
                for (int index = 0; index < options.Count; index++) {
                    if (options.GetExportValue(index) + StringLookup.Get("", 62964) + index.ToString() == value) {
                        found = index;
                        value = options.GetExportValue(index);
                        break;
                    }
                }
                if (found == -1) {
                    for (int index = 0; index < options.Count; index++) {
                        if (options[index] == value) {
                            found = index;
                            break;
                        }
                    }
                }
                if (found <= -1) {
                    return;
                }
                // Writes a one-element index array and the matched string to the resolved field.
                // Here the string is the export value when the first pass matched, otherwise the
                // display text.
                NumberArray indices = new NumberArray();
                indices.Add(new NumberObject(found));
                field.SetItem(StringLookup.Get("", 59099), indices);
                field.SetItem(StringLookup.Get("", 57362), new PdfString(value, false));
                // The appearance dictionary is always taken from the widget dictionary, because
                // each widget keeps its own appearance even when its field data is shared.
                PdfDictionary appearance = (PdfDictionary)Dictionary[StringLookup.Get("", 60674)];
                if (appearance != null) {
                    PdfObject normal = appearance[StringLookup.Get("", 61798)];
                    if (normal is PdfStream) {
                        // A decoded clone is searched so the stored stream keeps its encoding, and
                        // the bytes are decoded with the platform's default code page. Content
                        // lacking the looked-up marker text triggers BuildPlaceholderAppearance
                        // before the text update.
                        PdfStream copy = (PdfStream)((PdfStream)normal).Clone();
                        copy.Decode();
                        System.IO.MemoryStream content = copy.GetStream();
                        if (!System.Text.Encoding.Default.GetString(content.ToArray()).Contains(StringLookup.Get("", 60398))) {
                            BuildPlaceholderAppearance();
                        }
                        // Rewrites the text inside the existing normal-appearance stream with the
                        // new value.
                        DateConverter.UpdateText(normal as PdfStream, value, 0f, -1f);
                    }
                } else {
                    // With no appearance yet, a fresh stream is drawn and stored under the
                    // appearance key.
                    appearance = new PdfDictionary();
                    ContentStream stream = new ContentStream(Width, Height);
                    stream.SaveGraphicsState();
                    // The matrix (1, 0, 0, 1, 0, Height) only translates the origin up by Height,
                    // so DrawValue works relative to the top edge of the box.
                    stream.Transform(1f, 0f, 0f, 1f, 0f, Height);
                    DrawValue(value, stream);
                    stream.RestoreGraphicsState();
                    appearance.SetItem(StringLookup.Get("", 61798), stream.ToPdfStream());
                    Dictionary.SetItem(StringLookup.Get("", 60674), appearance);
                }
                // Propagation to sibling widgets runs only when the resolved field has the
                // looked-up key and the owner is a PdfAcroForm.
                PdfAcroForm form = Owner as PdfAcroForm;
                if (field[StringLookup.Get("", 62485)] == null || form == null) {
                    return;
                }
                // Scans every annotation on every page of the form. Any combo box with an equal
                // FieldPath whose dictionary also links to a parent is updated, and this widget
                // meets that test too.
                for (int pageIndex = 0; pageIndex < form.PageCount; pageIndex++) {
                    PageInfo page = form.GetPage(pageIndex);
                    for (int annotationIndex = 0; annotationIndex < page.Annotations.Count; annotationIndex++) {
                        ComboBoxAnnotation sibling = page.Annotations[annotationIndex] as ComboBoxAnnotation;
                        if (sibling != null && sibling.FieldPath == FieldPath && sibling.Dictionary[StringLookup.Get("", 63183)] == null && sibling.Dictionary[StringLookup.Get("", 62132)] != null) {
                            PdfDictionary siblingField = sibling.Dictionary[StringLookup.Get("", 62132)] as PdfDictionary;
                            while (siblingField[StringLookup.Get("", 63183)] == null && siblingField[StringLookup.Get("", 62132)] != null) {
                                siblingField = siblingField[StringLookup.Get("", 62132)] as PdfDictionary;
                            }
                            // The siblings receive the index computed from this widget's option
                            // list and the same resolved value string.
                            NumberArray siblingIndices = new NumberArray();
                            siblingIndices.Add(new NumberObject(found));
                            siblingField.SetItem(StringLookup.Get("", 59099), siblingIndices);
                            siblingField.SetItem(StringLookup.Get("", 57362), new PdfString(value, false));
                            PdfDictionary siblingAppearance = (PdfDictionary)sibling.Dictionary[StringLookup.Get("", 60674)];
                            if (siblingAppearance != null) {
                                PdfObject siblingNormal = siblingAppearance[StringLookup.Get("", 61798)];
                                if (siblingNormal is PdfStream) {
                                    PdfStream siblingCopy = (PdfStream)((PdfStream)siblingNormal).Clone();
                                    siblingCopy.Decode();
                                    System.IO.MemoryStream siblingContent = siblingCopy.GetStream();
                                    if (!System.Text.Encoding.Default.GetString(siblingContent.ToArray()).Contains(StringLookup.Get("", 60398))) {
                                        BuildPlaceholderAppearance();
                                    }
                                    DateConverter.UpdateText(siblingNormal as PdfStream, value, 0f, -1f);
                                }
                            } else {
                                siblingAppearance = new PdfDictionary();
                                // A missing sibling appearance is drawn with that sibling's own
                                // width and height, through the sibling's DrawValue, so it uses
                                // the sibling's border, font and alignment.
                                ContentStream siblingStream = new ContentStream(sibling.Width, sibling.Height);
                                siblingStream.SaveGraphicsState();
                                siblingStream.Transform(1f, 0f, 0f, 1f, 0f, sibling.Height);
                                sibling.DrawValue(value, siblingStream);
                                siblingStream.RestoreGraphicsState();
                                siblingAppearance.SetItem(StringLookup.Get("", 61798), siblingStream.ToPdfStream());
                                sibling.Dictionary.SetItem(StringLookup.Get("", 60674), siblingAppearance);
                            }
                        }
                    }
                }
            } else {
                // The widget-dictionary branch repeats the two-pass match against Items, with no
                // propagation to siblings.
                int found = -1;
                for (int index = 0; index < Items.Count; index++) {
                    if (Items.GetExportValue(index) + StringLookup.Get("", 62964) + index.ToString() == value) {
                        found = index;
                        value = Items.GetExportValue(index);
                        break;
                    }
                }
                if (found == -1) {
                    for (int index = 0; index < Items.Count; index++) {
                        if (Items[index] == value) {
                            found = index;
                            break;
                        }
                    }
                }
                if (found <= -1) {
                    return;
                }
                NumberArray indices = new NumberArray();
                indices.Add(new NumberObject(found));
                Dictionary.SetItem(StringLookup.Get("", 59099), indices);
                // Here the stored string is always the display text of the matched item, even when
                // the input matched by export value.
                Dictionary.SetItem(StringLookup.Get("", 57362), new PdfString(Items[found], false));
                PdfDictionary appearance = (PdfDictionary)Dictionary[StringLookup.Get("", 60674)];
                // A widget with no appearance gets a full BuildAppearance, which reads back the
                // index and string just stored.
                if (appearance == null) {
                    BuildAppearance();
                    return;
                }
                PdfObject normal = appearance[StringLookup.Get("", 61798)];
                // A normal entry that is not a stream is left untouched, so no text update
                // happens.
                if (!(normal is PdfStream)) {
                    return;
                }
                PdfStream copy = (PdfStream)((PdfStream)normal).Clone();
                copy.Decode();
                System.IO.MemoryStream content = copy.GetStream();
                if (!System.Text.Encoding.Default.GetString(content.ToArray()).Contains(StringLookup.Get("", 60398))) {
                    BuildPlaceholderAppearance();
                }
                DateConverter.UpdateText(normal as PdfStream, value, 0f, -1f);
            }
        }
    }
    /// <summary>
    /// Returns export value + separator + index, the form the setters' first pass accepts. When the
    /// stored text matches neither the export value nor the display text at that index,
    /// SelectedText is used instead; for example, "X" at index 2 gives "X" + separator + "2".
    /// </summary>
    public string IndexedValue {
        get {
            if (Dictionary[StringLookup.Get("", 59740)] == null && Dictionary[StringLookup.Get("", 59005)] != null) {
                PdfDictionary field = Dictionary[StringLookup.Get("", 59005)] as PdfDictionary;
                while (field[StringLookup.Get("", 59740)] == null && field[StringLookup.Get("", 59005)] != null) {
                    field = field[StringLookup.Get("", 59005)] as PdfDictionary;
                }
                NumberArray fieldIndices = field[StringLookup.Get("", 59344)] as NumberArray;
                if (fieldIndices == null || fieldIndices.Count <= 0) {
                    return "";
                }
                ChoiceOptions options = new ChoiceOptions(field[StringLookup.Get("", 58123)] as NumberArray);
                int fieldIndex = (int)(fieldIndices[0] as NumberObject).GetValue();
                // The export-value form is chosen when the index is in range and its export value
                // equals SelectedText, or when the display text at that index equals SelectedText.
                if (fieldIndex >= 0 && fieldIndex < options.Count && options.GetExportValue(fieldIndex) == SelectedText || options[fieldIndex] == SelectedText) {
                    return options.GetExportValue(fieldIndex) + StringLookup.Get("", 58804) + fieldIndex.ToString();
                }
                return SelectedText + StringLookup.Get("", 58804) + fieldIndex.ToString();
            }
            NumberArray indices = Dictionary[StringLookup.Get("", 59344)] as NumberArray;
            if (indices == null || indices.Count <= 0) {
                return "";
            }
            int index = (int)(indices[0] as NumberObject).GetValue();
            if (index >= 0 && index < Items.Count && Items.GetExportValue(index) == SelectedText || Items[index] == SelectedText) {
                return Items.GetExportValue(index) + StringLookup.Get("", 58804) + index.ToString();
            }
            return SelectedText + StringLookup.Get("", 58804) + index.ToString();
        }
        // Accepts only the export value + separator + index form. There is no display-text
        // fallback, so a plain item text or unmatched input leaves everything unchanged.
        set {
            if (Dictionary[StringLookup.Get("", 61733)] == null && Dictionary[StringLookup.Get("", 58960)] != null) {
                PdfDictionary field = Dictionary[StringLookup.Get("", 58960)] as PdfDictionary;
                while (field[StringLookup.Get("", 61733)] == null && field[StringLookup.Get("", 58960)] != null) {
                    field = field[StringLookup.Get("", 58960)] as PdfDictionary;
                }
                ChoiceOptions options = new ChoiceOptions(field[StringLookup.Get("", 57932)] as NumberArray);
                int found = -1;
                for (int index = 0; index < options.Count; index++) {
                    if (options.GetExportValue(index) + StringLookup.Get("", 60994) + index.ToString() == value) {
                        found = index;
                        value = options.GetExportValue(index);
                        break;
                    }
                }
                if (found <= -1) {
                    return;
                }
                NumberArray indices = new NumberArray();
                indices.Add(new NumberObject(found));
                field.SetItem(StringLookup.Get("", 58448), indices);
                // The resolved field receives the display text of the matched option, while the
                // siblings below receive the export value held in value.
                field.SetItem(StringLookup.Get("", 62262), new PdfString(options[found], false));
                PdfDictionary appearance = (PdfDictionary)Dictionary[StringLookup.Get("", 58143)];
                if (appearance != null) {
                    PdfObject normal = appearance[StringLookup.Get("", 61884)];
                    if (normal is PdfStream) {
                        PdfStream copy = (PdfStream)((PdfStream)normal).Clone();
                        copy.Decode();
                        System.IO.MemoryStream content = copy.GetStream();
                        if (!System.Text.Encoding.Default.GetString(content.ToArray()).Contains(StringLookup.Get("", 63229))) {
                            BuildPlaceholderAppearance();
                        }
                        DateConverter.UpdateText(normal as PdfStream, value, 0f, -1f);
                    }
                } else {
                    appearance = new PdfDictionary();
                    ContentStream stream = new ContentStream(Width, Height);
                    stream.SaveGraphicsState();
                    stream.Transform(1f, 0f, 0f, 1f, 0f, Height);
                    DrawValue(value, stream);
                    stream.RestoreGraphicsState();
                    appearance.SetItem(StringLookup.Get("", 61884), stream.ToPdfStream());
                    Dictionary.SetItem(StringLookup.Get("", 58143), appearance);
                }
                // Sibling propagation mirrors SelectedValue: it requires a PdfAcroForm owner and
                // the looked-up key on the resolved field, and it matches widgets by FieldPath.
                PdfAcroForm form = Owner as PdfAcroForm;
                if (field[StringLookup.Get("", 60253)] == null || form == null) {
                    return;
                }
                for (int pageIndex = 0; pageIndex < form.PageCount; pageIndex++) {
                    PageInfo page = form.GetPage(pageIndex);
                    for (int annotationIndex = 0; annotationIndex < page.Annotations.Count; annotationIndex++) {
                        ComboBoxAnnotation sibling = page.Annotations[annotationIndex] as ComboBoxAnnotation;
                        if (sibling != null && sibling.FieldPath == FieldPath && sibling.Dictionary[StringLookup.Get("", 61733)] == null && sibling.Dictionary[StringLookup.Get("", 58960)] != null) {
                            PdfDictionary siblingField = sibling.Dictionary[StringLookup.Get("", 58960)] as PdfDictionary;
                            while (siblingField[StringLookup.Get("", 61733)] == null && siblingField[StringLookup.Get("", 58960)] != null) {
                                siblingField = siblingField[StringLookup.Get("", 58960)] as PdfDictionary;
                            }
                            NumberArray siblingIndices = new NumberArray();
                            siblingIndices.Add(new NumberObject(found));
                            siblingField.SetItem(StringLookup.Get("", 58448), siblingIndices);
                            siblingField.SetItem(StringLookup.Get("", 62262), new PdfString(value, false));
                            PdfDictionary siblingAppearance = (PdfDictionary)sibling.Dictionary[StringLookup.Get("", 58143)];
                            if (siblingAppearance != null) {
                                PdfObject siblingNormal = siblingAppearance[StringLookup.Get("", 61884)];
                                if (siblingNormal is PdfStream) {
                                    PdfStream siblingCopy = (PdfStream)((PdfStream)siblingNormal).Clone();
                                    siblingCopy.Decode();
                                    System.IO.MemoryStream siblingContent = siblingCopy.GetStream();
                                    if (!System.Text.Encoding.Default.GetString(siblingContent.ToArray()).Contains(StringLookup.Get("", 63229))) {
                                        BuildPlaceholderAppearance();
                                    }
                                    DateConverter.UpdateText(siblingNormal as PdfStream, value, 0f, -1f);
                                }
                            } else {
                                siblingAppearance = new PdfDictionary();
                                ContentStream siblingStream = new ContentStream(sibling.Width, sibling.Height);
                                siblingStream.SaveGraphicsState();
                                siblingStream.Transform(1f, 0f, 0f, 1f, 0f, sibling.Height);
                                sibling.DrawValue(value, siblingStream);
                                siblingStream.RestoreGraphicsState();
                                siblingAppearance.SetItem(StringLookup.Get("", 61884), siblingStream.ToPdfStream());
                                sibling.Dictionary.SetItem(StringLookup.Get("", 58143), siblingAppearance);
                            }
                        }
                    }
                }
            } else {
                // The widget-dictionary branch matches only the indexed form against Items, then
                // stores the index and the item's display text.
                int found = -1;
                for (int index = 0; index < Items.Count; index++) {
                    if (Items.GetExportValue(index) + StringLookup.Get("", 60994) + index.ToString() == value) {
                        found = index;
                        value = Items.GetExportValue(index);
                        break;
                    }
                }
                if (found <= -1) {
                    return;
                }
                NumberArray indices = new NumberArray();
                indices.Add(new NumberObject(found));
                Dictionary.SetItem(StringLookup.Get("", 58448), indices);
                Dictionary.SetItem(StringLookup.Get("", 62262), new PdfString(Items[found], false));
                PdfDictionary appearance = (PdfDictionary)Dictionary[StringLookup.Get("", 58143)];
                // With no appearance, the whole appearance is built from the newly stored
                // selection and the method returns.
                if (appearance == null) {
                    BuildAppearance();
                    return;
                }
                PdfObject normal = appearance[StringLookup.Get("", 61884)];
                if (!(normal is PdfStream)) {
                    return;
                }
                PdfStream copy = (PdfStream)((PdfStream)normal).Clone();
                copy.Decode();
                System.IO.MemoryStream content = copy.GetStream();
                if (!System.Text.Encoding.Default.GetString(content.ToArray()).Contains(StringLookup.Get("", 63229))) {
                    BuildPlaceholderAppearance();
                }
                DateConverter.UpdateText(normal as PdfStream, value, 0f, -1f);
            }
        }
    }
    /// <summary>
    /// A widget already placed on a page is copied: its dictionary is cloned, entries and field
    /// data are copied, and the copy is attached to the current page and then the target page.
    /// Font, color and state are copied over. A widget with no page is itself reparented and
    /// returned.
    /// </summary>
    internal override Annotation Duplicate(Page owner, PageInfo page) {
        if (OwnerPage != null) {
            PdfDictionary dictionary = AppearanceBuilder.CloneDictionary(Dictionary);
            PdfAnnotation.CopyDictionaryEntries(Dictionary, dictionary);
            AnnotationBase.CopyFieldEntries(Dictionary, dictionary);
            ComboBoxAnnotation copy = new ComboBoxAnnotation(dictionary, owner);
            // Both SetPage calls are needed, first with the widget's current page and the false
            // flag, then with the target page and the true flag.
            copy.SetPage(OwnerPage, false);
            copy.SetPage(page, true);
            copy.SetFont(Font, FontColor);
            PdfAnnotation.CopyStateTo(this, copy);
            return copy;
        }
        Reparent(owner);
        SetPage(page, true);
        return this;
    }
    /// <summary>
    /// Assigns the new owner before anything else, then reapplies the current font and color. Each
    /// non-null action and appearance object is then given the same owner.
    /// </summary>
    internal override void Reparent(Page owner) {
        Owner = owner;
        SetFont(Font, FontColor);
        if (OnMouseEnter != null) {
            OnMouseEnter.SetOwner(owner);
        }
        if (OnMouseExit != null) {
            OnMouseExit.SetOwner(owner);
        }
        if (OnMouseDown != null) {
            OnMouseDown.SetOwner(owner);
        }
        if (OnMouseUp != null) {
            OnMouseUp.SetOwner(owner);
        }
        if (OnReceiveFocus != null) {
            OnReceiveFocus.SetOwner(owner);
        }
        if (OnLoseFocus != null) {
            OnLoseFocus.SetOwner(owner);
        }
        if (OnPageOpen != null) {
            OnPageOpen.SetOwner(owner);
        }
        if (OnPageClose != null) {
            OnPageClose.SetOwner(owner);
        }
        if (OnPageVisible != null) {
            OnPageVisible.SetOwner(owner);
        }
        if (OnPageInvisible != null) {
            OnPageInvisible.SetOwner(owner);
        }
        if (NormalAppearance != null) {
            NormalAppearance.SetOwner(owner);
        }
        if (DownAppearance != null) {
            DownAppearance.SetOwner(owner);
        }
        if (RolloverAppearance != null) {
            RolloverAppearance.SetOwner(owner);
        }
        if (AlternateAppearance != null) {
            AlternateAppearance.SetOwner(owner);
        }
        if (Action != null) {
            Action.SetOwner(owner);
        }
    }
    /// <summary>
    /// Replaces the whole appearance dictionary with a single stream holding the current selection;
    /// the stream is blank when SelectedText is empty.
    /// </summary>
    internal override void BuildAppearance() {
        PdfDictionary appearance = new PdfDictionary();
        ContentStream stream = new ContentStream(Width, Height);
        WriteSelection(stream);
        appearance.SetItem(StringLookup.Get("", 62437), stream.ToPdfStream());
        Dictionary.SetItem(StringLookup.Get("", 59122), appearance);
    }
    /// <summary>
    /// Draws nothing, not even a graphics-state pair, when SelectedText is null or empty.
    /// </summary>
    private void WriteSelection(ContentStream stream) {
        if (string.IsNullOrEmpty(SelectedText)) {
            return;
        }
        stream.SaveGraphicsState();
        stream.Transform(1f, 0f, 0f, 1f, 0f, Height);
        string text;
        if (!UseExportValue) {
            // Keeps the part of IndexedValue before its last separator. For example, "B" +
            // separator + "1" gives "B", and a value with no separator gives an empty string
            // through Substring(0, 0).
            text = IndexedValue.Substring(0, IndexedValue.LastIndexOf(StringLookup.Get("", 58263)) < 0 ? 0 : IndexedValue.LastIndexOf(StringLookup.Get("", 58263)));
        } else {
            text = SelectedText;
        }
        DrawValue(text, stream);
        stream.RestoreGraphicsState();
    }
    /// <summary>
    /// Padding is twice the border width, doubled again for beveled and inset borders; a border
    /// width of 1 gives 2, or 4 when beveled.
    /// </summary>
    private void DrawValue(string text, ContentStream stream) {
        float padding = Border.Width * 2f;
        if (Border.Style == BorderStyle.Beveled || Border.Style == BorderStyle.Inset) {
            padding *= 2f;
        }
        // A font size of zero means auto-size. A probe font starts at 12 and shrinks by 0.5 while
        // the text is wider than Width truncated to int, stopping at 4.5 at the smallest. The
        // chosen size is written back to Font, so later calls no longer auto-size.
        if (Font.Size == 0f) {
            int maxWidth = (int)Width;
            FontMetrics probe = new FontMetrics(Font.Name, 12f, Font.Bold, Font.Italic, Font.Underline, Font.Strikeout);
            float step = 0.5f;
            while (probe.MeasureWidth(text) > maxWidth && probe.Size > 4f + step) {
                probe.Size -= step;
            }
            Font.Size = probe.Size;
            // Once a fixed size has been chosen, the dictionary entry under the looked-up key is
            // removed when present.
            if (Dictionary[StringLookup.Get("", 59919)] != null) {
                Dictionary.RemoveItem(StringLookup.Get("", 59919));
            }
        }
        PdfResources options = new PdfResources();
        options.VerticalAlign = LineJoin.Middle;
        // Centers the line vertically; for example, a Height of 20 with a font height of 10 gives
        // a top of 5.
        float top = Height / 2f - Font.GetHeight() / 2f;
        // Left-aligned text starts at x equal to the padding, with no width check, so long text
        // can run past the box.
        if (Alignment == TextAlign.Left) {
            options.HorizontalAlign = LineCap.Left;
            stream.DrawString(text, Font, new ColorBrush(FontColor), padding, top, options);
            return;
        }
        if (Alignment == TextAlign.Center) {
            // Centering is used only if the text fits within Width − 4 × padding + 1. For example,
            // a Width of 100 with padding 2 allows 93, and wider text falls back to left
            // alignment.
            if (Font.MeasureWidth(text) <= Width - 4f * padding + 1f) {
                options.HorizontalAlign = LineCap.Center;
                stream.DrawStringInRectangle(text, Font, new ColorBrush(FontColor), new System.Drawing.RectangleF(0f, 0f, Width, Height), options);
                return;
            }
            options.HorizontalAlign = LineCap.Left;
            stream.DrawString(text, Font, new ColorBrush(FontColor), padding, top, options);
            return;
        }
        if (Alignment == TextAlign.Right) {
            if (Font.MeasureWidth(text) <= Width - 4f * padding + 1f) {
                options.HorizontalAlign = LineCap.Right;
                // Right alignment draws inside a rectangle inset by the padding on both sides,
                // with the same fit test and left-aligned fallback as centering.
                stream.DrawStringInRectangle(text, Font, new ColorBrush(FontColor), new System.Drawing.RectangleF(padding, 0f, Width - 2f * padding, Height), options);
                return;
            }
            options.HorizontalAlign = LineCap.Left;
            stream.DrawString(text, Font, new ColorBrush(FontColor), padding, top, options);
        }
    }
    /// <summary>
    /// Draws the current selection and then a fixed looked-up string into one stream, on top of
    /// each other. The result replaces the widget's appearance dictionary.
    /// </summary>
    internal void BuildPlaceholderAppearance() {
        PdfDictionary appearance = new PdfDictionary();
        ContentStream stream = new ContentStream(Width, Height);
        WriteSelection(stream);
        stream.SaveGraphicsState();
        stream.Transform(1f, 0f, 0f, 1f, 0f, Height);
        DrawValue(StringLookup.Get("", 61356), stream);
        stream.RestoreGraphicsState();
        appearance.SetItem(StringLookup.Get("", 61259), stream.ToPdfStream());
        Dictionary.SetItem(StringLookup.Get("", 63032), appearance);
    }
}
