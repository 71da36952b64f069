/*
 * Keeps a PDF dictionary of named resources, split into one sub-dictionary per resource kind, and
 * keeps a list of PdfImage objects built from streams that pass a decoded-name check. Resolve
 * gives each object a name made of a kind-specific prefix and the lowest free index, and reuses
 * the name if the object is already stored. Lookup reads an object back by name. Each constructor
 * builds the image list from a sub-dictionary of the root. Some constructors also put a default
 * array into the root. Clone deep-copies the root and builds a new instance from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal class FileOptions: ICloneable
{
    /// <summary>
    /// Every constructor fills this list, so Resolve can add to it without a null check.
    /// </summary>
    private ItemList2<PdfImage> resources = null;
    private readonly PdfDictionary2 root;
    private bool compact = false;

    /// <summary>
    /// This property has only a setter. It changes just the Font prefix that GetResourcePrefix
    /// picks for names made after it is set.
    /// </summary>
    public bool Compact
    {
        set
        {
            compact = value;
        }
    }
    public PdfDictionary2 Root
    {
        get
        {
            return root;
        }
    }
    public ItemList2<PdfImage> Entries
    {
        get
        {
            if (resources == null)
                ConvertRootToCollection();
            return resources;
        }
    }
    public FileOptions()
        : this(true)
    {
    }
    public FileOptions(bool appendDefaultResources)
    {
        root = new PdfDictionary2();
        if (appendDefaultResources)
            AppendDefaultResources();
        ConvertRootToCollection();
    }
    public FileOptions(PdfDictionary2 session)
        : this(session, true)
    {
    }
    /// <summary>
    /// The image list is built from the passed dictionary first. Default resources are added after
    /// it only when the flag is true.
    /// </summary>
    public FileOptions(PdfDictionary2 session, bool appendDefaultResources)
    {
        if (session == null)
            throw new LoadException();
        root = session;
        ConvertRootToCollection();
        if (!appendDefaultResources)
            return;
        AppendDefaultResources();
    }

    /// <summary>
    /// If the object is already in its kind's branch, its existing name is returned and nothing is
    /// added. Otherwise it gets the next free name. For XObject, a stream whose decoded subtype
    /// entry matches is also added to the image list.
    /// </summary>
    public string Resolve(ResourceKind resource, PdfObject context)
    {
        string category = GetResourceCategory(resource);
        // This makes sure the branch exists, so the cast below gets a dictionary for any kind that
        // maps to a category.
        AddBranch(category);
        PdfDictionary2 branch = root[category] as PdfDictionary2;
        string currentName;
        if (branch.TryGetKey(context, out currentName))
            return currentName;
        currentName = GetResourceNext(branch, resource);
        branch.Set(currentName, context);
        if (resource != ResourceKind.XObject)
            return currentName;
        PdfStream stream = context as PdfStream;
        if (stream == null)
            return currentName;
        PdfName subtype = stream.Dictionary[ResourceStrings.Decode("", 60995)] as PdfName;
        if (subtype != null && subtype.GetName() == ResourceStrings.Decode("", 60812))
            resources.Add(new PdfImage(stream));
        return currentName;
    }
    /// <summary>
    /// Unlike Resolve, this never creates a branch. It returns null when the kind's branch is
    /// absent.
    /// </summary>
    public PdfObject Lookup(string resource, ResourceKind context)
    {
        PdfDictionary2 branch = root[GetResourceCategory(context)] as PdfDictionary2;
        if (branch != null)
            return branch[resource];
        return null;
    }
    private void AddBranch(string resourceName)
    {
        if (root[resourceName] == null)
        {
            PdfDictionary2 newBranch = new PdfDictionary2();
            root.Set(resourceName, newBranch);
        }
    }
    private string GetResourceCategory(ResourceKind resource)
    {
        switch (resource)
        {
            case ResourceKind.ColorSpace:
                return ResourceStrings.Decode("", 62355);
            case ResourceKind.ExtGState:
                return ResourceStrings.Decode("", 57974);
            case ResourceKind.Font:
                return ResourceStrings.Decode("", 58831);
            case ResourceKind.Pattern:
                return ResourceStrings.Decode("", 61775);
            case ResourceKind.Properties:
                return ResourceStrings.Decode("", 60086);
            case ResourceKind.Shading:
                return ResourceStrings.Decode("", 61223);
            case ResourceKind.XObject:
                return ResourceStrings.Decode("", 59216);
            default:
                return "";
        }
    }
    private string GetResourcePrefix(ResourceKind resource)
    {
        switch (resource)
        {
            case ResourceKind.ColorSpace:
                return ResourceStrings.Decode("", 62165);
            case ResourceKind.ExtGState:
                return ResourceStrings.Decode("", 58565);
            case ResourceKind.Font:
                if (compact)
                    return ResourceStrings.Decode("", 63303);
                return ResourceStrings.Decode("", 59920);
            case ResourceKind.Pattern:
                return ResourceStrings.Decode("", 59493);
            case ResourceKind.Properties:
                return ResourceStrings.Decode("", 62609);
            case ResourceKind.Shading:
                return ResourceStrings.Decode("", 63379);
            case ResourceKind.XObject:
                return ResourceStrings.Decode("", 62182);
            default:
                return "";
        }
    }
    /// <summary>
    /// This scans indices 0 to 9999 and returns the first unused name. For example, if prefix+0 and
    /// prefix+1 are taken, the scan stops at 2. If all 10000 names are taken, it returns an empty
    /// string.
    /// </summary>
    private string GetResourceNext(PdfDictionary2 branch, ResourceKind resource)
    {
        string prefix = GetResourcePrefix(resource);
        for (int index = 0; index < 10000; index++)
        {
            if (branch[string.Concat(prefix, index.ToString())] == null)
                return string.Concat(prefix, index.ToString());
        }
        return "";
    }
    /// <summary>
    /// This throws away any earlier list and rebuilds it only from streams in the decoded
    /// sub-dictionary. Entries that are not streams, or that fail the name check, are skipped.
    /// </summary>
    private void ConvertRootToCollection()
    {
        resources = new ItemList2<PdfImage>();
        PdfDictionary2 session = root[ResourceStrings.Decode("", 61955)] as PdfDictionary2;
        if (session == null)
            return;
        foreach (string resourceBranchName in session.GetKeys())
        {
            PdfStream objInBranch = session[resourceBranchName] as PdfStream;
            if (objInBranch == null)
                continue;
            PdfName record = objInBranch.Dictionary[ResourceStrings.Decode("", 62896)] as PdfName;
            if (record == null || record.GetName() != ResourceStrings.Decode("", 57825))
                continue;
            // A stream whose PdfImage constructor throws is left out of the list, and the rest are
            // still loaded.
            try
            {
                resources.Add(new PdfImage(objInBranch));
            }
            catch (Exception)
            {
            }
        }
    }
    private void AppendDefaultResources()
    {
        PdfArray pwd = new PdfArray();
        pwd.Add(new PdfName(ResourceStrings.Decode("", 63027)));
        pwd.Add(new PdfName(ResourceStrings.Decode("", 59167)));
        pwd.Add(new PdfName(ResourceStrings.Decode("", 60134)));
        pwd.Add(new PdfName(ResourceStrings.Decode("", 63213)));
        pwd.Add(new PdfName(ResourceStrings.Decode("", 63237)));
        root.Set(ResourceStrings.Decode("", 62077), pwd);
    }
    /// <summary>
    /// False is passed so the defaults are not set a second time on the copied root. The copy's
    /// image list is rebuilt from the copied streams.
    /// </summary>
    public object Clone()
    {
        return new FileOptions(ResourceDictionaryCopier.CopyResources(root), false);
    }
}
