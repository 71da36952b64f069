/*
 * Decodes a MaxiCode symbol from 144 codewords: the 20 primary codewords are corrected with 10
 * check codewords and give the mode, and the 124 secondary codewords are corrected as two
 * interleaved halves. The corrected codewords are then turned into text by mode, through
 * DecodeHeader for the postal header of modes 2 and 3 and DecodeSegments for the
 * codeword-to-character state machine. Header fields come from single bits of 6-bit codewords via
 * ReadBits and ReadBitFields.
 */
using System;

internal class SymbolDecoder
{
  /// <summary>
  /// Control functions get character values in the code set tables, so lookups return them like
  /// characters and DecodeSegments switches on them.
  /// </summary>
  private const char ShiftA = '\uFFF0';
  private const char ShiftB = '\uFFF1';
  private const char ShiftC = '\uFFF2';
  private const char ShiftD = '\uFFF3';
  private const char ShiftE = '\uFFF4';
  private const char TwoShiftA = '\uFFF5';
  private const char ThreeShiftA = '\uFFF6';
  private const char LatchA = '\uFFF7';
  private const char LatchB = '\uFFF8';
  private const char Lock = '\uFFF9';
  private const char Eci = '\uFFFA';
  private const char NumericShift = '\uFFFB';
  private const char Pad = '\uFFFC';
  private const char FileSeparator = '\u001C';
  private const char GroupSeparator = '\u001D';
  private const char RecordSeparator = '\u001E';
  private const string NineZeros = "000000000";
  private const string ThreeZeros = "000";

  private static readonly string[] CodeSets = new string[5]
  {
    ResourceStrings.DecodeString("", 62597),
    ResourceStrings.DecodeString("", 62772),
    ResourceStrings.DecodeString("", 62389),
    ResourceStrings.DecodeString("", 60195),
    ResourceStrings.DecodeString("", 62827)
  };
  /// <summary>
  /// Message length per mode; modes 4 and 5 include the 9 primary codewords, so they take 84 and 68
  /// secondary codewords, and modes 0, 1 and 6 take none.
  /// </summary>
  private static readonly int[] MessageLengths = new int[7]
  {
    0,
    0,
    84,
    84,
    93,
    77,
    0
  };

  public static string DecodeSymbol(byte[] data, out float confidence)
  {
    byte[] primary = new byte[20];
    byte[] secondary = new byte[124];
    Array.Copy(data, primary, 20);
    Array.Copy(data, 20, secondary, 0, 124);
    confidence = 0.0f;
    float primaryScore;
    if (!SymbolDecoder.CorrectErrors(primary, 10, out primaryScore))
      return null;
    int mode = primary[0] & 15;
    byte[] odd = SymbolDecoder.Deinterleave(secondary, 1);
    byte[] even = SymbolDecoder.Deinterleave(secondary, 0);
    // With 28 check codewords, each 62-codeword half keeps 34 data codewords, 68 in all, which
    // matches mode 5's message.
    int eccCount = mode != 5 ? 20 : 28;
    float oddScore;
    float evenScore;
    if (!SymbolDecoder.CorrectErrors(odd, eccCount, out oddScore))
      return null;
    if (!SymbolDecoder.CorrectErrors(even, eccCount, out evenScore))
      return null;
    SymbolDecoder.Interleave(odd, even, secondary);
    confidence = (primaryScore + evenScore + oddScore) / 3f;
    string result = "";
    byte[] message = mode <= 6 ? new byte[SymbolDecoder.MessageLengths[mode]] : null;
    switch (mode)
    {
      case 0:
      case 1:
        result += "<device-independent paddle-pointer information>";
        break;
      case 2:
      case 3:
        string header = SymbolDecoder.DecodeHeader(primary, mode);
        Array.Copy(secondary, 0, message, 0, message.Length);
        string text = SymbolDecoder.DecodeSegments(message);
        string prefix = ResourceStrings.DecodeString("", 59636);
        // When the text starts with the prefix, the header goes after the prefix and its next two
        // characters, followed by a separator string, instead of in front.
        if (text.StartsWith(prefix))
        {
          result = result + text.Substring(0, prefix.Length + 2) + header + ResourceStrings.DecodeString("", 60620) + text.Substring(prefix.Length + 2);
          break;
        }
        result = result + header + text;
        break;
      case 4:
      case 5:
        Array.Copy(primary, 1, message, 0, 9);
        Array.Copy(secondary, 0, message, 9, message.Length - 9);
        result += SymbolDecoder.DecodeSegments(message);
        break;
      case 6:
        result += "<device-independent text information>";
        break;
      default:
        result += "ERROR";
        break;
    }
    return result;
  }

  /// <summary>
  /// Takes every second codeword from offset: offset 0 gives indices 0, 2, 4 and offset 1 gives 1,
  /// 3, 5; 124 codewords give two halves of 62.
  /// </summary>
  private static byte[] Deinterleave(byte[] data, int offset)
  {
    byte[] half = new byte[data.Length / 2];
    for (int index = 0; index < half.Length; ++index)
      half[index] = data[index * 2 + offset];
    return half;
  }

  private static void Interleave(byte[] odd, byte[] even, byte[] target)
  {
    for (int index = 0; index < odd.Length; ++index)
    {
      target[index * 2] = even[index];
      target[index * 2 + 1] = odd[index];
    }
  }

  /// <summary>
  /// Corrected values are written back only on success, so a failed half leaves the caller's array
  /// unchanged.
  /// </summary>
  private static bool CorrectErrors(byte[] codewords, int eccCount, out float score)
  {
    int[] received = new int[codewords.Length];
    for (int index = 0; index < codewords.Length; ++index)
      received[index] = codewords[index];
    BchDecoder decoder = new BchDecoder(received, eccCount, 6, 67, 1);
    decoder.DecodeWithConfidence(out score);
    if (!decoder.Succeeded)
      return false;
    for (int index = 0; index < codewords.Length; ++index)
      codewords[index] = (byte) decoder.CorrectedWord[index];
    return true;
  }

  public static string DecodeHeader(byte[] primary, int mode)
  {
    // Each range list holds inclusive start and end bit indexes; service class and country take 10
    // bits each, and mode 2's postal length and number take 6 and 30 bits.
    int serviceClass = SymbolDecoder.ReadBitFields(primary, 6, new int[4]
    {
      54,
      59,
      48,
      51
    }, 10)[0];
    int country = SymbolDecoder.ReadBitFields(primary, 6, new int[6]
    {
      52,
      53,
      42,
      47,
      36,
      37
    }, 10)[0];
    string postalCode;
    if (mode == 2)
    {
      int postalLength = SymbolDecoder.ReadBitFields(primary, 6, new int[4]
      {
        38,
        41,
        30,
        31
      }, 6)[0];
      postalCode = SymbolDecoder.PadNumber(SymbolDecoder.ReadBitFields(primary, 6, new int[12]
      {
        32,
        35,
        24,
        29,
        18,
        23,
        12,
        17,
        6,
        11,
        0,
        1
      }, 30)[0], postalLength);
    }
    else
    {
      int[] characters = SymbolDecoder.ReadBitFields(primary, 6, new int[14]
      {
        38,
        41,
        30,
        35,
        24,
        29,
        18,
        23,
        12,
        17,
        6,
        11,
        0,
        1
      }, 6);
      byte[] codes = new byte[characters.Length];
      for (int index = 0; index < characters.Length; ++index)
        codes[index] = (byte) characters[index];
      postalCode = SymbolDecoder.DecodeSegments(codes);
    }
    return postalCode + " " + SymbolDecoder.PadNumber(country, 3) + " " + SymbolDecoder.PadNumber(serviceClass, 3);
  }

  /// <summary>
  /// Bit i of each field weighs 2 to the power i, so the lowest array index is least significant; a
  /// bit count not divisible by fieldWidth throws.
  /// </summary>
  private static int[] ReadBitFields(byte[] data, int bitsPerByte, int[] ranges, int fieldWidth)
  {
    bool[] bits = SymbolDecoder.ReadBits(data, bitsPerByte, ranges);
    if (bits.Length % fieldWidth != 0)
      throw new Exception("Length of array is wrong.");
    int[] fields = new int[bits.Length / fieldWidth];
    int value = 0;
    int fieldIndex = 0;
    int bitIndex = 0;
    while (bitIndex < bits.Length)
    {
      value += bits[bitIndex] ? 1 << bitIndex % fieldWidth : 0;
      ++bitIndex;
      if (bitIndex % fieldWidth == 0)
      {
        fields[fieldIndex] = value;
        ++fieldIndex;
        value = 0;
      }
    }
    return fields;
  }

  /// <summary>
  /// Bits are stored from the last position backward, so the first bit read becomes the most
  /// significant. Bit b is in codeword b / bitsPerByte, counted from its top bit: with 6 bits, bit
  /// 7 is codeword 1 shifted right by 4.
  /// </summary>
  private static bool[] ReadBits(byte[] data, int bitsPerByte, int[] ranges)
  {
    int count = 0;
    for (int index = 0; index < ranges.Length; index += 2)
      count += ranges[index + 1] - ranges[index] + 1;
    bool[] bits = new bool[count];
    int position = count - 1;
    for (int index = 0; index < ranges.Length; index += 2)
    {
      for (int bit = ranges[index]; bit <= ranges[index + 1]; ++bit)
        bits[position--] = (data[bit / bitsPerByte] >> bitsPerByte - 1 - bit % bitsPerByte & 1) == 1;
    }
    return bits;
  }

  private static string PadNumber(int value, int length)
  {
    // Adds leading zeros only; 1234 with length 3 stays "1234".
    return Convert.ToString(value).PadLeft(length, '0');
  }

  public static string DecodeSegments(byte[] data)
  {
    // A shiftCount of −1 means the current set is latched; a positive count is how many characters
    // remain before savedSet comes back.
    int index = 0;
    int shiftCount = -1;
    int codeSet = 0;
    int savedSet = -1;
    string text = "";
    while (index < data.Length)
    {
      char ch = SymbolDecoder.CodeSets[codeSet][data[index++]];
      switch (ch)
      {
        case LatchA:
          codeSet = 0;
          shiftCount = -1;
          break;
        case LatchB:
          codeSet = 1;
          shiftCount = -1;
          break;
        case ShiftA:
          savedSet = codeSet;
          codeSet = 0;
          shiftCount = 1;
          break;
        case TwoShiftA:
          savedSet = codeSet;
          codeSet = 0;
          shiftCount = 2;
          break;
        case ThreeShiftA:
          savedSet = codeSet;
          codeSet = 0;
          shiftCount = 3;
          break;
        case ShiftB:
          savedSet = codeSet;
          codeSet = 1;
          shiftCount = 1;
          break;
        case ShiftC:
          savedSet = codeSet;
          codeSet = 2;
          shiftCount = 1;
          break;
        case ShiftD:
          savedSet = codeSet;
          codeSet = 3;
          shiftCount = 1;
          break;
        case ShiftE:
          savedSet = codeSet;
          codeSet = 4;
          shiftCount = 1;
          break;
        case Lock:
          shiftCount = -1;
          break;
        case NumericShift:
          // Five following 6-bit codewords form a 30-bit number, and the Substring keeps its last
          // nine digits; codewords past the end count as 0, so 0, 0, 0, 0, 5 gives "000000005".
          long number = 0;
          for (int digit = 0; digit < 5; ++digit)
            number = (number << 6) + (index >= data.Length ? 0 : data[index++]);
          string digits = $"000000000{Convert.ToString(number)}";
          text += digits.Substring(digits.Length - 9);
          break;
        case Eci:
          int eciByte = data[index++];
          // Bits 5, 4 and 3 of the first codeword choose a 5, 10, 15 or 20-bit value: bit 5 clear
          // uses its low 5 bits, otherwise 4, 3 or 2 of its bits join 1, 2 or 3 further codewords.
          int eci = (eciByte & 32) != 0 ? ((eciByte & 16) != 0 ? ((eciByte & 8) != 0 ? ((eciByte & 3) << 18) + (data[index++] << 12) + (data[index++] << 6) + data[index++] : ((eciByte & 7) << 12) + (data[index++] << 6) + data[index++]) : ((eciByte & 15) << 6) + data[index++]) : eciByte & 31;
          text = text + ResourceStrings.DecodeString("", 63426) + eci.ToString();
          break;
        default:
          text += ch.ToString();
          // Only ordinary characters count down a shift; a latched −1 only goes more negative and
          // never restores savedSet. After ShiftB, one character comes from set 1 and the next
          // from the saved set.
          --shiftCount;
          if (shiftCount == 0)
          {
            codeSet = savedSet;
            shiftCount = -1;
          }
          break;
      }
    }
    return text.TrimEnd(new char[1]{ Pad });
  }
}
