/// <summary>
/// The 32-bit FNV-1a hash of a string's UTF-16 code units, which the code switches on before it
/// compares the text itself. A null string hashes to the offset basis.
/// </summary>
internal static class Fnv1aHasher
{
	private const uint OffsetBasis = 2166136261u;

	private const uint Prime = 16777619u;

	public static uint ComputeHash(string text)
	{
		uint hash = OffsetBasis;
		if (text != null)
		{
			for (int i = 0; i < text.Length; i++)
			{
				hash = (text[i] ^ hash) * Prime;
			}
		}
		return hash;
	}
}
