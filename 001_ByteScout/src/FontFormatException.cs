using System;

/// <summary>
/// Thrown when the data of an embedded font (TrueType, CFF, Type 1) is damaged or not in the format its tables claim.
/// </summary>
internal class FontFormatException : Exception
{
}
