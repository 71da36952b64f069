/// <summary>
/// Wraps a border-style dictionary and exposes a thickness, a placement style and a dash pattern.
/// Each is read from the dictionary on get and written back on set, and Changed is raised after
/// each write. Choosing Placement.Dashed while the checked entry is absent also assigns a default
/// pattern [3], so Changed is raised twice, once by Dimensions and once by Units. CloneProperties
/// builds a detached copy of such a dictionary from three cloned keys plus a rebuilt dash array.
/// </summary>
internal class StrokeState
{
	private readonly PdfDictionary2 properties;

	private BorderChangedHandler changed;

	public float Thickness
	{
		get
		{
			// An absent or non-numeric entry reads as 1.
			PdfNumber number = properties[ResourceStrings.DecodeString("", 58960)] as PdfNumber;
			if (number != null)
			{
				return (float)number.GetValue();
			}
			return 1f;
		}
		set
		{
			// Negative values throw before anything is written. Zero is accepted.
			if (value < 0f)
			{
				throw new global::System.ArgumentOutOfRangeException();
			}
			properties.Set(ResourceStrings.DecodeString("", 58202), new PdfNumber(value));
			if (changed != null)
			{
				changed(this);
			}
		}
	}

	public Placement Units
	{
		get
		{
			return AnnotationConverters.NameToPlacement(properties[ResourceStrings.DecodeString("", 61985)] as PdfName);
		}
		set
		{
			properties.Set(ResourceStrings.DecodeString("", 58586), AnnotationConverters.PlacementToName(value));
			// The default pattern is written only when that entry is missing, so an existing
			// pattern is kept.
			if (value == Placement.Dashed && properties[ResourceStrings.DecodeString("", 60246)] == null)
			{
				Dimensions = new DashPattern(new float[1] { 3f });
			}
			if (changed != null)
			{
				changed(this);
			}
		}
	}

	public DashPattern Dimensions
	{
		get
		{
			PdfArray array = properties[ResourceStrings.DecodeString("", 62817)] as PdfArray;
			DashPattern result;
			// An absent or non-array entry yields [3].
			if (array != null)
			{
				float[] values = new float[array.Count];
				for (int i = 0; i < array.Count; i++)
				{
					PdfNumber number = array[i] as PdfNumber;
					if (number != null)
					{
						values[i] = (float)number.GetValue();
						continue;
					}
					// Reading stops at the first non-number, but the buffer was sized to the full
					// count, so later slots stay 0, e.g. [4, name, 2] gives [4, 0, 0].
					break;
				}
				result = new DashPattern(values);
			}
			else
			{
				result = new DashPattern(new float[1] { 3f });
			}
			return result;
		}
		set
		{
			// Null throws NullReferenceException before any entry is written or Changed is raised.
			if (value == null)
			{
				throw new global::System.NullReferenceException();
			}
			PdfArray dashArray = new PdfArray();
			float[] values = value.GetDashArray();
			foreach (float dash in values)
			{
				dashArray.Add(new PdfNumber(dash));
			}
			properties.Set(ResourceStrings.DecodeString("", 59959), dashArray);
			if (changed != null)
			{
				changed(this);
			}
		}
	}

	internal event BorderChangedHandler Changed
	{
		add
		{
			// Adds the handler with the same compare-exchange retry loop, so concurrent
			// subscriptions are not lost.
			BorderChangedHandler current = changed;
			while (true)
			{
				BorderChangedHandler expected = current;
				BorderChangedHandler combined = (BorderChangedHandler)global::System.Delegate.Combine(expected, value);
				current = global::System.Threading.Interlocked.CompareExchange(ref changed, combined, expected);
				if (current == (object)expected)
				{
					break;
				}
			}
		}
		remove
		{
			BorderChangedHandler current = changed;
			while (true)
			{
				BorderChangedHandler expected = current;
				BorderChangedHandler reduced = (BorderChangedHandler)global::System.Delegate.Remove(expected, value);
				current = global::System.Threading.Interlocked.CompareExchange(ref changed, reduced, expected);
				if (current == (object)expected)
				{
					break;
				}
			}
		}
	}

	internal StrokeState()
	{
		properties = new PdfDictionary2();
	}

	internal StrokeState(PdfDictionary2 properties)
	{
		this.properties = properties;
	}

	internal PdfDictionary2 GetProperties()
	{
		return properties;
	}

	internal static PdfDictionary2 CloneProperties(PdfDictionary2 source)
	{
		PdfDictionary2 result = new PdfDictionary2();
		string[] array = new string[3]
		{
			ResourceStrings.DecodeString("", 59334),
			ResourceStrings.DecodeString("", 63693),
			ResourceStrings.DecodeString("", 61415)
		};
		string[] keys = array;
		foreach (string key in keys)
		{
			PdfObject value = source[key];
			if (value != null)
			{
				result.Set(key, value.Clone());
			}
		}
		// The dash array is rebuilt element by element, so the result holds a new array of clones
		// rather than the source's array. A missing or non-array entry is skipped.
		PdfArray dashes = source[ResourceStrings.DecodeString("", 62126)] as PdfArray;
		if (dashes != null)
		{
			PdfArray copy = new PdfArray();
			for (int j = 0; j < dashes.Count; j++)
			{
				copy.Add(dashes[j].Clone());
			}
			result.Set(ResourceStrings.DecodeString("", 62126), copy);
		}
		return result;
	}
}
