/*
 * Defines the parser's exception hierarchy: a base ParserException and three subclasses for
 * permission, password and damaged-document failures. A catch for ParserException handles all
 * four, while a catch for a subclass handles only that kind.
 */
using System;

namespace ByteScout.DocumentParser
{
	public class ParserException : Exception
	{
		public ParserException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// The inner exception keeps the underlying cause available to whoever catches this one.
		/// </summary>
		public ParserException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

	}

	/// <summary>
	/// Because it derives from ParserException, any catch block for this type must come before a
	/// catch for the base type.
	/// </summary>
	public class ParserPermissionsException : ParserException
	{
		public ParserPermissionsException(string message)
			: base(message)
		{
		}

		public ParserPermissionsException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	public class ParserInvalidPasswordException : ParserException
	{
		public ParserInvalidPasswordException(string message)
			: base(message)
		{
		}

		public ParserInvalidPasswordException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

    public class ParserDamagedDocumentException : ParserException
    {
        public ParserDamagedDocumentException(string message)
            : base(message)
        {
        }

        public ParserDamagedDocumentException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }
}
