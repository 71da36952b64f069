/// <summary>
/// Holds a source, options, a page context set later through SetContext, and two Step2 policies
/// whose values depend on which constructor is used.
/// </summary>
internal class Resolver
{
	internal PdfPage Context;

	internal Options Options;

	internal Source2 Source;

	internal Step2 Primary;

	internal Step2 Secondary;

	private bool twoTimesCutoff;

	internal Resolver(Source2 modelNodes, Options cutoffRule)
		: this(modelNodes, cutoffRule, false)
	{
	}

	internal Resolver(Source2 modelNodes, Options cutoffRule, bool twoTimesCutoff)
	{
		Source = modelNodes;
		Options = cutoffRule;
		this.twoTimesCutoff = twoTimesCutoff;
		// With the flag set, neither policy is created; otherwise Primary gets a DefaultPolicy.
		if (this.twoTimesCutoff)
		{
			Primary = null;
			Secondary = null;
		}
		else
		{
			Primary = new DefaultPolicy();
			Secondary = null;
		}
	}

	internal Resolver(Source2 modelNodes, Options cutoffRule, Step2 xmedians, Step2 ymedians)
	{
		Source = modelNodes;
		Options = cutoffRule;
		// Policies passed in are stored as given, even when null.
		Primary = xmedians;
		Secondary = ymedians;
		twoTimesCutoff = false;
	}

	internal void SetContext(PdfPage page)
	{
		Context = page;
	}
}
