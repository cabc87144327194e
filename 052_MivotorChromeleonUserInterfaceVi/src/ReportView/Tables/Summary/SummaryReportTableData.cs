using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    /// <summary>
    /// Defines all the data of a summary report table. It is a wrapper
    /// for the the serializable data.
    /// </summary>
    [CmDataContract (KnownTypes = "GetKnownTypes")]
    class SummaryReportTableData : ICmSerializable, ICmExtensibleDataObject
    {
        /// <summary>
        /// Key shared by ReadFrom and WriteTo; both must use the same value for stored properties
        /// to load.
        /// </summary>
        const string PropertiesID = "Properties";

        /// <summary>
        /// Created in the constructor and never replaced. ReadFrom hands this same instance to the
        /// source instead of assigning a new one.
        /// </summary>
        readonly SummaryReportTableProperties m_Properties;
        List<SummaryReportTableColumn> m_Columns;
        private static List<Type> m_KnownTypes;

        /// <summary>
        /// Initializes a new instance of the <see cref="SummaryReportTableData"/> class.
        /// </summary>
        public SummaryReportTableData (bool isUsedForCalibrationHistory)
        {
            m_Properties = new SummaryReportTableProperties (isUsedForCalibrationHistory);
        }

        /// <summary>
        /// Gets the data for the table itself.
        /// </summary>
        public SummaryReportTableProperties Properties
        {
            get { return m_Properties; }
        }

        /// <summary>
        /// Gets the columns of the report table.
        /// </summary>
        [CmDataMember]
        public List<SummaryReportTableColumn> Columns
        {
            get
            {
                // we cannot return null because of WPF DataGridView has a problem with it
                if (m_Columns == null)
                    m_Columns = new List<SummaryReportTableColumn> ();

                return m_Columns;
            }
            set { m_Columns = value; }
        }

        /// <summary>
        /// Built on the first call and reused afterwards. It lists the types the data contract has
        /// to know.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes ()
        {
            if (m_KnownTypes == null) {
                // these are the types used in below serialization code and its hierarchy
                m_KnownTypes = new List<Type>();
                m_KnownTypes.Add (typeof (SummaryReportTableProperties));
                m_KnownTypes.Add (typeof (SummaryReportTableColumn));
            }
            return m_KnownTypes;
        }

        /// <summary>
        /// Only the properties are restored. Columns are neither read nor written, so after loading
        /// Columns is an empty list until it is set.
        /// </summary>
        void ICmSerializable.ReadFrom (ICmSerializationSource source)
        {
            source.ReadObject (PropertiesID, Properties, false);

            // ignore Columns; cannot load previous version because existing column data cannot be converted over
        }

        void ICmSerializable.WriteTo (ICmSerializationTarget target)
        {
            target.WriteObject (PropertiesID, Properties);
        }

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }
    }
}
