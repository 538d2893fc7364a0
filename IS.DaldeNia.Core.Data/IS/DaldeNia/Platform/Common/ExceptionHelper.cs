using System;

namespace IS.DaldeNia.Platform.Common
{
    public static class ExceptionHelper
    {
        /// <summary>
        /// The message of an exception followed by those of its inner exceptions.
        /// </summary>
        public static string GetFullMessage(this Exception ex)
        {
            string message = ex.Message;
            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                message += " " + inner.Message;
            }
            return message;
        }
    }
}
