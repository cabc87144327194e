/*
 * Tests the contract-based XML serializer. Sample declares its members by attribute: enum and
 * TimeSpan adapters, an interface-typed list read back as the concrete types that GetKnownTypes
 * supplies, a member left out under a condition, and extension data for unknown elements. Write
 * serializes an object under the name Sample, optionally defining a condition, and returns a fresh
 * XmlDocument so tests can edit the XML before reading it. The tests cover round trips, compressed
 * data, conditions, keeping unknown enum names and elements, required values, rejection of damaged
 * data, and the XmlSerializer adapter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Xunit;

namespace Mivotor.Common.Serialization.Tests
{
    public class SerializationTests
    {
        public enum Shape { Round, Square }

        public interface IPart { string Label { get; } }

        [CmDataContract(ContractName = "Part")]
        public class Part : IPart
        {
            /// <summary>
            /// The private field is serialized and marked required, so reading a Part whose Label
            /// element is gone throws.
            /// </summary>
            [CmDataMember(MemberName = "Label", IsRequired = true)]
            private string m_Label;

            public Part() { }
            public Part(string label) { m_Label = label; }
            public string Label { get { return m_Label; } }
        }

        /// <summary>
        /// KnownTypes names the static method that supplies concrete types for interface-typed
        /// members; here it lists Part for the Parts items.
        /// </summary>
        [CmDataContract(KnownTypes = "GetKnownTypes")]
        public class Sample : ICmExtensibleDataObject
        {
            [CmDataMember(MemberName = "Name")]
            public string Name { get; set; }

            [CmDataMember]
            public int Count;

            [CmDataMember(MemberName = "Shape")]
            public EnumSerializationAdapter<Shape> Shape = new EnumSerializationAdapter<Shape>();

            [CmDataMember(MemberName = "Wait")]
            public TimeSpanSerializationAdapter Wait = new TimeSpanSerializationAdapter();

            /// <summary>
            /// SerializationType gives the concrete list type to build when reading, since the
            /// property is declared as an interface.
            /// </summary>
            [CmDataMember(MemberName = "Parts", SerializationType = typeof(List<IPart>))]
            public IList<IPart> Parts { get; set; }

            /// <summary>
            /// This member is skipped whenever the writer has SerializeForDatabase defined.
            /// </summary>
            [CmDataMember(MemberName = "Secret", Condition = "!SerializeForDatabase")]
            public string Secret;

            /// <summary>
            /// Holds elements the contract does not know, so writing the object again puts them
            /// back.
            /// </summary>
            public CmExtensionDataObject ExtensionData { get; set; }

            private static IEnumerable<Type> GetKnownTypes() { return new[] { typeof(Part) }; }
        }

        private static Sample NewSample()
        {
            var sample = new Sample { Name = "Run 7", Count = 3, Parts = new List<IPart> { new Part("a"), new Part("b") }, Secret = "s" };
            sample.Shape.Value = Shape.Square;
            sample.Wait.TimeSpan = TimeSpan.FromMinutes(90);
            return sample;
        }

        private static XmlDocument Write(object value, string condition = null)
        {
            var writer = new CmDataWriter();
            // The condition is defined under its own name, which is the name Secret's condition
            // checks.
            if (condition != null)
                writer.Conditions.AddDefine(condition, condition);
            writer.Target.WriteObject("Sample", value);
            var document = new XmlDocument();
            // The writer's XML is reloaded into a new document, giving each test an editable copy.
            document.LoadXml(writer.XmlDocument.OuterXml);
            return document;
        }

        [Fact]
        public void ContractRoundTripsThroughWriterAndReader()
        {
            // Sample is passed as a known type so the reader can create it; the Parts items come
            // back as Part instances.
            var read = new CmDataReader(Write(NewSample()), new[] { typeof(Sample) }).Source.ReadKnownObject<Sample>("Sample");

            Assert.Equal("Run 7", read.Name);
            Assert.Equal(3, read.Count);
            Assert.Equal(Shape.Square, read.Shape.Value);
            Assert.Equal(TimeSpan.FromMinutes(90), read.Wait.TimeSpan);
            Assert.Equal(new[] { "a", "b" }, new[] { read.Parts[0].Label, read.Parts[1].Label });
            Assert.IsType<Part>(read.Parts[0]);
            Assert.Equal("s", read.Secret);
        }

        [Fact]
        public void CompressedDataRoundTrips()
        {
            var data = CmDataWriter.SerializeObjectToCompressedData(NewSample());

            Assert.Equal("Run 7", CmDataReader.DeserializeObjectFromCompressedData<Sample>(data).Name);
        }

        [Fact]
        public void ConditionLeavesOutMemberAndUnknownMembersSurviveRewrite()
        {
            var document = Write(NewSample(), "SerializeForDatabase");
            // With the condition defined, Secret is not written at all.
            Assert.Null(document.SelectSingleNode("//Secret"));

            // An element the contract does not know is added under Sample; reading keeps it in
            // ExtensionData, and writing the read object again puts it back.
            document.DocumentElement.FirstChild.AppendChild(document.CreateElement("FromNewerVersion")).InnerText = "x";
            var read = new CmDataReader(document, new[] { typeof(Sample) }).Source.ReadKnownObject<Sample>("Sample");

            Assert.Equal("x", Write(read).SelectSingleNode("/CmData/Sample/FromNewerVersion").InnerText);
        }

        [Fact]
        public void UnknownEnumNameIsKeptAndWrittenBack()
        {
            var document = Write(new EnumSerializationAdapter<Shape>(Shape.Round));
            // Triangle is not a Shape member: reading leaves Value as Round, keeps the name in
            // NameOfUnknownValue, and writes that name back instead of Round.
            document.SelectSingleNode("//Value").InnerText = "Triangle";

            var read = new CmDataReader(document).Source.ReadKnownObject<EnumSerializationAdapter<Shape>>("Sample");

            Assert.Equal(Shape.Round, read.Value);
            Assert.Equal("Triangle", read.NameOfUnknownValue);
            Assert.Equal("Triangle", Write(read).SelectSingleNode("//Value").InnerText);
        }

        [Fact]
        public void MissingValuesFailOnlyWhenRequired()
        {
            var source = new CmDataReader(Write(NewSample())).Source.GetSubSource("Sample");

            // With required set, ReadKnownObject throws on an absent element. ReadString with
            // required false returns false and leaves the ref value as "kept", and GetSubSource
            // with false returns null.
            Assert.Throws<CmSerializationException>(() => source.ReadKnownObject<string>("Missing", true));
            string kept = "kept";
            Assert.False(source.ReadString("Missing", ref kept, false));
            Assert.Equal("kept", kept);
            Assert.Null(source.GetSubSource("Missing", false));
        }

        [Fact]
        public void BadStoredDataIsRejected()
        {
            // Three kinds of damaged data must each throw CmSerializationException: a type
            // attribute naming no known type, a Part element emptied of its required Label, and a
            // Count value that is not an integer.
            var document = Write(NewSample());
            var parts = document.SelectSingleNode("//Parts");
            ((XmlElement)parts.FirstChild).SetAttribute("type", "NoSuchType");
            Assert.Throws<CmSerializationException>(() => new CmDataReader(document, new[] { typeof(Sample) }).Source.ReadKnownObject<Sample>("Sample"));

            document = Write(new Part("a"));
            document.SelectSingleNode("//Label").ParentNode.RemoveAll();
            Assert.Throws<CmSerializationException>(() => new CmDataReader(document).Source.ReadKnownObject<Part>("Sample"));

            document = Write(NewSample());
            document.SelectSingleNode("//Count").InnerText = "three";
            Assert.Throws<CmSerializationException>(() => new CmDataReader(document).Source.ReadKnownObject<Sample>("Sample"));
        }

        [Fact]
        public void XmlSerializationAdapterCarriesContractThroughXmlSerializer()
        {
            // The adapter lets XmlSerializer carry a contract type, including its interface-typed
            // list, through a standard serialize and deserialize pass.
            var serializer = new XmlSerializer(typeof(XmlSerializationAdapter<Sample>));
            var text = new StringWriter();
            serializer.Serialize(text, new XmlSerializationAdapter<Sample>(NewSample()));

            var read = (XmlSerializationAdapter<Sample>)serializer.Deserialize(new StringReader(text.ToString()));

            Assert.Equal("Run 7", read.DataObject.Name);
            Assert.Equal("b", read.DataObject.Parts[1].Label);
        }
    }
}
