/// <summary>
/// Base for shadings that supplies one fixed Name and leaves PatternType to subclasses.
/// </summary>
internal abstract class ShadingBase : FunctionBase {
	public abstract PatternKind PatternType {
		get;
	}

	public override string Name {
		get {
			return StringTable.Get(284337);
		}
	}

	protected ShadingBase() {
	}
}
