/// <summary>
/// Keeps an ordered list of ValueHolderBase nodes that belong to one ValueSource owner. Nodes can
/// be appended, prepended and removed by reference. The nested enumerator indexes the same
/// ArrayList this list holds rather than a copy, so adding or removing during enumeration shifts
/// which nodes it visits.
/// </summary>
internal class NodeList2 : System.Collections.IEnumerable {
    private ValueSource owner;
    private System.Collections.ArrayList items = new System.Collections.ArrayList();
    internal NodeList2(ValueSource owner) {
        this.owner = owner;
    }
    public ValueSource Owner {
        get {
            return owner;
        }
    }
    public int Count {
        get {
            return items.Count;
        }
    }
    public ValueHolderBase this[int index] {
        get {
            // An index outside the range throws from the ArrayList. The as cast yields null only
            // for an item that is not a ValueHolderBase, and Add and Prepend accept only
            // ValueHolderBase.
            return items[index] as ValueHolderBase;
        }
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetNodeEnumerator();
    }
    public void Add(ValueHolderBase node) {
        if (node == null) {
            throw new System.ArgumentNullException(ResourceStrings.DecodeString("", 59053));
        }
        items.Add(node);
    }
    public NodeList2.NodeEnumerator GetNodeEnumerator() {
        return new NodeList2.NodeEnumerator(items);
    }
    public void Prepend(ValueHolderBase node) {
        if (node == null) {
            throw new System.ArgumentNullException(ResourceStrings.DecodeString("", 59847));
        }
        items.Insert(0, node);
    }
    /// <summary>
    /// Finds the node by reference and removes only its first occurrence. A node that is not in the
    /// list throws IndexOutOfRangeException instead of being ignored.
    /// </summary>
    public void Remove(ValueHolderBase node) {
        if (node == null) {
            throw new System.ArgumentNullException(ResourceStrings.DecodeString("", 58027));
        }
        int index = IndexOf(node);
        if (index == -1) {
            throw new System.IndexOutOfRangeException();
        }
        RemoveAt(index);
    }
    public void Clear() {
        items.Clear();
    }
    public void RemoveAt(int index) {
        items.RemoveAt(index);
    }
    internal void ResetItems() {
        items.Clear();
    }
    /// <summary>
    /// The comparison is done on object references, so it is reference identity. Add allows
    /// duplicates, and this returns the earliest index.
    /// </summary>
    internal int IndexOf(ValueHolderBase node) {
        if (node == null) {
            throw new System.ArgumentNullException(ResourceStrings.DecodeString("", 60181));
        }
        for (int i = 0; i < items.Count; i++) {
            if (items[i] == node) {
                return i;
            }
        }
        return -1;
    }
    public class NodeEnumerator : System.Collections.IEnumerator {
        private int index;
        private System.Collections.ArrayList items;
        internal NodeEnumerator(System.Collections.ArrayList items) {
            this.items = items;
            // Starts at -1 so that the first MoveNext lands on index 0. Reading CurrentNode before
            // that throws.
            index = -1;
        }
        public ValueHolderBase CurrentNode {
            get {
                return (ValueHolderBase)items[index];
            }
        }
        object System.Collections.IEnumerator.Current {
            get {
                return CurrentNode;
            }
        }
        public bool MoveNext() {
            index++;
            // Keeps incrementing after the end, so a Reset is needed before the enumerator can be
            // reused.
            return index < items.Count;
        }
        public void Reset() {
            index = -1;
        }
    }
}
