/// <summary>
/// Orders Json.NET properties the same way: the default resolver's properties are ranked by a
/// reflected property list in which inherited properties come before the type's own.
/// </summary>
internal class OrderedPropertyProvider: Newtonsoft.Json.Serialization.DefaultContractResolver
{
    protected override System.Collections.Generic.IList<Newtonsoft.Json.Serialization.JsonProperty> CreateProperties(System.Type type, Newtonsoft.Json.MemberSerialization temp)
        {
            System.Reflection.PropertyInfo[]
        propertyInfo
        = type.GetProperties();




            System.Array.Sort(propertyInfo, (p1, p2) =>
        {
            System.Type decl1
        = p1.DeclaringType;
            System.Type refl1
        = p1.ReflectedType;
            System.Type decl2
        = p2.DeclaringType;
            System.Type refl2
        = p2.ReflectedType;
            if (decl1 == refl1 && decl2 != refl2)
            {
                return 1;
            }
            if (decl1 != refl1 && decl2 == refl2)
            {
                return -1;
            }
            return 0;
        });




            // Matching uses UnderlyingName, the CLR member name, so properties renamed for JSON
            // still find their rank. Members with no matching public property, such as fields, get
            // -1 and come first.
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(base.CreateProperties(type, temp), m => {
                return System.Array.
    FindIndex<System.Reflection.PropertyInfo>(propertyInfo, p => string.Compare(p.Name, m.UnderlyingName, System.
                    StringComparison.OrdinalIgnoreCase) == 0);
            }));
        }
}
