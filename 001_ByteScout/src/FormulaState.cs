/// <summary>
/// Holds mutable state for a Direction22 owner: start and end indices, a flag word and a
/// CellRange2Collection. The constructor seeds that collection with one CellRange2 built from four
/// zeros, so a new instance's Tokens already holds one item.
/// </summary>
internal class FormulaState
{
	private Direction22 owner;

	private int startIndex;

	private int endIndex;

	private uint flags;

	private CellRange2Collection tokens;

	public Direction22 Owner
	{
		get
		{
			return owner;
		}
		set
		{
			owner = value;
		}
	}

	public int StartIndex
	{
		get
		{
			return startIndex;
		}
		set
		{
			startIndex = value;
		}
	}

	public int EndIndex
	{
		get
		{
			return endIndex;
		}
		set
		{
			endIndex = value;
		}
	}

	public uint Flags
	{
		get
		{
			return flags;
		}
		set
		{
			flags = value;
		}
	}

	public CellRange2Collection Tokens
	{
		get
		{
			return tokens;
		}
		set
		{
			tokens = value;
		}
	}

	public FormulaState(Direction22 owner)
	{
		this.owner = owner;
		tokens = new CellRange2Collection();
		tokens.Add(new CellRange2(0, 0, 0, 0));
	}
}
