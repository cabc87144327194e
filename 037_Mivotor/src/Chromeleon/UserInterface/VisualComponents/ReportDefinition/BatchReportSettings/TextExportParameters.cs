/*
 * Defines the two text exports of a batch report: sheet results, one file a sheet, and raw signal
 * data, one file an injection and channel, optionally limited to a fixed channel list. Each
 * constructor sets its default file name formula and then clears IsModified, so a new object
 * counts as unmodified. The result export clones by writing itself to an XML document and reading
 * that back into a new instance. The raw data export clones and copies through Update, and also
 * reads a legacy single-channel attribute and writes its own two settings to formatted output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>The export of the sheets' results as text files (one a sheet).</summary>
    [CmDataContract]
    internal class TextResultExportParameters : ResultExportParameters
    {
        public TextResultExportParameters(IExportSettings exportSettings)
            : base(exportSettings)
        {
            // The base setter marks the object modified, so the flag is cleared on the next line
            // to keep the default from counting as a user change.
            FileNameFormula = "{seq.name\\injection.name}";
            IsModified = false;
        }

        public override string FileExtension
        {
            get { return "txt"; }
        }

        public override object Clone()
        {
            // The writer and the reader get the same CloneCondition define, so both apply the same
            // conditions; the reader is given ResultExportParameters as a known type and fills a
            // fresh instance with the same export settings.
            var writer = new CmDataWriter();
            writer.Conditions.AddDefine("CloneCondition", "CloneCondition");
            writer.Target.WriteObject(typeof(TextResultExportParameters).Name, this);
            var reader = new CmDataReader(writer.XmlDocument, new[] { typeof(ResultExportParameters) });
            reader.Conditions.AddDefine("CloneCondition", "CloneCondition");
            IResultExportParameters destination = new TextResultExportParameters(ExportSettings);
            reader.Source.ReadObject<IResultExportParameters>(typeof(TextResultExportParameters).Name, destination, true);
            return destination;
        }
    }

    /// <summary>The export of the raw data (signals) as text files, of all channels or of a fixed list.</summary>
    [CmDataContract]
    internal class TextRawDataExportParameters : ExportParameters, ITextRawDataExportParameters
    {
        /// <summary>
        /// The same names serve as serialized member names and as the property names in change
        /// events.
        /// </summary>
        public const string PropertyUseFixedChannel = "UseFixedChannel";
        public const string PropertyFixedChannelList = "FixedChannelList";

        [CmDataMember(MemberName = PropertyUseFixedChannel)]
        private bool m_UseFixedChannel;

        [CmDataMember(MemberName = PropertyFixedChannelList)]
        private List<string> m_FixedChannelList = new List<string>();

        public TextRawDataExportParameters(IExportSettings exportSettings)
            : base(exportSettings)
        {
            FileNameFormula = "{injection.name}_{chm.name}";
            IsModified = false;
        }

        public bool UseFixedChannel
        {
            get { return m_UseFixedChannel; }
            set
            {
                if (m_UseFixedChannel != value)
                {
                    m_UseFixedChannel = value;
                    IsModified = true;
                    NotifyPropertyChanged(PropertyUseFixedChannel);
                }
            }
        }

        public IList<string> FixedChannelList
        {
            get { return m_FixedChannelList; }
            set
            {
                // The list is copied so later changes to the caller's list don't reach this one,
                // and null becomes empty. SequenceEqual counts order, so ["A","B"] replacing
                // ["B","A"] is a change.
                var list = value == null ? new List<string>() : new List<string>(value);
                if (!m_FixedChannelList.SequenceEqual(list))
                {
                    m_FixedChannelList = list;
                    IsModified = true;
                    NotifyPropertyChanged(PropertyFixedChannelList);
                }
            }
        }

        /// <summary>With a fixed channel list, the channels of the list; else the channel of the report's context.</summary>
        public bool MayExport(string channel)
        {
            // With the fixed list, only channels in it match, compared exactly; for example the
            // list ["A"] gives true for "A" only.
            if (UseFixedChannel)
            {
                return m_FixedChannelList.Contains(channel);
            }
            // Without the fixed list, only the channel of the report definition's current context
            // matches.
            return ExportSettings.ReportDefinition.Environment.Context.ChannelContextData.ChannelName == channel;
        }

        public override string FileExtension
        {
            get { return "txt"; }
        }

        public override void Update(IExportParameters exportParameters)
        {
            base.Update(exportParameters);
            // The base copy runs before the type check, so a wrong argument type throws after the
            // base fields were already taken over.
            var parameters = exportParameters as ITextRawDataExportParameters;
            if (parameters == null)
            {
                throw new ArgumentException("Wrong parameter");
            }
            UseFixedChannel = parameters.UseFixedChannel;
            FixedChannelList = parameters.FixedChannelList;
        }

        public override object Clone()
        {
            var clone = new TextRawDataExportParameters(ExportSettings);
            clone.Update(this);
            clone.IsModified = IsModified;
            return clone;
        }

        public override void ReadXml(XmlNode node)
        {
            base.ReadXml(node);
            XmlAttribute channel = node.Attributes == null ? null : node.Attributes["FixedChannel"];
            if (channel != null && !string.IsNullOrEmpty(channel.Value))
            {
                // A non-empty legacy FixedChannel attribute turns on the fixed list with that
                // single channel; an empty or missing attribute leaves both settings as they are.
                m_UseFixedChannel = true;
                m_FixedChannelList = new List<string> { channel.Value };
            }
        }

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);
            // The formatted output uses localized display names and joins the channel list with
            // commas.
            target.WriteYesNo(Resources.TextRawDataExportParameters_UseFixedChannel_DisplayName, UseFixedChannel);
            target.WriteProperty(Resources.TextRawDataExportParameters_FixedChannels_DisplayName, string.Join(", ", m_FixedChannelList));
        }
    }
}
