/// <summary>
/// Holds named constants, each equal to the number in its name: short constants, plus one int
/// constant. Only the last five are public.
/// </summary>
internal static class ImageConstants
{
	/// <summary>
	/// Typed int, unlike Constant4, which has the same value but is a short.
	/// </summary>
	internal const int IntConstant4 = 4;

	/// <summary>
	/// Short constants widen to int implicitly, so they can be used directly in int arithmetic.
	/// </summary>
	internal const short Constant1 = 1;

	internal const short Constant2 = 2;

	internal const short Constant3 = 3;

	internal const short Constant4 = 4;

	internal const short Constant5 = 5;

	internal const short Constant6 = 6;

	internal const short Constant7 = 7;

	internal const short Constant8 = 8;

	internal const short Constant9 = 9;

	internal const short Constant10 = 10;

	internal const short Constant15 = 15;

	internal const short Constant16 = 16;

	internal const short Constant17 = 17;

	internal const short Constant18 = 18;

	internal const short Constant19 = 19;

	internal const short Constant20 = 20;

	internal const short Constant22 = 22;

	internal const short Constant23 = 23;

	internal const short Constant24 = 24;

	internal const short Constant25 = 25;

	internal const short Constant26 = 26;

	internal const short Constant31 = 31;

	internal const short Constant32 = 32;

	internal const short Constant33 = 33;

	internal const short Constant34 = 34;

	internal const short Constant35 = 35;

	internal const short Constant36 = 36;

	internal const short Constant37 = 37;

	internal const short Constant39 = 39;

	internal const short Constant40 = 40;

	internal const short Constant41 = 41;

	internal const short Constant44 = 44;

	internal const short Constant46 = 46;

	internal const short Constant49 = 49;

	/// <summary>
	/// Public, like the four constants after it, while the members above are internal.
	/// </summary>
	public const short NoneConstant = 0;

	/// <summary>
	/// Repeats NoneConstant's value, 0, under a second name.
	/// </summary>
	public const short NoneConstantAlias = 0;

	public const short Constant65 = 65;

	public const short Constant66 = 66;

	public const short Constant127 = 127;
}
