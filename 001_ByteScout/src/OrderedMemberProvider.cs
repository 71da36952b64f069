/// <summary>
/// Wraps a YamlDotNet type inspector and reorders the property descriptors it returns so that
/// inherited public properties come before the type's own. Enum handling passes straight through.
/// </summary>
internal class OrderedMemberProvider : YamlDotNet.Serialization.TypeInspectors.TypeInspectorSkeleton
{
    private readonly YamlDotNet.Serialization.ITypeInspector provider;

    public OrderedMemberProvider(YamlDotNet.Serialization.ITypeInspector provider)
    {
        this.provider = provider;
    }

    public override System.Collections.Generic.IEnumerable<YamlDotNet.Serialization.IPropertyDescriptor> GetProperties(System.Type type, object state)
    {
        System.Reflection.PropertyInfo[] properties = type.GetProperties();
        System.Array.Sort(properties, CompareByDeclaration);
        // Each descriptor is ranked by the position of the public property whose name matches it
        // when case is ignored. A descriptor with no match gets -1 and sorts first. OrderBy is
        // stable, so equal ranks keep the wrapped provider's order. Example: for B : A, where A
        // declares X and B declares Y, X gets rank 0 and Y gets rank 1.
        return System.Linq.Enumerable.OrderBy(provider.GetProperties(type, state), member =>
            System.Array.FindIndex<System.Reflection.PropertyInfo>(properties,
                p => string.Compare(p.Name, member.Name, System.StringComparison.OrdinalIgnoreCase) == 0));
    }

    // Enum names and values are left to the wrapped provider.
    public override string GetEnumName(System.Type enumType, string name)
    {
        return provider.GetEnumName(enumType, name);
    }

    public override string GetEnumValue(object enumValue)
    {
        return provider.GetEnumValue(enumValue);
    }

    // Inherited properties are placed before those declared on the type itself.
    private static int CompareByDeclaration(System.Reflection.PropertyInfo first, System.Reflection.PropertyInfo second)
    {
        bool firstOwn = first.DeclaringType == first.ReflectedType;
        bool secondOwn = second.DeclaringType == second.ReflectedType;
        if (firstOwn && !secondOwn)
        {
            return 1;
        }
        if (!firstOwn && secondOwn)
        {
            return -1;
        }
        return 0;
    }
}
