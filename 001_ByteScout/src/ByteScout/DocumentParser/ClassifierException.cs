/*
 * Exception carrying a message and an optional inner exception; it adds nothing beyond the base
 * constructors.
 */
using System;

namespace ByteScout.DocumentParser
{
    public class ClassifierException : Exception
    {
        public ClassifierException(string message)
            : base(message)
        {
        }

        public ClassifierException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
