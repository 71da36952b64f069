/// <summary>
/// Walks a tree of PDF dictionaries to find the value for a lookup key. Evaluate starts at the
/// stored dictionary, and at each node EvaluateIn either searches the node's own entry array
/// through Select or descends through a children array by way of EvaluateList. Subclasses supply
/// the entry name in nameKey and the Matches and Select tests.
/// </summary>
internal abstract class RuleBase
{
    protected PdfDictionary2 propertyBag;

    protected string nameKey;

    protected abstract bool Matches(PdfArray limits, object value);

    protected abstract PdfObject Select(PdfArray entries, object value);

    internal RuleBase()
    {
    }

    internal RuleBase(PdfDictionary2 source)
    {
        propertyBag = source;
    }

    internal PdfDictionary2 GetPropertyBag()
    {
        return propertyBag;
    }

    internal void ClearAll()
    {
        propertyBag.Clear();
    }

    internal PdfObject Evaluate(object value)
    {
        return EvaluateIn(propertyBag, value);
    }

    protected PdfObject EvaluateIn(PdfDictionary2 node, object value)
    {
        if (node == null)
        {
            return null;
        }
        // A node's own entries take precedence; its children are searched only when it has no
        // entries array.
        PdfArray entries = node[nameKey] as PdfArray;
        if (entries != null)
        {
            return Select(entries, value);
        }
        PdfArray children = node[ResourceStrings.DecodeString("", 63731)] as PdfArray;
        if (children != null)
        {
            return EvaluateList(children, value);
        }
        return null;
    }

    protected PdfObject EvaluateList(PdfArray children, object value)
    {
        for (int i = 0; i < children.Count; i++)
        {
            PdfDictionary2 child = children[i] as PdfDictionary2;
            if (child == null)
            {
                continue;
            }
            PdfArray limits = child[ResourceStrings.DecodeString("", 58564)] as PdfArray;
            // Descends into the first child whose limits match and stops there: if that subtree
            // yields null, later children are not tried.
            if (limits != null && Matches(limits, value))
            {
                return EvaluateIn(child, value);
            }
        }
        return null;
    }
}
