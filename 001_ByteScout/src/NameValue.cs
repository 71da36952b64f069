/// <summary>
/// Pairs a name that is fixed at construction with a value that can be changed later.
/// </summary>
internal class NameValue {
    internal readonly string Name;
    internal string Value;
    internal NameValue() {
    }
    internal NameValue(string name) : this() {
        Name = name;
    }
    internal NameValue(string name, string value) : this(name) {
        Value = value;
    }
}
