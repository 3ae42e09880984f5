using System;

namespace HelperLibrary
{
    /// <summary>
    /// An exception the program raises itself, with a message meant for the user.
    /// </summary>
    public class PException : Exception
    {
        public PException(string msg)
            : base(msg)
        {
        }

        public PException(string msg, Exception inner)
            : base(msg, inner)
        {
        }

        /// <summary>
        /// The first exception of type T in ex and its chain of inner exceptions, or null.
        /// </summary>
        public static T GetFirstOccurenceOfException<T>(Exception ex) where T : Exception
        {
            for (; ex != null; ex = ex.InnerException)
            {
                if (ex is T found)
                    return found;
            }
            return null;
        }
    }
}
