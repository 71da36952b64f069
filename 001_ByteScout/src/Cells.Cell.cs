/// <summary>
/// Pairs a name with the id that the owning collection assigns to it.
/// </summary>
internal class NameEntry
{

    private DefinedNameCollection collection;
    private string name;
    private ushort nameId;
    internal NameEntry(DefinedNameCollection a) { this.collection = a; }

    internal ushort NameId { get { return this.nameId; } }



    public string Name
    {
        get { return this.name; }
        // Each assignment registers the string again through AddString and stores the returned id,
        // so NameId stays 0 until Name is first set.
        set { this.name = value; this.nameId = this.collection.AddString(value); }
    }
}
