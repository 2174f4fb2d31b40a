/*
 * Exercises ObjectUtil: cloning, copying between types, converting to maps and JSON, splitting
 * flag enums, reading descriptions, joining, compression and lookup of configured objects by id.
 * Source and Target spell their members with different case. This shows that copying matches names
 * regardless of case and leaves EntityKey alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnovik.EDS.ExcelAddIn.Core.Const;
using Jalnovik.EDS.ExcelAddIn.Core.Criterion;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class ObjectUtilTests
    {
        /// <summary>
        /// The lower-case name and count must still reach Name and Count, so copying matches public
        /// fields as well as properties, whatever their case.
        /// </summary>
        public class Source
        {
            public string name { get; set; }
            public string EntityKey { get; set; }
            public int count;
        }

        [Description("目标")]
        public class Target
        {
            public string Name { get; set; }
            public string EntityKey { get; set; }
            public int Count;
        }

        public enum Color
        {
            [Description("红")]
            Red,
            Blue
        }

        [Fact]
        public void CloneAndCopy()
        {
            var session = new SessionInfo(5) { UserId = "alice" };
            // Clone gives a new instance carrying the same UserId.
            var clone = ObjectUtil.Clone(session);
            Assert.NotSame(session, clone);
            Assert.Equal("alice", clone.UserId);

            var target = ObjectUtil.CloneEntity<Target>(new Source { name = "n", EntityKey = "k", count = 3 });
            Assert.Equal("n", target.Name);
            // EntityKey exists on both types yet stays null, so CloneEntity skips that member. A
            // null source gives null.
            Assert.Null(target.EntityKey);
            Assert.Equal(3, target.Count);
            Assert.Null(ObjectUtil.CloneEntity<Target>(null));

            // The map holds only properties, in declaration order. The Count field is left out.
            var map = ObjectUtil.ConvertEntityToMap(target);
            Assert.Equal(new[] { "Name", "EntityKey" }, map.Keys.ToArray());
            Assert.Equal("n", map["Name"]);
        }

        [Fact]
        public void ConversionsAndDescriptions()
        {
            // XML becomes nested JSON with text values as strings, and text that is not XML comes
            // back unchanged.
            Assert.Equal("{\"a\":{\"b\":\"1\"}}", ObjectUtil.ConvertToJson("<a><b>1</b></a>"));
            Assert.Equal("plain text", ObjectUtil.ConvertToJson("plain text"));

            // Part | Bom splits into Bom then Part, whatever order the OR was written in, and null
            // gives an empty list.
            Assert.Equal(new List<DbDataType> { DbDataType.Bom, DbDataType.Part }, ObjectUtil.GetEnumValueList<DbDataType>(DbDataType.Part | DbDataType.Bom));
            Assert.Empty(ObjectUtil.GetEnumValueList<DbDataType>(null));

            // A member without a Description falls back to its name. With true, the attribute on
            // the object's class is read.
            Assert.Equal("红", ObjectUtil.GetDescription(Color.Red));
            Assert.Equal("Blue", ObjectUtil.GetDescription(Color.Blue));
            Assert.Equal("目标", ObjectUtil.GetDescription(new Target(), true));

            // Merge joins with a comma by default, writing null as empty, so the result is "a,,b".
            Assert.Equal("a,,b", new[] { "a", null, "b" }.Merge());
            Assert.Equal("1|2", new[] { 1, 2 }.Merge("|"));
        }

        [Fact]
        public void CompressRoundTrips()
        {
            // Three hundred bytes of repeated "abc" must compress to fewer bytes and decompress to
            // the same bytes.
            var text = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("abc", 100)));
            var compressed = ObjectUtil.Compress(text);

            Assert.True(compressed.Length < text.Length);
            Assert.Equal(text, ObjectUtil.Decompress(compressed));
        }

        [Fact]
        public void GetObjectByIdReturnsOneInstancePerIdFromTheConfigFile()
        {
            // GetObjectById builds the object named in the config file once and returns the same
            // instance on later calls. An unknown id throws.
            var first = ObjectUtil.GetObjectById("queryCriteria");

            Assert.IsType<QueryCriteria>(first);
            Assert.Same(first, ObjectUtil.GetObjectById("queryCriteria"));
            Assert.ThrowsAny<System.Exception>(() => ObjectUtil.GetObjectById("noSuchObject"));
        }
    }
}
