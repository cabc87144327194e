/*
 * Holds the two user settings of the MS tune table: whether all tune sets are shown, and the
 * 1-based number of the single set shown otherwise. The property setters raise Changed only on a
 * real change of value. The fields are stored through their data-member names, written as readable
 * text for formatted output, and read from CM6 XML.
 */
#region

using System;
using System.Globalization;
using System.Xml;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsTune
{
    [CmDataContract]
    public class MsTuneReportTableProperties : ICmFormattedSerializable, ICmExtensibleDataObject, ICM6Deserializable
    {
        public MsTuneReportTableProperties()
        {
            m_AllTuneDataSets = false;
            // Set numbers are 1-based, so 1 selects the first tune entry.
            m_SetNumber = 1;
        }

        [CmDataMember(MemberName = "AllTuneDataSets")]
        private bool m_AllTuneDataSets;
        [CmDataMember(MemberName = "SetNumber")]
        private int m_SetNumber;

        public bool AllTuneDataSets
        {
            get
            {
                return m_AllTuneDataSets;
            }

            set
            {
                if (value != m_AllTuneDataSets)
                {
                    m_AllTuneDataSets = value;
                    OnChanged();
                }
            }
        }

        public int SetNumber
        {
            get
            {
                return m_SetNumber;
            }

            set
            {
                if (value != m_SetNumber)
                {
                    m_SetNumber = value;
                    OnChanged();
                }
            }
        }


        /// <summary>
        /// The table subscribes to this delegate field in its constructor and re-renders whenever
        /// it fires.
        /// </summary>
        public EventHandler Changed;

        protected void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region ICmFormattedSerializable Members

        // CM7
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteYesNo(Resources.FORMATTED_ALL_TUNE_DATA_SETS, m_AllTuneDataSets);
            // InvariantCulture keeps the number's text the same under every user locale.
            target.WriteProperty(Resources.FORMATTED_TUNE_DATA_SET_NUMBER, m_SetNumber.ToString(CultureInfo.InvariantCulture));
        }

        #endregion

        #region ICM6Deserializable Members

        /// <summary>
        /// Fields are assigned directly here, so reading CM6 XML raises no Changed event.
        /// </summary>
        void ICM6Deserializable.ReadXml(XmlNode node)
        {
            m_AllTuneDataSets = ReadXmlUtilities.GetBool(node, "AllTuneData");
            m_SetNumber = ReadXmlUtilities.GetInt(node, "TuneDataNumber");
        }

        #endregion
    }
}
