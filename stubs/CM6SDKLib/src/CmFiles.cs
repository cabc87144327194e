// Stands in for the file coclasses of the version 6 type library (CM6SDKLib): signed result
// (.sor), report definition (.rdf), program (.pgm), query (.qrf) files, audit trails and object
// histories, read from this stand-in's own XML store:
//   .sor  <SorFile><Data>xml or text</Data> ...</SorFile>
//   .rdf  <RdfFile Created Updated><Definition><RDF>..</RDF></Definition>
//           <PrinterLayoutF1Image>xml</PrinterLayoutF1Image><ReportViewF1Image>xml</ReportViewF1Image></RdfFile>
//   .pgm  <PgmFile><Line>text</Line> ... <ThirdPartyData Id>base64</ThirdPartyData> ...
//           <X2Tandem HardwarePasses Passes IsolationWidth CollisionEnergy CollisionGas/></PgmFile>
//   .qrf  <Query Folder="folder below the data source to search, empty for all">
//           <Condition Field="Name|Type|Status|Program|Method|Ident|user-defined column name" Value/> ...</Query>
//   audit <Audit><Message Time Offset Level Category Device Dimension Property Source RetTime Text
//           Type Value PropertyType Overlapped GradientDuration GradientStart GradientEnd/> ...
//           <Fractions Mode="time|peak"><Tube .../> ... <Channel Name Delay><Tube Position FractionID
//           Start End Volume MaxVolume/> ...</Channel></Fractions></Audit>
//   history <History><Entry Operation Operator Time Version Object Comment DetailLink>
//           <Detail RowId ColumnId OldValue NewValue Comment/></Entry></History> inside an object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CM6SDKLib
{
    public class CmSorFile
    {
        private readonly List<XElement> m_Data;

        internal CmSorFile(XElement root)
        {
            m_Data = root == null ? new List<XElement>() : root.Elements("Data").ToList();
        }

        /// <summary>The data block at the index: its XML when it holds an element, else its text.</summary>
        public string Data(int index)
        {
            var data = m_Data[index];
            var element = data.Elements().FirstOrDefault();
            return element != null ? element.ToString(SaveOptions.DisableFormatting) : data.Value;
        }
    }

    /// <summary>A report definition: its definition and the sheet images of its printer layout and report view (XML).</summary>
    public class CmRdfFile
    {
        private readonly XElement m_Root;

        internal CmRdfFile(XElement root)
        {
            m_Root = root ?? new XElement("RdfFile");
        }

        public string Definition
        {
            get { return Inner("Definition"); }
        }

        public string PrinterLayoutF1Image
        {
            get { return Inner("PrinterLayoutF1Image"); }
        }

        public string ReportViewF1Image
        {
            get { return Inner("ReportViewF1Image"); }
        }

        public DateTime CreationDate
        {
            get { return CmStore.Date(m_Root, "Created"); }
        }

        public DateTime UpdateDate
        {
            get { return CmStore.Date(m_Root, "Updated"); }
        }

        private string Inner(string name)
        {
            var element = m_Root.Element(name);
            if (element == null)
            {
                return string.Empty;
            }
            return string.Concat(element.Nodes().Select(n => n.ToString(SaveOptions.DisableFormatting)));
        }
    }

    public class CmPgmFile
    {
        private readonly XElement m_Root;
        private readonly List<XElement> m_ThirdPartyData;

        internal CmPgmFile(XElement root)
        {
            m_Root = root ?? new XElement("PgmFile");
            m_ThirdPartyData = m_Root.Elements("ThirdPartyData").ToList();
        }

        public IEnumerable PgmLines
        {
            get { return m_Root.Elements("Line").Select(l => l.Value).ToArray(); }
        }

        public int Get3rdPartyDataCount()
        {
            return m_ThirdPartyData.Count;
        }

        public string Get3rdPartyDataId(int index)
        {
            return CmStore.Attr(m_ThirdPartyData[index], "Id");
        }

        public byte[] Get3rdPartyData(int index)
        {
            return Convert.FromBase64String(m_ThirdPartyData[index].Value.Trim());
        }

        /// <summary>The tandem mass spectrometer block; the arguments keep their values when the program has none.</summary>
        public void GetX2TandemData(ref int hardwarePasses, ref int passes, ref double isolationWidth, ref double collisionEnergy, ref string collisionGas)
        {
            var tandem = m_Root.Element("X2Tandem");
            if (tandem == null)
            {
                return;
            }
            hardwarePasses = CmStore.Int(tandem, "HardwarePasses", hardwarePasses);
            passes = CmStore.Int(tandem, "Passes", passes);
            isolationWidth = CmStore.Double(tandem, "IsolationWidth", isolationWidth);
            collisionEnergy = CmStore.Double(tandem, "CollisionEnergy", collisionEnergy);
            collisionGas = CmStore.Attr(tandem, "CollisionGas", collisionGas);
        }
    }

    public class CmAuditTrail
    {
        private readonly XElement m_Root;
        private readonly List<XElement> m_Messages;

        internal CmAuditTrail(XElement root)
        {
            m_Root = root ?? new XElement("Audit");
            m_Messages = m_Root.Elements("Message").ToList();
        }

        public int NumberOfMessages
        {
            get { return m_Messages.Count; }
        }

        /// <summary>
        /// The messages from the index on, each as: time (OLE date), offset (s), level, category,
        /// device, dimension, gradient flag and its duration, start and end, overlapped flag,
        /// property, source, retention time flag and time, text, type, value, property type.
        /// </summary>
        public byte[] GetMessagesInBinaryFormat(int start, int count)
        {
            var writer = new CmBinaryWriter();
            foreach (var m in m_Messages.Skip(start).Take(count))
            {
                writer.Double(CmStore.Date(m, "Time").ToOADate())
                      .Int(CmStore.Int(m, "Offset"))
                      .Int((int)CmStore.Enum(m, "Level", CmAuditLevel.CM_AD_LEVEL_INFORMATION))
                      .Int((int)CmStore.Enum(m, "Category", CmAuditMessageCm7Category.Other))
                      .String(CmStore.Attr(m, "Device"))
                      .String(CmStore.Attr(m, "Dimension"));
                if (m.Attribute("GradientDuration") != null)
                {
                    writer.Byte(1).Double(CmStore.Double(m, "GradientDuration")).Double(CmStore.Double(m, "GradientStart")).Double(CmStore.Double(m, "GradientEnd"));
                }
                else
                {
                    writer.Byte(0);
                }
                writer.Int(CmStore.Int(m, "Overlapped"))
                      .String(CmStore.Attr(m, "Property"))
                      .String(CmStore.Attr(m, "Source"));
                if (m.Attribute("RetTime") != null)
                {
                    writer.Byte(1).Double(CmStore.Double(m, "RetTime"));
                }
                else
                {
                    writer.Byte(0);
                }
                writer.String(CmStore.Attr(m, "Text"))
                      .Int((int)CmStore.Enum(m, "Type", CmAuditMessageType.CM_AD_NONE))
                      .String(CmStore.Attr(m, "Value"))
                      .Int(CmStore.Int(m, "PropertyType"));
            }
            return writer.ToArray();
        }

        public CmFractionCollectionList FractionCollectionList
        {
            get { return new CmFractionCollectionList(m_Root.Element("Fractions")); }
        }
    }

    public class CmFractionCollectionList
    {
        private readonly XElement m_Element;

        internal CmFractionCollectionList(XElement element)
        {
            m_Element = element ?? new XElement("Fractions");
        }

        public int IsTimeCollectionMode
        {
            get { return CmStore.Attr(m_Element, "Mode") == "time" ? 1 : 0; }
        }

        public int IsPeakCollectionMode
        {
            get { return CmStore.Attr(m_Element, "Mode") == "peak" ? 1 : 0; }
        }

        /// <summary>All tubes, those collected by time and those of every detection channel.</summary>
        public CmTubeInfoCollection TubeInfos
        {
            get { return new CmTubeInfoCollection(m_Element.Descendants("Tube")); }
        }

        public CmDetectionChannelCollection DetectionChannels
        {
            get { return new CmDetectionChannelCollection(m_Element.Elements("Channel")); }
        }

        public CmTubeInfoCollection TubeInfosForChannel(string channelName)
        {
            var channel = m_Element.Elements("Channel").FirstOrDefault(c => CmStore.Attr(c, "Name") == channelName);
            return new CmTubeInfoCollection(channel == null ? Enumerable.Empty<XElement>() : channel.Elements("Tube"));
        }
    }

    public class CmTubeInfoCollection
    {
        private readonly List<XElement> m_Tubes;

        internal CmTubeInfoCollection(IEnumerable<XElement> tubes)
        {
            m_Tubes = tubes.ToList();
        }

        public int Count
        {
            get { return m_Tubes.Count; }
        }

        public CmTubeInfo this[int index]
        {
            get { return new CmTubeInfo(m_Tubes[index]); }
        }
    }

    public class CmTubeInfo
    {
        private readonly XElement m_Element;

        internal CmTubeInfo(XElement element)
        {
            m_Element = element;
        }

        public string TubePosition { get { return CmStore.Attr(m_Element, "Position"); } }
        /// <summary>int.MinValue when the tube belongs to no fraction.</summary>
        public int FractionID { get { return CmStore.Int(m_Element, "FractionID", int.MinValue); } }
        public double TubeStartTime { get { return CmStore.Double(m_Element, "Start"); } }
        public double TubeEndTime { get { return CmStore.Double(m_Element, "End"); } }
        public double TubeCollectedVolume { get { return CmStore.Double(m_Element, "Volume"); } }
        /// <summary>double.MaxValue when no maximum is known.</summary>
        public double TubeMaximumVolume { get { return CmStore.Double(m_Element, "MaxVolume", double.MaxValue); } }
    }

    public class CmDetectionChannelCollection
    {
        private readonly List<XElement> m_Channels;

        internal CmDetectionChannelCollection(IEnumerable<XElement> channels)
        {
            m_Channels = channels.ToList();
        }

        public int Count
        {
            get { return m_Channels.Count; }
        }

        public CmDetectionChannel this[int index]
        {
            get { return new CmDetectionChannel(m_Channels[index]); }
        }
    }

    public class CmDetectionChannel
    {
        private readonly XElement m_Element;

        internal CmDetectionChannel(XElement element)
        {
            m_Element = element;
        }

        public string ChannelName { get { return CmStore.Attr(m_Element, "Name"); } }
        public double DelayTime { get { return CmStore.Double(m_Element, "Delay"); } }
    }

    public interface ICmHistoryEntry
    {
        string Comment { get; }
        string Operation { get; }
        string Operator { get; }
        double Time { get; }
        int Version { get; }
        string Object { get; }
        string DetailLink { get; }
        IEnumerable Details { get; }
    }

    public class CmHistoryEntry : ICmHistoryEntry
    {
        private readonly XElement m_Element;

        internal CmHistoryEntry(XElement element)
        {
            m_Element = element;
        }

        public string Comment { get { return CmStore.Attr(m_Element, "Comment"); } }
        public string Operation { get { return CmStore.Attr(m_Element, "Operation"); } }
        public string Operator { get { return CmStore.Attr(m_Element, "Operator"); } }
        /// <summary>OLE Automation date.</summary>
        public double Time { get { return CmStore.Date(m_Element, "Time").ToOADate(); } }
        public int Version { get { return CmStore.Int(m_Element, "Version"); } }
        public string Object { get { return CmStore.Attr(m_Element, "Object"); } }
        public string DetailLink { get { return CmStore.Attr(m_Element, "DetailLink"); } }

        public IEnumerable Details
        {
            get { return m_Element.Elements("Detail").Select(d => new CmHistoryDetail(d)).ToList(); }
        }
    }

    public class CmHistoryDetail
    {
        private readonly XElement m_Element;

        internal CmHistoryDetail(XElement element)
        {
            m_Element = element;
        }

        public string RowId { get { return CmStore.Attr(m_Element, "RowId"); } }
        public string ColumnId { get { return CmStore.Attr(m_Element, "ColumnId"); } }
        public string OldValue { get { return CmStore.Attr(m_Element, "OldValue"); } }
        public string NewValue { get { return CmStore.Attr(m_Element, "NewValue"); } }
        public string Comment { get { return CmStore.Attr(m_Element, "Comment"); } }
    }

    public interface ICmQueryFile
    {
        void Execute();
        IEnumerable HitCollection();
    }

    /// <summary>A query over the samples of the data source's sequences; Execute collects the samples meeting every condition.</summary>
    public class CmQueryFile : ICmQueryFile
    {
        private readonly CmObjLocation m_Location;
        private readonly XElement m_Query;
        private List<ICmSample> m_Hits = new List<ICmSample>();

        internal CmQueryFile(CmObjLocation location, XElement query)
        {
            m_Location = location;
            m_Query = query ?? new XElement("Query");
        }

        public void Execute()
        {
            var hits = new List<ICmSample>();
            var start = CmObjLocation.Of(CmDirType.cmDirType_DIR, m_Location.DataSourceName,
                CmStore.Attr(m_Query, "Folder").Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries));
            if (start.Segments.Count == 0)
            {
                start = CmObjLocation.Of(CmDirType.cmDirType_DSN, m_Location.DataSourceName, new string[0]);
            }
            Search(start, hits);
            m_Hits = hits;
        }

        private void Search(CmObjLocation folder, List<ICmSample> hits)
        {
            foreach (var child in folder.Resolve().Children(folder))
            {
                if (child.Type == CmDirType.cmDirType_DIR)
                {
                    Search(child, hits);
                }
                else if (child.Type == CmDirType.cmDirType_SEQ)
                {
                    var sequence = child.Sequence();
                    for (int i = 0; i < sequence.NSamples; i++)
                    {
                        var sample = sequence.GetSample(i);
                        if (m_Query.Elements("Condition").All(c => Matches(sample, c)))
                        {
                            hits.Add(sample);
                        }
                    }
                }
            }
        }

        private static bool Matches(CmSample sample, XElement condition)
        {
            var field = CmStore.Attr(condition, "Field");
            var expected = CmStore.Attr(condition, "Value");
            string actual;
            switch (field)
            {
                case "Name": actual = sample.Name; break;
                case "Type": actual = sample.Type.ToString(); break;
                case "Status": actual = sample.Status.ToString(); break;
                case "Program": actual = sample.Program; break;
                case "Method": actual = sample.Method; break;
                case "Ident": actual = sample.Ident; break;
                default:
                    var value = sample.get_UserDefColValue(field);
                    actual = value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
            }
            return string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase);
        }

        public IEnumerable HitCollection()
        {
            return m_Hits;
        }
    }
}
