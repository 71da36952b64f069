/// <summary>
/// Wraps a property dictionary and exposes a direction flag and a scale number. Each getter reads
/// from the dictionary and each setter writes back, then raises Changed with this instance. The
/// dictionary is either created empty or is the caller's own instance. GetProperties returns that
/// same instance, so edits made through either side are seen by both.
/// </summary>
internal class ScaleState
{
	private readonly PdfDictionary2 properties;

	private FillChangedHandler changed;

	public Flag Direction
	{
		get
		{
			return AnnotationConverters.NameToFlag(properties[ResourceStrings.DecodeString("", 58261)] as PdfName);
		}
		set
		{
			properties.Set(ResourceStrings.DecodeString("", 63620), AnnotationConverters.FlagToName(value));
			if (changed != null)
			{
				changed(this);
			}
		}
	}

	public float Scale
	{
		get
		{
			PdfNumber number = properties[ResourceStrings.DecodeString("", 57426)] as PdfNumber;
			if (number != null)
			{
				// An absent or non-numeric entry reads as 0.
				return (float)number.GetValue();
			}
			return 0f;
		}
		set
		{
			float scale = value;
			float minimum = 0f;
			// Only values from 0 through 2 inclusive are stored, e.g. 1.5 is written, while -0.1
			// or 2.5 throw ValueRangeException before the dictionary or any subscriber is touched.
			if (!(scale < minimum) && !(value > 2f))
			{
				properties.Set(ResourceStrings.DecodeString("", 63287), new PdfNumber(value));
				if (changed != null)
				{
					changed(this);
				}
				return;
			}
			throw new ValueRangeException();
		}
	}

	internal event FillChangedHandler Changed
	{
		add
		{
			// Adds the handler through a compare-exchange retry loop. The loop repeats until the
			// field still held the delegate the combination was built from, so a concurrent add or
			// remove is not lost.
			FillChangedHandler current = changed;
			while (true)
			{
				FillChangedHandler expected = current;
				FillChangedHandler combined = (FillChangedHandler)global::System.Delegate.Combine(expected, value);
				current = global::System.Threading.Interlocked.CompareExchange(ref changed, combined, expected);
				if (current == (object)expected)
				{
					break;
				}
			}
		}
		remove
		{
			FillChangedHandler current = changed;
			while (true)
			{
				FillChangedHandler expected = current;
				FillChangedHandler reduced = (FillChangedHandler)global::System.Delegate.Remove(expected, value);
				current = global::System.Threading.Interlocked.CompareExchange(ref changed, reduced, expected);
				if (current == (object)expected)
				{
					break;
				}
			}
		}
	}

	internal ScaleState()
	{
		properties = new PdfDictionary2();
	}

	internal ScaleState(PdfDictionary2 properties)
	{
		this.properties = properties;
	}

	internal PdfDictionary2 GetProperties()
	{
		return properties;
	}
}
