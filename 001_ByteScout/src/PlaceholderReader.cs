/*
 * The constructor takes an XmlReader and neither reads from it nor stores it.
 */
using System.Xml;

internal class PlaceholderReader {
    public PlaceholderReader(XmlReader reader) {
    }
}
