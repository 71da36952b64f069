/*
 * Keeps a named array entry of a PDF dictionary in a usable array shape and lets callers append
 * form fields or field names to it, remove entries or empty it. The constructor makes sure the
 * dictionary holds an array under the given name, so every later call edits that stored array
 * directly.
 */
using System;

internal class FieldListBuilder
{
    #region Members

    readonly PdfArray items;
    readonly PdfDictionary2 field;
    string name;
    Context context;
    #endregion

    #region Properties

    internal Context Context
    {
        get
        {
            return this.context;
        }
        set
        {
            this.context = value;
        }
    }

    internal int Count
    {
        get { return this.items.Count; }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// A null entry becomes a new empty array stored under name; a single non-array object is
    /// wrapped in a new one-element array that replaces it; an existing array is used in place, so
    /// changes go straight into the dictionary's own array.
    /// </summary>
    internal FieldListBuilder(PdfObject position, Context doc, PdfDictionary2 field, string name)
    {
        this.Context = doc;
        this.field = field;
        this.name = name;

        if (position == null)
        {
            this.items = new PdfArray();
            this.field.Set(name, this.items);
            return;
        }
        if (!(position is PdfArray))
        {
            this.items = new PdfArray();
            this.items.Add(position);
            this.field.Set(name, this.items);
            return;
        }
        this.items = (position as PdfArray);
    }
    #endregion

    #region Methods

    public void Add(FormField field)
    {
        if (field == null)
        {
            throw new ArgumentNullException();
        }

        this.items.Add(field.Properties);
    }

    public void Add(string fieldName)
    {
        // An empty name is rejected the same way as null, with ArgumentNullException.
        if (string.IsNullOrEmpty(fieldName))
        {
            throw new ArgumentNullException();
        }

        this.items.Add(new PdfString(fieldName));
    }

    #region Internal methods

    /// <summary>
    /// An index outside 0..Count-1 is ignored silently instead of throwing.
    /// </summary>
    internal void RemoveAt(int pos)
    {
        if (pos >= 0 && pos < this.Count)
        {
            this.items.RemoveAt(pos);
        }
    }

    internal void Clear()
    {
        this.items.Clear();
    }

    #endregion

    #endregion
}
