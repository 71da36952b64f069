/// <summary>
/// Wraps PDF dictionaries and arrays in typed objects that read and write their entries in place,
/// so changes made through a wrapper land directly in the underlying PDF objects. ResourceSet
/// creates a layer array and a configuration dictionary inside its store the first time each is
/// read. ObjectList, NameItem and ReferenceItem mirror a nested PDF array as a tree of items, and
/// ObjectList edits a managed list and the array together. Outline exposes one outline entry's
/// title, colour, style bits, action, appearance and neighbour links. OutlineCollection keeps a
/// chain of cloned sibling outlines linked both ways, plus entries on the parent dictionary for the
/// first child, the last child and a count. NumberTree walks a number tree's leaf arrays and kid
/// nodes to add, remove, look up or collect key-value pairs.
/// </summary>
internal class ResourceSet
{
	/// <summary>
	/// Every property reads and writes this dictionary. It is either handed in by the caller or
	/// created empty.
	/// </summary>
	private readonly PdfDictionary2 store;

	/// <summary>
	/// Null until LayerGroups is first read; after that the same wrapper is returned, so edits made
	/// through it persist.
	/// </summary>
	private LayerCollection layerGroups;

	private OptionalContentConfig layerConfigs;

	public LayerCollection LayerGroups
	{
		get
		{
			if (layerGroups == null)
			{
				LoadLayerGroups();
			}
			return layerGroups;
		}
	}

	public OptionalContentConfig LayerConfigs
	{
		get
		{
			if (layerConfigs == null)
			{
				LoadLayerConfigs();
			}
			return layerConfigs;
		}
	}

	internal ResourceSet()
	{
		store = new PdfDictionary2();
	}

	internal ResourceSet(PdfDictionary2 dictionary)
	{
		store = dictionary;
	}

	internal PdfDictionary2 GetStore()
	{
		return store;
	}

	private void LoadLayerConfigs()
	{
		// If the entry is missing or is not a dictionary, a new empty dictionary is stored under
		// the key, so the wrapper always edits an object that belongs to store.
		PdfDictionary2 configs = store[StringTable.bdnr(279431)] as PdfDictionary2;
		if (configs == null)
		{
			configs = new PdfDictionary2();
			store.Set(StringTable.bdnr(279431), configs);
		}
		layerConfigs = new OptionalContentConfig(configs);
	}

	private void LoadLayerGroups()
	{
		// Same pattern as LoadLayerConfigs, but for an array: a missing or wrongly typed entry is
		// replaced with an empty array held in store.
		PdfArray groups = store[StringTable.bdnr(279425)] as PdfArray;
		if (groups == null)
		{
			groups = new PdfArray();
			store.Set(StringTable.bdnr(279425), groups);
		}
		layerGroups = new LayerCollection(groups);
	}
}
/// <summary>
/// Item that holds child items. array is its PDF form and items holds the wrappers. Add,
/// InsertItemAt and RemoveItemAt apply each change to both at the same index.
/// </summary>
internal class ObjectList : ObjectItem
{
	private readonly PdfArray array;

	private readonly System.Collections.Generic.List<ObjectItem> items;

	public int Count => items.Count;

	public override ObjectKind Type => ObjectKind.List;

	public ObjectItem this[int index] => items[index];

	public ObjectList()
	{
		array = new PdfArray();
		items = new System.Collections.Generic.List<ObjectItem>();
	}

	/// <summary>
	/// Converts each element of the array. Strings become NameItem, dictionaries become
	/// ReferenceItem through Layer.FromDictionary, and nested arrays recurse into ObjectList.
	/// Elements of any other type get no item.
	/// </summary>
	internal ObjectList(PdfArray source)
	{
		array = source;
		items = new System.Collections.Generic.List<ObjectItem>();
		for (int i = 0; i < source.Count; i++)
		{
			PdfObject item = source[i];
			if (item is PdfString)
			{
				// Goes through the string constructor, which creates a new PdfString, so this
				// item's ToPdfObject does not return the source element.
				items.Add(new NameItem((item as PdfString).GetText()));
			}
			else if (item is PdfDictionary2)
			{
				items.Add(new ReferenceItem(Layer.FromDictionary(item as PdfDictionary2)));
			}
			else if (item is PdfArray)
			{
				items.Add(new ObjectList(item as PdfArray));
			}
		}
	}

	public void Add(ObjectItem item)
	{
		// A null item throws before either list changes. For an ObjectList item, ToPdfObject
		// returns its live array, so later edits to the child show up inside this array.
		if (item == null)
		{
			throw new System.ArgumentNullException();
		}
		items.Add(item);
		array.Add(item.ToPdfObject());
	}

	public void InsertItemAt(int index, ObjectItem item)
	{
		if (item == null)
		{
			throw new System.ArgumentNullException();
		}
		// Count itself is a valid index and appends at the end. With Count 3, index 3 inserts last
		// and index 4 throws.
		if (index < 0 || index > Count)
		{
			throw new System.IndexOutOfRangeException();
		}
		items.Insert(index, item);
		array.Insert(index, item.ToPdfObject());
	}

	public void RemoveItemAt(int index)
	{
		if (index < 0 || index >= Count)
		{
			throw new System.IndexOutOfRangeException();
		}
		items.RemoveAt(index);
		array.RemoveAt(index);
	}

	public void RemoveAllItems()
	{
		array.Clear();
		items.Clear();
	}

	/// <summary>
	/// Returns the live array rather than a copy.
	/// </summary>
	internal override PdfObject ToPdfObject()
	{
		return array;
	}
}
/// <summary>
/// Base for list entries. Type tells which subclass an item is, and ToPdfObject gives the object
/// placed into the parent PDF array.
/// </summary>
internal abstract class ObjectItem
{
	public abstract ObjectKind Type { get; }

	internal abstract PdfObject ToPdfObject();

	protected ObjectItem()
	{
	}
}
internal class NameItem : ObjectItem
{
	private readonly PdfString text;

	public string Text => text.GetText();

	public override ObjectKind Type => ObjectKind.Name;

	public NameItem(string value)
	{
		text = new PdfString(value, false);
	}

	internal NameItem(PdfString value)
	{
		text = value;
	}

	internal override PdfObject ToPdfObject()
	{
		return text;
	}
}
/// <summary>
/// ToPdfObject hands back the layer's own dictionary, so the PDF array refers to that dictionary
/// object.
/// </summary>
internal class ReferenceItem : ObjectItem
{
	private readonly Layer destination;

	public Layer Destination => destination;

	public override ObjectKind Type => ObjectKind.Reference;

	public ReferenceItem(Layer layer)
	{
		destination = layer;
	}

	internal override PdfObject ToPdfObject()
	{
		return destination.GetDictionary();
	}
}
internal class Outline
{
	private readonly PdfDictionary2 dictionary;

	private readonly PdfDocument3 document;

	/// <summary>
	/// Built on first read of Children, from this outline's dictionary and owning document.
	/// </summary>
	private OutlineCollection children;

	/// <summary>
	/// Cached wrapper of the action entry. It is loaded by the internal constructor and kept in
	/// step by SetAction.
	/// </summary>
	private Action3 action;

	private Action2 appearance;

	public string Title
	{
		get
		{
			PdfString text = dictionary[StringTable.bdnr(279454)] as PdfString;
			if (text == null)
			{
				return "";
			}
			return text.GetText();
		}
		set
		{
			if (value == null)
			{
				value = "";
			}
			dictionary.Set(StringTable.bdnr(279444), new PdfString(value, false));
		}
	}

	public bool IsExpanded
	{
		get
		{
			// A missing or negative count reads as false, while zero or positive reads as true.
			// For example, 3 gives true and -3 gives false.
			PdfNumber count = dictionary[StringTable.bdnr(279442)] as PdfNumber;
			if (count == null || count.GetValue() < 0.0)
			{
				return false;
			}
			return true;
		}
		set
		{
			if (value)
			{
				dictionary.Set(StringTable.bdnr(279528), new PdfNumber(-1.0));
			}
			else
			{
				dictionary.Set(StringTable.bdnr(279528), new PdfNumber(Children.Count));
			}
		}
	}

	public OutlineCollection Children
	{
		get
		{
			if (children == null)
			{
				children = new OutlineCollection(dictionary, document);
			}
			return children;
		}
	}

	public RgbColor Color
	{
		get
		{
			PdfArray components = dictionary[StringTable.bdnr(279526)] as PdfArray;
			// A missing array reads as black. Each present component is multiplied by 255 and
			// truncated, so 0.5 becomes 127.5 and then 127. A component that is not a number stays
			// 0.
			if (components == null)
			{
				return new RgbColor(0, 0, 0);
			}
			PdfNumber red = components[0] as PdfNumber;
			PdfNumber green = components[1] as PdfNumber;
			PdfNumber blue = components[2] as PdfNumber;
			byte r = 0;
			byte g = 0;
			byte b = 0;
			if (red != null)
			{
				r = (byte)(red.GetValue() * 255.0);
			}
			if (green != null)
			{
				g = (byte)(green.GetValue() * 255.0);
			}
			if (blue != null)
			{
				b = (byte)(blue.GetValue() * 255.0);
			}
			return new RgbColor(r, g, b);
		}
		set
		{
			// Null removes the entry. Otherwise each byte is divided by 255 as a float, so 128 is
			// stored as about 0.502.
			if (value == null)
			{
				dictionary.Remove(StringTable.bdnr(279520));
				return;
			}
			PdfArray components = new PdfArray();
			components.Add(new PdfNumber(value.Red * 1f / 255f));
			components.Add(new PdfNumber(value.Green * 1f / 255f));
			components.Add(new PdfNumber(value.Blue * 1f / 255f));
			dictionary.Set(StringTable.bdnr(279520), components);
		}
	}

	public bool IsItalic
	{
		get
		{
			// Bit numbers are 1-based, so italic is value 1 and bold (bit 2) is value 2.
			return GetFlag(1);
		}
		set
		{
			SetFlag(1, value);
		}
	}

	public bool IsBold
	{
		get
		{
			return GetFlag(2);
		}
		set
		{
			SetFlag(2, value);
		}
	}

	public Action3 Action
	{
		get
		{
			return action;
		}
		set
		{
			SetAction(value);
		}
	}

	public Action2 Appearance
	{
		get
		{
			return appearance;
		}
		set
		{
			SetAppearance(value);
		}
	}

	internal uint Flags
	{
		get
		{
			PdfNumber flags = dictionary[StringTable.bdnr(279522)] as PdfNumber;
			// A missing entry reads as 0. A stored number is truncated to uint.
			if (flags == null)
			{
				return 0u;
			}
			return (uint)flags.GetValue();
		}
		set
		{
			dictionary.Set(StringTable.bdnr(279548), new PdfNumber(value));
		}
	}

	internal PdfDictionary2 Parent
	{
		get
		{
			// Parent, Prev, Next, Peer and Chain are raw links to other dictionaries. Each getter
			// yields null when its entry is absent or is not a dictionary.
			return dictionary[StringTable.bdnr(279550)] as PdfDictionary2;
		}
		set
		{
			dictionary.Set(StringTable.bdnr(279541), value);
		}
	}

	internal PdfDictionary2 Prev
	{
		get
		{
			return dictionary[StringTable.bdnr(279500)] as PdfDictionary2;
		}
		set
		{
			dictionary.Set(StringTable.bdnr(279497), value);
		}
	}

	internal PdfDictionary2 Next
	{
		get
		{
			return dictionary[StringTable.bdnr(279494)] as PdfDictionary2;
		}
		set
		{
			dictionary.Set(StringTable.bdnr(279491), value);
		}
	}

	internal PdfDictionary2 Peer
	{
		get
		{
			return dictionary[StringTable.bdnr(279512)] as PdfDictionary2;
		}
		set
		{
			dictionary.Set(StringTable.bdnr(279510), value);
		}
	}

	internal PdfDictionary2 Chain
	{
		get
		{
			return dictionary[StringTable.bdnr(279340)] as PdfDictionary2;
		}
		set
		{
			dictionary.Set(StringTable.bdnr(279337), value);
		}
	}

	/// <summary>
	/// A null title becomes empty. document stays null for outlines built by the public
	/// constructors.
	/// </summary>
	public Outline(string title)
	{
		if (title == null)
		{
			title = "";
		}
		dictionary = new PdfDictionary2();
		dictionary.Set(StringTable.bdnr(279334), new PdfString(title, false));
	}

	public Outline(string title, Action3 outlineAction)
	{
		// Throws before any dictionary exists. Assigning Action afterwards also clears any
		// appearance entry, through SetAction.
		if (outlineAction == null)
		{
			throw new System.ArgumentNullException(StringTable.bdnr(279356));
		}
		if (title == null)
		{
			title = "";
		}
		dictionary = new PdfDictionary2();
		dictionary.Set(StringTable.bdnr(279353), new PdfString(title, false));
		Action = outlineAction;
	}

	public Outline(string title, Action2 outlineAppearance)
	{
		if (outlineAppearance == null)
		{
			throw new System.ArgumentNullException(StringTable.bdnr(279351));
		}
		if (title == null)
		{
			title = "";
		}
		dictionary = new PdfDictionary2();
		dictionary.Set(StringTable.bdnr(279310), new PdfString(title, false));
		Appearance = outlineAppearance;
	}

	/// <summary>
	/// Loads action and appearance from the existing entries so that their getters reflect the
	/// source dictionary.
	/// </summary>
	internal Outline(PdfDictionary2 source, PdfDocument3 owner)
	{
		document = owner;
		dictionary = source;
		LoadAction();
		LoadAppearance();
	}

	public override string ToString()
	{
		return Title;
	}

	internal PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}

	internal Outline Clone(PdfDocument3 targetDocument)
	{
		// The copy starts from a dictionary holding only the entries that CopyDictionary carries.
		// Action and appearance are then written into it. Each child goes through Children.Add,
		// which clones again, so the whole subtree is copied for targetDocument.
		Outline copy = new Outline(CopyDictionary(GetDictionary()), targetDocument);
		copy.Action = Action;
		copy.Appearance = Appearance;
		for (int i = 0; i < Children.Count; i++)
		{
			copy.Children.Add(Children[i]);
		}
		return copy;
	}

	/// <summary>
	/// Copies up to five entries, each only if it is present with the expected type, and clones
	/// each value. Any other entry is not carried over.
	/// </summary>
	internal static PdfDictionary2 CopyDictionary(PdfDictionary2 source)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		PdfName name = source[StringTable.bdnr(279300)] as PdfName;
		if (name != null)
		{
			copy.Set(StringTable.bdnr(279300), name.Clone());
		}
		PdfNumber number = source[StringTable.bdnr(279297)] as PdfNumber;
		if (number != null)
		{
			copy.Set(StringTable.bdnr(279297), number.Clone());
		}
		PdfString text = source[StringTable.bdnr(279327)] as PdfString;
		if (text != null)
		{
			copy.Set(StringTable.bdnr(279327), text.Clone());
		}
		PdfArray array = source[StringTable.bdnr(279317)] as PdfArray;
		if (array != null)
		{
			copy.Set(StringTable.bdnr(279317), array.Clone());
		}
		PdfNumber flags = source[StringTable.bdnr(279319)] as PdfNumber;
		if (flags != null)
		{
			copy.Set(StringTable.bdnr(279319), flags.Clone());
		}
		return copy;
	}

	private bool GetFlag(byte bit)
	{
		// Shifts the wanted bit to the bottom and tests it. With Flags 3 and bit 2, 3 >> 1 = 1, so
		// the result is true.
		return (Flags >> bit - 1) % 2u != 0u;
	}

	private void SetFlag(byte bit, bool value)
	{
		// Each call reads Flags and writes it back. Clearing uses a mask of all ones with the
		// target bit removed, so clearing bit 2 turns 3 into 1.
		if (value)
		{
			Flags |= 1u << bit - 1;
		}
		else
		{
			Flags &= uint.MaxValue ^ 1u << bit - 1;
		}
	}

	private void SetAction(Action3 value)
	{
		// Action and appearance exclude each other. Setting one assigns null to the other, and the
		// null path returns early, so the two setters never recurse more than once.
		if (value == null)
		{
			action = null;
			GetDictionary().Remove(StringTable.bdnr(279313));
			return;
		}
		action = value;
		Appearance = null;
		GetDictionary().Set(StringTable.bdnr(279313), value.anwe());
	}

	private void SetAppearance(Action2 value)
	{
		if (value == null)
		{
			appearance = null;
			GetDictionary().Remove(StringTable.bdnr(279406));
			return;
		}
		// The stored appearance is the value converted for this outline's document, which is null
		// for outlines built by the public constructors. Its PDF form is written only after Action
		// has been cleared.
		appearance = value.__n9192ef5506d61886e6ca804b(document);
		Action = null;
		dictionary.Set(StringTable.bdnr(279406), appearance.__n620cc7870a2599c7acd64cac());
	}

	private void LoadAction()
	{
		// Any non-null entry is wrapped as an action, whatever its PDF type.
		PdfObject value = dictionary[StringTable.bdnr(279400)];
		if (value == null)
		{
			return;
		}
		action = new Action3(value, document);
	}

	private void LoadAppearance()
	{
		PdfDictionary2 value = dictionary[StringTable.bdnr(279397)] as PdfDictionary2;
		if (value == null)
		{
			return;
		}
		// If Create throws CacheException, the entry is removed and appearance stays null, so a
		// bad entry is dropped rather than failing the whole load.
		try
		{
			appearance = Action2.Create(value, document);
		}
		catch (CacheException)
		{
			GetDictionary().Remove(StringTable.bdnr(279397));
		}
	}
}
/// <summary>
/// Sibling outlines under one parent dictionary. outlines holds them in chain order, and every
/// insert or remove relinks the neighbours' Prev and Next entries.
/// </summary>
internal class OutlineCollection : System.Collections.Generic.IEnumerable<Outline>, System.Collections.IEnumerable
{
	private readonly PdfDictionary2 dictionary;

	private readonly PdfDocument3 document;

	private readonly System.Collections.Generic.List<Outline> outlines = new System.Collections.Generic.List<Outline>();

	public int Count => outlines.Count;

	public Outline this[int index] => outlines[index];

	/// <summary>
	/// A new parent dictionary whose count starts at 0.
	/// </summary>
	internal OutlineCollection(PdfDocument3 owner)
	{
		document = owner;
		dictionary = new PdfDictionary2();
		dictionary.Set(StringTable.bdnr(279399), new PdfNumber(0.0));
	}

	internal OutlineCollection(PdfDictionary2 source, PdfDocument3 owner)
	{
		document = owner;
		dictionary = source;
		LoadOutlines();
	}

	public void Add(Outline outline)
	{
		// Stores a clone, not the caller's instance, so later edits to the argument do not reach
		// the collection.
		InsertCopy(Count, outline);
	}

	public void InsertOutlineAt(int index, Outline outline)
	{
		if (index < 0 || index > Count)
		{
			throw new System.IndexOutOfRangeException();
		}
		InsertCopy(index, outline);
	}

	public void RemoveOutlineAt(int index)
	{
		if (index < 0 || index >= Count)
		{
			throw new System.IndexOutOfRangeException();
		}
		// With a single outline, RemoveAll drops both end entries instead of relinking.
		if (Count == 1)
		{
			RemoveAll();
			return;
		}
		outlines.RemoveAt(index);
		// After RemoveAt, index 0 means the old first outline went, so the new first loses its
		// link back. index == Count means the old last outline went, so the new last loses its
		// forward link. Otherwise the two neighbours are joined: removing B from [A,B,C] sets
		// A.Next to C and C.Prev to A.
		if (index == 0)
		{
			dictionary.Set(StringTable.bdnr(279421), outlines[0].GetDictionary());
			outlines[0].GetDictionary().Remove(StringTable.bdnr(279419));
		}
		else if (index == Count)
		{
			dictionary.Set(StringTable.bdnr(279408), outlines[Count - 1].GetDictionary());
			outlines[Count - 1].GetDictionary().Remove(StringTable.bdnr(279373));
		}
		else
		{
			outlines[index - 1].Next = outlines[index].GetDictionary();
			outlines[index].Prev = outlines[index - 1].GetDictionary();
		}
		UpdateCount();
	}

	public void RemoveAll()
	{
		GetDictionary().Remove(StringTable.bdnr(279370));
		GetDictionary().Remove(StringTable.bdnr(279360));
		outlines.Clear();
		UpdateCount();
	}

	internal PdfDictionary2 GetDictionary()
	{
		return dictionary;
	}

	/// <summary>
	/// Count is read before outlines.Insert, so the comparisons refer to the old list. The tests
	/// are not else-if: in an empty list, index 0 equals Count, so the copy becomes both first and
	/// last with no neighbour links. Inserting at 1 into [A,B] sets copy.Next to B, B.Prev to copy,
	/// copy.Prev to A and A.Next to copy.
	/// </summary>
	private void InsertCopy(int index, Outline outline)
	{
		if (outline == null)
		{
			throw new System.ArgumentNullException(StringTable.bdnr(279389));
		}
		if (index < 0 || index > Count)
		{
			throw new System.IndexOutOfRangeException();
		}
		Outline copy = outline.Clone(document);
		if (index == 0)
		{
			dictionary.Set(StringTable.bdnr(279381), copy.GetDictionary());
		}
		if (index == Count)
		{
			dictionary.Set(StringTable.bdnr(279379), copy.GetDictionary());
		}
		if (index != Count)
		{
			copy.Next = outlines[index].GetDictionary();
			outlines[index].Prev = copy.GetDictionary();
		}
		if (index != 0)
		{
			copy.Prev = outlines[index - 1].GetDictionary();
			outlines[index - 1].Next = copy.GetDictionary();
		}
		copy.Parent = GetDictionary();
		outlines.Insert(index, copy);
		// Runs after the insert so the stored count includes the copy.
		UpdateCount();
	}

	private void LoadOutlines()
	{
		PdfDictionary2 first = dictionary[StringTable.bdnr(278696)] as PdfDictionary2;
		if (first == null)
		{
			return;
		}
		// Follows Next links from the first child. The walk ends at a missing link or at a
		// dictionary already in visited, so a chain that loops back does not loop forever.
		System.Collections.Generic.HashSet<PdfDictionary2> visited = new System.Collections.Generic.HashSet<PdfDictionary2>();
		visited.Add(first);
		Outline outline = new Outline(first, document);
		outlines.Add(outline);
		while (outline.Next != null && visited.Add(outline.Next))
		{
			outline = new Outline(outline.Next, document);
			outlines.Add(outline);
		}
	}

	private void UpdateCount()
	{
		PdfNumber count = dictionary[StringTable.bdnr(278694)] as PdfNumber;
		// A negative stored count is left untouched, so -2 stays -2 after an add. A missing or
		// non-negative count is overwritten with the current number of children.
		if (count == null || count.GetValue() >= 0.0)
		{
			dictionary.Set(StringTable.bdnr(278694), new PdfNumber(Count));
		}
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public System.Collections.Generic.IEnumerator<Outline> GetEnumerator()
	{
		// Enumerates in chain order over the live list.
		return (System.Collections.Generic.IEnumerator<Outline>)outlines.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
/// <summary>
/// Number tree built on NameTree. aora holds the key of a node's leaf array, and nodes is the root
/// that every operation starts from.
/// </summary>
internal class NumberTree : NameTree
{
	internal NumberTree()
	{
		aora = StringTable.bdnr(278716);
	}

	internal NumberTree(PdfDictionary2 dictionary)
		: base(dictionary)
	{
		aora = StringTable.bdnr(278713);
	}

	public void AddEntry(PdfObject key, PdfObject value)
	{
		AddToNode(nodes, key, value);
	}

	internal void RemoveEntry(PdfObject key)
	{
		RemoveFromNode(nodes, key);
	}

	/// <summary>
	/// Appends pairs depth-first, with a node's own pairs before those of its kids.
	/// </summary>
	internal void ReadEntries(System.Collections.Generic.List<PageLabel> entries)
	{
		CollectEntries(nodes, entries);
	}

	protected override bool WithinLimits(PdfArray limits, object key)
	{
		// The key's runtime type must match the type named in the string table, or an
		// ArgumentException is thrown. It is then cast to int. Both limits are inclusive after
		// truncation, so [10, 20] accepts 10 through 20. A missing limit returns false.
		if (key.GetType() != System.Type.GetType(StringTable.bdnr(278710)))
		{
			throw new System.ArgumentException(StringTable.bdnr(278706));
		}
		int number = (int)key;
		PdfNumber lower = limits[0] as PdfNumber;
		PdfNumber upper = limits[1] as PdfNumber;
		if (lower == null || upper == null)
		{
			return false;
		}
		int lowerCompare = ((int)lower.GetValue()).CompareTo(number);
		int upperCompare = ((int)upper.GetValue()).CompareTo(number);
		return lowerCompare <= 0 && upperCompare >= 0;
	}

	protected override PdfObject LookupValue(PdfArray nums, object key)
	{
		// Pairs are scanned in order. A key matches a pair when the pair's key is at most the key
		// and the next pair's key is greater. The last pair matches any key at or above its own.
		// For [0,a,5,b], 3 gives a, 7 gives b and -1 gives null.
		if (nums == null)
		{
			return null;
		}
		int number = (int)key;
		for (int i = 0; i < nums.Count; i += 2)
		{
			PdfNumber current = nums[i] as PdfNumber;
			if (i + 2 < nums.Count)
			{
				PdfNumber next = nums[i + 2] as PdfNumber;
				if (current != null && next != null && (int)current.GetValue() <= number && number < (int)next.GetValue())
				{
					return nums[i + 1];
				}
			}
			else if (current != null && (int)current.GetValue() <= number)
			{
				return nums[i + 1];
			}
		}
		return null;
	}

	private void CollectEntries(PdfDictionary2 node, System.Collections.Generic.List<PageLabel> entries)
	{
		PdfArray nums = node[aora] as PdfArray;
		if (nums != null)
		{
			for (int i = 0; i < nums.Count; i += 2)
			{
				int key = (int)(nums[i] as PdfNumber).GetValue();
				PdfDictionary2 value = nums[i + 1] as PdfDictionary2;
				entries.Add(new PageLabel(key, value));
			}
		}
		PdfArray kids = node[StringTable.bdnr(278759)] as PdfArray;
		if (kids == null)
		{
			return;
		}
		for (int i = 0; i < kids.Count; i++)
		{
			if (kids[i] is PdfDictionary2)
			{
				CollectEntries(kids[i] as PdfDictionary2, entries);
			}
		}
	}

	private void AddToNode(PdfDictionary2 node, PdfObject key, PdfObject value)
	{
		// A node with a leaf array takes the pair directly, a node with kids passes it down, and a
		// node with neither gets a new leaf array.
		PdfArray nums = node[aora] as PdfArray;
		if (nums != null)
		{
			InsertIntoNums(nums, key, value);
			return;
		}
		PdfArray kids = node[StringTable.bdnr(278780)] as PdfArray;
		if (kids != null)
		{
			AddToKids(kids, key, value);
			return;
		}
		CreateNums(node, key, value);
	}

	private void CreateNums(PdfDictionary2 node, PdfObject key, PdfObject value)
	{
		PdfArray nums = new PdfArray();
		nums.Add(key);
		nums.Add(value);
		node.Set(aora, nums);
	}

	private void InsertIntoNums(PdfArray nums, PdfObject key, PdfObject value)
	{
		if (nums == null)
		{
			return;
		}
		// Keeps keys ascending. For [0,a,10,b], inserting 5 gives [0,a,5,x,10,b] and inserting 12
		// appends. An equal key such as 10 is appended after the existing pair. For the single
		// pair [0,a], inserting -3 places the new pair in front. On an empty array the loop body
		// never runs and nothing is added.
		int number = (int)(key as PdfNumber).GetValue();
		for (int i = 0; i < nums.Count; i += 2)
		{
			PdfNumber current = nums[i] as PdfNumber;
			if (i + 2 < nums.Count)
			{
				PdfNumber next = nums[i + 2] as PdfNumber;
				if (current != null && next != null && (int)current.GetValue() <= number && number < (int)next.GetValue())
				{
					nums.Insert(i + 2, key);
					nums.Insert(i + 3, value);
					return;
				}
			}
			else
			{
				if (current != null && (int)current.GetValue() <= number)
				{
					nums.Add(key);
					nums.Add(value);
					return;
				}
				nums.Insert(i, key);
				nums.Insert(i + 1, value);
				return;
			}
		}
	}

	/// <summary>
	/// Descends into every kid whose limits cover the key, not just the first one found.
	/// </summary>
	private void AddToKids(PdfArray kids, PdfObject key, PdfObject value)
	{
		for (int i = 0; i < kids.Count; i++)
		{
			PdfDictionary2 kid = kids[i] as PdfDictionary2;
			if (kid == null)
			{
				continue;
			}
			PdfArray limits = kid[StringTable.bdnr(278777)] as PdfArray;
			if (limits != null && WithinLimits(limits, key))
			{
				AddToNode(kid, key, value);
			}
		}
	}

	private void RemoveFromNode(PdfDictionary2 node, PdfObject key)
	{
		PdfArray nums = node[aora] as PdfArray;
		if (nums != null)
		{
			RemoveFromNums(nums, key);
			return;
		}
		PdfArray kids = node[StringTable.bdnr(278768)] as PdfArray;
		if (kids != null)
		{
			RemoveFromKids(kids, key);
		}
	}

	private void RemoveFromNums(PdfArray nums, PdfObject key)
	{
		if (nums == null)
		{
			return;
		}
		// Removes only the first pair whose key matches. The value is removed before the key so
		// that index i still points at the key.
		int number = (int)(key as PdfNumber).GetValue();
		for (int i = 0; i < nums.Count; i += 2)
		{
			PdfNumber current = nums[i] as PdfNumber;
			if (current != null && (int)current.GetValue() == number)
			{
				nums.RemoveAt(i + 1);
				nums.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Like AddToKids, it descends into every kid whose limits cover the key.
	/// </summary>
	private void RemoveFromKids(PdfArray kids, PdfObject key)
	{
		for (int i = 0; i < kids.Count; i++)
		{
			PdfDictionary2 kid = kids[i] as PdfDictionary2;
			if (kid == null)
			{
				continue;
			}
			PdfArray limits = kid[StringTable.bdnr(278733)] as PdfArray;
			if (limits != null && WithinLimits(limits, key))
			{
				RemoveFromNode(kid, key);
			}
		}
	}
}
