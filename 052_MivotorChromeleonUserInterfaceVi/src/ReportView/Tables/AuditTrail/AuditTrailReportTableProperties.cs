/*
 * Holds the display settings for an audit trail report table: the audit level and whether
 * preconditions, run entries, time of day (with its format) and device are shown. The property
 * setters raise Changed only when a value actually differs, while the copy constructor and ReadXml
 * assign the fields directly and raise nothing. ReadXml loads the settings from an XML node, and
 * WriteTo emits them as labelled, human-readable entries. The fields marked CmDataMember are the
 * ones the data-contract serialization stores, and RequiredNumberOfColumns derives a column count
 * from two of the show flags.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.AuditTrail;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.AuditTrail
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [CmDataContract]
    internal class AuditTrailReportTableProperties : ICmExtensibleDataObject, ICM6Deserializable, ICmFormattedSerializable
    {
        /// <summary>
        /// The enum is held through an adapter serialized under the member name AuditLevel, and a
        /// new instance starts at Occurrence.
        /// </summary>
        [CmDataMember(MemberName = nameof(AuditLevel))]
        private EnumSerializationAdapter<AuditLevel> m_SerializableAuditLevel = new EnumSerializationAdapter<AuditLevel>(AuditLevel.Occurrence);
        [CmDataMember(MemberName=nameof(ShowPreconditions))]
        private bool m_ShowPreconditions;
        [CmDataMember(MemberName=nameof(ShowRun))]
        private bool m_ShowRun = true;
        [CmDataMember(MemberName = nameof(ShowDayTime))]
        private bool m_ShowDayTime = true;
        /// <summary>
        /// Used only as the field initializer below, because ReadXml overwrites the format with
        /// whatever string the node holds.
        /// </summary>
        private const string DAY_TIME_FORMAT_DEFAULT = "hh:mm:ss";
        [CmDataMember(MemberName=nameof(DayTimeFormat))]
        private string m_DayTimeFormat = DAY_TIME_FORMAT_DEFAULT;
        [CmDataMember(MemberName = nameof(ShowDevice))]
        private bool m_ShowDevice;
        /// <summary>
        /// Backing delegate for the Changed event, whose custom accessors only add and remove
        /// handlers here.
        /// </summary>
        private event EventHandler m_Changed;
        /// <summary>
        /// Not copied by the copy constructor, so a copy starts without extension data.
        /// </summary>
        private CmExtensionDataObject m_ExtensionData;

        public AuditTrailReportTableProperties()
        {
        }

        /// <summary>
        /// The level, run, precondition, time-of-day and device settings are taken from the
        /// template. The new instance starts with its own adapter, no Changed subscribers and no
        /// extension data.
        /// </summary>
        public AuditTrailReportTableProperties(AuditTrailReportTableProperties template)
        {
            // Only the enum value is copied into this instance's own adapter, so the two instances
            // never share an adapter object.
            m_SerializableAuditLevel.Value = template.m_SerializableAuditLevel.Value;
            m_ShowPreconditions = template.m_ShowPreconditions;
            m_ShowRun = template.m_ShowRun;
            m_ShowDayTime = template.m_ShowDayTime;
            m_DayTimeFormat = template.m_DayTimeFormat;
            m_ShowDevice = template.m_ShowDevice;
        }

        public AuditLevel AuditLevel
        {
            get { return m_SerializableAuditLevel.Value; }
            set
            {
                // The equality check keeps assignments of the current value from raising Changed.
                if (m_SerializableAuditLevel.Value != value)
                {
                    m_SerializableAuditLevel.Value = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool ShowPreconditions
        {
            get { return m_ShowPreconditions; }
            set
            {
                if (m_ShowPreconditions != value)
                {
                    m_ShowPreconditions = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool ShowRun
        {
            get { return m_ShowRun; }
            set
            {
                if (m_ShowRun != value)
                {
                    m_ShowRun = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool ShowDayTime
        {
            get { return m_ShowDayTime; }
            set
            {
                if (m_ShowDayTime != value)
                {
                    m_ShowDayTime = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public string DayTimeFormat
        {
            get { return m_DayTimeFormat; }
            set
            {
                // String inequality compares contents, so assigning an equal string raises
                // nothing, while switching between null and a non-null string counts as a change.
                if (m_DayTimeFormat != value)
                {
                    m_DayTimeFormat = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        public bool ShowDevice
        {
            get { return m_ShowDevice; }
            set
            {
                if (m_ShowDevice != value)
                {
                    m_ShowDevice = value;
                    OnChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The two base columns are always counted, and ShowRun and ShowPreconditions do not affect
        /// the result.
        /// </summary>
        public int RequiredNumberOfColumns
        {
            get
            {
                // Example: ShowDayTime and ShowDevice both true give 2 + 1 + 1 = 4, and only
                // ShowDevice true gives 3.
                int requiredNumberOfColumns = 2;
                if (ShowDayTime)
                {
                    requiredNumberOfColumns++;
                }

                if (ShowDevice)
                {
                    requiredNumberOfColumns++;
                }

                return requiredNumberOfColumns;
            }
        }

        protected virtual void OnChanged(EventArgs e)
        {
            // With no subscribers the call is skipped, so setters work the same whether or not
            // anyone listens.
            if (m_Changed != null)
            {
                m_Changed(this, e);
            }
        }

        public event EventHandler Changed
        {
            add { m_Changed += value; }
            remove { m_Changed -= value; }
        }

        public CmExtensionDataObject ExtensionData
        {
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }

		/// <summary>
		/// Configures this properties instance based on the specified configuration data node.
		/// </summary>
		/// <param name="node">The data node to read from.</param>
		public void ReadXml(XmlNode node)
        {
			// When there is no Filter child, the level, run and precondition settings keep their
			// current values.
			var filterChildNode = node.SelectSingleNode("Filter");
			if (filterChildNode != null)
			{
				m_ShowRun = filterChildNode.GetBool("ShowRunLog");
				m_ShowPreconditions = filterChildNode.GetBool("ShowPreconditions");
				// The stored number is checked against each listed AuditLevel member instead of
				// being cast directly, so only a listed value reaches the adapter.
				var auditLevel = filterChildNode.GetInt("Level");

				// Data value cleansing
				switch (auditLevel)
				{
					case (int)AuditLevel.Info:
						m_SerializableAuditLevel.Value = AuditLevel.Info;
						break;
					case (int)AuditLevel.Occurrence:
						m_SerializableAuditLevel.Value = AuditLevel.Occurrence;
						break;
					case (int)AuditLevel.Warning:
						m_SerializableAuditLevel.Value = AuditLevel.Warning;
						break;
					case (int)AuditLevel.Error:
						m_SerializableAuditLevel.Value = AuditLevel.Error;
						break;
					case (int)AuditLevel.Fatal:
						m_SerializableAuditLevel.Value = AuditLevel.Fatal;
						break;
					case (int)AuditLevel.Empty:
						m_SerializableAuditLevel.Value = AuditLevel.Empty;
						break;
					case (int)AuditLevel.Lowest:
						m_SerializableAuditLevel.Value = AuditLevel.Lowest;
						break;
					case (int)AuditLevel.Auditstart:
						m_SerializableAuditLevel.Value = AuditLevel.Auditstart;
						break;
					case (int)AuditLevel.Auditend:
						m_SerializableAuditLevel.Value = AuditLevel.Auditend;
						break;
					case (int)AuditLevel.Highest:
						m_SerializableAuditLevel.Value = AuditLevel.Highest;
						break;
					case (int)AuditLevel.Newvalue:
						m_SerializableAuditLevel.Value = AuditLevel.Newvalue;
						break;
					case (int)AuditLevel.Oldvalue:
						m_SerializableAuditLevel.Value = AuditLevel.Oldvalue;
						break;
					// Any integer that matches none of the listed members falls back to
					// Occurrence, which is also the field's initial value.
					default:
						m_SerializableAuditLevel.Value = AuditLevel.Occurrence;
						break;
				}

			}

			// The time-of-day flag and format are read from the node itself rather than from
			// Filter, so they are read even when Filter is missing.
			m_ShowDayTime = node.GetBool("DayTimeFlag");
			m_DayTimeFormat = node.GetString("DayTimeFormat");
			// The device setting is not read from the node, and loading always turns it off.
			m_ShowDevice = false;
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // The level is written as its localized name, the flags as yes/no entries, and the
            // format as plain text, each under a resource label and always in this order.
            target.WriteProperty(Resources.FORMATTED_AUDIT_LEVEL, AuditLevelItem.ToLocalizedString(m_SerializableAuditLevel.Value));
            target.WriteYesNo(Resources.COMMAND_NAME_SHOW_RUN, m_ShowRun);
            target.WriteYesNo(Resources.COMMAND_NAME_SHOW_PRECONDITIONS, m_ShowPreconditions);
            target.WriteYesNo(Resources.COMMAND_NAME_SHOW_DAY_TIME, m_ShowDayTime);
            target.WriteProperty(Resources.FORMATTED_DAY_TIME_FORMAT, m_DayTimeFormat);
            target.WriteYesNo(Resources.COMMAND_NAME_SHOW_DEVICE, m_ShowDevice);
        }
    }
}
