/*
 * Tests the helper collections and the exception-chain search. It covers sorted insertion and
 * lookup in MapArrayList, the insert and remove events of ArrayList, duplicate removal, and
 * finding an exception of a given type among inner exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HelperLibrary;
using Xunit;

namespace HelperLibrary.Tests
{
    public class HelperLibraryTests
    {
        [Fact]
        public void MapArrayList_BinaryAddKeepsKeyOrderAndBinarySearchFindsKeys()
        {
            var map = new MapArrayList<string, int>();
            foreach (var key in new[] { "m", "c", "x", "a", "p" })
                map.BinaryAdd(key, key[0]);
            Assert.Equal(new[] { "a", "c", "m", "p", "x" }, map.Select(i => i.Key));
            // BinaryAdd returns the index it inserted at: "d" falls between "c" at 1 and "m", so
            // it gets 2, shifting "m" to 3.
            Assert.Equal(2, map.BinaryAdd(new MapItem<string, int>("d", 4)));

            Assert.Equal(3, map.BinarySearch("m"));
            Assert.Equal('m', map[map.BinarySearch("m")].Value);
            // A missing key gives the complement of its insertion point. The empty string sorts
            // first (~0), "z" comes after all six keys (~6), and "n" falls between "m" at 3 and
            // "p" at 4 (~4).
            Assert.Equal(~0, map.BinarySearch(string.Empty));
            Assert.Equal(~6, map.BinarySearch("z"));
            Assert.Equal(~4, map.BinarySearch("n"));
        }

        [Fact]
        public void ArrayList_RaisesInsertedAndRemovedWithIndexAndItem()
        {
            var list = new ArrayList<int>();
            var log = new List<string>();
            list.ItemInserted += e => log.Add($"+{e.Index}:{e.Item}");
            list.ItemRemoved += e => log.Add($"-{e.Index}:{e.Item}");

            list.Add(5);
            list.BinaryAdd(3);
            list.Insert(2, 9);
            list.Remove(5);
            list.RemoveAt(0);
            list.Add(7);
            list.Clear();

            // Trace: [5], then [3,5], then [3,5,9]; 5 is removed at 1 and 3 at 0; 7 is added at 1,
            // giving [9,7]. Clear then reports removals from the last index down.
            Assert.Equal(new[] { "+0:5", "+0:3", "+2:9", "-1:5", "-0:3", "+1:7", "-1:7", "-0:9" }, log);
            Assert.Empty(list);
        }

        [Fact]
        public void ArrayList_RemoveDuplicateLeavesOneOfEachInOrder()
        {
            var list = new ArrayList<int>(new[] { 4, 1, 4, 2, 1, 4 });
            // Sorting first puts equal values side by side: 1,1,2,4,4,4 becomes 1,2,4.
            list.Sort();
            list.RemoveDuplicate();
            Assert.Equal(new[] { 1, 2, 4 }, list.ToArray());
        }

        [Fact]
        public void GetFirstOccurenceOfException_WalksInnerExceptions()
        {
            var io = new IOException("disk");
            var ex = new PException("top", new InvalidOperationException("mid", new ArgumentException("arg", io)));

            Assert.Same(io, PException.GetFirstOccurenceOfException<IOException>(ex));
            // The search follows the InnerException chain and returns the first exception of the
            // asked type, or null when none is found.
            Assert.Same(ex.InnerException, PException.GetFirstOccurenceOfException<InvalidOperationException>(ex));
            Assert.Null(PException.GetFirstOccurenceOfException<TimeoutException>(ex));
        }
    }
}
