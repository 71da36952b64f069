/// <summary>
/// Holds cell format records in order and maps each key, made of the record's raw data text
/// followed by its font index, to the first position holding that key. GetOrAddIndex builds a
/// record from a border, a font index and a palette, then returns the matching position, or appends
/// the record and returns its new position. Add appends duplicates too, and those stay reachable
/// only by index.
/// </summary>
internal class KeyedEntryList {
	public CellFormatRecord2 this[int index] {
		get {
			return (CellFormatRecord2) items[index];
		}
	}
	public int Count {
		get {
			return items.Count;
		}
	}
	public void Add(CellFormatRecord2 item) {
		int index = items.Add(item);
		string key = item.RawDataText + item.FontIndex.ToString();
		if (!indexByKey.ContainsKey(key)) {
			indexByKey.Add(key, items.Count - 1);
		}
	}
	private int FindIndex(string key) {
		if (indexByKey.ContainsKey(key)) {
			return (int) indexByKey[key];
		}
		return -1;
	}
	public int GetOrAddIndex(BorderFormat2 border, ushort fontIndex, ColorPalette2 palette) {
		CellFormatRecord2 record = new CellFormatRecord2(border, fontIndex, palette);
		int found = FindIndex(record.RawDataText + fontIndex.ToString());
		int result;
		if (found == -1) {
			Add(record);
			result = (ushort) (items.Count - 1);
		}
		else {
			result = found;
		}
		return (ushort) result;
	}
	protected System.Collections.ArrayList items = new System.Collections.ArrayList();
	protected System.Collections.Hashtable indexByKey = new System.Collections.Hashtable();
}
