/*
 * Reuses the 13-digit reader and turns its result into 12 digits. A 13-digit result must start
 * with 0, which is dropped and the text rebuilt; a nonzero first digit rejects the match.
 */
using System;

internal class UpcAWriter : Ean13Writer
{

public override Token GetIterator()
{
 return Token.UPCA;
}
protected override DecodeResult BuildMatch(CandidatePair pair, bool flag)
{
 DecodeResult result = base.BuildMatch(pair, flag);
 if (result == null)
 {
  return null;
 }
 ByteValue value = result.Shape.Values[0] as ByteValue;
 byte[] bytes = value.Bytes;
 if (bytes.Length != 13)
 {
  return result;
 }
 if (bytes[0] != 0)
 {
  return null;
 }
 for (int i = 0; i < bytes.Length - 1; i++)
 {
  bytes[i] = bytes[i + 1];
 }
 Array.Resize<byte>(ref bytes, bytes.Length - 1);
 value.Bytes = bytes;
 result.Text = value.ToString();
 return result;
}
}
