/*
 * Turns the sortable list into a list of key/value pairs by replacing its comparer with one that
 * looks only at keys. BinarySearch, BinaryAdd, Sort and RemoveDuplicate therefore order and match
 * items by Key alone.
 */
using System.Collections.Generic;

namespace HelperLibrary
{
    public class MapItem<K, V>
    {
        public MapItem(K key, V value)
        {
            Key = key;
            Value = value;
        }

        public K Key { get; set; }
        public V Value { get; set; }
    }

    /// <summary>
    /// A list of key/value pairs kept sorted by key.
    /// </summary>
    public class MapArrayList<K, V> : ArrayList<MapItem<K, V>>
    {
        private class KeyComparer : IComparer<MapItem<K, V>>
        {
            public int Compare(MapItem<K, V> x, MapItem<K, V> y)
            {
                return Comparer<K>.Default.Compare(x.Key, y.Key);
            }
        }

        public MapArrayList()
        {
            // Set in the constructor, so every later search, insert and sort uses key order.
            comparer = new KeyComparer();
        }

        public int BinarySearch(K key)
        {
            // The probe's Value is default(V) and is never compared. A result of 0 or more means
            // an item with an equal key exists.
            return BinarySearch(new MapItem<K, V>(key, default(V)));
        }

        public int BinaryAdd(K key, V value)
        {
            return BinaryAdd(new MapItem<K, V>(key, value));
        }
    }
}
