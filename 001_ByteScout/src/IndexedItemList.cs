/*
 * Font2 list base: ordered items plus indexMap, filled by subclasses, from item to position.
 */
using System.Collections;

internal class IndexedItemList
{
	protected ArrayList items = new ArrayList();

	protected Hashtable indexMap = new Hashtable();

	public Font2 this[int index] => (Font2)items[index];

	public int Count => items.Count;
}
