/*
 * Internal exception that passes a message and an optional inner exception straight to Exception's
 * constructors.
 */
using System;

namespace ByteScout.DocumentParser
{
	internal class WrappedErrorException : Exception
	{
		public WrappedErrorException(string message_):
			base(message_)
		{}
		public WrappedErrorException(string message_, Exception innerException_):
			base(message_, innerException_)
		{}
	}
}
