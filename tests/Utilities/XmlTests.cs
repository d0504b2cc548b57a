/*
 * Tests for the XML object utilities. XmlFile dumps objects and values under slash-separated paths
 * and fills them back after a save and reload. Each sample value must round-trip through the
 * default writer and reader with its exact type, and hand-written text must parse. Missing paths
 * and types with no reader throw XmlReadException. The two FillObject flags change which elements
 * are applied and whether an unreadable one throws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using TalteLin.Utilities.Xml;
using Xunit;

namespace TalteLin.Tests.Utilities
{
    public class XmlTests
    {
        /// <summary>
        /// The combined value Bold | Under checks an enum value that is no single named member.
        /// </summary>
        [Flags]
        public enum Style { None = 0, Bold = 1, Italic = 2, Under = 4 }

        /// <summary>
        /// Mixes a readonly field, fields with defaults, auto properties and a get-only computed
        /// property. The fill test expects the readonly Count to be restored.
        /// </summary>
        public class Sample
        {
            public readonly int Count;
            public string Name = "none";
            public Color Tint = Color.Black;
            public Sample() { }
            public Sample(int count) { Count = count; }
            public Size Area { get; set; }
            public string Note { get; set; }
            public int Twice { get { return Count * 2; } }
        }

        /// <summary>
        /// Passing the struct as object boxes it, so the test reads the filled data from the
        /// returned value, not from the argument.
        /// </summary>
        public struct Spot
        {
            public readonly PointF At;
            public string Label;
            public Spot(PointF at, string label) { At = at; Label = label; }
        }

        /// <summary>
        /// FillObject target: Kept has no element and must keep 5, Opaque is typed object, and
        /// writes to the write-only SetOnly land in Hidden.
        /// </summary>
        public class Holder
        {
            public int Kept = 5;
            public int Read;
            public object Opaque;
            public int Hidden;
            public int SetOnly { set { Hidden = value; } }
        }

        [Fact]
        public void XmlFileDumpsAndFillsBackObjectAndStruct()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                XmlFile file = new XmlFile(path);
                Sample s = new Sample(7);
                // Quotes in the name and a non-opaque alpha in the colour check that escaping and
                // all four ARGB channels survive the file.
                s.Name = "x \"y\"";
                s.Tint = Color.FromArgb(10, 20, 30, 40);
                s.Area = new Size(3, 4);
                file.DumpObject("Data/Sample", s, false);
                file.DumpObject("Data/Spot", new Spot(new PointF(1.5f, 2), "s"), false);
                file.WriteObject("Data/Level", 3);
                file.Save();

                XmlFile back = new XmlFile(path);
                Sample r = (Sample)back.FillObject("Data/Sample", new Sample(), true, true);
                Assert.Equal(7, r.Count);
                Assert.Equal("x \"y\"", r.Name);
                Assert.Equal(s.Tint.ToArgb(), r.Tint.ToArgb());
                Assert.Equal(new Size(3, 4), r.Area);
                // Note was never set, and its null value is expected back as an empty string.
                Assert.Equal("", r.Note);
                Spot p = (Spot)back.FillObject("Data/Spot", new Spot(), true, true);
                Assert.Equal(new PointF(1.5f, 2), p.At);
                Assert.Equal("s", p.Label);
                Assert.Equal(3, back.ReadInt("Data/Level"));
                // ReadObjects given one type is expected to return an array holding just that
                // value.
                Assert.Equal(new object[] { 3 }, back.ReadObjects("Data/Level", typeof(int)));
            }
            finally
            {
                File.Delete(path);
            }
        }

        public static IEnumerable<object[]> Values()
        {
            // Quote, backslash and control characters that must come back exactly after escaping.
            yield return new object[] { "q\"b\\a\a\b\f\n\r\t\v" };
            yield return new object[] { "Tom & Jerry <3" };
            yield return new object[] { -42 };
            yield return new object[] { Color.Red };
            yield return new object[] { Color.FromArgb(200, 1, 2, 3) };
            yield return new object[] { new Point(-1, 2) };
            yield return new object[] { new PointF(0.5f, 3) };
            yield return new object[] { new Size(4, 5) };
            yield return new object[] { new SizeF(6.5f, 7) };
            yield return new object[] { DayOfWeek.Friday };
            yield return new object[] { Style.Bold | Style.Under };
            // A rectangular and a jagged array, including an empty inner array, check that shape
            // is kept as well as contents.
            yield return new object[] { new int[,] { { 1, 2, 3 }, { 4, 5, 6 } } };
            yield return new object[] { new string[][] { new string[] { "a" }, new string[0], new string[] { "b", "c" } } };
        }

        [Theory]
        [MemberData(nameof(Values))]
        public void DefaultReadersReadWhatDefaultWritersWrite(object value)
        {
            XmlDocument doc = new XmlDocument();
            XmlDataWriter.DefaultXmlWriter.WriteObject(doc, "Root/V", value);
            object back = XmlDataReader.DefaultXmlReader.ReadObject(doc, "Root/V", value.GetType());
            // The type check catches, for example, the enum coming back as its underlying number.
            Assert.Equal(value.GetType(), back.GetType());
            Assert.Equal(value, back);
        }

        [Theory]
        [InlineData("<V>plain words</V>", typeof(string), "plain words")]
        [InlineData("<V/>", typeof(string), "")]
        [InlineData("<V> TRUE </V>", typeof(bool), true)]
        public void DefaultReadersAcceptHandWrittenText(string xml, Type type, object expected)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Here the element itself is passed instead of a document and path. Spaces and
            // capitals around TRUE are accepted, and an empty element reads as "".
            Assert.Equal(expected, XmlDataReader.DefaultXmlReader.ReadObject(doc.DocumentElement, type));
        }

        [Fact]
        public void MissingPathOrReaderThrowsXmlReadException()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<R><X>1</X></R>");
            XmlDataReader r = XmlDataReader.DefaultXmlReader;
            // A missing path and a type with no reader both raise XmlReadException, and HasType
            // confirms Holder has no reader.
            Assert.Throws<XmlReadException>(() => r.ReadObject(doc, "R/Y", typeof(int)));
            Assert.Throws<XmlReadException>(() => r.ReadObject(doc, "R/X", typeof(Holder)));
            Assert.False(r.HasType(typeof(Holder)));
        }

        [Fact]
        public void FillObjectKeepsMissingAndIsStrictOnlyForUnreadableElements()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<H><Read>2</Read><SetOnly>9</SetOnly><Opaque>x</Opaque></H>");
            XmlNode n = doc.DocumentElement;
            // With both flags false, readable elements are applied, SetOnly included, and the
            // unreadable Opaque is skipped without error.
            Holder h = (Holder)XmlDataReader.FillObject(n, new Holder(), false, false, XmlDataReader.DefaultXmlReader);
            Assert.Equal(5, h.Kept);
            Assert.Equal(2, h.Read);
            Assert.Equal(9, h.Hidden);
            // With the first flag true, the write-only SetOnly is not filled, so Hidden stays 0.
            h = (Holder)XmlDataReader.FillObject(n, new Holder(), true, false, XmlDataReader.DefaultXmlReader);
            Assert.Equal(0, h.Hidden);
            // With both flags true, Opaque throws. Once it is removed, the same call succeeds.
            Assert.Throws<XmlReadException>(() => XmlDataReader.FillObject(n, new Holder(), true, true, XmlDataReader.DefaultXmlReader));
            n.RemoveChild(n.SelectSingleNode("Opaque"));
            h = (Holder)XmlDataReader.FillObject(n, new Holder(), true, true, XmlDataReader.DefaultXmlReader);
            Assert.Equal(2, h.Read);
        }

        [Fact]
        public void WritingAnXmlNodeKeepsItInTheDocument()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Root><Holder/></Root>");
            // WriteXmlNode puts Item under Holder, and writing another element to the same path
            // adds Other beside it, as both are found afterwards.
            XmlDataWriter.WriteXmlNode(XmlDataWriter.DefaultXmlWriter, doc.SelectSingleNode("Root/Holder"), doc.CreateElement("Item"));
            XmlDataWriter.DefaultXmlWriter.WriteObject(doc, "Root/Holder", doc.CreateElement("Other"));
            XmlNode back = (XmlNode)XmlDataReader.DefaultXmlReader.ReadObject(doc, "Root/Holder", typeof(XmlNode));
            Assert.NotNull(back.SelectSingleNode("Item"));
            Assert.NotNull(back.SelectSingleNode("Other"));
        }
    }
}
