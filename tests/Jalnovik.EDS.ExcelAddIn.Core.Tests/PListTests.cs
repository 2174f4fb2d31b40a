/*
 * PList raises OnInsert and OnDelete once per item, with the index that item has in the list.
 * Range operations do the same.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class PListTests
    {
        [Fact]
        public void InsertAndDeleteEventsCarryTheIndexes()
        {
            var list = new PList<int>();
            var events = new List<string>();
            list.OnInsert += (s, e) => events.Add("+" + e.Item + "@" + e.Index);
            list.OnDelete += (s, e) => events.Add("-" + e.Item + "@" + e.Index);

            // Trace: the adds give [1,2], and Insert(0,3) gives [3,1,2]. AddRange then reports 4@3
            // and 5@4, and InsertRange(1,6) gives [3,6,1,2,4,5].
            list.Add(1);
            list.Add(2);
            list.Insert(0, 3);
            list.AddRange(new[] { 4, 5 });
            list.InsertRange(1, new[] { 6 });
            // Remove(2) deletes index 3, and Remove(9) finds nothing and raises no event.
            // RemoveAt(0) leaves [6,1,4,5]. RemoveRange(1,2) then reports 1@1 and 4@1, leaving
            // [6,5].
            list.Remove(2);
            list.Remove(9);
            list.RemoveAt(0);
            list.RemoveRange(1, 2);

            Assert.Equal(new[] { "+1@0", "+2@1", "+3@0", "+4@3", "+5@4", "+6@1", "-2@3", "-3@0", "-1@1", "-4@1" }, events);
            Assert.Equal(new[] { 6, 5 }, list);
        }

        public class Row
        {
            public string Name { get; set; }
        }

        [Fact]
        public void RangeEventsCarryTheStoredItems()
        {
            var list = new PList<Row>();
            var events = new List<string>();
            // The handler checks that the event item is the instance stored at that index. Select
            // makes new Row objects on every enumeration, so a range method that enumerated twice
            // would report copies.
            list.OnInsert += (s, e) => events.Add(e.Item.Name + "@" + e.Index + (ReferenceEquals(list[e.Index], e.Item) ? "" : " (copy)"));

            list.AddRange(new[] { "E", "F" }.Select(n => new Row { Name = n }));
            list.InsertRange(1, new[] { "G" }.Select(n => new Row { Name = n }));

            Assert.Equal(new[] { "E@0", "F@1", "G@1" }, events);
        }
    }
}
