/*
 * Defines the exception type for native library load failures, with the standard constructor set.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace PDFCore.Interop
{
    [Serializable]
    class LoadLibraryException : SystemException
    {
        public LoadLibraryException()
        {
        }

        public LoadLibraryException( string message )
            : base( message )
        {
        }

        public LoadLibraryException( string message, Exception innerException )
            : base( message, innerException )
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, which the Serializable attribute needs for
        /// a round trip.
        /// </summary>
        protected LoadLibraryException( SerializationInfo info, StreamingContext context )
            : base( info, context )
        {
        }
    }
}
