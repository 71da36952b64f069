/// <summary>
/// Holds one package relationship as four strings: an id, a type, a target and an optional target
/// mode. It is built either from given values or from the attributes of the element an XmlReader is
/// on. Equality and the == operator look only at the id, so two entries with the same id compare
/// equal whatever their type or target. Clone and ToString work from the same fields.
/// </summary>
internal class Relationship
{
    private string id;
        

    private string type;
        

    private string target;
        

    private string targetMode;

    public Relationship(string id, string type, string target)
    {
        this.id = id;
        this.type = type;
        this.target = target;
    }

    public Relationship(string id, string type, string target, string targetMode)
    {
        this.id = id;
        this.type = type;
        this.target = target;
        this.targetMode = targetMode;
    }

    /// <summary>
    /// Unknown attributes are skipped and absent ones leave their field null. MoveToElement puts
    /// the reader back on the element, so the caller's read loop continues from there rather than
    /// from an attribute.
    /// </summary>
    public Relationship(System.Xml.XmlReader reader)
    {
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;
            if (name == ResourceStrings.DecodeString("", 61203))
            {
                id = reader.Value;
            }
            else if (name == ResourceStrings.DecodeString("", 60076))
            {
                type = reader.Value;
            }
            else if (name == ResourceStrings.DecodeString("", 59322))
            {
                target = reader.Value;
            }
            else if (name == ResourceStrings.DecodeString("", 63045))
            {
                targetMode = reader.Value;
            }
        }
        reader.MoveToElement();
    }

    public string Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    public string Type
    {
        get
        {
            return type;
        }
        set
        {
            type = value;
        }
    }

    public string Target
    {
        get
        {
            return target;
        }
        set
        {
            target = value;
        }
    }

    public string TargetMode
    {
        get
        {
            return targetMode;
        }
        set
        {
            targetMode = value;
        }
    }

    public override int GetHashCode()
    {
        return id.GetHashCode() ^ target.GetHashCode() ^ type.GetHashCode();
    }

    public static bool operator == (Relationship left, Relationship right)
    {
        // The object cast forces a reference comparison here; using == on the typed operands would
        // call this same operator again.
        if (left == (object)right)
        {
            return true;
        }
        if ((object)left == null || (object)right == null)
        {
            return false;
        }
        if (left.id == right.id)
        {
            return true;
        }
        return false;        
    }

    public static bool operator !=(Relationship left, Relationship right)
    {
        return! (left == right);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        Relationship so = obj as Relationship;
        if ((object)so == null)
        {
            return false;
        }
        return this == so;
    }

    public object Clone()
    {
        // A null targetMode takes the three-argument constructor, which leaves the copy's mode
        // null as well. String.Clone returns the same instance, so the copy shares its strings
        // with the source.
        if (targetMode == null)
            return new Relationship(id.Clone() as string, type.Clone() as string, target.Clone() as string);
        return new Relationship(id.Clone() as string, type.Clone() as string, target.Clone() as string, targetMode.Clone() as string);
    }

    public override string ToString()
    {
        // The id and target are joined by a decoded separator; type and mode are left out.
        return id + ResourceStrings.DecodeString("", 63261) + target;
    }
}
