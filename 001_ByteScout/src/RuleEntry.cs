/// <summary>
/// Plain get/set holder for one rule's level, position, text, label and description, with no logic.
/// </summary>
internal class RuleEntry {
	private int level;
	/// <summary>
	/// Starts at -1 rather than 0, so an unset position cannot be mistaken for the first slot.
	/// </summary>
	private int position = -1;
	private string text;
	private string label;
	private string description;
	public int Level {
		get {
			return this.level;
		}
		set {
			this.level = value;
		}
	}
	public string Text {
		get {
			return this.text;
		}
		set {
			this.text = value;
		}
	}
	public int Position {
		get {
			return this.position;
		}
		set {
			this.position = value;
		}
	}
	public string Label {
		get {
			return this.label;
		}
		set {
			this.label = value;
		}
	}
	public string Description {
		get {
			return this.description;
		}
		set {
			this.description = value;
		}
	}
}
