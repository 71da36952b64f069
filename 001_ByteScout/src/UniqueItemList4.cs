/// <summary>
/// Keeps distinct border formats in insertion order, with a hashtable from each format to its
/// position. Add returns the stored position for a format the hashtable already holds instead of
/// storing it again. IndexOf returns -1 when the format is absent, and Clear empties both
/// collections together so they stay in step.
/// </summary>
internal class UniqueItemList4 {
	public BorderFormat2 this[int index] {
		get {
			return (BorderFormat2) items[index];
		}
	}
	public int Count {
		get {
			return items.Count;
		}
	}
	public int Add(BorderFormat2 item) {
		if (!indexByItem.ContainsKey(item)) {
			int index = items.Add(item);
			indexByItem.Add(item, index);
			return index;
		}
		return (int) indexByItem[item];
	}
	public virtual int IndexOf(BorderFormat2 item) {
		int index = -1;
		if (indexByItem.ContainsKey(item)) {
			index = (int) indexByItem[item];
		}
		return index;
	}
	public void Clear() {
		items.Clear();
		indexByItem.Clear();
	}
	protected System.Collections.ArrayList items = new System.Collections.ArrayList();
	protected System.Collections.Hashtable indexByItem = new System.Collections.Hashtable();
}
