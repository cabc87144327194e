/*
 * Holds the connection string, the query and the show-column-names flag of a query-result table,
 * and raises Changed whenever a setter really changes a value. ReportTable listens to that event
 * to re-render. The fields are tagged for data-contract serialization, WriteTo writes a labelled
 * human-readable listing, and CM6 XML loading sets the fields directly without raising Changed.
 */
using System;
using System.Xml;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.QueryResult
{
    [CmDataContract]
    internal class ReportTableProperties : ICmFormattedSerializable, ICmExtensibleDataObject, ICM6Deserializable
    {
        #region member variables

        [CmDataMember(MemberName = "ShowColumnNames")]
        private bool m_ShowColumnNames;

        [CmDataMember(MemberName = "ConnectionString")]
        private string m_ConnectionString;

        [CmDataMember(MemberName = "Query")]
        private string m_Query;

        #endregion

        #region construction, destruction

        public ReportTableProperties()
        {
            // A new table starts with a preset driver string and a preset query, and with column
            // names shown.
            m_ConnectionString = "Driver={Microsoft Access Driver (*.mdb)};DBQ=db1.mdb";
            m_Query = "SELECT * FROM Tabelle1";
            m_ShowColumnNames = true;
        }

        #endregion

        #region properties
        public bool ShowColumnNames
        {
            get { return m_ShowColumnNames; }
            set
            {
                // The equality guard stops Changed, and so the re-render, when the value is
                // unchanged. This holds even when a command sets the same value again.
                if (value != m_ShowColumnNames)
                {
                    m_ShowColumnNames = value;
                    OnChanged();
                }
            }
        }

        public string ConnectionString
        {
            get { return m_ConnectionString; }
            set
            {
                // String != compares by value and is case-sensitive, so null and "" count as
                // different and do raise Changed.
                if (value != ConnectionString)
                {
                    m_ConnectionString = value;
                    OnChanged();
                }
            }
        }

        public string Query
        {
            get { return m_Query; }
            set
            {
                if (value != m_Query)
                {
                    m_Query = value;
                    OnChanged();
                }
            }
        }
        #endregion

        #region notification

        public event EventHandler Changed;

        protected void OnChanged()
        {

            // Changed is null when nothing has subscribed, so the check prevents a
            // NullReferenceException.
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
        #endregion

        #region ICM6Deserializable implementation

        void ICM6Deserializable.ReadXml(XmlNode node)
        {
            // Reads the legacy XML names and assigns the fields directly, so no Changed event is
            // raised while loading.
            m_ShowColumnNames = ReadXmlUtilities.GetBool(node, "ShowColNamesFlag");
            m_ConnectionString = ReadXmlUtilities.GetString(node, "ConnectStr");
            m_Query = ReadXmlUtilities.GetString(node, "SQL");
        }
        #endregion

        #region ICmFormattedSerializable Members
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // The labels come from localized resources, and the flag is written as yes/no.
            target.WriteYesNo(Resources.FORMATTED_SHOW_COLUMN_NAMES, ShowColumnNames);
            target.WriteProperty(Resources.FORMATTED_CONNECTION_STRING, ConnectionString);
            target.WriteProperty(Resources.FORMATTED_QUERY, Query);
        }
        #endregion

        #region ICmExtensibleDataObject Members
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }
        #endregion
    }
}
