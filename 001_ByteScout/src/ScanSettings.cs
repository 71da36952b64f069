/*
 * Holds five scan parameters with defaults and adds to a JSON object only those whose values
 * differ from their defaults, so a default value leaves no key.
 */
using Bytescout.BarCodeReader;

internal class ScanSettings
{
	private double scanDensity = 11.0;

	/// <summary>
	/// This literal is the double nearest 0.15; WriteTo compares against the same literal, so both
	/// must change together.
	/// </summary>
	private double ratio = 0.14999999999999999;

	private int offset;

	private int timeout = 120;

	private bool invert;

	public double ScanDensity
	{
		get
		{
			return this.scanDensity;
		}
		set
		{
			this.scanDensity = value;
		}
	}

	public double Ratio
	{
		get
		{
			return this.ratio;
		}
		set
		{
			this.ratio = value;
		}
	}

	public int Offset
	{
		get
		{
			return this.offset;
		}
		set
		{
			this.offset = value;
		}
	}

	public int Timeout
	{
		get
		{
			return this.timeout;
		}
		set
		{
			this.timeout = value;
		}
	}

	public bool Invert
	{
		get
		{
			return this.invert;
		}
		set
		{
			this.invert = value;
		}
	}

	internal void WriteTo(ref Newtonsoft.Json.Linq.JObject node)
	{
		// Comparisons are exact, so any difference, however small, adds the key; JObject.Add
		// throws if the node already has that key.
		if (this.ScanDensity != 11.0)
		{
			node.Add(ResourceStrings.DecodeString("v60663", 60663), (Newtonsoft.Json.Linq.JToken)this.ScanDensity);
		}
		if (this.Ratio != 0.14999999999999999)
		{
			node.Add(ResourceStrings.DecodeString("v61085", 61085), (Newtonsoft.Json.Linq.JToken)this.Ratio);
		}
		if (this.Offset != 0)
		{
			node.Add(ResourceStrings.DecodeString("v62521", 62521), (Newtonsoft.Json.Linq.JToken)this.Offset);
		}
		if (this.Timeout != 120)
		{
			node.Add(ResourceStrings.DecodeString("v62953", 62953), (Newtonsoft.Json.Linq.JToken)this.Timeout);
		}
		if (this.Invert)
		{
			node.Add(ResourceStrings.DecodeString("v58702", 58702), (Newtonsoft.Json.Linq.JToken)this.Invert);
		}
	}
}
