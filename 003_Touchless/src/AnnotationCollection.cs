/*
 * Wraps one page's PDF annotation array: it keeps typed wrapper objects alongside the raw
 * dictionaries and keeps both in step through Add, RemoveAt and Clear. Parse turns each dictionary
 * into a wrapper class chosen by its subtype name and, for form fields, by field type and flag
 * bits. It records each field's full name with its position, and BuildUniqueNames then gives every
 * field a distinct AppearanceState. The static MergeCollections uses these name tables to fold
 * fields from source pages into target pages, either merging same-named fields under a shared
 * parent or renaming the incoming one.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal class AnnotationCollection : IEnumerable<AnnotationBase>, IEnumerable
{
    /// <summary>
    /// Wrapper objects in parse or insertion order. Indexes stored in nameIndices and
    /// inheritedIndices point into this list, not into elements, because Parse leaves out entries
    /// it cannot type.
    /// </summary>
    private readonly List<AnnotationBase> annotations = new List<AnnotationBase>();

    /// <summary>
    /// Backing PDF array of annotation dictionaries. It can hold more entries than annotations,
    /// such as skipped entries and child dictionaries added by Add.
    /// </summary>
    private readonly PdfArray elements;

    private Page page;

    /// <summary>
    /// Maps a field's FullName to every position in annotations that has that name. It is filled
    /// only by Parse, and MergeCollections treats an empty map as a sign that Parse has not run
    /// yet.
    /// </summary>
    private Dictionary<string, List<int>> nameIndices = new Dictionary<string, List<int>>();

    /// <summary>
    /// Per name, the first position is always recorded; later positions are added only when the
    /// field type came from the parent dictionary. BuildUniqueNames reads this list to decide which
    /// check boxes get a state suffix.
    /// </summary>
    private Dictionary<string, List<int>> inheritedIndices = new Dictionary<string, List<int>>();

    /// <summary>
    /// Maps each distinct AppearanceState built by BuildUniqueNames to its field. MergeCollections
    /// copies it as the set of names already taken on the target side.
    /// </summary>
    public Dictionary<string, AnnotationBase> uniqueNames = new Dictionary<string, AnnotationBase>();

    /// <summary>
    /// Owning document; it may be null, so the register and unregister calls check it first.
    /// </summary>
    private readonly PdfDocument3 document;

    public AnnotationBase this[int index]
    {
        get
        {
            return this.annotations[index];
        }
    }

    /// <summary>
    /// Linear search over Annotation3 items only. It returns the first one in list order whose
    /// AppearanceState or FullName equals name, or null when none matches.
    /// </summary>
    public AnnotationBase this[string name]
    {
        get
        {
            foreach (AnnotationBase annotation in this.annotations)
            {
                if (annotation is Annotation3 field)
                {
                    if (field.AppearanceState == name)
                    {
                        return field;
                    }
                    if (field.FullName == name)
                    {
                        return field;
                    }
                }
            }
            return null;
        }
    }

    public int Count
    {
        get
        {
            return this.annotations.Count;
        }
    }

    /// <summary>
    /// Starts an empty collection with its own new PdfArray and runs no parse. Copy uses this
    /// constructor.
    /// </summary>
    internal AnnotationCollection(PdfDocument3 document, Page page)
    {
        this.elements = new PdfArray();
        this.document = document;
        this.page = page;
    }

    /// <summary>
    /// Wraps an existing array. Parse runs at once, so the wrappers and name tables exist as soon
    /// as the object is built.
    /// </summary>
    internal AnnotationCollection(PdfArray elements, PdfDocument3 document, Page page)
    {
        this.elements = elements;
        this.document = document;
        this.page = page;
        this.Parse();
    }

    /// <summary>
    /// Stores a copy made for this document and page, never the object passed in, and appends the
    /// copy's dictionary to elements. Null input throws ArgumentNullException before anything
    /// changes.
    /// </summary>
    public void Add(AnnotationBase annotation)
    {
        if (annotation == null)
        {
            throw new ArgumentNullException();
        }
        AnnotationBase copy = annotation.CreateCopy(this.document, this.page);
        this.annotations.Add(copy);
        this.elements.Add(copy.Properties);
        // An Annotation's child (bjie) is copied as well. appb links the child copy to the new
        // parent copy, and the child dictionary is stored in the parent under key bdnr(280293),
        // then added to elements right after the parent.
        if (annotation is Annotation)
        {
            ChildAnnotation child = (annotation as Annotation).bjie;
            if (child != null)
            {
                AnnotationBase childCopy = child.CreateCopy(this.document, this.page);
                (childCopy as ChildAnnotation).appb(copy);
                copy.Properties.Set(StringTable.bdnr(280293), childCopy.Properties);
                this.elements.Add(childCopy.Properties);
            }
        }
        else if (annotation is Annotation3 && this.document != null)
        {
            this.document.Register(copy as Annotation3);
        }
    }

    /// <summary>
    /// Accepts 0 to Count-1 and throws IndexOutOfRangeException otherwise. The wrapper leaves
    /// annotations and its dictionary leaves elements; for an Annotation, its child and any chain
    /// of dependent dictionaries are removed too.
    /// </summary>
    public void RemoveAt(int index)
    {
        if (index < 0 || index >= this.Count)
        {
            throw new IndexOutOfRangeException();
        }
        AnnotationBase annotation = this.annotations[index];
        this.annotations.RemoveAt(index);
        this.RemoveElement(annotation.Properties);
        if (annotation is Annotation annotationWithChild)
        {
            ChildAnnotation child = annotationWithChild.bjie;
            if (child != null)
            {
                this.RemoveElement(child.Properties);
            }
            PdfDictionary2 link = annotation.Properties;
            int j = 0;
            while (j < this.elements.Count)
            {
                PdfDictionary2 entry = this.elements[j] as PdfDictionary2;
                PdfDictionary2 parent = entry[StringTable.bdnr(280291)] as PdfDictionary2;
                if (parent != null && parent == link)
                {
                    this.RemoveElement(entry);
                    PdfDictionary2 related = entry[StringTable.bdnr(280319)] as PdfDictionary2;
                    if (related != null)
                    {
                        this.RemoveElement(related);
                    }
                    link = entry;
                    j = 0;
                }
                else
                {
                    j++;
                }
            }
        }
        // This check is separate from the Annotation branch above, so any Annotation3 is
        // unregistered, whatever else it is.
        if (annotation is Annotation3 && this.document != null)
        {
            this.document.Unregister(annotation as Annotation3);
        }
    }

    /// <summary>
    /// Count is read once before the loop because each RemoveAt shrinks it. Removing index 0 count
    /// times empties the list and takes out every related dictionary along the way.
    /// </summary>
    public void Clear()
    {
        int count = this.Count;
        for (int num = 0; num < count; num++)
        {
            this.RemoveAt(0);
        }
    }

    /// <summary>
    /// Returns the live array instance held by this collection, so any change the caller makes to
    /// it also changes this collection's elements.
    /// </summary>
    internal PdfArray GetElements()
    {
        return this.elements;
    }

    /// <summary>
    /// The constructor receives this.page, but page is replaced before the first Add. That order
    /// matters because Add passes this.page to CreateCopy, so every copy is made for the new page
    /// and document. Items are copied through Add, which also copies children and registers fields
    /// with the new document.
    /// </summary>
    internal AnnotationCollection Copy(PdfDocument3 document, Page page)
    {
        AnnotationCollection copy = new AnnotationCollection(document, this.page);
        copy.page = page;
        for (int i = 0; i < this.annotations.Count; i++)
        {
            copy.Add(this.annotations[i]);
        }
        return copy;
    }

    /// <summary>
    /// Removes only the first entry that compares equal to the given dictionary and stops there. If
    /// nothing matches, elements is left as it was.
    /// </summary>
    private void RemoveElement(PdfDictionary2 element)
    {
        for (int i = 0; i < this.elements.Count; i++)
        {
            PdfObject value = this.elements[i];
            PdfDictionary2 target = element;
            if (value == target)
            {
                this.elements.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds annotations from elements. Wrappers from the previous list are kept when they hold
    /// the very same dictionary, so references callers already hold stay valid. Entries that are
    /// not dictionaries, that carry key bdnr(280309), that lack a subtype name, or whose subtype
    /// matches no branch get no wrapper.
    /// </summary>
    private void Parse()
    {
        List<AnnotationBase> earlier = new List<AnnotationBase>(this.annotations);
        this.annotations.Clear();
        for (int i = 0; i < this.elements.Count; i++)
        {
            PdfDictionary2 entry = this.elements[i] as PdfDictionary2;
            if (entry == null)
            {
                continue;
            }
            PdfObject skip = entry[StringTable.bdnr(280309)];
            if (skip != null)
            {
                continue;
            }
            PdfName subtype = entry[StringTable.bdnr(280305)] as PdfName;
            if (subtype == null)
            {
                continue;
            }
            // Picks the wrapper class by the subtype name; the comparisons are tried in order. An
            // unmatched subtype leaves annotation null, and the entry is skipped.
            AnnotationBase annotation = null;
            string annotationType = subtype.GetValue();
            if (annotationType == StringTable.bdnr(280163))
            {
                annotation = new BasicAnnotationD(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280092))
            {
                annotation = new ItemAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280153))
            {
                annotation = new U3DAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280175))
            {
                annotation = new FieldAnnotation2(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280165))
            {
                annotation = new CaretAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280085))
            {
                annotation = new PropertyAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280191))
            {
                annotation = new FileAttachmentAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280265))
            {
                annotation = new SequenceAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280104))
            {
                annotation = new ElementAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280132))
            {
                annotation = new VariantAnnotationA(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280262))
            {
                annotation = new LinkAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280103))
            {
                annotation = new CountAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280276))
            {
                annotation = new NameAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280074))
            {
                annotation = new KeyAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280130))
            {
                annotation = new VariantAnnotationB(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280259))
            {
                annotation = new TypeAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280142))
            {
                annotation = new GroupAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280127))
            {
                annotation = new OptionAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280112))
            {
                annotation = new RangeAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280273))
            {
                annotation = new ValueAnnotation(entry, this.document);
            }
            else if (annotationType == StringTable.bdnr(280148))
            {
                // The field type is read from the entry itself or, failing that, from its
                // bdnr(280494) dictionary one level up. Only one level is checked, and inherited
                // records which source was used.
                PdfName fieldTypeName = entry[StringTable.bdnr(280147)] as PdfName;
                bool inherited = false;
                if (fieldTypeName == null)
                {
                    PdfDictionary2 parent = entry[StringTable.bdnr(280494)] as PdfDictionary2;
                    if (parent != null)
                    {
                        fieldTypeName = (parent[StringTable.bdnr(280147)] as PdfName);
                        inherited = true;
                    }
                }
                if (fieldTypeName != null)
                {
                    string fieldType = fieldTypeName.GetValue();
                    if (fieldType == StringTable.bdnr(280485))
                    {
                        annotation = new EditBoxField(entry, this.document);
                    }
                    else if (fieldType == StringTable.bdnr(280480))
                    {
                        // Bit 17 counted from zero, value 131072, picks the combo class. For
                        // example, flags 131072 gives (131072 >> 17) % 2 = 1, so
                        // ComboBoxAnnotation is built; flags 0 gives ListBoxAnnotation.
                        uint flags = this.GetFieldFlags(entry);
                        if ((flags >> 17) % 2u != 0u)
                        {
                            annotation = new ComboBoxAnnotation(entry, this.document);
                        }
                        else
                        {
                            annotation = new ListBoxAnnotation(entry, this.document);
                        }
                    }
                    else if (fieldType == StringTable.bdnr(280483))
                    {
                        // Bit 16 (65536) is tested before bit 15 (32768), so a field with both
                        // bits set becomes a LeadingAnnotation. A field with neither bit set
                        // becomes a CheckBoxAnnotation.
                        uint flags = this.GetFieldFlags(entry);
                        if ((flags >> 16) % 2u != 0u)
                        {
                            annotation = new LeadingAnnotation(entry, this.document);
                        }
                        else if ((flags >> 15) % 2u != 0u)
                        {
                            annotation = new LinkAnnotation2(entry, this.document);
                        }
                        else
                        {
                            annotation = new CheckBoxAnnotation(entry, this.document);
                        }
                    }
                    // Any other field type leaves annotation null, so the field is neither indexed
                    // nor kept.
                    if (annotation != null)
                    {
                        string name = (annotation as Annotation3).FullName;
                        // count is the position this field is about to take, because the Add below
                        // appends to annotations exactly once for each non-null annotation.
                        int count = this.annotations.Count;
                        if (this.nameIndices.ContainsKey(name))
                        {
                            // A repeated name is added to inheritedIndices only when its type was
                            // inherited. The first occurrence of a name is always stored in both
                            // maps, inherited or not.
                            if (inherited)
                            {
                                this.inheritedIndices[name].Add(count);
                            }
                            this.nameIndices[name].Add(count);
                        }
                        else
                        {
                            this.nameIndices.Add(name, new List<int>
                            {
                                count
                            });
                            this.inheritedIndices.Add(name, new List<int>
                            {
                                count
                            });
                        }
                    }
                }
            }
            if (annotation != null)
            {
                // Matching uses the Properties reference, so an earlier wrapper survives only when
                // it wraps the same dictionary object. Only new wrappers are attached to the page.
                AnnotationBase known = earlier.Find(a => a.Properties == entry);
                if (known != null)
                {
                    annotation = known;
                }
                else
                {
                    annotation.AttachPage(this.page, false);
                }
                this.annotations.Add(annotation);
            }
        }
        this.BuildUniqueNames();
    }

    /// <summary>
    /// Removes trailing dots, turns any whitespace into a space, and turns the minus sign and
    /// Unicode dash punctuation into '-'. For example, "Total\tDue–.." becomes "Total Due-".
    /// </summary>
    private static string NormalizeName(string name)
    {
        name = name.TrimEnd(new char[]
        {
            '.'
        });
        string str = name;
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(str.Length);
        for (int i = 0; i < str.Length; i++)
        {
            char c = str[i];
            if (char.IsWhiteSpace(c))
            {
                stringBuilder.Append(' ');
            }
            else if (c == '−' || (char.IsPunctuation(c) && char.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.DashPunctuation))
            {
                stringBuilder.Append('-');
            }
            else
            {
                stringBuilder.Append(c);
            }
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Sets AppearanceState for every indexed field and records it in uniqueNames. Names used by
    /// only one field get the normalized name. With repeated names, each field gets either the
    /// normalized name plus a bdnr(280498) separator and a suffix, or a numbered variant when its
    /// name is already taken. Entries already in uniqueNames are kept, so the first field to claim
    /// a name owns it.
    /// </summary>
    private void BuildUniqueNames()
    {
        foreach (KeyValuePair<string, List<int>> keyValuePair in this.nameIndices)
        {
            string text = AnnotationCollection.NormalizeName(keyValuePair.Key);
            if (keyValuePair.Value.Count > 1)
            {
                for (int i = 0; i < keyValuePair.Value.Count; i++)
                {
                    Annotation3 field = this.annotations[keyValuePair.Value[i]] as Annotation3;
                    bool flag = false;
                    // The suffix is used only when the name has more than one recorded inherited
                    // position and ListHelpers.fqt returns true for this field's position.
                    if (this.inheritedIndices.ContainsKey(keyValuePair.Key) && this.inheritedIndices[keyValuePair.Key].Count > 1 && ListHelpers.fqt<int>(this.inheritedIndices[keyValuePair.Key], keyValuePair.Value[i], null))
                    {
                        flag = true;
                    }
                    // For such check boxes the default suffix is the loop index i. The first
                    // appearance key in the bdnr(280506) dictionary replaces it, or a key from
                    // bdnr(280500) when that one is empty; a key equal to bdnr(280502) is skipped
                    // in favour of the second key.
                    if (flag && this.annotations[keyValuePair.Value[i]] is CheckBoxAnnotation)
                    {
                        string str = i.ToString();
                        PdfDictionary2 appearance = (this.annotations[keyValuePair.Value[i]] as CheckBoxAnnotation).Properties[StringTable.bdnr(280511)] as PdfDictionary2;
                        PdfDictionary2 normal = appearance[StringTable.bdnr(280506)] as PdfDictionary2;
                        PdfDictionary2 down = appearance[StringTable.bdnr(280500)] as PdfDictionary2;
                        string[] array = new string[0];
                        if (normal != null && normal.Count > 0)
                        {
                            array = normal.GetKeys();
                        }
                        else if (down != null && down.Count > 0)
                        {
                            array = down.GetKeys();
                        }
                        if (array.Length != 0 && array[0] != StringTable.bdnr(280502))
                        {
                            str = array[0];
                        }
                        else if (array.Length > 1 && array[1] != StringTable.bdnr(280502))
                        {
                            str = array[1];
                        }
                        field.AppearanceState = text + StringTable.bdnr(280498) + str;
                    }
                    else
                    {
                        field.AppearanceState = text;
                    }
                    if (!this.uniqueNames.ContainsKey(field.AppearanceState))
                    {
                        this.uniqueNames.Add(field.AppearanceState, field);
                    }
                    else
                    {
                        // Counter numbering starts at 0. If "Name" plus the separator and 0 is
                        // taken, 1 is tried next, and so on until a free key is found;
                        // AppearanceState itself is not changed here.
                        int num = 0;
                        string text2 = field.AppearanceState + StringTable.bdnr(280498) + num.ToString();
                        while (this.uniqueNames.ContainsKey(text2))
                        {
                            num++;
                            text2 = field.AppearanceState + StringTable.bdnr(280498) + num.ToString();
                        }
                        this.uniqueNames.Add(text2, field);
                    }
                }
            }
            else if (keyValuePair.Value.Count == 1)
            {
                // With a single use, a name already in uniqueNames (for example from an earlier
                // Parse) keeps its old owner, and this field is not added.
                Annotation3 singleField = this.annotations[keyValuePair.Value[0]] as Annotation3;
                singleField.AppearanceState = text;
                if (!this.uniqueNames.ContainsKey(singleField.AppearanceState))
                {
                    this.uniqueNames.Add(singleField.AppearanceState, singleField);
                }
            }
        }
    }

    /// <summary>
    /// Returns without changes when either collection is null or source has no pages. Names taken
    /// on target pages are collected first, with earlier pages winning on duplicate keys. Then
    /// every source field is checked against those names and is merged, renamed or left alone.
    /// Pages that have not been parsed yet are parsed first.
    /// </summary>
    internal static void MergeCollections(PageCollection target, PageCollection source, ResourceRegistry2 registry, bool mergeFields)
    {
        if (target == null || source == null || source.Count == 0)
        {
            return;
        }
        // This works on a copy of page 0's uniqueNames, so the names added during the merge do not
        // change page 0's own table.
        Dictionary<string, AnnotationBase> dictionary;
        if (target.Count > 0)
        {
            if (target[0].Elements.nameIndices.Count == 0)
            {
                target[0].Elements.Parse();
            }
            dictionary = new Dictionary<string, AnnotationBase>(target[0].Elements.uniqueNames);
        }
        else
        {
            dictionary = new Dictionary<string, AnnotationBase>();
        }
        for (int i = 1; i < target.Count; i++)
        {
            if (target[i].Elements.nameIndices.Count == 0)
            {
                target[i].Elements.Parse();
            }
            foreach (KeyValuePair<string, AnnotationBase> keyValuePair in target[i].Elements.uniqueNames)
            {
                if (!dictionary.ContainsKey(keyValuePair.Key))
                {
                    dictionary.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
        }
        // Every source field gets its normalized name as AppearanceState before any comparison, so
        // the names from source and target are compared in the same normalized form.
        List<KeyValuePair<string, AnnotationBase>> list = new List<KeyValuePair<string, AnnotationBase>>();
        for (int i = 0; i < source.Count; i++)
        {
            if (source[i].Elements.nameIndices.Count == 0)
            {
                source[i].Elements.Parse();
            }
            foreach (KeyValuePair<string, List<int>> keyValuePair2 in source[i].Elements.nameIndices)
            {
                string normalizedName = AnnotationCollection.NormalizeName(keyValuePair2.Key);
                for (int j = 0; j < keyValuePair2.Value.Count; j++)
                {
                    Annotation3 field = source[i].Elements.annotations[keyValuePair2.Value[j]] as Annotation3;
                    field.AppearanceState = normalizedName;
                    list.Add(new KeyValuePair<string, AnnotationBase>(field.AppearanceState, field));
                }
            }
        }
        // Source fields whose name is not taken on the target side are left as they are. Names
        // added while resolving clashes go into dictionary, so later source fields also avoid
        // them.
        foreach (KeyValuePair<string, AnnotationBase> pair in list)
        {
            if (dictionary.ContainsKey(pair.Key))
            {
                Annotation3 existing = dictionary[pair.Key] as Annotation3;
                // The type string comes from key bdnr(280462) on the field, or from the nearest
                // ancestor that has it, following bdnr(280457) links. When no level has it, the
                // string stays "".
                PdfString existingValue = (existing as AnnotationBase).Properties[StringTable.bdnr(280460)] as PdfString;
                string text = (existing as AnnotationBase).Properties[StringTable.bdnr(280462)] != null ? (existing as AnnotationBase).Properties[StringTable.bdnr(280462)].ToString() : "";
                PdfDictionary2 existingParent = (existing as AnnotationBase).Properties[StringTable.bdnr(280457)] as PdfDictionary2;
                while (text == "" && existingParent != null)
                {
                    if (existingParent[StringTable.bdnr(280462)] != null)
                    {
                        text = existingParent[StringTable.bdnr(280462)].ToString();
                    }
                    existingParent = (existingParent[StringTable.bdnr(280457)] as PdfDictionary2);
                }
                // existingParent is read again because the walk above moved it up the chain; the
                // tests below need the field's direct parent.
                existingParent = ((existing as AnnotationBase).Properties[StringTable.bdnr(280457)] as PdfDictionary2);
                Annotation3 incoming = pair.Value as Annotation3;
                PdfString incomingValue = (incoming as AnnotationBase).Properties[StringTable.bdnr(280460)] as PdfString;
                string text2 = (incoming as AnnotationBase).Properties[StringTable.bdnr(280462)] != null ? (incoming as AnnotationBase).Properties[StringTable.bdnr(280462)].ToString() : "";
                PdfDictionary2 incomingParent = (incoming as AnnotationBase).Properties[StringTable.bdnr(280457)] as PdfDictionary2;
                while (text2 == "" && incomingParent != null)
                {
                    if (incomingParent[StringTable.bdnr(280462)] != null)
                    {
                        text2 = incomingParent[StringTable.bdnr(280462)].ToString();
                    }
                    incomingParent = (incomingParent[StringTable.bdnr(280457)] as PdfDictionary2);
                }
                incomingParent = ((incoming as AnnotationBase).Properties[StringTable.bdnr(280457)] as PdfDictionary2);
                // Both fields have no bdnr(280460) value and both have a parent. Same-typed fields
                // are merged when mergeFields is set; otherwise the incoming one is renamed, but
                // only when the key is still its FullName, with or without trailing dots.
                if (existingValue == null && existingParent != null && incomingValue == null && incomingParent != null)
                {
                    if (mergeFields && text == text2)
                    {
                        AnnotationCollection.MergeDuplicate(existing, incoming, existingParent, incomingParent);
                    }
                    else if (pair.Key == incoming.FullName || pair.Key == incoming.FullName.TrimEnd(new char[]
                    {
                        '.'
                    }))
                    {
                        // A counter is added before the bdnr(280448) ending until neither the
                        // candidate nor its dot-trimmed form is taken. The first candidate tried
                        // is the key itself, so a key that matches only in trimmed form still gets
                        // renamed.
                        string text3 = pair.Key;
                        int suffix = 0;
                        while (dictionary.ContainsKey(text3) || dictionary.ContainsKey(text3.TrimEnd(new char[]
                        {
                            '.'
                        })))
                        {
                            if (pair.Key.EndsWith(StringTable.bdnr(280448)))
                            {
                                text3 = pair.Key.TrimEnd(new char[]
                                {
                                    '.'
                                }) + suffix.ToString() + StringTable.bdnr(280448);
                            }
                            else
                            {
                                text3 = pair.Key + suffix.ToString() + StringTable.bdnr(280448);
                            }
                            suffix++;
                        }
                        incoming.FullName = text3;
                        if (incoming is LinkAnnotation2 && existing is LinkAnnotation2 && (incoming as LinkAnnotation2).bjlt != "")
                        {
                            incoming.AppearanceState = text3 + (existing as LinkAnnotation2).bjlt;
                        }
                        else
                        {
                            incoming.AppearanceState = text3.TrimEnd(new char[]
                            {
                                '.'
                            });
                        }
                        // dictionary.Add would throw on a key already present; the loop above
                        // checked only text3 and its trimmed form, not this final AppearanceState.
                        dictionary.Add(incoming.AppearanceState, pair.Value);
                    }
                }
                else if (existingValue == null && existingParent != null)
                {
                    if (mergeFields && text == text2)
                    {
                        AnnotationCollection.MergeDuplicate(existing, incoming, existingParent, null);
                    }
                    else
                    {
                        AnnotationCollection.RenameConflicting(pair, existing, incoming, dictionary);
                    }
                }
                else if (incomingValue == null && incomingParent != null)
                {
                    if (mergeFields && text == text2)
                    {
                        AnnotationCollection.MergeDuplicate(incoming, existing, incomingParent, null);
                    }
                    else
                    {
                        AnnotationCollection.RenameConflicting(pair, existing, incoming, dictionary);
                    }
                }
                else if (mergeFields && text == text2)
                {
                    PdfDictionary2 parentField = new PdfDictionary2();
                    // Each of these keys is moved only when existing has it. It is copied into the
                    // new parent and removed from both fields, so the parent's value is the only
                    // one left.
                    if ((existing as AnnotationBase).Properties[StringTable.bdnr(280450)] != null)
                    {
                        parentField.Set(StringTable.bdnr(280450), (existing as AnnotationBase).Properties[StringTable.bdnr(280450)]);
                        (existing as AnnotationBase).Properties.Remove(StringTable.bdnr(280450));
                        (incoming as AnnotationBase).Properties.Remove(StringTable.bdnr(280450));
                    }
                    if ((existing as AnnotationBase).Properties[StringTable.bdnr(280460)] != null)
                    {
                        parentField.Set(StringTable.bdnr(280460), (existing as AnnotationBase).Properties[StringTable.bdnr(280460)]);
                        (existing as AnnotationBase).Properties.Remove(StringTable.bdnr(280460));
                        (incoming as AnnotationBase).Properties.Remove(StringTable.bdnr(280460));
                    }
                    if ((existing as AnnotationBase).Properties[StringTable.bdnr(280477)] != null)
                    {
                        parentField.Set(StringTable.bdnr(280477), (existing as AnnotationBase).Properties[StringTable.bdnr(280477)]);
                        (existing as AnnotationBase).Properties.Remove(StringTable.bdnr(280477));
                        (incoming as AnnotationBase).Properties.Remove(StringTable.bdnr(280477));
                    }
                    if ((existing as AnnotationBase).Properties[StringTable.bdnr(280472)] != null)
                    {
                        parentField.Set(StringTable.bdnr(280472), (existing as AnnotationBase).Properties[StringTable.bdnr(280472)]);
                        (existing as AnnotationBase).Properties.Remove(StringTable.bdnr(280472));
                        (incoming as AnnotationBase).Properties.Remove(StringTable.bdnr(280472));
                    }
                    PdfArray kids = new PdfArray();
                    kids.Add((existing as AnnotationBase).Properties);
                    kids.Add((incoming as AnnotationBase).Properties);
                    parentField.Set(StringTable.bdnr(280474), kids);
                    Annotation3 merged = null;
                    // The type string is read here, while existing still holds key bdnr(280462);
                    // the block below moves that key into the parent. This branch needs the key on
                    // existing itself and does not walk the parent chain.
                    string fieldType = (existing as AnnotationBase).Properties[StringTable.bdnr(280462)].ToString();
                    if (fieldType == StringTable.bdnr(280471))
                    {
                        FlaggedAnnotation flagged = existing as FlaggedAnnotation;
                        if (flagged.bjll)
                        {
                            merged = new LeadingAnnotation(parentField, target.Document);
                        }
                        else if (flagged.bjlk)
                        {
                            merged = new LinkAnnotation2(parentField, target.Document);
                        }
                        else
                        {
                            merged = new CheckBoxAnnotation(parentField, target.Document);
                        }
                    }
                    else if (fieldType == StringTable.bdnr(280467))
                    {
                        merged = new EditBoxField(parentField, target.Document);
                    }
                    else if (fieldType == StringTable.bdnr(280558))
                    {
                        if ((existing as Annotation2).bjmc)
                        {
                            merged = new ComboBoxAnnotation(parentField, target.Document);
                        }
                        else
                        {
                            merged = new ListBoxAnnotation(parentField, target.Document);
                        }
                    }
                    else if (fieldType == StringTable.bdnr(280553))
                    {
                        merged = new SignatureAnnotation(parentField, target.Document);
                    }
                    if ((existing as AnnotationBase).Properties[StringTable.bdnr(280462)] != null)
                    {
                        parentField.Set(StringTable.bdnr(280462), (existing as AnnotationBase).Properties[StringTable.bdnr(280462)]);
                        (existing as AnnotationBase).Properties.Remove(StringTable.bdnr(280462));
                        (incoming as AnnotationBase).Properties.Remove(StringTable.bdnr(280462));
                    }
                    if ((existing as AnnotationBase).Properties[StringTable.bdnr(280549)] != null)
                    {
                        parentField.Set(StringTable.bdnr(280549), (existing as AnnotationBase).Properties[StringTable.bdnr(280549)]);
                        (existing as AnnotationBase).Properties.Remove(StringTable.bdnr(280549));
                        (incoming as AnnotationBase).Properties.Remove(StringTable.bdnr(280549));
                    }
                    // Both fields are pointed at the new parent dictionary only after it has been
                    // filled in and its wrapper passed to registry.Attach.
                    registry.Attach(merged);
                    (existing as AnnotationBase).Properties.Set(StringTable.bdnr(280457), parentField);
                    (incoming as AnnotationBase).Properties.Set(StringTable.bdnr(280457), parentField);
                }
                else
                {
                    AnnotationCollection.RenameConflicting(pair, existing, incoming, dictionary);
                }
            }
        }
    }

    /// <summary>
    /// Makes target a sibling of source under parent. It copies source's bdnr(280544) entry onto
    /// target. It then extends parent's kids array, either with the other parent's kids that are
    /// not already in it, or with target's own dictionary. When parent has no kids array, only the
    /// copy and the later steps take place.
    /// </summary>
    internal static void MergeDuplicate(Annotation3 source, Annotation3 target, PdfDictionary2 parent, PdfDictionary2 otherParent)
    {
        PdfDictionary2 properties = (target as AnnotationBase).Properties;
        string key = StringTable.bdnr(280544);
        PdfObject value = (source as AnnotationBase).Properties[StringTable.bdnr(280544)];
        properties.Set(key, value);
        PdfArray kids = parent[StringTable.bdnr(280575)] as PdfArray;
        if (kids != null)
        {
            if (otherParent != null && otherParent[StringTable.bdnr(280575)] != null)
            {
                PdfArray otherKids = otherParent[StringTable.bdnr(280575)] as PdfArray;
                for (int i = 0; i < otherKids.Count; i++)
                {
                    // IndexOf keeps kids free of duplicates when the two parents share children.
                    if (kids.IndexOf(otherKids[i]) < 0)
                    {
                        kids.Add(otherKids[i]);
                    }
                }
            }
            else
            {
                kids.Add((target as AnnotationBase).Properties);
            }
        }
        // When the source has no Name and the target has one, the target's two name-related keys
        // are dropped so that both siblings match.
        if (source.Name == "" && target.Name != "")
        {
            (target as AnnotationBase).Properties.Remove(StringTable.bdnr(280564));
            (target as AnnotationBase).Properties.Remove(StringTable.bdnr(280566));
        }
        // For two edit boxes, the target's Value is taken from the parent's bdnr(280561) entry. It
        // becomes "" when that entry exists but is not a PdfString.
        if (source is EditBoxField && target is EditBoxField && parent[StringTable.bdnr(280561)] != null)
        {
            EditBoxField editBox = target as EditBoxField;
            PdfString parentValue = parent[StringTable.bdnr(280561)] as PdfString;
            string text = (parentValue == null) ? "" : parentValue.GetText();
            editBox.Value = text;
        }
    }

    /// <summary>
    /// Gives incoming the first free name, in the order key, key+"0", key+"1", and so on. For
    /// example, with "Name" and "Name0" taken, it ends at "Name1". The loop checks both the plain
    /// name and the suffixed appearance name. Only the appearance name is added to names.
    /// </summary>
    internal static void RenameConflicting(KeyValuePair<string, AnnotationBase> pair, Annotation3 existing, Annotation3 incoming, Dictionary<string, AnnotationBase> names)
    {
        int num = 0;
        string fullName = pair.Key;
        string text2;
        // The appearance name is the full name plus the existing field's LinkAnnotation2 suffix,
        // when both fields are LinkAnnotation2 and the incoming one has a non-empty suffix.
        if (incoming is LinkAnnotation2 && existing is LinkAnnotation2 && (incoming as LinkAnnotation2).bjlt != "")
        {
            text2 = fullName + (existing as LinkAnnotation2).bjlt;
        }
        else
        {
            text2 = fullName;
        }
        while (names.ContainsKey(fullName) || names.ContainsKey(text2))
        {
            fullName = pair.Key + num.ToString();
            num++;
            if (incoming is LinkAnnotation2 && existing is LinkAnnotation2 && (incoming as LinkAnnotation2).bjlt != "")
            {
                text2 = fullName + (existing as LinkAnnotation2).bjlt;
            }
            else
            {
                text2 = fullName;
            }
        }
        incoming.FullName = fullName;
        incoming.AppearanceState = text2;
        names.Add(incoming.AppearanceState, pair.Value);
    }

    /// <summary>
    /// Reads the numeric flags from the entry or from its bdnr(280526) dictionary one level up. It
    /// returns 0 when neither has a number; the value is cast to uint before the bit tests in
    /// Parse.
    /// </summary>
    private uint GetFieldFlags(PdfDictionary2 entry)
    {
        PdfNumber flags = entry[StringTable.bdnr(280563)] as PdfNumber;
        if (flags == null)
        {
            PdfDictionary2 parent = entry[StringTable.bdnr(280526)] as PdfDictionary2;
            if (parent != null)
            {
                flags = (parent[StringTable.bdnr(280563)] as PdfNumber);
            }
        }
        uint num = 0u;
        if (flags != null)
        {
            num = (uint)flags.GetValue();
        }
        return num;
    }

    /// <summary>
    /// Enumerates the wrapper list only. Dictionaries that Parse skipped are not visited, and
    /// changing the collection during enumeration invalidates the List enumerator.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public IEnumerator<AnnotationBase> GetEnumerator()
    {
        return this.annotations.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}
