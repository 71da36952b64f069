/*
 * Wraps PDF dictionaries and arrays in typed objects. OutlineList keeps a doubly linked chain of
 * outline dictionaries in step with an in-memory list. Outline2 exposes one entry's text, flags,
 * colour, actions and its nested OutlineList. ShapeDocument, ShapeStyle and ElementList expose
 * nested entries that are created on first access. Setters write into the wrapped PdfDictionary2
 * or PdfArray, so changes land in the document's own objects. Outlines added to a list are cloned
 * under that list's Context, loading follows Next links until a dictionary repeats, and a child
 * list is built over its parent outline's own dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


/// <summary>
/// Collection of outlines in the document
/// </summary>
internal class OutlineList : IEnumerable<Outline2>
{
	/// <summary>
	/// The dictionary that holds this level's link entries and count; it is either new or the
	/// parent outline's own store.
	/// </summary>
	private readonly PdfDictionary2 store;

	private readonly Context context;

	/// <summary>
	/// Mirrors the chain of outline dictionaries in order, so indexing does not walk the Next
	/// links; every edit must update both this list and the links.
	/// </summary>
	private readonly List<Outline2> items = new List<Outline2>();

	/// <summary>
	/// Starts an empty, unattached list whose store has only a count entry of zero.
	/// </summary>
	internal OutlineList(Context context)
	{
		this.context = context;
		store = new PdfDictionary2();
		store.Set(ResourceStrings.DecodeString("", 62617), new PdfNumber(0.0));
	}

	/// <summary>
	/// Attaches to an existing dictionary and reads its chain at once, so Count is valid right
	/// after construction.
	/// </summary>
	internal OutlineList(PdfDictionary2 store, Context context)
	{
		this.context = context;
		this.store = store;
		LoadOutlines();
	}

	/// <summary>
	/// Gets the number of upper level outlines in the collection.
	/// </summary>
	public int Count
	{
		get
		{
			return checked(items).Count;
		}
	}

	[IndexerName("Item")]
	public Outline2 this[int index]
	{
		get
		{
			return checked(items)[index];
		}
	}

	/// <summary>
	/// Adds an outline to the bottom of the collection.
	/// </summary>
	/// <param name="outline">The outline to add.</param>
	public void Add(Outline2 outline)
	{
		// Passing Count appends, so InsertOutline takes its index == Count branch and the clone
		// becomes the new last item.
		InsertOutline(Count, outline);
	}

	/// <summary>
	/// Inserts an outline in the collection. If there is already an outline at the
	/// position then the new outline is inserted before it.
	/// </summary>
	/// <param name="index">The 0-based position to insert the outline.</param>
	/// <param name="outline">The outline to insert.</param>
	/// <exception cref="T:System.IndexOutOfRangeException">Index is negative or
	/// greater than the position just after the last outline.</exception>
	public void InsertAt(int index, Outline2 outline)
	{
		// Index == Count is allowed and appends. For a list of 3, indexes 0 to 3 pass and 4 or -1
		// throw.
		if (checked(index) < 0 || index > Count)
		{
			throw new IndexOutOfRangeException();
		}
		InsertOutline(index, outline);
	}

	/// <summary>
	/// Removes the outline object at the given 0-based index.
	/// </summary>
	/// <param name="index">The index of the item to remove.</param>
	/// <exception cref="T:System.IndexOutOfRangeException">The specified index is out
	/// of range.</exception>
	public void RemoveAt(int index)
	{
		checked
		{
			if (index >= 0 && index < Count)
			{
				checked
				{
					// Removing the only item goes through Clear, which drops both end entries from
					// the store instead of pointing them at an item that no longer exists.
					if (Count == 1)
					{
						Clear();
						return;
					}
					checked
					{
						// Count now reflects the shortened list, so index == Count below means the
						// removed item was the last one.
						items.RemoveAt(index);
						if (index == 0)
						{
							// The old second item becomes the head: the store's entry is pointed
							// at it, and one of its own link entries is removed because nothing
							// comes before it now.
							store.Set(ResourceStrings.DecodeString("", 60493), items[0].GetStore());
							items[0].GetStore().Remove(ResourceStrings.DecodeString("", 61661));
						}
						else if (index == Count)
						{
							// The new last item is recorded in the store, and one of its link
							// entries is removed because nothing follows it now.
							store.Set(ResourceStrings.DecodeString("", 62327), items[Count - 1].GetStore());
							items[Count - 1].GetStore().Remove(ResourceStrings.DecodeString("", 61337));
						}
						else
						{
							// Closes the gap around a middle removal. For [A,B,C] with index 1,
							// items become [A,C], then A.Next is set to C and C.Previous to A.
							items[index - 1].Next = items[index].GetStore();
							items[index].Previous = items[index - 1].GetStore();
						}
						// Rewrites the count entry unless it is negative, as UpdateCount explains.
						UpdateCount();
						return;
					}
				}
			}
			throw new IndexOutOfRangeException();
		}
	}

	/// <summary>
	/// Removes all upper level outline objects in the collection.
	/// </summary>
	public void Clear()
	{
		// Drops the store's two end entries so the dictionary no longer points at any outline,
		// then empties the mirror and resets the count.
		GetStore().Remove(ResourceStrings.DecodeString("", 61853));
		GetStore().Remove(ResourceStrings.DecodeString("", 61356));
		items.Clear();
		UpdateCount();
	}

	/// <summary>
	/// Gets the underlying dictionary.
	/// </summary>
	/// <returns>Dictionary containing the Outlines.</returns>
	internal PdfDictionary2 GetStore()
	{
		return store;
	}

	private void InsertOutline(int index, Outline2 outline)
	{
		if (outline == null)
		{
			// A null outline is rejected before any link is touched.
			throw new ArgumentNullException(ResourceStrings.DecodeString("", 63366));
		}
		checked
		{
			if (index > Count || index < 0)
			{
				throw new IndexOutOfRangeException();
			}
			// The list stores a copy under its own Context, never the caller's object. Later edits
			// to the passed outline do not reach the document.
			Outline2 clone = outline.Clone(context);
			// On an empty list index 0 equals Count, so both this branch and the next run and the
			// clone becomes both ends.
			if (index == 0)
			{
				store.Set(ResourceStrings.DecodeString("", 60529), clone.GetStore());
			}
			if (index == Count)
			{
				store.Set(ResourceStrings.DecodeString("", 58161), clone.GetStore());
			}
			// Count still holds the old size here, because items.Insert runs last. Any index below
			// it has a successor that must point back at the clone.
			if (index != Count)
			{
				clone.Next = items[index].GetStore();
				items[index].Previous = clone.GetStore();
			}
			// Inserting into [A,B] at index 1 sets clone.Next = B, B.Previous = clone,
			// clone.Previous = A and A.Next = clone.
			if (index > 0)
			{
				clone.Previous = items[index - 1].GetStore();
				items[index - 1].Next = clone.GetStore();
			}
			// Each inserted outline records this list's store as its owner, so its parent can be
			// reached from the child.
			clone.Owner = GetStore();
			items.Insert(index, clone);
			UpdateCount();
		}
	}

	/// <summary>
	/// Rebuilds the mirror by starting at the store's first entry and following Next links. A store
	/// without such a dictionary leaves the list empty.
	/// </summary>
	private void LoadOutlines()
	{
		checked
		{
			if (store[ResourceStrings.DecodeString("", 59200)] is PdfDictionary2 first)
			{
				// Guards against a chain that loops. For A to B to A, A is already in the set, so
				// the walk stops after B and each dictionary is wrapped once.
				HashSet<PdfDictionary2> visited = new HashSet<PdfDictionary2>();
				visited.Add(first);
				Outline2 item = new Outline2(first, context);
				items.Add(item);
				while (item.Next != null && visited.Add(item.Next))
				{
					item = new Outline2(item.Next, context);
					items.Add(item);
				}
			}
		}
	}

	/// <summary>
	/// A negative count is left as it is, so a stored closed state survives edits. A missing or
	/// non-negative count is replaced with the current number of top-level items.
	/// </summary>
	private void UpdateCount()
	{
		PdfNumber count = store[ResourceStrings.DecodeString("", 59455)] as PdfNumber;
		if (count == null || count.GetValue() >= 0.0)
		{
			store.Set(ResourceStrings.DecodeString("", 59455), new PdfNumber(Count));
		}
	}

	/// <summary>
	/// Returns an enumerator that allows you to iterate on
	/// the collection of Outlines.
	/// </summary>
	/// <returns>An enumerator for iteratation thru the collection's outlines items.
	/// </returns>
	[ComVisible(false)]
	public IEnumerator<Outline2> GetEnumerator()
	{
		// Enumerates the mirror list; changing the collection during enumeration fails as it does
		// for any List<T>.
		return checked(items).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}

/// <summary>
/// Provides access to items pertaining to the document catalog.
/// </summary>
internal class ShapeStyle
{
	/// <summary>
	/// Dictionary wrapped by this style. The parameterless constructor leaves it unassigned.
	/// </summary>
	private readonly PdfDictionary2 store;

	private LayerCollection fill;

	private LayerCollection shadow;

	private ElementList effects;

	/// <summary>
	/// Gets or sets Language string property (Table 3.28)
	/// </summary>
	public string Name
	{
		get
		{
			// Returns an empty string when the entry is missing or is not a PdfString.
			return (store[ResourceStrings.DecodeString("", 60446)] as PdfString)?.GetText() ?? "";
		}
		set
		{
			// An empty or null value removes the entry instead of storing an empty string.
			if (string.IsNullOrEmpty(value))
			{
				store.Remove(ResourceStrings.DecodeString("", 61390));
			}
			else
			{
				store.Set(ResourceStrings.DecodeString("", 61390), new PdfString(value));
			}
		}
	}

	/// <summary>
	/// Gets or sets URL string property (Table 3.28)
	/// </summary>
	public string Description
	{
		get
		{
			// Missing or non-string entries read as an empty string.
			return (store[ResourceStrings.DecodeString("", 60990)] as PdfString)?.GetText() ?? "";
		}
		set
		{
			// An empty or null value removes the entry rather than writing an empty string.
			if (string.IsNullOrEmpty(value))
			{
				store.Remove(ResourceStrings.DecodeString("", 59166));
			}
			else
			{
				store.Set(ResourceStrings.DecodeString("", 59166), new PdfString(value));
			}
		}
	}

	public ActionKind Transform
	{
		get
		{
			// Translates a stored name to an ActionKind through AnnotationConverters. A missing or
			// non-name entry reaches the converter as null.
			return AnnotationConverters.NameToActionKind(store[ResourceStrings.DecodeString("", 62234)] as PdfName);
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 59873), AnnotationConverters.ActionKindToName(value));
		}
	}

	public LayerCollection Fill
	{
		get
		{
			// Built on first read and then cached, so repeated reads return the same
			// LayerCollection over the same array.
			if (fill == null)
			{
				LoadFill();
			}
			return fill;
		}
	}

	public LayerCollection Shadow
	{
		get
		{
			if (shadow == null)
			{
				LoadShadow();
			}
			return shadow;
		}
	}

	public ElementList Effects
	{
		get
		{
			if (effects == null)
			{
				LoadEffects();
			}
			return effects;
		}
	}

	internal ShapeStyle()
	{
	}

	internal ShapeStyle(PdfDictionary2 attached)
	{
		store = attached;
	}

	internal PdfDictionary2 GetStore()
	{
		return store;
	}

	/// <summary>
	/// If the entry is missing or is not an array, a new empty array is stored first, so items
	/// added through the collection end up in the dictionary.
	/// </summary>
	private void LoadFill()
	{
		if (!(store[ResourceStrings.DecodeString("", 57739)] is PdfArray attached))
		{
			attached = new PdfArray();
			store.Set(ResourceStrings.DecodeString("", 57739), attached);
		}
		fill = new LayerCollection(attached);
	}

	/// <summary>
	/// Creates and stores an empty array when none is present, so the returned collection is always
	/// attached to the style.
	/// </summary>
	private void LoadShadow()
	{
		if (!(store[ResourceStrings.DecodeString("", 63238)] is PdfArray attached))
		{
			attached = new PdfArray();
			store.Set(ResourceStrings.DecodeString("", 63238), attached);
		}
		shadow = new LayerCollection(attached);
	}

	/// <summary>
	/// Same create-if-missing pattern as LoadFill, wrapping the array in an ElementList.
	/// </summary>
	private void LoadEffects()
	{
		if (!(store[ResourceStrings.DecodeString("", 60165)] is PdfArray attached))
		{
			attached = new PdfArray();
			store.Set(ResourceStrings.DecodeString("", 60165), attached);
		}
		effects = new ElementList(attached);
	}
}

/// <summary>
/// PDF file's trailer.
/// </summary>
internal class ShapeDocument
{
	private readonly PdfDictionary2 store;

	private LayerCollection geometry;

	private ShapeStyle style;

	public LayerCollection Geometry
	{
		get
		{
			// Loaded once on demand and then cached for later reads.
			if (geometry == null)
			{
				LoadGeometry();
			}
			return geometry;
		}
	}

	/// <summary>
	/// Gets the trailers document catalog.
	/// </summary>
	public ShapeStyle Style
	{
		get
		{
			// Loaded lazily; the first read may add an empty dictionary to the store.
			if (style == null)
			{
				LoadStyle();
			}
			return style;
		}
	}

	internal ShapeDocument()
	{
		store = new PdfDictionary2();
	}

	internal ShapeDocument(PdfDictionary2 attached)
	{
		store = attached;
	}

	internal PdfDictionary2 GetStore()
	{
		return store;
	}

	/// <summary>
	/// A missing or non-dictionary entry is replaced by a new empty dictionary attached to the
	/// store, so style edits persist.
	/// </summary>
	private void LoadStyle()
	{
		if (!(store[ResourceStrings.DecodeString("", 57483)] is PdfDictionary2 attached))
		{
			attached = new PdfDictionary2();
			store.Set(ResourceStrings.DecodeString("", 57483), attached);
		}
		style = new ShapeStyle(attached);
	}

	/// <summary>
	/// Ensures an array exists under the geometry entry before wrapping it.
	/// </summary>
	private void LoadGeometry()
	{
		if (!(store[ResourceStrings.DecodeString("", 57795)] is PdfArray attached))
		{
			attached = new PdfArray();
			store.Set(ResourceStrings.DecodeString("", 57795), attached);
		}
		geometry = new LayerCollection(attached);
	}
}

/// <summary>
/// Array.
/// </summary>
internal class ElementList : Element
{
	private readonly PdfArray array;

	/// <summary>
	/// Typed wrappers kept beside the backing array; edits go to both in the same order.
	/// </summary>
	private readonly List<Element> items;

	public int Count => checked(items).Count;

	public override ElementKind Kind => ElementKind.Array;

	public ElementList()
	{
		array = new PdfArray();
		items = new List<Element>();
	}

	/// <summary>
	/// Wraps each existing element by its runtime type. A string is rewrapped from its text, a
	/// dictionary goes through Layer2.Wrap, a nested array becomes a nested ElementList, and
	/// elements of other types get no wrapper.
	/// </summary>
	internal ElementList(PdfArray referenc)
	{
		array = referenc;
		items = new List<Element>();
		PdfObject element;
		int num = default(int);
		checked
		{
			for (num = 0; num < referenc.Count; num++)
			{
				element = referenc[num];
				if (element is PdfString)
				{
					items.Add(new TextElement2((element as PdfString).GetText()));
					continue;
				}
				if (element is PdfDictionary2)
				{
					items.Add(new ObjectElement(Layer2.Wrap(element as PdfDictionary2)));
					continue;
				}
				if (element is PdfArray)
				{
					items.Add(new ElementList(element as PdfArray));
				}
			}
		}
	}

	[IndexerName("Item")]
	public Element this[int index] => checked(items)[index];

	/// <summary>
	/// Adds to the wrapper list and appends the element's PDF object to the backing array, so both
	/// grow together.
	/// </summary>
	public void Add(Element item)
	{
		if (item == null)
		{
			throw new ArgumentNullException();
		}
		items.Add(item);
		array.Add(item.GetData());
	}

	public void InsertAt(int index, Element item)
	{
		if (item == null)
		{
			throw new ArgumentNullException();
		}
		checked
		{
			// Index == Count is accepted and appends; a negative index or one above Count throws.
			if (index > Count || index < 0)
			{
				throw new IndexOutOfRangeException();
			}
			items.Insert(index, item);
			array.InsertAt(index, item.GetData());
		}
	}

	public void RemoveAt(int index)
	{
		checked
		{
			// Only indexes 0 to Count - 1 are valid. The same position is removed from the list
			// and the array.
			if (index >= Count || index < 0)
			{
				throw new IndexOutOfRangeException();
			}
			items.RemoveAt(index);
			array.RemoveAt(index);
		}
	}

	public void Clear()
	{
		array.Clear();
		items.Clear();
	}

	/// <summary>
	/// Hands out the backing array itself, so a nested list shares its object with its parent
	/// array.
	/// </summary>
	internal override PdfObject GetData()
	{
		return array;
	}
}

/// <summary>
/// Abstract PDF array element.
/// </summary>
internal abstract class Element
{
	public abstract ElementKind Kind { get; }

	/// <summary>
	/// Returns the PDF object that represents this element in its parent array.
	/// </summary>
	internal abstract PdfObject GetData();
}

/// <summary>
/// PDF String array element.
/// </summary>
internal class TextElement2 : Element
{
	private readonly PdfString value;

	public string Text => value.GetText();

	public override ElementKind Kind => ElementKind.String;

	/// <summary>
	/// Builds a new PdfString from the text, so the element is not tied to an existing object.
	/// </summary>
	public TextElement2(string value)
	{
		this.value = new PdfString(value);
	}

	internal TextElement2(PdfString referenc)
	{
		value = referenc;
	}

	internal override PdfObject GetData()
	{
		return value;
	}
}

/// <summary>
/// PDF non-String array element.
/// </summary>
internal class ObjectElement : Element
{
	private readonly Layer2 target;

	public Layer2 Target => target;

	public override ElementKind Kind => ElementKind.Object;

	public ObjectElement(Layer2 coreItem)
	{
		target = coreItem;
	}

	internal override PdfObject GetData()
	{
		// Uses the target's property bag as the object placed in the array.
		return target.GetPropertyBag();
	}
}

/// <summary>
/// An internal class representing an outline in a PDF document
/// </summary>
internal class Outline2
{
	private readonly PdfDictionary2 store;

	private readonly Context context;

	/// <summary>
	/// Child list created on first access over this outline's own store.
	/// </summary>
	private OutlineList children;

	/// <summary>
	/// Cached wrapper of the stored action entry; kept in step with the store by SetPaint.
	/// </summary>
	private LabelPlacement paint;

	/// <summary>
	/// Cached wrapper of the stored destination; kept in step with the store by SetStroke.
	/// </summary>
	private ActionBase stroke;

	/// <summary>
	/// Gets or sets the text associted with the outline object.
	/// </summary>
	public string Name
	{
		get
		{
			return (store[ResourceStrings.DecodeString("", 60661)] as PdfString)?.GetText() ?? "";
		}
		set
		{
			// A null name is stored as an empty string, so the entry is always written.
			string text = value;
			if ((object)text == null)
			{
				value = "";
			}
			store.Set(ResourceStrings.DecodeString("", 58598), new PdfString(value));
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this instance is closed (its children hidden).
	/// </summary>
	public bool IsHidden
	{
		get
		{
			// Only a negative number counts as hidden. A missing entry, a non-number or a value of
			// zero or more reads as false.
			if ((store[ResourceStrings.DecodeString("", 63551)] as PdfNumber)?.GetValue() < 0.0)
			{
				return true;
			}
			return false;
		}
		set
		{
			checked
			{
				if (value)
				{
					// Hiding stores -1. Showing stores the current child count, which may load the
					// child list first.
					store.Set(ResourceStrings.DecodeString("", 63351), new PdfNumber(-1.0));
				}
				else
				{
					store.Set(ResourceStrings.DecodeString("", 63351), new PdfNumber(Children.Count));
				}
			}
		}
	}

	/// <summary>
	/// Gets the collection of child outlines.
	/// </summary>
	public OutlineList Children
	{
		get
		{
			if (children == null)
			{
				// The children live in the same dictionary as this outline, so the list reads and
				// writes its link and count entries there.
				children = new OutlineList(store, context);
			}
			return children;
		}
	}

	/// <summary>
	/// Gets or sets the color.
	/// </summary>
	public RgbColor Color
	{
		get
		{
			// Without an array entry the colour reads as black, 0,0,0.
			if (!(store[ResourceStrings.DecodeString("", 61669)] is PdfArray components))
			{
				return new RgbColor(0, 0, 0);
			}
			// Components are fractions from 0 to 1 scaled to bytes with truncation. For example,
			// 0.5 * 255 = 127.5 gives 127, and a missing component stays 0.
			PdfNumber red = components[0] as PdfNumber;
			PdfNumber green = components[1] as PdfNumber;
			PdfNumber blue = components[2] as PdfNumber;
			byte b = 0;
			byte b2 = 0;
			byte b3 = 0;
			if (red != null)
			{
				b = (byte)(red.GetValue() * 255.0);
			}
			if (green != null)
			{
				b2 = (byte)(green.GetValue() * 255.0);
			}
			if (blue != null)
			{
				b3 = (byte)(blue.GetValue() * 255.0);
			}
			return new RgbColor(b, b2, b3);
		}
		set
		{
			// A null colour removes the entry, so it reads back as black.
			if (value == null)
			{
				store.Remove(ResourceStrings.DecodeString("", 62533));
				return;
			}
			PdfArray attached = new PdfArray();
			checked
			{
				// Bytes are stored as fractions: 255 becomes 1.0 and 128 becomes about 0.502.
				attached.Add(new PdfNumber((float)unchecked(value.Red / 255f)));
				attached.Add(new PdfNumber((float)unchecked(value.Green / 255f)));
				attached.Add(new PdfNumber((float)unchecked(value.Blue / 255f)));
				store.Set(ResourceStrings.DecodeString("", 62533), attached);
			}
		}
	}

	/// <summary>
	/// Italic outline attribute.
	/// </summary>
	public bool IsClosed
	{
		get
		{
			// Reads bit 1 of Flags, which is mask 1.
			return GetFlag(1);
		}
		set
		{
			SetFlag(1, value);
		}
	}

	/// <summary>
	/// Bold outline attribute.
	/// </summary>
	public bool IsSmooth
	{
		get
		{
			// Reads bit 2 of Flags, which is mask 2.
			return GetFlag(2);
		}
		set
		{
			SetFlag(2, value);
		}
	}

	/// <summary>
	/// Gets or sets the action associted with clicking the outline object.
	/// </summary>
	public LabelPlacement Paint
	{
		get
		{
			return paint;
		}
		set
		{
			SetPaint(value);
		}
	}

	/// <summary>
	/// Gets or sets the destination associted with clicking the outline object.
	/// </summary>
	public ActionBase Stroke
	{
		get
		{
			return stroke;
		}
		set
		{
			SetStroke(value);
		}
	}

	internal uint Flags
	{
		get
		{
			// A missing flags entry reads as 0, so every flag starts false.
			PdfNumber flags = store[ResourceStrings.DecodeString("", 59101)] as PdfNumber;
			if (flags == null)
			{
				return 0u;
			}
			return (uint)flags.GetValue();
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 63100), new PdfNumber(value));
		}
	}

	internal PdfDictionary2 Owner
	{
		get
		{
			return store[ResourceStrings.DecodeString("", 62503)] as PdfDictionary2;
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 58664), value);
		}
	}

	internal PdfDictionary2 Previous
	{
		get
		{
			return store[ResourceStrings.DecodeString("", 63367)] as PdfDictionary2;
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 62967), value);
		}
	}

	internal PdfDictionary2 Next
	{
		get
		{
			return store[ResourceStrings.DecodeString("", 61063)] as PdfDictionary2;
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 62186), value);
		}
	}

	internal PdfDictionary2 Group
	{
		get
		{
			return store[ResourceStrings.DecodeString("", 62553)] as PdfDictionary2;
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 63376), value);
		}
	}

	internal PdfDictionary2 Layer
	{
		get
		{
			return store[ResourceStrings.DecodeString("", 59502)] as PdfDictionary2;
		}
		set
		{
			store.Set(ResourceStrings.DecodeString("", 61482), value);
		}
	}

	/// <summary>
	/// Creates an outline that owns a new dictionary. No Context is set, so it is meant to be
	/// cloned into a list.
	/// </summary>
	public Outline2(string text)
	{
		if (text == null)
		{
			text = "";
		}
		store = new PdfDictionary2();
		store.Set(ResourceStrings.DecodeString("", 58079), new PdfString(text));
	}

	public Outline2(string text, LabelPlacement action)
	{
		// A null action is rejected here, whereas setting Paint to null later just clears it.
		if (action == null)
		{
			throw new ArgumentNullException(ResourceStrings.DecodeString("", 59791));
		}
		if (text == null)
		{
			text = "";
		}
		store = new PdfDictionary2();
		store.Set(ResourceStrings.DecodeString("", 60267), new PdfString(text));
		// Goes through SetPaint, which also clears any destination.
		Paint = action;
	}

	public Outline2(string text, ActionBase destination)
	{
		if (destination == null)
		{
			throw new ArgumentNullException(ResourceStrings.DecodeString("", 60578));
		}
		if (text == null)
		{
			text = "";
		}
		store = new PdfDictionary2();
		store.Set(ResourceStrings.DecodeString("", 57704), new PdfString(text));
		// Goes through SetStroke, which binds the destination and clears any action.
		Stroke = destination;
	}

	/// <summary>
	/// Wraps a stored outline and builds the cached action and destination from its entries.
	/// </summary>
	internal Outline2(PdfDictionary2 reference, Context context)
	{
		this.context = context;
		store = reference;
		LoadPaint();
		LoadStroke();
	}

	public override string ToString()
	{
		return Name;
	}

	internal PdfDictionary2 GetStore()
	{
		return store;
	}

	internal Outline2 Clone(Context targetContext)
	{
		// The copy gets new copies of the scalar entries under the target Context. Paint is
		// assigned first and Stroke second, and a non-null Stroke clears Paint again.
		Outline2 clonedItem = new Outline2(CopyStore(GetStore()), targetContext)
		{
			Paint = Paint
		};
		ActionBase sourceStroke = this.Stroke;
		checked
		{
			clonedItem.Stroke = sourceStroke;
			int num = 0;
			// Each child is added through the copy's Children.Add, which clones it under the
			// copy's Context, so the whole subtree is copied recursively.
			while (num < Children.Count)
			{
				clonedItem.Children.Add(Children[num]);
				num++;
			}
			return clonedItem;
		}
	}

	/// <summary>
	/// Copies five entries, each only when it has the expected type, and clones each value. Other
	/// entries, including the link entries, are not copied.
	/// </summary>
	internal static PdfDictionary2 CopyStore(PdfDictionary2 dic)
	{
		PdfDictionary2 copy = new PdfDictionary2();
		if (dic[ResourceStrings.DecodeString("", 58823)] is PdfName name)
		{
			copy.Set(ResourceStrings.DecodeString("", 58823), name.Clone());
		}
		if (dic[ResourceStrings.DecodeString("", 61159)] is PdfNumber number)
		{
			copy.Set(ResourceStrings.DecodeString("", 61159), number.Clone());
		}
		if (dic[ResourceStrings.DecodeString("", 59143)] is PdfString text)
		{
			copy.Set(ResourceStrings.DecodeString("", 59143), text.Clone());
		}
		if (dic[ResourceStrings.DecodeString("", 61439)] is PdfArray array)
		{
			copy.Set(ResourceStrings.DecodeString("", 61439), array.Clone());
		}
		if (dic[ResourceStrings.DecodeString("", 61877)] is PdfNumber number2)
		{
			copy.Set(ResourceStrings.DecodeString("", 61877), number2.Clone());
		}
		return copy;
	}

	private bool GetFlag(byte bitPosition)
	{
		// Bit positions are 1-based. With Flags = 3, GetFlag(2) computes 3 >> 1 = 1 and 1 % 2 = 1,
		// so it returns true.
		return (Flags >> (bitPosition - 1)) % 2u != 0;
	}

	private void SetFlag(byte bitPosition, bool value)
	{
		if (value)
		{
			Flags |= (uint)(1 << (checked(bitPosition - 1)));
		}
		else
		{
			// XOR with uint.MaxValue gives the inverted mask, so only that bit is cleared. With
			// Flags = 3, clearing bit 2 leaves 1.
			Flags &= uint.MaxValue ^ (uint)(1 << (checked(bitPosition - 1)));
		}
	}

	private void SetPaint(LabelPlacement value)
	{
		if (value == null)
		{
			paint = null;
			GetStore().Remove(ResourceStrings.DecodeString("", 61855));
			return;
		}
		paint = value;
		// Action and destination exclude each other: setting an action clears the destination.
		Stroke = null;
		GetStore().Set(ResourceStrings.DecodeString("", 61855), value.GetCommands());
	}

	private void SetStroke(ActionBase value)
	{
		if (value == null)
		{
			stroke = null;
			GetStore().Remove(ResourceStrings.DecodeString("", 60278));
			return;
		}
		// The destination is bound to this outline's Context before its configuration is stored,
		// and the bound result is cached instead of the value passed in.
		stroke = value.Bind(context);
		// Setting a destination clears the action, keeping at most one of the two.
		Paint = null;
		store.Set(ResourceStrings.DecodeString("", 60278), stroke.GetConfig());
	}

	private void LoadPaint()
	{
		// Any object under the action entry is wrapped; its type is not checked here.
		PdfObject action = store[ResourceStrings.DecodeString("", 58077)];
		if (action != null)
		{
			paint = new LabelPlacement(action, context);
		}
	}

	private void LoadStroke()
	{
		PdfDictionary2 reference = store[ResourceStrings.DecodeString("", 59537)] as PdfDictionary2;
		if (reference == null)
		{
			return;
		}
		// A destination that fails to load is removed from the store instead of failing the whole
		// outline, so Stroke then reads as null.
		try
		{
			stroke = ActionBase.Create(reference, context);
		}
		catch (LoadException)
		{
			GetStore().Remove(ResourceStrings.DecodeString("", 59537));
		}
	}

}
