/*
 * Exception type for USMT write failures offering the three usual constructors, each passing its
 * arguments to Exception.
 */
using System;

namespace IS.DaldeNia.Platform.DAL.Common
{
    public class USMTWriteException : Exception
    {
        public USMTWriteException() : base() { }
        public USMTWriteException(String message) : base(message) { }
        public USMTWriteException(String message, Exception inner) : base(message, inner) { }
    }
}
