/// <summary>
/// Plain get/set holder for a password and the locked, hidden, selectable and printable flags.
/// Every flag defaults to false.
/// </summary>
internal class ProtectionOptions {
	/// <summary>
	/// Kept as the text given. Nothing here transforms or checks it.
	/// </summary>
	private string password;
	private bool locked;
	private bool hidden;
	private bool selectable;
	private bool printable;
	public string Password {
		get {
			return this.password;
		}
		set {
			this.password = value;
		}
	}
	public bool Locked {
		get {
			return this.locked;
		}
		set {
			this.locked = value;
		}
	}
	public bool Hidden {
		get {
			return this.hidden;
		}
		set {
			this.hidden = value;
		}
	}
	public bool Selectable {
		get {
			return this.selectable;
		}
		set {
			this.selectable = value;
		}
	}
	public bool Printable {
		get {
			return this.printable;
		}
		set {
			this.printable = value;
		}
	}
}
