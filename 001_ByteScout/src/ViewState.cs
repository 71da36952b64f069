/// <summary>
/// Holds an AutoRepairMode value and two flags as plain stored state, with no checks on set; any
/// caller can read them, but only code in the same assembly can change them.
/// </summary>
internal class ViewState {
    private AutoRepairMode info;
    private bool isReady;
    private bool isActive;

    public AutoRepairMode Info {
        get {
            return info;
        }
        internal set {
            info = value;
        }
    }

    public bool IsReady {
        get {
            return isReady;
        }
        internal set {
            isReady = value;
        }
    }

    public bool IsActive {
        get {
            return isActive;
        }
        internal set {
            isActive = value;
        }
    }
}
