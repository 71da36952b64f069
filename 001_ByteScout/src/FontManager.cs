/// <summary>
/// Holds the font state for a conversion: a list of SharpFont faces looked up by integer id, a
/// cache of text-segment lists kept per font name and keyed by integer, and the system's
/// installed-font collection. FontManager creates the face list and the layout cache, and
/// ReleaseResources tears down all three together. In LayoutCache, SelectFont picks the current
/// per-font table, and GetItems and SetItems then read and write only that table. Both hand out or
/// store a new list holding the same segments, never the caller's list object, so later edits to
/// either list do not reach the other.
/// </summary>
class FontManager {
    public FaceList Faces;
    public LayoutCache Layouts;
    public System.Drawing.Text.InstalledFontCollection InstalledFonts = new System.Drawing.Text.InstalledFontCollection();
    /// <summary>
    /// Runs its teardown only on the first call; later calls just set the flag again. The installed
    /// fonts are disposed, the faces disposed and the layouts cleared before the references are
    /// dropped.
    /// </summary>
    public void ReleaseResources() {
        bool wasDisposed = disposed;
        if (!wasDisposed) {
            InstalledFonts.Dispose();
            Faces.DisposeFaces();
            Layouts.ClearAll();
            InstalledFonts = null;
            Faces = null;
            Layouts = null;
        }
        disposed = true;
    }
    public FontManager() {
        Faces = new FaceList();
        Layouts = new LayoutCache();
    }
    private bool disposed;
}
/// <summary>
/// Pairs list positions with ids: indexById maps each id to the position its face was appended at.
/// </summary>
class FaceList : System.Collections.ArrayList {
    public System.Collections.Hashtable indexById = new System.Collections.Hashtable();
    /// <summary>
    /// The recorded position is Count before the append, which is the index base.Add gives the
    /// face. For example, with two faces stored, the new id maps to 2. Hashtable.Add throws on a
    /// duplicate id before the face is appended, so the list and the map stay in step.
    /// </summary>
    public int Add(int id, SharpFont.Face ftwrapper) {
        indexById.Add(id, base.Count);
        return base.Add(ftwrapper);
    }
    public bool ContainsId(int id) {
        return indexById.ContainsKey(id);
    }
    /// <summary>
    /// Returns null for an unknown id rather than throwing.
    /// </summary>
    public SharpFont.Face GetFont(int id) {
        if (!ContainsId(id)) {
            return null;
        }else {
            return (SharpFont.Face)this[(int)indexById[id]];
        }
    }
    /// <summary>
    /// Disposes every face, then empties both the id map and the list.
    /// </summary>
    public void DisposeFaces() {
        bool wasDisposed = disposed;
        if (!wasDisposed) {
            foreach (object face in this) {
                ((SharpFont.Face)face).Dispose();
            }
            if (indexById != null) {
                indexById.Clear();
            }
            indexById = null;
            Clear();
        }
    }
    private bool disposed;
}
class LayoutCache {
    private int currentIndex;
    private System.Collections.ArrayList tables = new System.Collections.ArrayList();
    private System.Collections.Hashtable indexByName = new System.Collections.Hashtable();
    /// <summary>
    /// Creates an empty table the first time a name is seen, using the next list position. GetItems
    /// and SetItems depend on this call having been made for the font they mean.
    /// </summary>
    public void SelectFont(string name) {
        if (!indexByName.ContainsKey(name)) {
            indexByName.Add(name, tables.Count);
            tables.Add(new System.Collections.Hashtable());
        }
        currentIndex = (int)indexByName[name];
    }
    /// <summary>
    /// Returns null when the key is absent. The stored list must hold only TextSegment objects, or
    /// the ToArray cast throws.
    /// </summary>
    public System.Collections.ArrayList GetItems(int key) {
        System.Collections.ArrayList items = (System.Collections.ArrayList)((System.Collections.Hashtable)tables[currentIndex])[key];
        if (items != null) {
            return new System.Collections.ArrayList((TextSegment[])items.ToArray(typeof(TextSegment)));
        }
        return null;
    }
    /// <summary>
    /// Hashtable.Add throws if the key is already present in the current font's table, so each key
    /// can be set once per font.
    /// </summary>
    public void SetItems(System.Collections.ArrayList items, int key) {
        ((System.Collections.Hashtable)tables[currentIndex]).Add(key, new System.Collections.ArrayList((TextSegment[])items.ToArray(typeof(TextSegment))));
    }
    public void ClearAll() {
        if (indexByName != null) {
            indexByName.Clear();
        }
        indexByName = null;
        if (tables != null) {
            tables.Clear();
        }
        tables = null;
    }
}
