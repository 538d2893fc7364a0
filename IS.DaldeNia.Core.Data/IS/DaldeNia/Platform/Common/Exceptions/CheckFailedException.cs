using System;

namespace IS.DaldeNia.Platform.Common.Exceptions
{
    /// <summary>
    /// A check of the workplace failed.
    /// </summary>
    public class CheckFailedException : Exception
    {
        public CheckFailedException(string message) : base(message)
        {
        }
    }
}
