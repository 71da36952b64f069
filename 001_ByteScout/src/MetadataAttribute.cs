using System;

/// <summary>
/// Marks the static helper classes and their methods that are written as plain static calls in
/// place of extension methods (GeometryHelpers, SequenceExtensions). It carries no data and
/// changes nothing at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false)]
internal sealed class MetadataAttribute : Attribute
{
}
