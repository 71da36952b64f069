/*
 * Base exception for expression parsing and evaluation errors, derived from Exception.
 */
using System;

internal class ExpressionException : Exception
{
	public ExpressionException(string message)
		: base(message)
	{
	}
}
