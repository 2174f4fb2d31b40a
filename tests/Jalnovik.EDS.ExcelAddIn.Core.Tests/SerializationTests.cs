/*
 * Round-trips data through SerializationHelper's JSON, XML, binary and clipboard helpers and the
 * SerializeCustom extension, and tests parameter parsing and XML comparison. Sample combines a
 * string, a date, a byte array and a Point, so one object covers the JSON writer's special cases.
 * Counted records constructor calls, which shows whether deserializing built an object of an
 * unrequested type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class Sample
    {
        public string Name { get; set; }
        public DateTime Date { get; set; }
        public byte[] Data { get; set; }
        public Point Location { get; set; }
    }

    public class Counted
    {
        /// <summary>
        /// Made goes up on every construction, so an unchanged count proves no Counted was built.
        /// </summary>
        public static int Made;

        public Counted()
        {
            Made++;
        }
    }

    public class SerializationTests
    {
        /// <summary>
        /// Shared by the tests. AssertSample checks every member after a round trip.
        /// </summary>
        private static readonly Sample sample = new Sample
        {
            Name = "x", Date = new DateTime(2021, 3, 5), Data = new byte[] { 1, 2 }, Location = new Point(3, 4)
        };

        private static void AssertSample(Sample actual)
        {
            Assert.Equal("x", actual.Name);
            Assert.Equal(new DateTime(2021, 3, 5), actual.Date);
            Assert.Equal(new byte[] { 1, 2 }, actual.Data);
            Assert.Equal(new Point(3, 4), actual.Location);
        }

        [Fact]
        public void SerializeCustomWritesDatesAsTextAndBytesAsBase64()
        {
            // Dates are written as the date alone, dropping the time of day. Byte arrays become an
            // object with a Base64String member, so {1,2} gives "AQI=".
            var json = new JavaScriptSerializer().SerializeCustom(new { D = new DateTime(2021, 3, 5, 14, 30, 0), B = new byte[] { 1, 2 } });

            Assert.Equal("{\"D\":\"2021-03-05\",\"B\":{\"Base64String\":\"AQI=\"}}", json);
        }

        [Fact]
        public void JsonRoundTrips()
        {
            var json = SerializationHelper.SerializeToJson(sample);
            // Point is written as its X and Y. The date round-trips because the sample's date has
            // no time part.
            Assert.Equal("{\"Name\":\"x\",\"Date\":\"2021-03-05\",\"Data\":{\"Base64String\":\"AQI=\"},\"Location\":{\"X\":3,\"Y\":4}}", json);
            AssertSample(SerializationHelper.DeserializeJson<Sample>(json));

            // The byte-buffer variants go through the same JSON via bytes.
            AssertSample(SerializationHelper.DeserializeBufToJsonObj<Sample>(SerializationHelper.SerializeToJsonBuf(sample)));
            // Malformed JSON gives null rather than an exception.
            Assert.Null(SerializationHelper.DeserializeJsonToObj("{not json"));

            // 报文里所要类型以外的类型不会被实例化
            var other = SerializationHelper.SerializeToJsonBuf(new Counted());
            // Made is read after serializing, since that constructor call already raised it. A
            // null result and an unchanged count show that a payload of another type is refused
            // without being built.
            int made = Counted.Made;
            Assert.Null(SerializationHelper.DeserializeBufToJsonObj<Sample>(other));
            Assert.Equal(made, Counted.Made);
        }

        [Fact]
        public void XmlAndBinaryRoundTrip()
        {
            // The XML writes each member as an element named after it, such as <Name>x</Name>.
            var xml = SerializationHelper.XmlSerialize(sample);
            Assert.Contains("<Name>x</Name>", xml);
            AssertSample(SerializationHelper.XmlDeserialize<Sample>(xml));

            var session = new SessionInfo(5) { UserId = "alice" };
            // The binary round trip keeps SessionInfo's ThreadId and UserId.
            var copy = (SessionInfo)SerializationHelper.Deserialize(SerializationHelper.Serialize(session));
            Assert.Equal(5, copy.ThreadId);
            Assert.Equal("alice", copy.UserId);

            // 数据以外的类型(如委托)不被还原
            Func<string, int> parse = int.Parse;
            // The delegate serializes, but reading it back throws SerializationException.
            Assert.Throws<SerializationException>(() => SerializationHelper.Deserialize(SerializationHelper.Serialize(parse)));
        }

        [Fact]
        public void ClipboardGoesToBytesAndBack()
        {
            Clipboard.SetText("copied text");
            var buffer = SerializationHelper.ClipbordToBuffer();
            // Changing the clipboard between the two calls shows that the restored text comes from
            // the buffer.
            Clipboard.SetText("something else");

            SerializationHelper.CopyBufferToClipbord(buffer);

            Assert.Equal("copied text", Clipboard.GetText());
        }

        [Fact]
        public void ParseParaToAndXmlCompare()
        {
            // ParseParaTo splits on ";" and then ":" and trims each part. The second part becomes
            // the key and the first the value, so "a : x" gives x→a. "bad" and "c:d:e" do not
            // split into exactly two parts and are skipped.
            Assert.Equal(new Dictionary<string, string> { { "x", "a" }, { "y", "b" } },
                SerializationHelper.ParseParaTo("a : x; b:y ;bad;c:d:e", ";", ":"));

            // Attribute order does not matter, but attribute values, child count and text do.
            // Input that is not XML compares as false.
            Assert.True(SerializationHelper.XmlCompare("<r a=\"1\" b=\"2\"><c>t</c><c>u</c></r>", "<r b=\"2\" a=\"1\"><c>t</c><c>u</c></r>"));
            Assert.False(SerializationHelper.XmlCompare("<r a=\"1\"><c>t</c></r>", "<r a=\"2\"><c>t</c></r>"));
            Assert.False(SerializationHelper.XmlCompare("<r><c>t</c></r>", "<r><c>t</c><c>t</c></r>"));
            Assert.False(SerializationHelper.XmlCompare("<r/>", "not xml"));
        }
    }
}
