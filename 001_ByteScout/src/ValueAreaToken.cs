/// <summary>
/// Parsed for codes 45, 77 and 109; adds nothing to AreaToken.
/// </summary>
internal class ValueAreaToken : AreaToken
{
  internal ValueAreaToken(byte[] data, ushort offset)
    : base(data, offset)
  {
  }
}
