/// <summary>
/// Adds the settable geometry a shading pattern needs: blend, origins, radii and a six-entry
/// matrix. It fixes PatternType to Shading and makes ExtendMode read-only.
/// </summary>
internal abstract class ShadingPatternBase : ShadingBase {
	public abstract ExtendFlags ExtendMode {
		get;
	}

	public abstract BlendKind BlendMode {
		get;
		set;
	}

	public abstract float OriginX {
		get;
		set;
	}

	public abstract float OriginY {
		get;
		set;
	}

	public abstract float RadiusStart {
		get;
		set;
	}

	public abstract float RadiusEnd {
		get;
		set;
	}

	public abstract float[] Matrix {
		get;
		set;
	}

	public override PatternKind PatternType {
		get {
			return PatternKind.Shading;
		}
	}

	protected ShadingPatternBase() {
	}
}
