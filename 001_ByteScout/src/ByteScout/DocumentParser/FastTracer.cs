/*
 * A QrReader subclass that sets its Mode to SubToken.Smoothed when constructed.
 */
namespace ByteScout.DocumentParser
{
	internal class FastTracer : QrReader
	{
		public FastTracer() : base()
		{
			Mode = SubToken.Smoothed;
		}
	}
}
