/*
 * Walks InnerException to the innermost exception and returns its message or stack trace, or an
 * empty string when the exception is null.
 */
using System;

namespace Excelbehavior
{
    public static class ExceptionHelper
    {
        public static string GetMessage(this Exception e)
        {
            if (e == null)
            {
                return string.Empty;
            }
            return e.InnerException == null ? e.Message : GetMessage(e.InnerException);
        }

        public static string GetStackTrace(this Exception e)
        {
            if (e == null)
            {
                return string.Empty;
            }
            return e.InnerException == null ? e.StackTrace : GetStackTrace(e.InnerException);
        }
    }
}
