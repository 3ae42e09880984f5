using System;
using System.Collections.Generic;

namespace HelperLibrary
{
    public static class ExceptionEx
    {
        /// <summary>
        /// ToString() of the exception followed by that of each of its inner exceptions.
        /// </summary>
        public static string ToStringRecursive(this Exception ex)
        {
            string text = ex.ToString();
            if (ex.InnerException != null)
                text += Environment.NewLine + "Inner exception: " + ex.InnerException.ToStringRecursive();
            return text;
        }
    }

    public static class ListExtensions
    {
        public static string ToString(this IEnumerable<string> list, string separator)
        {
            return string.Join(separator, list);
        }
    }
}
