/// <summary>
/// Holds twenty-two public static texts, all set once by the static constructor before any of them
/// is first read. Twenty come from ResourceStrings.DecodeString, each called with an empty first
/// argument and its own number; the other two hold their own field names.
/// </summary>
internal class StringTable
{
	public static string Text01;

	public static string Text02;

	public static string Text03;

	public static string Text04;

	public static string Text05;

	public static string Text06;

	public static string Text07;

	public static string Text08;

	public static string Text09;

	public static string Text10;

	public static string Text11;

	public static string Text12;

	public static string Text13;

	public static string Text14;

	public static string Text15;

	public static string Text16;

	public static string Text17;

	public static string Text18;

	public static string Text19;

	public static string Text20;

	public static string SheetLimitsExceeded;

	public static string bdly;

	/// <summary>
	/// The runtime runs this at most once, before the first access to any static member; if
	/// DecodeString throws here, that access and every later one fail with
	/// TypeInitializationException.
	/// </summary>
	static StringTable()
	{
		// The calls differ only in the number passed, so changing a number may change which text
		// the field receives.
		string text = ResourceStrings.DecodeString("", 57357);
		Text01 = text;
		// The locals only carry each result to its field, and assigning directly as in the
		// following lines has the same effect.
		string text2 = ResourceStrings.DecodeString("", 61534);
		Text02 = text2;
		string text3 = ResourceStrings.DecodeString("", 60009);
		Text03 = text3;
		Text04 = ResourceStrings.DecodeString("", 58858);
		Text05 = ResourceStrings.DecodeString("", 57390);
		Text06 = ResourceStrings.DecodeString("", 61871);
		Text07 = ResourceStrings.DecodeString("", 60797);
		Text08 = ResourceStrings.DecodeString("", 58739);
		Text09 = ResourceStrings.DecodeString("", 57629);
		Text10 = ResourceStrings.DecodeString("", 63234);
		Text11 = ResourceStrings.DecodeString("", 57984);
		Text12 = ResourceStrings.DecodeString("", 61124);
		Text13 = ResourceStrings.DecodeString("", 63057);
		Text14 = ResourceStrings.DecodeString("", 60353);
		Text15 = ResourceStrings.DecodeString("", 62037);
		Text16 = ResourceStrings.DecodeString("", 63275);
		Text17 = ResourceStrings.DecodeString("", 59230);
		Text18 = ResourceStrings.DecodeString("", 60113);
		Text19 = ResourceStrings.DecodeString("", 57787);
		Text20 = ResourceStrings.DecodeString("", 60488);
		// The hidden texts of these two are not in the repository: each stands as its own name.
		SheetLimitsExceeded = nameof(SheetLimitsExceeded);
		bdly = nameof(bdly);
	}
}
