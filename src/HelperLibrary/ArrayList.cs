using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace HelperLibrary
{
    public class ArrayListEventArgs<T> : EventArgs
    {
        public ArrayListEventArgs(int index, T item)
        {
            Index = index;
            Item = item;
        }

        public int Index { get; }
        public T Item { get; }
    }

    public delegate void ArrayListEventHandler<T>(ArrayListEventArgs<T> e);

    /// <summary>
    /// A list that raises ItemInserted and ItemRemoved and can be kept sorted (BinaryAdd).
    /// </summary>
    public class ArrayList<T> : Collection<T>
    {
        /// <summary>
        /// The order used by Sort, BinarySearch, BinaryAdd and RemoveDuplicate.
        /// </summary>
        protected IComparer<T> comparer = Comparer<T>.Default;

        public event ArrayListEventHandler<T> ItemInserted;
        public event ArrayListEventHandler<T> ItemRemoved;

        public ArrayList()
            : base(new List<T>())
        {
        }

        public ArrayList(IEnumerable<T> items)
            : base(new List<T>(items))
        {
        }

        private List<T> List
        {
            get { return (List<T>)Items; }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            ItemInserted?.Invoke(new ArrayListEventArgs<T>(index, item));
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            ItemRemoved?.Invoke(new ArrayListEventArgs<T>(index, item));
        }

        protected override void ClearItems()
        {
            while (Count > 0)
                RemoveItem(Count - 1);
        }

        public void Sort()
        {
            List.Sort(comparer);
        }

        public void Sort(IComparer<T> comparer)
        {
            List.Sort(comparer);
        }

        /// <summary>
        /// Index of the item in the sorted list, or the bitwise complement of the index where it
        /// belongs when absent.
        /// </summary>
        public int BinarySearch(T item)
        {
            return List.BinarySearch(item, comparer);
        }

        /// <summary>
        /// Inserts the item at its place in the sorted list and returns its index.
        /// </summary>
        public int BinaryAdd(T item)
        {
            int index = BinarySearch(item);
            if (index < 0)
                index = ~index;
            Insert(index, item);
            return index;
        }

        /// <summary>
        /// Removes the repeated items of a sorted list.
        /// </summary>
        public void RemoveDuplicate()
        {
            for (int i = Count - 1; i > 0; i--)
            {
                if (comparer.Compare(this[i], this[i - 1]) == 0)
                    RemoveAt(i);
            }
        }

        public T[] ToArray()
        {
            return List.ToArray();
        }
    }
}
