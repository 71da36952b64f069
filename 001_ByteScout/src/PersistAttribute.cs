using System;

/// <summary>
/// Marks the property getters whose values belong to an object's saved state (the text of a
/// content item, the bounds and captions of a link). It is a marker only: nothing in the library
/// reads it back.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
internal sealed class PersistAttribute : Attribute
{
}
