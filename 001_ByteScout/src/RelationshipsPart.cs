/// <summary>
/// Keeps the relationships of one package part together with the URI of the part that stores them,
/// reads them from that part of an OpenXmlPackage and writes them back as XML. The URI is derived
/// from the owning part's path in the constructor. Add assigns sequential ids from the current
/// count, lookups scan the collection in insertion order, and WriteTo rewrites each target relative
/// to a given package path before writing it.
/// </summary>
internal class RelationshipsPart
{
    private RelationshipCollection relationships;
        
    private string uri;

    public RelationshipsPart(string path)
    {
        relationships = new RelationshipCollection();
        uri = BuildPartUri(path);
    }

    /// <summary>
    /// A missing part stream leaves an empty collection. Setting XmlResolver to null stops the
    /// reader from fetching external resources, and each start element bearing the root name is
    /// handed to ReadRelationships.
    /// </summary>
    public RelationshipsPart(OpenXmlPackage package, string path)
    {
        relationships = new RelationshipCollection();
        uri = BuildPartUri(path);
        System.IO.Stream theStream = package.GetPartStream(uri);
        if (theStream == null) return;
        System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(theStream);
        xmlReader.XmlResolver = null;
        while (xmlReader.Read())
        {
            if (!xmlReader.IsStartElement()) continue;
            if (xmlReader.LocalName != ResourceStrings.DecodeString("", 58398)) continue;
            ReadRelationships(xmlReader);
        }
    }

    public string Add(string type, string path)
    {
        // The id is the count plus one put through a format string, so with three entries the next
        // one is formatted from 4; ids therefore depend on the order of adding.
        var id = string.Format(ResourceStrings.DecodeString("", 60639), relationships.Count + 1);
        var r = new Relationship(id, type, path);
        relationships.Add(r);
        return id;
    }

    public string Add(string type, string path, string targetMode)
    {
        var id = string.Format(ResourceStrings.DecodeString("", 62441), relationships.Count + 1);
        var r = new Relationship(id, type, path, targetMode);
        relationships.Add(r);
        return id;
    }

    public string Add(Relationship relationship)
    {
        var id = string.Format(ResourceStrings.DecodeString("", 63434), relationships.Count + 1);
        // Any Id the caller already set is overwritten.
        relationship.Id = id;
        relationships.Add(relationship);
        return id;
    }

    public void WriteTo
    (string packagePath, System.Xml.XmlWriter writer)
    {
        writer.WriteStartDocument(true);
        writer.WriteStartElement(ResourceStrings.DecodeString("", 63159), ResourceStrings.DecodeString("", 59376));
        foreach (Relationship r in relationships)
        {
            writer.WriteStartElement(ResourceStrings.DecodeString("", 58755), ResourceStrings.DecodeString("", 59376));
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 57581), r.Id);
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 58105), r.Type);
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 60495), MakeRelativeTarget(packagePath, r.Target));
            // TargetMode is written only when non-empty, so null and "" are both omitted.
            if (r.TargetMode != null && r.TargetMode.Length > 0)
                writer.WriteAttributeString(ResourceStrings.DecodeString("", 59676), r.TargetMode);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
        writer.WriteEndDocument();
    }

    private string MakeRelativeTarget(string packagePath, string target)
    {
        // Without a package path, the target is written as stored.
        if (packagePath == null) return target;
        if (packagePath.Length == 0) return target;
        // Slashes become backslashes for GetRelativePath; a matching three-character prefix is
        // then removed and separators return to forward slashes.
        string result = GetRelativePath(packagePath.Replace('/', '\\'), target.Replace('/', '\\'));
        if (result.StartsWith(ResourceStrings.DecodeString("", 59374))) 
            result = result.Substring(3);
        return result.Replace('\\', '/');
    }

    private static string GetRelativePath(string basePath, string targetPath)
    {
        // Both paths are trimmed of leading and trailing separators and split into segments.
        string[] sourceDirectories = basePath.Trim(new char[] { System.IO.Path.DirectorySeparatorChar, }).Split(new char[] { System.IO.Path.DirectorySeparatorChar, });
        string[] targetFiles = targetPath.Trim(new char[] { System.IO.Path.DirectorySeparatorChar, }).Split(new char[] { System.IO.Path.DirectorySeparatorChar, });

        int index = 0;
        // Counts the leading segments the two paths share, compared case-insensitively.
        for (int i = 0; i < System.Math.Min(sourceDirectories.Length, targetFiles.Length); i++)
        {
            if (!sourceDirectories[i].ToLower().Equals(targetFiles[i].ToLower())) 
                break;
            index++;
        }
        // If even the first segment differs, the target comes back unchanged.
        if (index == 0) 
            return targetPath;

        string result = string.Empty;

        // One decoded step is added per leftover base segment, joined by separators, and the
        // base's last segment counts too. For example, base a\b\c and target a\b\d\e share two
        // segments and one base segment remains, giving that step followed by \d\e.
        for (int i = index; i < sourceDirectories.Length; i++)
        {
            if (i > index) 
                result += System.IO.Path.DirectorySeparatorChar;
            result += ResourceStrings.DecodeString("", 60603);
        }

        // When the whole base is shared, a different decoded string starts the result.
        if (result.Length == 0)
            result = ResourceStrings.DecodeString("", 60892);

        for (int i = index; i < targetFiles.Length; i++)
        {
            result += System.IO.Path.DirectorySeparatorChar;
            result += targetFiles[i];
        }

        return result;
    }

    private string BuildPartUri(string path)
    {
        string result = null;
        string drive;
        try
        {
            // The first logical drive roots the path so the Path methods see an absolute path; if
            // the call throws or returns no drives, a decoded fallback is used.
            drive = System.Environment.GetLogicalDrives()[0];
        }
        catch
        {
            drive = ResourceStrings.DecodeString("", 60039);
        }
        var combine = System.IO.Path.Combine(drive, path);
        string dirPath = System.IO.Path.GetDirectoryName(combine);
        // GetDirectoryName returns null for a root path, so an empty directory keeps the following
        // Combine working.
        if (dirPath == null) dirPath = "";
        string fileName = System.IO.Path.GetFileName(combine);
        // A decoded folder segment is inserted between the directory and the file name.
        string dirInternalPath = System.IO.Path.Combine(System.IO.Path.Combine(dirPath, ResourceStrings.DecodeString("", 58887)), fileName);
        result = dirInternalPath;
        // A suffix is added unless the name already ends a certain way, and then another string is
        // always appended.
        if (!result.EndsWith(ResourceStrings.DecodeString("", 60880)))
            result += ResourceStrings.DecodeString("", 61723);
        result += ResourceStrings.DecodeString("", 58939);
        // The drive prefix is stripped again so the URI is package-relative, and it uses forward
        // slashes.
        if (result.StartsWith(drive))
            result = result.Substring(drive.Length);
        return result.Replace('\\', '/');
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public Relationship this[string id]
    {
        get
        {
            return relationships[id];
        }
    }

    public Relationship FindByTarget(string target)
    {
        // This is a linear scan where string == is ordinal and case-sensitive; the first match
        // wins, and null means none.
        foreach (Relationship r in relationships)
        {
            if (r.Target == target) return r;
        }
        return null;
    }

    public Relationship FindByType(string type)
    {
        foreach (Relationship r in relationships)
        {
            if (r.Type == type) return r;
        }
        return null;
    }

    /// <summary>
    /// The target of the first relationship of the given type, or null.
    /// </summary>
    public string GetTargetByType(string type)
    {
        Relationship r = FindByType(type);
        return r == null ? null : r.Target;
    }

    public string Uri
    {
        get
        {
            return uri;
        }
        // Replaces the URI derived in the constructor.
        set
        {
            uri = value;
        }
    }

    private void ReadRelationships(System.Xml.XmlReader reader)
    {
        if (reader.IsEmptyElement) 
            return;
        int depth = reader.Depth;
        // Reads until depth returns to the container's level, adding each matching element at any
        // depth below it; Relationship's constructor leaves the reader back on that element.
        while (reader.Read() && reader.Depth > depth)
        {
            if (reader.IsStartElement())
            {
                if (reader.LocalName == ResourceStrings.DecodeString("", 61661))
                    relationships.Add(new Relationship(reader));
            }
        }
    }
}
