/*
 * Splits a comma-separated string into trimmed tokens, one per ReadToken call while HasMore is
 * true; double quotes toggle a mode that keeps commas, and outside quotes a backslash makes the
 * next character literal, so a\"b,c gives a"b then c.
 */
using System.Text;

class ParameterReader
{
	private string source;
	private int position;
	private StringBuilder buffer = new StringBuilder();
	public ParameterReader( string data )
	{
		source = data;
		// Starts one before index 0 so that ReadToken's increment lands on it; an empty string
		// still yields one empty token.
		position = -1;
	}

	public bool HasMore()
	{
		return this.position != source.Length;
	}

	public string ReadToken()
	{
		int start;
		int end;
		bool quoted;
		bool doubleQuotePending = false;

		start = this.position;
		end = source.Length;
		if (start == end)
			return null;
		start++;
		quoted = false;
		this.buffer.Length = 0;
		int i;
		for (i = start; i != this.source.Length; ++i)
		{
			char ch = this.source[i];
			if (ch == '\"')
			{
				if (!doubleQuotePending)
					quoted = !quoted;
				else
					this.buffer.Append(ch);
				doubleQuotePending = false;
			}
			else if (doubleQuotePending || quoted)
			{
				this.buffer.Append(ch);
				doubleQuotePending = false;
			}
			else if (ch == '\\')
				doubleQuotePending = true;
			else if (ch == ',')
				break;
			else
				this.buffer.Append(ch);
		}
		this.position = i;
		return this.buffer.ToString().Trim();
	}
}
