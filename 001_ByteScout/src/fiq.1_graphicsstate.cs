/// <summary>
/// Gives typed access to a PDF dictionary. Number entries read as 1 and boolean entries as false
/// when they are missing or have another type, and a name entry converts to and from Brush2 through
/// AnnotationConverters. Three pairs of properties share two-number arrays, with X at index 0 and Y
/// at index 1. Reading a pair replaces an array of the wrong length with [1 1]. Writing a pair
/// creates [value 1] or [1 value] when no array exists; otherwise it swaps one slot. Anchor and
/// Pivot store and return raw PdfObjects without conversion. GetValues returns the same dictionary
/// instance that all setters modify.
/// </summary>
internal class GraphicsStateProperties
{
	private readonly PdfDictionary2 values;
	public float Opacity
	{
		get
		{
			PdfNumber number = values[ResourceStrings.DecodeString("", 59957)] as PdfNumber;
			if (number == null)
			{
				return 1f;
			}
			return (float)number.GetValue();
		}
		set
		{
			values.Set(ResourceStrings.DecodeString("", 59480), new PdfNumber((double)value));
		}
	}
	public float Balance
	{
		get
		{
			PdfNumber number = values[ResourceStrings.DecodeString("", 59179)] as PdfNumber;
			if (number == null)
			{
				return 1f;
			}
			return (float)number.GetValue();
		}
		set
		{
			// Only values from -1 to 1 inclusive are accepted; 1.5, for example, throws
			// RangeException before anything is written, so the stored entry is unchanged.
			if (value < -1f || value > 1f)
			{
				throw new RangeException();
			}
			values.Set(ResourceStrings.DecodeString("", 61828), new PdfNumber((double)value));
		}
	}
	public bool IsVisible
	{
		get
		{
			PdfBoolean flag = values[ResourceStrings.DecodeString("", 60482)] as PdfBoolean;
			if (flag == null)
			{
				// A missing or non-boolean entry reads as false, and so does the same fallback in
				// IsLocked.
				return false;
			}
			return flag.GetValue();
		}
		set
		{
			values.Set(ResourceStrings.DecodeString("", 63103), new PdfBoolean(value));
		}
	}
	public Brush2 Fill
	{
		get
		{
			return AnnotationConverters.NameToPosition(values[ResourceStrings.DecodeString("", 60749)] as PdfName);
		}
		set
		{
			values.Set(ResourceStrings.DecodeString("", 58902), AnnotationConverters.PositionToName(value));
		}
	}
	public bool IsLocked
	{
		get
		{
			PdfBoolean flag = values[ResourceStrings.DecodeString("", 59751)] as PdfBoolean;
			if (flag == null)
			{
				return false;
			}
			return flag.GetValue();
		}
		set
		{
			values.Set(ResourceStrings.DecodeString("", 61939), new PdfBoolean(value));
		}
	}
	internal float OffsetX
	{
		get
		{
			PdfArray array = values[ResourceStrings.DecodeString("", 63351)] as PdfArray;
			if (array == null)
			{
				return 1f;
			}
			// Worked cases: a stored [2] is replaced by [1 1] and returns 1; a stored [3 4]
			// returns 3; a stored [x 4] whose first item is not a number returns 1 without repair.
			if (array.Count != 2)
			{
				array = new PdfArray();
				values.Set(ResourceStrings.DecodeString("", 63351), array);
				array.Add(new PdfNumber((double)1f));
				array.Add(new PdfNumber((double)1f));
				return 1f;
			}
			PdfNumber number = array[0] as PdfNumber;
			if (number == null)
			{
				return 1f;
			}
			return (float)number.GetValue();
		}
		set
		{
			PdfArray array = values[ResourceStrings.DecodeString("", 58424)] as PdfArray;
			if (array == null)
			{
				array = new PdfArray();
				values.Set(ResourceStrings.DecodeString("", 58424), array);
				array.Add(new PdfNumber((double)value));
				array.Add(new PdfNumber((double)1f));
				// Returning here keeps the fresh [value 1] from being altered by the slot swap
				// below.
				return;
			}
			// Replaces slot 0 in place so Y stays at index 1; for example, [3 4] set to 5 becomes
			// [5 4].
			array.RemoveAt(0);
			array.InsertAt(0, new PdfNumber((double)value));
		}
	}
	internal float OffsetY
	{
		get
		{
			PdfArray array = values[ResourceStrings.DecodeString("", 59918)] as PdfArray;
			if (array == null)
			{
				return 1f;
			}
			if (array.Count != 2)
			{
				array = new PdfArray();
				values.Set(ResourceStrings.DecodeString("", 59918), array);
				array.Add(new PdfNumber((double)1f));
				array.Add(new PdfNumber((double)1f));
				return 1f;
			}
			PdfNumber number = array[1] as PdfNumber;
			if (number == null)
			{
				return 1f;
			}
			return (float)number.GetValue();
		}
		set
		{
			PdfArray array = values[ResourceStrings.DecodeString("", 63548)] as PdfArray;
			if (array == null)
			{
				array = new PdfArray();
				values.Set(ResourceStrings.DecodeString("", 63548), array);
				array.Add(new PdfNumber((double)1f));
				array.Add(new PdfNumber((double)value));
				return;
			}
			// Removes Y and appends the new value, which lands at index 1 only when the array has
			// exactly two items; for example, [3 4] set to 6 becomes [3 6].
			array.RemoveAt(1);
			array.Add(new PdfNumber((double)value));
		}
	}
	internal float MarginX
	{
		get
		{
			PdfArray array = values[ResourceStrings.DecodeString("", 61623)] as PdfArray;
			if (array == null)
			{
				return 1f;
			}
			// Same repair rule as the offset pair: any length other than 2 is overwritten with [1
			// 1] and the getter reports 1.
			if (array.Count != 2)
			{
				array = new PdfArray();
				values.Set(ResourceStrings.DecodeString("", 61623), array);
				array.Add(new PdfNumber((double)1f));
				array.Add(new PdfNumber((double)1f));
				return 1f;
			}
			PdfNumber number = array[0] as PdfNumber;
			if (number == null)
			{
				return 1f;
			}
			return (float)number.GetValue();
		}
		set
		{
			PdfArray array = values[ResourceStrings.DecodeString("", 60576)] as PdfArray;
			if (array == null)
			{
				array = new PdfArray();
				values.Set(ResourceStrings.DecodeString("", 60576), array);
				array.Add(new PdfNumber((double)value));
				array.Add(new PdfNumber((double)1f));
				return;
			}
			array.RemoveAt(0);
			array.InsertAt(0, new PdfNumber((double)value));
		}
	}
	internal float MarginY
	{
		get
		{
			PdfArray array = values[ResourceStrings.DecodeString("", 62762)] as PdfArray;
			if (array == null)
			{
				return 1f;
			}
			if (array.Count != 2)
			{
				array = new PdfArray();
				values.Set(ResourceStrings.DecodeString("", 62762), array);
				array.Add(new PdfNumber((double)1f));
				array.Add(new PdfNumber((double)1f));
				return 1f;
			}
			PdfNumber number = array[1] as PdfNumber;
			if (number == null)
			{
				return 1f;
			}
			return (float)number.GetValue();
		}
		set
		{
			PdfArray array = values[ResourceStrings.DecodeString("", 60046)] as PdfArray;
			if (array == null)
			{
				array = new PdfArray();
				values.Set(ResourceStrings.DecodeString("", 60046), array);
				array.Add(new PdfNumber((double)1f));
				array.Add(new PdfNumber((double)value));
				return;
			}
			// Relies on the two-item layout in the same way as OffsetY, so X at index 0 is kept.
			array.RemoveAt(1);
			array.Add(new PdfNumber((double)value));
		}
	}
	internal PdfObject Anchor
	{
		get
		{
			// Returned as stored, with no type check or default, unlike the typed properties
			// above.
			return values[ResourceStrings.DecodeString("", 62738)];
		}
		set
		{
			values.Set(ResourceStrings.DecodeString("", 58507), value);
		}
	}
	internal PdfObject Pivot
	{
		get
		{
			return values[ResourceStrings.DecodeString("", 58132)];
		}
		set
		{
			values.Set(ResourceStrings.DecodeString("", 59872), value);
		}
	}
	internal GraphicsStateProperties()
	{
		values = new PdfDictionary2();
	}
	internal GraphicsStateProperties(PdfDictionary2 dictionary)
	{
		// The dictionary is kept as given with no null substitution, so callers must pass a
		// non-null dictionary or every accessor will throw NullReferenceException.
		values = dictionary;
	}
	internal PdfDictionary2 GetValues()
	{
		return values;
	}
}
