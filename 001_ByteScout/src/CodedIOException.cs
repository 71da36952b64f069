/*
 * An IOException that carries a one-byte error code, with its message taken from ErrorMessages.Get
 * for that code.
 */
using System;
using System.IO;

internal class CodedIOException : IOException
{
	private readonly byte code;

	public CodedIOException(byte code) : this(code, null)
	{
	}
	/// <summary>
	/// The code is kept so callers can read it back through Code.
	/// </summary>
	public CodedIOException(byte code, System.Exception innerException) : base(ErrorMessages.Get(code), innerException)
	{
		this.code = code;
	}
	public virtual byte Code
	{
		get
		{
			return code;
		}
	}
}
