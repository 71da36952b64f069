/*
 * Holds Relationship objects in an ArrayList and finds them by Id through a linear scan that
 * returns the first match, or null when none matches.
 */
using System.Collections;

class RelationshipCollection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items = new System.Collections.ArrayList();
    public RelationshipCollection()
    {
    }
    public void Add(Relationship item)
    {
        // Stores item.Clone() in place of item. The copying constructor below stores the given
        // elements as they are, without cloning.
        items.Add(item.Clone());
    }
    public RelationshipCollection(System.Collections.ICollection collection)
    {
        items = new System.Collections.ArrayList(collection);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public Relationship this[string key]
    {
        get
        {
            foreach(var item in items)
                if (((Relationship)item).Id == key)
                    return (Relationship)item;
            return null;
        }
    }
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}
