/*
 * Holds no state; both constructors do nothing, and the reader argument is not kept.
 */
using System.Xml;

internal class XmlReadContext
{
	public XmlReadContext()
	{
	}

	public XmlReadContext(XmlReader xmlReader)
	{
	}
}
