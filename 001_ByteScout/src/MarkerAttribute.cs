using System;

/// <summary>
/// Marks the bounds of the text blocks and layout regions of table detection. It carries no data
/// and changes nothing at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = false)]
internal sealed class MarkerAttribute : Attribute
{
}
