using System;

namespace ByteScout.DocumentParser
{
    public partial class DocumentParser
    {
        /// <summary>
        /// Runs Factory on the thread of RunWithTimeout and keeps its result or its exception.
        /// </summary>
        internal sealed class ResultCapture<T>
        {
            internal Func<T> Factory;
            internal T Result;
            internal Exception Exception;

            internal void Capture()
            {
                try
                {
                    Result = Factory();
                }
                catch (Exception exception)
                {
                    Exception = exception;
                }
            }
        }
    }
}
