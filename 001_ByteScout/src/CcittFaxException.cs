using System;

/// <summary>
/// Thrown when CCITT fax data cannot be decoded: more damaged rows than the decode parameters
/// tolerate, or no image geometry to decode into.
/// </summary>
internal class CcittFaxException : Exception
{
}
