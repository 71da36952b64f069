/*
 * Keeps a page's annotation entries as a list of typed elements alongside the raw PDF array that
 * holds their dictionaries. Loading from an existing array maps each entry's subtype name to an
 * element class and indexes form fields by full name. BuildFieldMap then fills FieldsByName, keyed
 * by normalized names. Add and RemoveAnnotation change the element list and the array together.
 * MergeCollections works across two page collections and resolves form-field name clashes, either
 * by joining same-type fields under a shared parent or by renaming the incoming field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Enumerating yields the elements in items order, which is load order or insertion order.
/// </summary>
internal class AnnotationCollection : IEnumerable<LayoutElement>
{
	/// <summary>
	/// Elements in the order they were loaded or added. Positions stored in fieldIndexes point into
	/// this list, so removing items shifts those positions.
	/// </summary>
	private readonly List<LayoutElement> items;

	/// <summary>
	/// Backing array of annotation dictionaries. It can hold more entries than items, such as
	/// related popup copies and entries that LoadAnnotations skipped.
	/// </summary>
	private readonly PdfArray annotationArray;

	/// <summary>
	/// Maps a field's FullName to every position in items holding a field with that name. It is
	/// filled only by LoadAnnotations.
	/// </summary>
	private Dictionary<string, List<int>> fieldIndexes;

	/// <summary>
	/// Normalized field name to field. When several fields normalize to the same name, the first
	/// one added is kept.
	/// </summary>
	public Dictionary<string, LayoutElement> FieldsByName;

	private Annotation owner;

	private readonly Context context;

	public LayoutElement this[int index]
	{
		get
		{
			return items[index];
		}
	}

	/// <summary>
	/// Scans the elements in order and returns the first form field whose Text or FullName equals
	/// name exactly. Returns null when nothing matches; elements that are not form fields are
	/// skipped.
	/// </summary>
	public LayoutElement this[string name]
	{
		get
		{
			foreach (LayoutElement item in items)
			{
				FormField field = item as FormField;
				if (field == null)
				{
					continue;
				}
				if (field.Text == name || field.FullName == name)
				{
					return field;
				}
			}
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

	/// <summary>
	/// Starts an empty collection with a fresh array, so nothing is loaded.
	/// </summary>
	internal AnnotationCollection(Context context, Annotation owner)
	{
		annotationArray = new PdfArray();
		items = new List<LayoutElement>();
		fieldIndexes = new Dictionary<string, List<int>>();
		FieldsByName = new Dictionary<string, LayoutElement>();
		this.context = context;
		this.owner = owner;
	}

	/// <summary>
	/// Wraps an existing array and builds elements from it at once. The array is shared, not
	/// copied.
	/// </summary>
	internal AnnotationCollection(PdfArray array, Context context, Annotation owner)
	{
		annotationArray = array;
		items = new List<LayoutElement>();
		fieldIndexes = new Dictionary<string, List<int>>();
		FieldsByName = new Dictionary<string, LayoutElement>();
		this.context = context;
		this.owner = owner;
		LoadAnnotations();
	}

	/// <summary>
	/// Passing null throws. The element is rebuilt for this collection's context and owner, and
	/// that copy's dictionary is what goes into the array.
	/// </summary>
	public void Add(LayoutElement annotation)
	{
		if (annotation == null)
		{
			throw new ArgumentNullException();
		}
		LayoutElement element = annotation.CreateFor(context, owner);
		items.Add(element);
		annotationArray.Add(element.Properties);
		// The type test runs on the argument, not on the copy. A related popup is copied too,
		// adopts the new element's state, is linked from the element's dictionary, and gets its
		// own array entry.
		if (annotation is DocumentElement)
		{
			ContainerElement related = ((DocumentElement)annotation).Popup;
			if (related != null)
			{
				LayoutElement relatedCopy = related.CreateFor(context, owner);
				((ContainerElement)relatedCopy).AdoptState(element);
				element.Properties.Set(ResourceStrings.DecodeString("", 63393), relatedCopy.Properties);
				annotationArray.Add(relatedCopy.Properties);
			}
		}
		else if (annotation is FormField && context != null)
		{
			// Form fields register with the context; RemoveAnnotation unregisters them.
			context.RegisterFont(element as FormField);
		}
	}

	/// <summary>
	/// Any index outside 0..Count-1 throws IndexOutOfRangeException, and nothing changes.
	/// </summary>
	public void RemoveAnnotation(int index)
	{
		if (index >= 0 && index < Count)
		{
			LayoutElement element = items[index];
			items.RemoveAt(index);
			RemoveFromArray(element.Properties);
			if (element is DocumentElement)
			{
				ContainerElement related = ((DocumentElement)element).Popup;
				if (related != null)
				{
					RemoveFromArray(related.Properties);
				}
				// Follows a chain of dependent entries. Each entry whose keyed reference points at
				// current is removed together with any dictionary it links. That entry then
				// becomes current, and i = -1 restarts the scan from the start, because removals
				// shift positions and the next link may sit earlier in the array.
				PdfDictionary2 current = element.Properties;
				for (int i = 0; i < annotationArray.Count; i++)
				{
					if (annotationArray[i] is PdfDictionary2 entry && entry[ResourceStrings.DecodeString("", 58002)] is PdfDictionary2 parent && parent == current)
					{
						RemoveFromArray(entry);
						if (entry[ResourceStrings.DecodeString("", 63437)] is PdfDictionary2 linked)
						{
							RemoveFromArray(linked);
						}
						current = entry;
						i = -1;
					}
				}
			}
			if (element is FormField && context != null)
			{
				context.UnregisterFont(element as FormField);
			}
			return;
		}
		throw new IndexOutOfRangeException();
	}

	/// <summary>
	/// Removes index 0 once per original element, since each removal shifts the rest down. Each
	/// call also runs the popup and font cleanup.
	/// </summary>
	public void Clear()
	{
		int count = Count;
		for (int i = 0; i < count; i++)
		{
			RemoveAnnotation(0);
		}
	}

	/// <summary>
	/// Returns the live backing array, not a copy.
	/// </summary>
	internal PdfArray GetContainer()
	{
		return annotationArray;
	}

	/// <summary>
	/// Rebuilds each element through Add for the new context, so copies of related popups are
	/// created again. The copy gets its owner set before any element is added.
	/// </summary>
	internal AnnotationCollection CopyFor(Context context, Annotation owner)
	{
		AnnotationCollection result = new AnnotationCollection(context, this.owner);
		result.owner = owner;
		for (int i = 0; i < items.Count; i++)
		{
			result.Add(items[i]);
		}
		return result;
	}

	/// <summary>
	/// Removes only the first entry that is the same object as entry, compared by reference. Does
	/// nothing when the entry is absent.
	/// </summary>
	private void RemoveFromArray(PdfDictionary2 entry)
	{
		for (int i = 0; i < annotationArray.Count; i++)
		{
			PdfObject item = annotationArray[i];
			if (item == entry)
			{
				annotationArray.RemoveAt(i);
				break;
			}
		}
	}

	/// <summary>
	/// Skips entries that are not dictionaries, that carry the key checked on the next line, or
	/// that lack a name subtype. Unknown subtypes produce no element but stay in the array.
	/// </summary>
	private void LoadAnnotations()
	{
		for (int i = 0; i < annotationArray.Count; i++)
		{
			PdfDictionary2 entry = annotationArray[i] as PdfDictionary2;
			if (entry == null || entry[ResourceStrings.DecodeString("", 62044)] != null)
			{
				continue;
			}
			PdfName subtype = entry[ResourceStrings.DecodeString("", 60281)] as PdfName;
			if (subtype == null)
			{
				continue;
			}
			LayoutElement element = null;
			string text = subtype.GetName();
			// Switches on the FNV-1a hash of the subtype name, then checks the exact string. A
			// hash collision with another name therefore yields no element instead of a wrong one.
			switch (Fnv1aHasher.ComputeHash(text))
			{
			case 1041509726u:
				if (text == ResourceStrings.DecodeString("", 58976))
				{
					element = new LineShape(entry, context);
				}
				break;
			case 2382947721u:
				if (text == ResourceStrings.DecodeString("", 60428))
				{
					element = new ShapeElement(entry, context);
				}
				break;
			case 2624127084u:
				if (text == ResourceStrings.DecodeString("", 61449))
				{
					element = new Page(entry, context);
				}
				break;
			case 2550723911u:
				if (text == ResourceStrings.DecodeString("", 61000))
				{
					element = new LineAnnotation(entry, context);
				}
				break;
			case 4207512678u:
				if (text == ResourceStrings.DecodeString("", 60615))
				{
					element = new PolygonShape(entry, context);
				}
				break;
			case 2166834857u:
				if (text == ResourceStrings.DecodeString("", 63326))
				{
					element = new TextShape(entry, context);
				}
				break;
			case 2386032169u:
				if (text == ResourceStrings.DecodeString("", 58879))
				{
					element = new PolylineAnnotation(entry, context);
				}
				break;
			case 3881286101u:
				if (text == ResourceStrings.DecodeString("", 63376))
				{
					element = new LineAnnotation2(entry, context);
				}
				break;
			case 3941664199u:
				if (text == ResourceStrings.DecodeString("", 61175))
				{
					element = new EllipseShape2(entry, context);
				}
				break;
			case 2592407839u:
				if (text == ResourceStrings.DecodeString("", 59871))
				{
					element = new RoundedRectangleShape(entry, context);
				}
				break;
			case 447952502u:
				if (text == ResourceStrings.DecodeString("", 57635))
				{
					element = new TriangleShape(entry, context);
				}
				break;
			case 733215905u:
				if (text == ResourceStrings.DecodeString("", 58007))
				{
					element = new DiamondShape(entry, context);
				}
				break;
			case 486403108u:
				if (text == ResourceStrings.DecodeString("", 58947))
				{
					element = new ImageShape2(entry, context);
				}
				break;
			case 589623624u:
				if (text == ResourceStrings.DecodeString("", 62092))
				{
					element = new ShapeBox(entry, context);
				}
				break;
			case 57943887u:
				if (text == ResourceStrings.DecodeString("", 58285))
				{
					element = new FreeformShape(entry, context);
				}
				break;
			case 1001580974u:
				if (text == ResourceStrings.DecodeString("", 60630))
				{
					element = new ImageShape(entry, context);
				}
				break;
			case 3016399412u:
				if (text == ResourceStrings.DecodeString("", 63460))
				{
					element = new RectangleAnnotation(entry, context);
				}
				break;
			case 2204665967u:
				if (text == ResourceStrings.DecodeString("", 63727))
				{
					element = new Source(entry, context);
				}
				break;
			case 2614674993u:
				if (text == ResourceStrings.DecodeString("", 58976))
				{
					element = new LineShape(entry, context);
				}
				break;
			case 468690802u:
				if (text == ResourceStrings.DecodeString("", 63543))
				{
					element = new SceneNode(entry, context);
				}
				break;
			case 4019534117u:
				if (text == ResourceStrings.DecodeString("", 61294))
				{
					// The field type is read from the entry itself, or failing that from its
					// direct parent dictionary. Only one level up is checked.
					PdfName fieldType = entry[ResourceStrings.DecodeString("", 57880)] as PdfName;
					if (fieldType == null)
					{
						PdfDictionary2 parent = entry[ResourceStrings.DecodeString("", 59379)] as PdfDictionary2;
						if (parent != null)
						{
							fieldType = parent[ResourceStrings.DecodeString("", 57880)] as PdfName;
						}
					}
					if (fieldType != null)
					{
						string typeName = fieldType.GetName();
						if (typeName == ResourceStrings.DecodeString("", 60371))
						{
							element = new TextField(entry, context);
						}
						else if (typeName == ResourceStrings.DecodeString("", 58481))
						{
							uint flags = GetFieldFlags(entry);
							// If bit 17 of the flags is clear, this is a ListBoxField; otherwise a
							// ComboField. For example, flags 131072 gives a ComboField.
							element = (((flags >> 17) % 2u == 0) ? new ListBoxField(entry, context) : ((FormField)new ComboField(entry, context)));
						}
						else if (typeName == ResourceStrings.DecodeString("", 59834))
						{
							uint flags = GetFieldFlags(entry);
							// Bit 16 takes priority, giving TextElement3. Otherwise bit 15 gives
							// RadioButton, and no bits give ChoiceFieldElement. For example, flags
							// 32768 gives RadioButton, while 98304 has both bits and gives
							// TextElement3.
							element = (((flags >> 16) % 2u == 0) ? ((((flags >> 15) % 2u != 0) ? new RadioButton(entry, context) : new ChoiceFieldElement(entry, context))) : ((FormField)new TextElement3(entry, context)));
						}
						if (element != null)
						{
							string name = (element as FormField).FullName;
							// The position is items.Count before the append further down, so it is
							// the index this field will have in items.
							int position = items.Count;
							if (fieldIndexes.ContainsKey(name))
							{
								fieldIndexes[name].Add(position);
							}
							else
							{
								fieldIndexes.Add(name, new List<int> { position });
							}
						}
					}
				}
				break;
			}
			if (element != null)
			{
				// Elements are attached to the owner before being stored. The map is built only
				// after every entry has been read.
				element.AttachToPage(owner, false);
				items.Add(element);
			}
		}
		BuildFieldMap();
	}

	/// <summary>
	/// Trims trailing dots, turns any whitespace into a space, and turns the minus sign or any dash
	/// punctuation into '-'. Example: "a\tb–c." becomes "a b-c".
	/// </summary>
	private static string NormalizeFieldName(string name)
	{
		string text = name.TrimEnd('.');
		StringBuilder stringBuilder = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (char.IsWhiteSpace(c))
			{
				stringBuilder.Append(' ');
			}
			else if (c == '−' || (char.IsPunctuation(c) && char.GetUnicodeCategory(c) == UnicodeCategory.DashPunctuation))
			{
				stringBuilder.Append('-');
			}
			else
			{
				stringBuilder.Append(c);
			}
		}
		return stringBuilder.ToString();
	}

	[ComVisible(false)]
	public IEnumerator<LayoutElement> GetEnumerator()
	{
		return items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// Writes the normalized name back into each field's Text, then registers the field under that
	/// Text unless the key is already taken.
	/// </summary>
	private void BuildFieldMap()
	{
		foreach (KeyValuePair<string, List<int>> item in fieldIndexes)
		{
			string text = NormalizeFieldName(item.Key);
			if (item.Value.Count > 1)
			{
				for (int i = 0; i < item.Value.Count; i++)
				{
					if (items[item.Value[i]] is FormField field)
					{
						field.Text = text;
						if (!FieldsByName.ContainsKey(field.Text))
						{
							FieldsByName.Add(field.Text, field);
						}
					}
				}
				continue;
			}
			if (item.Value.Count <= 0 || !(items[item.Value[0]] is FormField singleField))
			{
				break;
			}
			singleField.Text = text;
			if (!FieldsByName.ContainsKey(singleField.Text))
			{
				FieldsByName.Add(singleField.Text, singleField);
			}
		}
	}

	/// <summary>
	/// Does nothing if either collection is null or source is empty. Field maps are loaded lazily
	/// for any page whose fieldIndexes is empty.
	/// </summary>
	internal static void MergeCollections(PageCollection target, PageCollection source, ConfigStore config, bool mergeSameType)
	{
		if (target == null || source == null || source.Count <= 0)
		{
			return;
		}
		int count = target.Count;
		Dictionary<string, LayoutElement> names;
		if (count > 0)
		{
			if (target[0].Children.fieldIndexes.Count == 0)
			{
				target[0].Children.LoadAnnotations();
			}
			// Target names are collected page by page. On duplicate keys, the field from the
			// earliest page wins.
			names = new Dictionary<string, LayoutElement>(target[0].Children.FieldsByName);
			for (int i = 1; i < count; i++)
			{
				if (target[i].Children.fieldIndexes.Count == 0)
				{
					target[i].Children.LoadAnnotations();
				}
				foreach (KeyValuePair<string, LayoutElement> item in target[i].Children.FieldsByName)
				{
					if (!names.ContainsKey(item.Key))
					{
						names.Add(item.Key, item.Value);
					}
				}
			}
		}
		else
		{
			names = new Dictionary<string, LayoutElement>();
		}
		// Every source field is collected under its normalized name, and its Text is overwritten
		// with that name before any clash is checked.
		List<KeyValuePair<string, LayoutElement>> incomingFields = new List<KeyValuePair<string, LayoutElement>>();
		for (int j = 0; j < source.Count; j++)
		{
			if (source[j].Children.fieldIndexes.Count == 0)
			{
				source[j].Children.LoadAnnotations();
			}
			foreach (KeyValuePair<string, List<int>> indexEntry in source[j].Children.fieldIndexes)
			{
				string text = NormalizeFieldName(indexEntry.Key);
				for (int k = 0; k < indexEntry.Value.Count; k++)
				{
					if (source[j].Children.items[indexEntry.Value[k]] is FormField field)
					{
						field.Text = text;
						incomingFields.Add(new KeyValuePair<string, LayoutElement>(text, field));
					}
				}
			}
		}
		// Only incoming names that clash with a target name are processed; the rest keep their
		// normalized Text.
		foreach (KeyValuePair<string, LayoutElement> entry in incomingFields)
		{
			if (!names.ContainsKey(entry.Key))
			{
				continue;
			}
			FormField existing = (FormField)(object)names[entry.Key];
			PdfString existingString = existing.Properties[ResourceStrings.DecodeString("", 62989)] as PdfString;
			// The field type comes from the field's own dictionary or, if empty, from the nearest
			// ancestor through the parent chain. An empty string means no ancestor has one.
			string existingType = ((existing.Properties[ResourceStrings.DecodeString("", 61466)] != null) ? existing.Properties[ResourceStrings.DecodeString("", 61466)].ToString() : "");
			for (PdfDictionary2 ancestor = existing.Properties[ResourceStrings.DecodeString("", 63683)] as PdfDictionary2; existingType == "" && ancestor != null; ancestor = ancestor[ResourceStrings.DecodeString("", 63683)] as PdfDictionary2)
			{
				if (ancestor[ResourceStrings.DecodeString("", 61466)] != null)
				{
					existingType = ancestor[ResourceStrings.DecodeString("", 61466)].ToString();
				}
			}
			PdfDictionary2 existingParent = existing.Properties[ResourceStrings.DecodeString("", 63683)] as PdfDictionary2;
			FormField incoming = (FormField)(object)entry.Value;
			PdfString incomingString = incoming.Properties[ResourceStrings.DecodeString("", 62989)] as PdfString;
			string incomingType = ((incoming.Properties[ResourceStrings.DecodeString("", 61466)] != null) ? incoming.Properties[ResourceStrings.DecodeString("", 61466)].ToString() : "");
			for (PdfDictionary2 ancestor = incoming.Properties[ResourceStrings.DecodeString("", 63683)] as PdfDictionary2; incomingType == "" && ancestor != null; ancestor = ancestor[ResourceStrings.DecodeString("", 63683)] as PdfDictionary2)
			{
				if (ancestor[ResourceStrings.DecodeString("", 61466)] != null)
				{
					incomingType = ancestor[ResourceStrings.DecodeString("", 61466)].ToString();
				}
			}
			PdfDictionary2 incomingParent = incoming.Properties[ResourceStrings.DecodeString("", 63683)] as PdfDictionary2;
			// Cases depend on whether each field lacks its own keyed string but has a parent.
			// Same-type fields are merged when mergeSameType is set; otherwise the incoming field
			// is renamed.
			if (existingString == null && existingParent != null && incomingString == null && incomingParent != null)
			{
				if (mergeSameType && existingType == incomingType)
				{
					MergeAttributes(existing, incoming, existingParent, incomingParent);
				}
				else if (entry.Key == incoming.FullName || entry.Key == incoming.FullName.TrimEnd('.'))
				{
					string candidate = entry.Key;
					int suffix = 0;
					// Tries the key with a counter and the suffix string attached, counting 0, 1,
					// 2 and so on, until neither the candidate nor its dot-trimmed form is taken.
					// Any trailing dots are stripped from the key first when it already ends with
					// the suffix.
					while (names.ContainsKey(candidate) || names.ContainsKey(candidate.TrimEnd('.')))
					{
						candidate = (entry.Key.EndsWith(ResourceStrings.DecodeString("", 57757)) ? (entry.Key.TrimEnd('.') + suffix + ResourceStrings.DecodeString("", 57757)) : (entry.Key + suffix + ResourceStrings.DecodeString("", 57757)));
						suffix++;
					}
					incoming.FullName = candidate;
					if (incoming is RadioButton && (incoming as RadioButton).GroupName != "")
					{
						incoming.Text = candidate + ((existing as RadioButton).GroupName);
					}
					else
					{
						incoming.Text = candidate.TrimEnd('.');
					}
					names.Add(incoming.Text, entry.Value);
				}
			}
			else if (existingString == null && existingParent != null)
			{
				if (mergeSameType && existingType == incomingType)
				{
					MergeAttributes(existing, incoming, existingParent, null);
				}
				else
				{
					AddUniqueName(entry, existing, incoming, names);
				}
			}
			else if (incomingString == null && incomingParent != null)
			{
				if (mergeSameType && existingType == incomingType)
				{
					// The arguments are swapped here. The incoming field, being the one with a
					// parent, is treated as the source, and the existing field's dictionary is
					// changed.
					MergeAttributes(incoming, existing, incomingParent, null);
				}
				else
				{
					AddUniqueName(entry, existing, incoming, names);
				}
			}
			else if (mergeSameType && existingType == incomingType)
			{
				// Neither field has a parent, so a new parent dictionary is made. Shared keys are
				// moved off the existing field into it and dropped from the incoming field, and
				// both fields become its kids.
				PdfDictionary2 parent = new PdfDictionary2();
				if (existing.Properties[ResourceStrings.DecodeString("", 62301)] != null)
				{
					parent.Set(ResourceStrings.DecodeString("", 62301), existing.Properties[ResourceStrings.DecodeString("", 62301)]);
					existing.Properties.Remove(ResourceStrings.DecodeString("", 62301));
					incoming.Properties.Remove(ResourceStrings.DecodeString("", 62301));
				}
				if (existing.Properties[ResourceStrings.DecodeString("", 62989)] != null)
				{
					parent.Set(ResourceStrings.DecodeString("", 62989), existing.Properties[ResourceStrings.DecodeString("", 62989)]);
					existing.Properties.Remove(ResourceStrings.DecodeString("", 62989));
					incoming.Properties.Remove(ResourceStrings.DecodeString("", 62989));
				}
				if (existing.Properties[ResourceStrings.DecodeString("", 58354)] != null)
				{
					parent.Set(ResourceStrings.DecodeString("", 58354), existing.Properties[ResourceStrings.DecodeString("", 58354)]);
					existing.Properties.Remove(ResourceStrings.DecodeString("", 58354));
					incoming.Properties.Remove(ResourceStrings.DecodeString("", 58354));
				}
				if (existing.Properties[ResourceStrings.DecodeString("", 57444)] != null)
				{
					parent.Set(ResourceStrings.DecodeString("", 57444), existing.Properties[ResourceStrings.DecodeString("", 57444)]);
					existing.Properties.Remove(ResourceStrings.DecodeString("", 57444));
					incoming.Properties.Remove(ResourceStrings.DecodeString("", 57444));
				}
				PdfArray kids = new PdfArray();
				kids.Add(existing.Properties);
				kids.Add(incoming.Properties);
				parent.Set(ResourceStrings.DecodeString("", 62946), kids);
				FormField parentField = null;
				string fieldType = existing.Properties[ResourceStrings.DecodeString("", 61466)].ToString();
				// The parent's element class follows the existing field's type. For button types,
				// NoExport takes priority over Required. Types not listed leave parentField null.
				if (fieldType == ResourceStrings.DecodeString("", 63272))
				{
					Element2 button = (Element2)existing;
					if (button.NoExport)
					{
						parentField = new TextElement3(parent, target.Document);
					}
					else if (button.Required)
					{
						parentField = new RadioButton(parent, target.Document);
					}
					else
					{
						parentField = new ChoiceFieldElement(parent, target.Document);
					}
				}
				else if (fieldType == ResourceStrings.DecodeString("", 62917))
				{
					parentField = new TextField(parent, target.Document);
				}
				else if (fieldType == ResourceStrings.DecodeString("", 58164))
				{
					parentField = ((FormFieldBase)existing).IsMultiSelect ? new ComboField(parent, target.Document) : new ListBoxField(parent, target.Document);
				}
				else if (fieldType == ResourceStrings.DecodeString("", 59015))
				{
					parentField = new TextElement4(parent, target.Document);
				}
				if (existing.Properties[ResourceStrings.DecodeString("", 61466)] != null)
				{
					parent.Set(ResourceStrings.DecodeString("", 61466), existing.Properties[ResourceStrings.DecodeString("", 61466)]);
					existing.Properties.Remove(ResourceStrings.DecodeString("", 61466));
					incoming.Properties.Remove(ResourceStrings.DecodeString("", 61466));
				}
				if (existing.Properties[ResourceStrings.DecodeString("", 60933)] != null)
				{
					parent.Set(ResourceStrings.DecodeString("", 60933), existing.Properties[ResourceStrings.DecodeString("", 60933)]);
					existing.Properties.Remove(ResourceStrings.DecodeString("", 60933));
					incoming.Properties.Remove(ResourceStrings.DecodeString("", 60933));
				}
				// The new parent field is registered with the config, and both children are then
				// pointed at the shared parent.
				config.AddEntry(parentField);
				existing.Properties.Set(ResourceStrings.DecodeString("", 63683), parent);
				incoming.Properties.Set(ResourceStrings.DecodeString("", 63683), parent);
			}
			else
			{
				AddUniqueName(entry, existing, incoming, names);
			}
		}
	}

	/// <summary>
	/// Copies one keyed value from source to target, and may drop the target's title entries.
	/// </summary>
	internal static void MergeAttributes(FormField source, FormField target, PdfDictionary2 sourceParent, PdfDictionary2 targetParent)
	{
		PdfDictionary2 properties = target.Properties;
		string key = ResourceStrings.DecodeString("", 61227);
		PdfObject value = source.Properties[ResourceStrings.DecodeString("", 61227)];
		properties.Set(key, value);
		PdfArray kids = sourceParent[ResourceStrings.DecodeString("", 58393)] as PdfArray;
		// If the source parent has a kids array, the target parent's kids are appended where
		// missing, compared with IndexOf. With no target parent or kids, the target field itself
		// is appended.
		if (kids != null)
		{
			if (targetParent != null && targetParent[ResourceStrings.DecodeString("", 58393)] != null)
			{
				PdfArray otherKids = targetParent[ResourceStrings.DecodeString("", 58393)] as PdfArray;
				for (int i = 0; i < otherKids.Count; i++)
				{
					if (kids.IndexOf(otherKids[i]) < 0)
					{
						kids.Add(otherKids[i]);
					}
				}
			}
			else
			{
				kids.Add(target.Properties);
			}
		}
		if (source.Title == "" && target.Title != "")
		{
			target.Properties.Remove(ResourceStrings.DecodeString("", 60675));
			target.Properties.Remove(ResourceStrings.DecodeString("", 60576));
		}
		// For two text fields, the target's Text is set from the source parent's string, or to ""
		// when that value is not a string.
		if (source is TextField && target is TextField && sourceParent[ResourceStrings.DecodeString("", 59972)] != null)
		{
			TextField textField = target as TextField;
			PdfString valueString = sourceParent[ResourceStrings.DecodeString("", 59972)] as PdfString;
			string text = ((valueString != null) ? valueString.GetText() : null) ?? "";
			textField.Text = text;
		}
	}

	/// <summary>
	/// Appends a counter to the key until the result is unused. Example: "Total" is taken, so try
	/// "Total0"; if that is also taken, "Total1". The new name goes into the incoming FullName and
	/// is registered under its Text.
	/// </summary>
	internal static void AddUniqueName(KeyValuePair<string, LayoutElement> entry, FormField existing, FormField incoming, Dictionary<string, LayoutElement> names)
	{
		string key = entry.Key;
		string text = key;
		int suffix = 0;
		while (names.ContainsKey(text))
		{
			text = key + suffix;
			suffix++;
		}
		incoming.FullName = text;
		// A radio button with a group name gets the existing field's group name appended to its
		// Text, not its own.
		if (incoming is RadioButton && ((RadioButton)incoming).GroupName != "")
		{
			incoming.Text = text + ((RadioButton)existing).GroupName;
		}
		else
		{
			incoming.Text = text;
		}
		names.Add(incoming.Text, entry.Value);
	}

	/// <summary>
	/// Flags come from the entry or, if missing there, from its direct parent. They default to 0
	/// when neither has a number.
	/// </summary>
	private uint GetFieldFlags(PdfDictionary2 entry)
	{
		PdfNumber flags = entry[ResourceStrings.DecodeString("", 63415)] as PdfNumber;
		if (flags == null)
		{
			PdfDictionary2 parent = entry[ResourceStrings.DecodeString("", 62535)] as PdfDictionary2;
			if (parent != null)
			{
				flags = parent[ResourceStrings.DecodeString("", 63415)] as PdfNumber;
			}
		}
		uint result = 0u;
		if (flags != null)
		{
			result = (uint)flags.GetValue();
		}
		return result;
	}
}
