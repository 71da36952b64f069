namespace ByteScout.DocumentParser
{
	internal class FastTracer : QrReader
	{
		public FastTracer() : base()
		{
			chfi = SubToken.chfk;
		}
	}
}
