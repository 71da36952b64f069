using System;

namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// The short code that driver licence data (AAMVA) uses for an enum value, e.g. "BLK" for
	/// black hair.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class AbbreviationAttribute : Attribute
	{
		public AbbreviationAttribute(string abbreviation)
		{
			Abbreviation = abbreviation;
		}

		public string Abbreviation { get; private set; }
	}
}
