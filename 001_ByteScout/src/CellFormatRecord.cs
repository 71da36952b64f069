/// <summary>
/// Plain data holder grouping a title, an index, a formula text, a message, four CellRange3 values,
/// a list of RuleEntry items and ProtectionOptions. It has no logic: every member is a direct
/// get/set over its field.
/// </summary>
internal class CellFormatRecord {
	private string title;
	private int index;
	private string formula;
	private string message;
	private CellRange3 startFormat;
	/// <summary>
	/// Defaults to false, so a record counts as disabled until set.
	/// </summary>
	private bool isEnabled;
	private CellRange3 endFormat;
	private CellRange3 middleFormat;
	private CellRange3 defaultFormat;
	/// <summary>
	/// Starts null, and nothing here creates the list. Callers must assign it before adding
	/// entries.
	/// </summary>
	private System.Collections.Generic.List<RuleEntry> rules;
	/// <summary>
	/// Also null until assigned.
	/// </summary>
	private ProtectionOptions protection;
	public string Title {
		get {
			return this.title;
		}
		set {
			this.title = value;
		}
	}
	public int Index {
		get {
			return this.index;
		}
		set {
			this.index = value;
		}
	}
	public string Formula {
		get {
			return this.formula;
		}
		set {
			this.formula = value;
		}
	}
	public string Message {
		get {
			return this.message;
		}
		set {
			this.message = value;
		}
	}
	public CellRange3 StartFormat {
		get {
			return this.startFormat;
		}
		set {
			this.startFormat = value;
		}
	}
	public bool IsEnabled {
		get {
			return this.isEnabled;
		}
		set {
			this.isEnabled = value;
		}
	}
	public CellRange3 EndFormat {
		get {
			return this.endFormat;
		}
		set {
			this.endFormat = value;
		}
	}
	public CellRange3 MiddleFormat {
		get {
			return this.middleFormat;
		}
		set {
			this.middleFormat = value;
		}
	}
	public CellRange3 DefaultFormat {
		get {
			return this.defaultFormat;
		}
		set {
			this.defaultFormat = value;
		}
	}
	internal System.Collections.Generic.List<RuleEntry> Rules {
		get {
			return this.rules;
		}
		set {
			this.rules = value;
		}
	}
	internal ProtectionOptions Protection {
		get {
			return this.protection;
		}
		set {
			this.protection = value;
		}
	}
}
