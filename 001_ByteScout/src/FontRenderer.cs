using System;
using System.Runtime.InteropServices;

/// <summary>
/// The script engine calls (UniscribeInterop, usp10) TextLayout lays out right-to-left and other
/// complex text with. Each method gives false when the engine reports a failure or is not there
/// (outside Windows); TextLayout then lays the text out as plain text.
/// </summary>
internal static class FontRenderer
{
	private const uint ResultOk = 0u;

	private const uint ResultOutOfMemory = 0x8007000Eu;

	// SIC_COMPLEX: only characters that need complex script processing count.
	private const uint ComplexCharactersOnly = 1u;

	private const int InitialItemCount = 16;

	/// <summary>
	/// True when the text holds characters that need complex script processing (the engine
	/// answers S_OK; S_FALSE means none).
	/// </summary>
	internal static bool IsComplexText(string text)
	{
		try
		{
			return UniscribeInterop.ScriptIsComplex(text, text.Length, ComplexCharactersOnly) == ResultOk;
		}
		catch (DllNotFoundException)
		{
			return false;
		}
		catch (EntryPointNotFoundException)
		{
			return false;
		}
	}

	/// <summary>
	/// Splits the text into items of one script and direction. The items end with a closing item
	/// whose CharPosition is the text length, so an item runs from its CharPosition to the next
	/// one's. With rightToLeft the paragraph starts at embedding level 1.
	/// </summary>
	internal static bool TryItemize(string text, out UniscribeInterop.ScriptItem[] items, bool rightToLeft)
	{
		items = null;
		UniscribeInterop.ScriptControl control = default(UniscribeInterop.ScriptControl);
		UniscribeInterop.ScriptState state = default(UniscribeInterop.ScriptState);
		state.BidiLevel = (byte)(rightToLeft ? 1 : 0);
		// Every item holds at least one character, so text.Length items always suffice; the
		// buffer is doubled while the engine reports it too small.
		for (int capacity = InitialItemCount; ; capacity *= 2)
		{
			UniscribeInterop.ScriptItem[] buffer = new UniscribeInterop.ScriptItem[capacity + 1];
			int count = 0;
			uint result;
			try
			{
				result = UniscribeInterop.ScriptItemize(text, text.Length, capacity, ref control, ref state, buffer, ref count);
			}
			catch (DllNotFoundException)
			{
				return false;
			}
			catch (EntryPointNotFoundException)
			{
				return false;
			}
			if (result == ResultOutOfMemory && capacity <= text.Length)
			{
				continue;
			}
			if (result != ResultOk)
			{
				return false;
			}
			items = new UniscribeInterop.ScriptItem[count + 1];
			Array.Copy(buffer, items, count + 1);
			return true;
		}
	}

	/// <summary>
	/// The visual order of the items (all but the closing one) from their embedding levels:
	/// visualToLogical gives the item shown at each visual position, logicalToVisual the visual
	/// position of each item. The closing item keeps its place at the end of both.
	/// </summary>
	internal static bool TryComputeOrdering(UniscribeInterop.ScriptItem[] items, out int[] visualToLogical, out int[] logicalToVisual)
	{
		visualToLogical = null;
		logicalToVisual = null;
		int runs = items.Length - 1;
		if (runs < 1)
		{
			return false;
		}
		byte[] levels = new byte[runs];
		for (int i = 0; i < runs; i++)
		{
			levels[i] = items[i].Analysis.State.BidiLevel;
		}
		int[] visual = new int[runs];
		int[] logical = new int[runs];
		try
		{
			if (UniscribeInterop.ScriptLayout(runs, levels, visual, logical) != ResultOk)
			{
				return false;
			}
		}
		catch (DllNotFoundException)
		{
			return false;
		}
		catch (EntryPointNotFoundException)
		{
			return false;
		}
		visualToLogical = new int[runs + 1];
		logicalToVisual = new int[runs + 1];
		Array.Copy(visual, visualToLogical, runs);
		Array.Copy(logical, logicalToVisual, runs);
		visualToLogical[runs] = runs;
		logicalToVisual[runs] = runs;
		return true;
	}

	/// <summary>
	/// The engine's properties of every script it knows, indexed by ScriptAnalysis.Script.
	/// </summary>
	internal static bool TryGetScriptProperties(out UniscribeInterop.ScriptProperties[] properties)
	{
		properties = null;
		IntPtr table = IntPtr.Zero;
		int count = 0;
		try
		{
			if (UniscribeInterop.ScriptGetProperties(ref table, ref count) != ResultOk)
			{
				return false;
			}
		}
		catch (DllNotFoundException)
		{
			return false;
		}
		catch (EntryPointNotFoundException)
		{
			return false;
		}
		// The engine's table is an array of pointers to its own SCRIPT_PROPERTIES; each is copied.
		IntPtr[] pointers = new IntPtr[count];
		Marshal.Copy(table, pointers, 0, count);
		properties = new UniscribeInterop.ScriptProperties[count];
		for (int i = 0; i < count; i++)
		{
			properties[i] = (UniscribeInterop.ScriptProperties)Marshal.PtrToStructure(pointers[i], typeof(UniscribeInterop.ScriptProperties));
		}
		return true;
	}
}
