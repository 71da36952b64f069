/*
 * Reorders the base class's property descriptors so that properties inherited from base types come
 * before those the type declares itself; the relative order within each group follows Array.Sort,
 * which is not stable.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

internal class PropertyOrderedProvider : PropertyListBase
{
	protected override IList<MemberDescriptor> BuildPropertyList(Type type, MemberOptions options)
	{
		PropertyInfo[] members = type.GetProperties();
		Array.Sort(members, delegate(PropertyInfo p1, PropertyInfo p2)
		{
			if (p1.DeclaringType != p1.ReflectedType && p2.DeclaringType == p2.ReflectedType)
				return -1;

			if (p1.DeclaringType == p1.ReflectedType && p2.DeclaringType != p2.ReflectedType)
				return 1;

			return 0;
		});
		// Each descriptor is matched by case-insensitive name to its sorted position; a descriptor
		// with no matching property gets key -1 and sorts ahead of all others.
		return CollectionHelpers.ToList<MemberDescriptor>(CollectionHelpers.OrderBy<MemberDescriptor, int>(base.BuildPropertyList(type, options), x => Array.FindIndex(members, y => string.Compare(y.Name, x.Name, StringComparison.OrdinalIgnoreCase) == 0)));
	}
}
