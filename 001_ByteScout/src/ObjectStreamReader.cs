/*
 * Decodes a stream object's data, then splits it at the dictionary's FirstOffset into an ASCII
 * header and a body, keeping only the body in Data. The header becomes whitespace-separated tokens
 * read in pairs: a key, then a start offset into the body. HasObjectId scans the keys, and the
 * indexer cuts out a key's bytes, ending at the next pair's offset. It then drops each 254-255
 * byte pair and strips leading and trailing lines that are blank or start with '%'.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class ObjectStreamReader : StreamObject
{
	public string[] HeaderTokens;
	private string headerText;
	#region .ctor
	public ObjectStreamReader(long objectNumber, int generation, PdfDictionary dictionary, byte[] data, PdfDocument document)
		: base(objectNumber, generation, dictionary, data)
	{
		base.Data = PdfFilterDecoder.DecodeStreamData(this, document);
		// Empty data, or data that begins with these three fixed bytes, returns here with
		// HeaderTokens left null and Data left whole.
		if (base.Data.Length == 0 || ((base.Data.Length >= 3) && ((base.Data[0] == 66) && (base.Data[1] == 84)) && (base.Data[2] == 10)))
		{
			return;
		}
		int firstOffset = dictionary.FirstOffset;
		// An offset outside the data yields an empty token list, and Data stays undivided.
		if (firstOffset < 0 || firstOffset > base.Data.Length)
		{
			this.HeaderTokens = new string[0];
			return;
		}
		// For 100 data bytes and FirstOffset 20, the header gets 20 bytes and the body 80, so
		// every offset in the tokens counts from the body's start.
		byte[] body = new byte[base.Data.Length - firstOffset];
		byte[] header = new byte[firstOffset];
		Array.Copy(base.Data, firstOffset, body, 0, body.Length);
		Array.Copy(base.Data, header, firstOffset);
		base.Data = body;
		string text = Encoding.ASCII.GetString(header).Trim();
		this.headerText = text;
		char[] separator = new char[] { ' ', '\n', '\r' };
		this.HeaderTokens = text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
	}
	#endregion
	#region Internal Methods
	public bool HasObjectId(string objectId)
	{
		// Keys sit at even positions, so the step is two and offset tokens are never compared.
		for(int i = 0; i < this.HeaderTokens.Length; i += 2)
		{
			if(this.HeaderTokens[i] == objectId)
			{
				return true;
			}
		}
		return false;
	}

	#endregion
	#region Indexers
	public string this[string objid]
	{
		get
		{
			for(int i = 0; i < this.HeaderTokens.Length; i += 2)
			{
				if(this.HeaderTokens[i] != objid) continue;
				if(i + 1 >= this.HeaderTokens.Length)
				{
					return string.Empty;
				}
				int start = PdfUtil.ParseInt(this.HeaderTokens[i + 1]);
				if(start < 0 || start > base.Data.Length)
				{
					return string.Empty;
				}
				int length;
				// With no following pair, the slice runs to the body's end. Otherwise it ends at
				// the next pair's offset: for tokens "5 0 6 40", key "5" gets bytes 0 to 40 and
				// key "6" gets 40 to the end.
				if(i + 3 >= this.HeaderTokens.Length)
				{
					length = base.Data.Length - start;
				}
				else
				{
					int end = PdfUtil.ParseInt(this.HeaderTokens[i + 3]);
					// An end before start or past the body is clamped to the body's end.
					if(end < start || end > base.Data.Length)
					{
						end = base.Data.Length;
					}
					length = end - start;
				}
				byte[] bytes = new byte[length];
				Array.Copy(base.Data, start, bytes, 0, length);
				List<byte> filtered = new List<byte>(bytes);
				// Walking backward keeps the indexes below j identical in bytes and filtered, so
				// removing a pair never shifts a byte still to be checked. The extra j-- skips the
				// pair's first byte, and j > 0 keeps j - 1 in range.
				for(int j = length - 1; j > 0; j--)
				{
					if(bytes[j] != 255 || bytes[j - 1] != 254)
					{
						continue;
					}
					filtered.RemoveAt(j);
					j--;
					filtered.RemoveAt(j);
				}
				string content = Encoding.GetEncoding(28591).GetString(filtered.ToArray());
				string[] lines = content.Split('\n');
				int leading = 0;
				int trailing = 0;
				// Each skipped line adds one for the '\n' that Split removed, so "%c\n12 0 R"
				// gives leading 3.
				for(int k = 0; k < lines.Length; k++)
				{
					string line = lines[k].TrimStart();
					if(line.Length > 0 && line[0] != '%')
					{
						for(int l = 0; l < k; l++)
						{
							leading += lines[l].Length + 1;
						}
						break;
					}
				}
				// Counts trailing blank or '%' lines the same way from the end. Each one's +1
				// covers the '\n' before it, so "abc\n%x" gives trailing 3 and returns "abc".
				for(int m = lines.Length - 1; m > -1; m--)
				{
					string line = lines[m].TrimStart();
					if(line.Length > 0 && line[0] != '%')
					{
						for(int n = lines.Length - 1; n > m; n--)
						{
							trailing += lines[n].Length + 1;
						}
						break;
					}
				}
				// If every line is blank or a comment, both counts stay 0 and the whole content is
				// returned.
				if(trailing != 0)
				{
					return content.Substring(leading, content.Length - leading - trailing);
				}
				return content.Substring(leading);
			}
			// An unknown key yields an empty string.
			return string.Empty;
		}
	}

	#endregion
}
