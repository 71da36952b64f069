/*
 * Exposes FormulaParser's Changed event as a static CacheChanged event.
 */
using System;

internal partial class CacheEvents : IDisposable, IDataSink
{
	/// <summary>
	/// Static, so a handler added here is shared by every instance and stays attached until
	/// removed.
	/// </summary>
	static public event ResultCallback CacheChanged
	{
		add { FormulaParser.Changed += value; }
		remove { FormulaParser.Changed -= value; }
	}
}
