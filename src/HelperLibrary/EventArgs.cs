using System;

namespace HelperLibrary
{
    /// <summary>
    /// Event arguments carrying one value of type T.
    /// </summary>
    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T tag)
        {
            Tag = tag;
        }

        public T Tag { get; set; }

        public static EventArgs<T> Create(T tag)
        {
            return new EventArgs<T>(tag);
        }
    }
}
