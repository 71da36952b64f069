using System;

/// <summary>
/// Marks the getter that returns a command's text.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
internal sealed class TagAttribute : Attribute
{
}
