// ReSharper disable once CheckNamespace

internal class ExecutionRecord
{
	/// <summary>
	/// Every property has a public getter and an internal setter, so code outside this assembly can
	/// read a record but cannot change it.
	/// </summary>
	public string Source
	{
		get
		{
			return this.source;
		}
		internal set
		{
			this.source = value;
		}
	}

	public string Target
	{
		get
		{
			return this.target;
		}
		internal set
		{
			this.target = value;
		}
	}

	public string Category
	{
		get
		{
			return this.category;
		}
		internal set
		{
			this.category = value;
		}
	}

	public string Message
	{
		get
		{
			return this.message;
		}
		internal set
		{
			this.message = value;
		}
	}

	/// <summary>
	/// The two tick values are stored exactly as assigned; the class derives nothing from them,
	/// such as a duration or an ordering check.
	/// </summary>
	public long StartTicks
	{
		get
		{
			return this.startTicks;
		}
		internal set
		{
			this.startTicks = value;
		}
	}

	public long EndTicks
	{
		get
		{
			return this.endTicks;
		}
		internal set
		{
			this.endTicks = value;
		}
	}

	public string Status
	{
		get
		{
			return this.status;
		}
		internal set
		{
			this.status = value;
		}
	}

	public string Detail
	{
		get
		{
			return this.detail;
		}
		internal set
		{
			this.detail = value;
		}
	}

	public string Signature
	{
		get
		{
			return this.signature;
		}
		internal set
		{
			this.signature = value;
		}
	}

	public override string ToString()
	{
		// Passes the nine values as format arguments 0 to 8 in this order: Source, Target,
		// Category, Message, StartTicks, EndTicks, Status, Detail, Signature. A null string is
		// formatted as empty text.
		return string.Format(ResourceStrings.DecodeString("\uF294\uD190\uE90E\uA570\u84B2\u959F\u9B58\uD358\u64E4\uD22B\uED13\u2E1C\u77E8\u9E04\uF8C5\u13F1\u3731\u4A4B\u296E\u76DD\u5491\u3A31\u74B1\uEE29\uC6D9\u8607\uB34F\u67B1\u91C4\u9E1B\uFCE3\u87FA\u7512\u930D\u60D9\u5F09\u2CAB\u3CC9\u3135\u8454\uA7FD\u465D\u253F\u8E33\u93F7\u577C\uC826\u0ECA\uC7ED\uC08F\uE96E", 60868), new object[]
		{
			this.Source,
			this.Target,
			this.Category,
			this.Message,
			this.StartTicks,
			this.EndTicks,
			this.Status,
			this.Detail,
			this.Signature
		});
	}

	/// <summary>
	/// Backing fields hold values exactly as assigned; no setter validates or transforms them.
	/// </summary>
	private string source;

	private string target;

	private string category;

	private string message;

	private long startTicks;

	private long endTicks;

	private string status;

	private string detail;

	private string signature;
}
