/*
 * Wraps a main item list and an optional control list, built either from a page or from
 * collectors; Resolve turns each list into a node through ChainHelper.xkt and returns both as a
 * PairResult.
 */
using System.Collections;

internal class Chain
{
	private readonly IList items;

	private readonly IList controlItems;

	public Chain(PdfPage page)
	{
		items = ListFactory.lqn(1);
		controlItems = null;
		items.Add(page.ccbm);
	}

	public Chain(IValueCollector line)
		: this(line, (IValueCollector)null)
	{
	}

	public Chain(IValueCollector line, IValueCollector curve)
	{
		items = ChainHelper.xkq(line);
		controlItems = ((curve != null) ? ChainHelper.xkr(curve) : null);
	}

	public virtual PairResult Resolve()
	{
		Node2 node = ChainHelper.xkt(items);
		// Without a curve collector, the control half of the result stays null.
		Node2 controlPoints = ((controlItems != null) ? ChainHelper.xkt(controlItems) : null);
		return new PairResult(node, controlPoints);
	}
}
