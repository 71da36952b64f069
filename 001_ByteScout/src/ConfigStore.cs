/// <summary>
/// Keeps a root dictionary that holds a field array and a lazily created options object. AddEntry
/// appends a field's Properties to that array and creates the array on first use. Radio buttons go
/// another way: AttachToGroup finds a group dictionary by the field's Title, or creates and
/// registers one, then links the field beneath it. RemoveEntry climbs upward, detaching an entry
/// from its parent's kids and then removing the parent once it has none left. Options is built on
/// first read and written back into the root, so a later ConfigStore over the same root reuses it.
/// </summary>
internal class ConfigStore {
    private readonly PdfDictionary2 root;
    /// <summary>
    /// Null until Options is first read, which fills it through EnsureOptions.
    /// </summary>
    private FileOptions options;

    internal FileOptions Options {
        get {
            if (options == null) {
                EnsureOptions();
            }

            return options;
        }
    }

    internal PdfString Storage {
        // Yields null when the entry is missing or is not a string.
        get { return root[ResourceStrings.DecodeString("", 58501)] as PdfString; }
    }

    internal ConfigStore() {
        // A fresh root has no field array or options until AddEntry or Options creates them.
        root = new PdfDictionary2();
    }

    internal ConfigStore(PdfDictionary2 root) {
        this.root = root;
    }

    internal void AddEntry(FormField field) {
        PdfArray fields = root[ResourceStrings.DecodeString("", 61764)] as PdfArray;
        if (fields == null) {
            // The cast at the end of the method depends on this array existing.
            root.Set(ResourceStrings.DecodeString("", 61764), new PdfArray());
        }

        // Radio buttons are never added to the root array here; CreateGroup adds their group
        // dictionary to a root array instead.
        if (field is RadioButton) {
            AttachToGroup(field);
            return;
        }

        ((PdfArray)root[ResourceStrings.DecodeString("", 61764)]).Add(field.Properties);
    }

    /// <summary>
    /// An entry whose parent holds a kids array is removed only from that array. An entry with no
    /// parent, or whose parent has no kids array, is looked up in the root array. Matching is by
    /// reference, and only the first match is removed.
    /// </summary>
    internal void RemoveEntry(PdfDictionary2 entry) {
        PdfDictionary2 parent = entry[ResourceStrings.DecodeString("", 61094)] as PdfDictionary2;
        if (parent != null) {
            PdfArray kids = parent[ResourceStrings.DecodeString("", 59130)] as PdfArray;
            if (kids != null) {
                for (int i = 0; i < kids.Count; i++) {
                    if (kids[i] == entry) {
                        kids.RemoveAt(i);
                        break;
                    }
                }

                if (kids.Count == 0) {
                    // An emptied parent is removed the same way, so empty groups collapse upward
                    // until an ancestor still has kids.
                    RemoveEntry(parent);
                }

                return;
            }
        }

        // Requires the root to hold an array under this key.
        PdfArray fields = root[ResourceStrings.DecodeString("", 57439)] as PdfArray;
        for (int i = 0; i < fields.Count; i++) {
            if (fields[i] == entry) {
                fields.RemoveAt(i);
                return;
            }
        }
    }

    internal PdfDictionary2 GetRoot() {
        return root;
    }

    private void EnsureOptions() {
        PdfDictionary2 existing = root[ResourceStrings.DecodeString("", 62058)] as PdfDictionary2;
        if (existing != null) {
            // Reuses the stored dictionary instead of building a second options object.
            options = new FileOptions(existing, false);
            return;
        }

        options = new FileOptions(false);
        // Storing the new root lets a later EnsureOptions on this root take the branch above.
        root.Set(ResourceStrings.DecodeString("", 62058), options.Root);
    }

    private void AttachToGroup(FormField field) {
        PdfDictionary2 group = FindGroup(field.Title);
        if (group == null) {
            group = CreateGroup(field.Title);
        }

        PdfArray kids = group[ResourceStrings.DecodeString("", 59855)] as PdfArray;
        if (kids == null) {
            kids = new PdfArray();
            group.Set(ResourceStrings.DecodeString("", 59855), kids);
        }

        // Only a checked button writes its GroupName into the group, so the last checked button
        // added decides both values.
        if (field is RadioButton && ((RadioButton)field).Checked) {
            group.Set(ResourceStrings.DecodeString("", 59673), new PdfName(((RadioButton)field).GroupName));
            group.Set(ResourceStrings.DecodeString("", 60438), new PdfName(((RadioButton)field).GroupName));
        }

        kids.Add(field.Properties);
        // Points the field back at its group and then drops one of its own entries.
        field.Properties.Set(ResourceStrings.DecodeString("", 62567), group);
        field.Properties.Remove(ResourceStrings.DecodeString("", 58834));
    }

    private PdfDictionary2 CreateGroup(string name) {
        PdfDictionary2 group = new PdfDictionary2();
        group.Set(ResourceStrings.DecodeString("", 57838), new PdfName(ResourceStrings.DecodeString("", 63464)));
        // 49152 has bit 15 set, so a group made here passes FindGroup's bit test.
        group.Set(ResourceStrings.DecodeString("", 60619), new PdfNumber(49152d));
        group.Set(ResourceStrings.DecodeString("", 58264), new PdfName(ResourceStrings.DecodeString("", 61576)));
        group.Set(ResourceStrings.DecodeString("", 61468), new PdfName(ResourceStrings.DecodeString("", 61576)));
        group.Set(ResourceStrings.DecodeString("", 59985), new PdfArray());
        group.Set(ResourceStrings.DecodeString("", 61257), new PdfString(name));
        (root[ResourceStrings.DecodeString("", 58281)] as PdfArray).Add(group);
        return group;
    }

    /// <summary>
    /// Returns the first dictionary in the root array whose name, number and string entries are all
    /// present, whose name and title match, and whose flags have bit 15 set. For example, flags
    /// 49152 shift to 1, which is odd, so the group matches; flags 16384 shift to 0 and are
    /// skipped. If no group matches, the method returns null.
    /// </summary>
    private PdfDictionary2 FindGroup(string name) {
        PdfArray fields = root[ResourceStrings.DecodeString("", 58251)] as PdfArray;
        for (int i = 0; i < fields.Count; i++) {
            PdfDictionary2 candidate = fields[i] as PdfDictionary2;
            if (candidate == null) {
                continue;
            }

            PdfName type = candidate[ResourceStrings.DecodeString("", 63551)] as PdfName;
            PdfNumber flags = candidate[ResourceStrings.DecodeString("", 61523)] as PdfNumber;
            PdfString title = candidate[ResourceStrings.DecodeString("", 61786)] as PdfString;
            if (type == null || flags == null || title == null
                || type.GetName() != ResourceStrings.DecodeString("", 60432) || title.GetText() != name) {
                continue;
            }

            if (((uint)flags.GetValue() >> 15) % 2u != 0u) {
                return candidate;
            }
        }

        return null;
    }
}
