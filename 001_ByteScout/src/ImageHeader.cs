/// <summary>
/// A sequential value struct made of one int, five floats and thirty-nine ints, followed by two
/// reserved unsigned words that are marshalled inline, which fits a fixed-size record exchanged
/// with native code.
/// </summary>
internal struct ImageHeader
{
	public int Header00;

	/// <summary>
	/// Header01 through Header05 are floats; every other HeaderNN field is an int.
	/// </summary>
	public float Header01;

	public float Header02;

	public float Header03;

	public float Header04;

	public float Header05;

	public int Header06;

	public int Header07;

	public int Header08;

	public int Header09;

	public int Header10;

	public int Header11;

	public int Header12;

	public int Header13;

	public int Header14;

	public int Header15;

	public int Header16;

	public int Header17;

	public int Header18;

	public int Header19;

	public int Header20;

	public int Header21;

	public int Header22;

	public int Header23;

	public int Header24;

	public int Header25;

	public int Header26;

	public int Header27;

	public int Header28;

	public int Header29;

	public int Header30;

	public int Header31;

	public int Header32;

	public int Header33;

	public int Header34;

	public int Header35;

	public int Header36;

	public int Header37;

	public int Header38;

	public int Header39;

	public int Header40;

	public int Header41;

	public int Header42;

	public int Header43;

	public int Header44;

	/// <summary>
	/// Marshalled inline as exactly two U4 values; in default(ImageHeader) this array reference is
	/// null.
	/// </summary>
	[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 2, ArraySubType = System.Runtime.InteropServices.UnmanagedType.U4)]
	private readonly uint[] Reserved;
}
