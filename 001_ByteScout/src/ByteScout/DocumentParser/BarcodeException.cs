/*
 * Internal exception type that hands its message, and optionally the causing exception, to
 * Exception.
 */
using System;

namespace ByteScout.DocumentParser
{
	internal class BarcodeException : Exception
	{
		public BarcodeException(string message_):
			base(message_)
		{}
		public BarcodeException(string message_, Exception innerException_):
			base(message_, innerException_)
		{}
	}
}
