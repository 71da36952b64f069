/// <summary>
/// Holds Descriptor objects in insertion order and maps a name to a position among them. MatchOrAdd
/// builds a Descriptor from the name, finds the first stored one of the same kind that fits, or
/// appends the new one. It returns the list index in Index and a sheet or entry index in Width and
/// Height.
/// </summary>
internal class DescriptorList
{
    private System.Collections.ArrayList m_items = new System.Collections.ArrayList();

    public DescriptorList()
    {
    }

    public Descriptor this[int index]
    {
        get
        {
            return (Descriptor)m_items[index];
        }
    }

    public int Count
    {
        get
        {
            return m_items.Count;
        }
    }

    public void Add(Descriptor item)
    {
        m_items.Add(item);
    }

    /// <summary>
    /// The checks rely on a new LayoutDefaults starting with Index -1 and a negative Width; the
    /// temporary descriptor is built even when a stored one ends up reused.
    /// </summary>
    internal LayoutDefaults MatchOrAdd(char[] fontName, Workbook collection, Worksheet fontEntity)
    {
        Descriptor tmp = new Descriptor(fontName, collection, fontEntity);

        // Local lookups need a workbook, taken from collection first and otherwise from the
        // worksheet; with both null a Local match dereferences null.
        Workbook curCollection = collection;
        if (curCollection == null && fontEntity != null)
            curCollection = fontEntity.Workbook;

        LayoutDefaults instance = new LayoutDefaults();

        for (int i = 0; i < m_items.Count; ++i)
        {
            if (this[i].Kind == tmp.Kind)
            {
                switch (tmp.Kind)
                {
                    case CellKind2.External:
                        // An External match needs the same SourceName. The entry index is the last
                        // stored name equal to the new first name, since the loop does not stop at
                        // a hit. With no hit the name is appended, so with two names already
                        // present Width and Height become 2.
                        if (this[i].SourceName == tmp.SourceName)
                        {
                            instance.Index = i;
                            for (int k = 0; k < this[i].EntryCount; ++k)
                            {
                                if (this[i].GetStringAt(k) == tmp.GetStringAt(0))
                                {
                                    instance.Width = (short)k;
                                    instance.Height = (short)k;
                                }
                            }
                            if (instance.Width < 0)
                            {
                                this[i].AddString(tmp.GetStringAt(0));
                                instance.Width = (short)(this[i].EntryCount - 1);
                                instance.Height = (short)(this[i].EntryCount - 1);
                            }
                        }
                        break;
                    case CellKind2.Local:
                        // The first Local descriptor is taken whatever its name; the sheet is
                        // looked up by the text after the first ']', so [Book1]Sheet2 looks up
                        // Sheet2, and an unknown sheet leaves Width and Height at their defaults.
                        instance.Index = i;
                        string insertName = new string(fontName);
                        int chop = insertName.IndexOf(']');
                        if (chop > -1)
                            insertName = insertName.Substring(chop + 1);
                        chop = curCollection.Sheets.IndexOfWorksheet(insertName);
                        if (chop > -1)
                        {
                            instance.Width = (short)chop;
                            instance.Height = (short)chop;
                        }
                        break;
                    // AddIn reuses the first of its kind, and OleLink the first with the same
                    // SourceName; both return -2 in Width and Height.
                    case CellKind2.AddIn:
                        instance.Index = i;
                        instance.Width = -2;
                        instance.Height = -2;
                        break;
                    case CellKind2.OleLink:
                        if (this[i].SourceName == tmp.SourceName)
                        {
                            instance.Index = i;
                            instance.Width = -2;
                            instance.Height = -2;
                        }
                        break;
                    default:
                        throw new System.Exception(ResourceStrings.DecodeString("", 60302));
                }
            }
            // Only a set Index ends the scan; an External or OleLink with a different SourceName
            // lets it continue.
            if (instance.Index >= 0) // otherwise, continue looking
                break;
        }

        // With no match the new descriptor is appended and its position returned; an External one
        // points at its first entry, 0.
        if (instance.Index == -1)
        {
            m_items.Add(tmp);
            instance.Index = m_items.Count - 1;
            switch (tmp.Kind)
            {
                case CellKind2.External:
                    instance.Width = 0;
                    instance.Height = 0;
                    break;
                case CellKind2.Local:
                    string insertName = new string(fontName);
                    int chop = insertName.IndexOf(']');
                    if (chop > -1)
                        insertName = insertName.Substring(chop + 1);
                    chop = curCollection.Sheets.IndexOfWorksheet(insertName);
                    if (chop > -1)
                    {
                        instance.Width = (short)chop;
                        instance.Height = (short)chop;
                    }
                    break;
                case CellKind2.AddIn:
                case CellKind2.OleLink:
                    instance.Width = -2;
                    instance.Height = -2;
                    break;
                default:
                    throw new System.Exception(ResourceStrings.DecodeString("", 60302));
            }
        }
        return instance;
    }
}
