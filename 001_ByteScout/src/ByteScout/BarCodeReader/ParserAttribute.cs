using System;

namespace Bytescout.BarCodeReader
{
	/// <summary>
	/// Names the AAMVA data element (e.g. "DAW" for the weight in pounds) that the marked
	/// ParserBase class reads.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	internal sealed class ParserAttribute : Attribute
	{
		public ParserAttribute(string elementId)
		{
			ElementId = elementId;
		}

		public string ElementId { get; private set; }
	}
}
