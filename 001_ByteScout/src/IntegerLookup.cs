using System.Collections.Generic;
using System.Text;

/// <summary>
/// The Korean KS C 5601 table of the content interpreter: each two-byte code of a /KSC encoded
/// font (lead byte high) to the Unicode character it stands for. The table is built once from
/// the system's Unified Hangul Code page (949), a superset of EUC-KR; codes that page does not
/// map are not in it. Without that code page the table stays empty.
/// </summary>
internal static class IntegerLookup
{
	public static readonly Dictionary<int, int> Lookup = Build();

	private static Dictionary<int, int> Build()
	{
		Dictionary<int, int> table = new Dictionary<int, int>();
		Encoding encoding;
		try
		{
			encoding = Encoding.GetEncoding(949, EncoderFallback.ReplacementFallback, new DecoderReplacementFallback("\uFFFD"));
		}
		catch (System.Exception)
		{
			return table;
		}
		byte[] pair = new byte[2];
		for (int lead = 0x81; lead <= 0xFE; lead++)
		{
			for (int trail = 0x41; trail <= 0xFE; trail++)
			{
				pair[0] = (byte)lead;
				pair[1] = (byte)trail;
				string text = encoding.GetString(pair);
				if (text.Length == 1 && text[0] != '\uFFFD' && text[0] != '?')
				{
					table[(lead << 8) | trail] = text[0];
				}
			}
		}
		return table;
	}
}
