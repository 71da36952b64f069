using System;

/// <summary>
/// Thrown when a value the code needs is missing or unknown: an image without the colour profile
/// property (34675) it is written with, or a colour space name with no matching model.
/// </summary>
internal class MissingPropertyException : Exception
{
}
