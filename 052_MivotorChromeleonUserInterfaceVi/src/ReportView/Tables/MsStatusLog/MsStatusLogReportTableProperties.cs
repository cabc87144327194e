/*
 * Holds the settings that decide which MS status log entry a report table shows: by log number, by
 * retention time or by component, with the selection type choosing among them. Each property
 * setter stores a new value only when it differs from the current one, and then raises Changed.
 * ReadXml fills the fields from XML child elements named Position without raising Changed. WriteTo
 * emits all four settings as formatted text properties.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using System;
using System.Xml;
using System.Globalization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsStatusLog
{
    [CmDataContract]
    internal class MsStatusLogReportTableProperties : ICmFormattedSerializable, ICmExtensibleDataObject, ICM6Deserializable
    {
        [CmDataMember(MemberName = "SelectionType")]
        private readonly EnumSerializationAdapter<StatusLogSelectionType> m_SelectionType;

        [CmDataMember(MemberName = "StatusLogNumber")]
        private int m_StatusLogNumber;

        [CmDataMember(MemberName = "RetentionTime")]
        private double m_RetentionTime;

        [CmDataMember(MemberName = "Component")]
        private string m_Component;

        public MsStatusLogReportTableProperties()
        {
            // Defaults select by status log number 1, with retention time 0 and the literal
            // component name "currentComponent".
            m_SelectionType = new EnumSerializationAdapter<StatusLogSelectionType>(StatusLogSelectionType.StatusLogNumber);
            m_StatusLogNumber = 1;
            m_RetentionTime = 0;
            m_Component = "currentComponent";
        }

        public StatusLogSelectionType SelectionType
        {
            get { return m_SelectionType.Value; }
            set
            {
                if (value != m_SelectionType.Value)
                {
                    m_SelectionType.Value = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// ReadXml maps only the codes 0, 1 and 2, onto the first three members, so it never sets
        /// UnknownEnumValue.
        /// </summary>
        internal enum StatusLogSelectionType
        {
            StatusLogNumber,
            RetentionTime,
            Component,

            // NOTE:  This should remain last!
            UnknownEnumValue
        }

        public int StatusLogNumber
        {
            get { return m_StatusLogNumber; }
            set
            {
                if (value != m_StatusLogNumber)
                {
                    m_StatusLogNumber = value;
                    OnChanged();
                }
            }
        }

        public double RetentionTime
        {
            get { return m_RetentionTime; }
            set
            {
                // Uses Accuracy.EpsilonEquals instead of !=, so a value that method reports as
                // equal to the stored one is neither stored nor announced through Changed.
                if (!Accuracy.EpsilonEquals(value, m_RetentionTime))
                {
                    m_RetentionTime = value;
                    OnChanged();
                }
            }
        }

        public string Component
        {
            get { return m_Component; }
            set
            {
                // String == compares contents, so assigning an equal but separate string raises
                // nothing, while changing between null and text does raise Changed.
                if (value != m_Component)
                {
                    m_Component = value;
                    OnChanged();
                }
            }
        }

        protected void OnChanged()
        {
            // The null check skips the call when no handler is attached.
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This is a public delegate field rather than an event, so outside code can replace or
        /// invoke it, not only add handlers.
        /// </summary>
        public EventHandler Changed;

        public CmExtensionDataObject ExtensionData { get; set; }

        public void ReadXml(XmlNode node)
        {
            int val;
            // Every Position child is read in turn, so when there are several, the last one's
            // values win.
            foreach (XmlNode item in node)
            {
                if (item.Name != "Position")
                    continue;

                m_StatusLogNumber = ReadXmlUtilities.GetInt(item, "StatusLogNumber");
                // Numbers below 1 are clamped, for example 0 or -3 becomes 1.
                if (m_StatusLogNumber < 1)
                    m_StatusLogNumber = 1;
                m_RetentionTime = ReadXmlUtilities.GetDouble(item, "RetentionTime");
                // The component comes from the value named PeakName, not Component.
                m_Component = ReadXmlUtilities.GetString(item, "PeakName");
                val = ReadXmlUtilities.GetInt(item, "SelectionType");
                // Codes outside 0 to 2 leave the selection type unchanged; for example, 5 keeps
                // the StatusLogNumber default on a new instance.
                switch (val)
                {
                    case 0:
                        m_SelectionType.Value = StatusLogSelectionType.StatusLogNumber;
                        break;
                    case 1:
                        m_SelectionType.Value = StatusLogSelectionType.RetentionTime;
                        break;
                    case 2:
                        m_SelectionType.Value = StatusLogSelectionType.Component;
                        break;
                }
            }
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // Writes the enum member name, such as "RetentionTime", not the numeric code that
            // ReadXml reads.
            target.WriteProperty(Resources.FROMATTED_SELECTION_TYPE, m_SelectionType.Value.ToString());
            // Invariant culture keeps output such as 12.5 from becoming "12,5" under locales that
            // use a decimal comma.
            target.WriteProperty(Resources.FORMATTED_SCAN_NUMBER, m_StatusLogNumber.ToString(CultureInfo.InvariantCulture));
            target.WriteProperty(Resources.FORMATTED_RETENTION_TIME, m_RetentionTime.ToString(CultureInfo.InvariantCulture));
            target.WriteProperty(Resources.FORMATTED_PEAK_NAME, m_Component);
        }
    }
}
