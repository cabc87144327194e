/*
 * Serializable state for an integration report table, made of a properties object created once per
 * instance and a column list. The ICmSerializable hooks read and write only the properties
 * explicitly, while the known-types hook lists the two types the contract may carry.
 */
using System;
using System.Collections.Generic;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	[CmDataContract(KnownTypes="GetKnownTypes")]
	internal class IntegrationReportTableData : ICmSerializable, ICmExtensibleDataObject
	{
		private IntegrationReportTableProperties m_Properties;
		private List<IntegrationReportTableColumn> m_Columns;

		private static List<Type> m_KnownTypes;

		/// <summary>
		/// The flag goes only to the properties object, which has no setter, so it stays fixed for
		/// the life of the instance.
		/// </summary>
		public IntegrationReportTableData(bool usedForComparisonTable)
		{
			m_Properties = new IntegrationReportTableProperties(usedForComparisonTable);
		}

		public IntegrationReportTableProperties Properties
		{
			get { return m_Properties; }
		}

		[CmDataMember]
		public List<IntegrationReportTableColumn> Columns
		{
			get
			{
				// The list is created lazily, so this getter never returns null, even after the
				// setter stores null.
				if (m_Columns == null)
					m_Columns = new List<IntegrationReportTableColumn>();
				return m_Columns;
			}
			set
			{
				m_Columns = value;
			}
		}

		private static IEnumerable<Type> GetKnownTypes()
		{
			// The list is built on the first call and cached in a static field shared by all
			// instances.
			if (m_KnownTypes == null)
			{
				m_KnownTypes = new List<Type>();
				m_KnownTypes.Add(typeof(IntegrationReportTableProperties));
				m_KnownTypes.Add(typeof(IntegrationReportTableColumn));
			}
			return m_KnownTypes;
		}

        void ICmSerializable.ReadFrom(ICmSerializationSource source)
		{
			source.ReadObject<IntegrationReportTableProperties>("Properties", Properties, false);
		}

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
		{
			target.WriteObject("Properties", (object)Properties);
		}

        private CmExtensionDataObject extensionDataField = null;
		CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
		{
			get { return extensionDataField; }
			set { extensionDataField = value; }
		}

	}
}
