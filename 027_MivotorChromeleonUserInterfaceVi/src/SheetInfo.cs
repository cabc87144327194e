/*
 * Holds metadata for one spreadsheet sheet: its name, signature and report-time-operator formula
 * lists, print area, print titles and first page number, and serializes them through
 * ICmSerializable. The public constructor sets every value, and only PageOffset can change
 * afterwards. The private parameterless constructor lets the serializer create an empty instance
 * that ReadFrom then fills. InjectionInfo keeps only the SheetName of each SheetInfo in its sheet
 * list.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
	/// <summary>
	/// Contains meta information about a Sheet.
	/// </summary>
	[CmDataContract]
	public class SheetInfo : ICmSerializable
	{
		#region Fields
		private string m_SheetName;
		/// <summary>
		/// Holds the reference the caller passed in; after deserialization it is a List built by
		/// ReadFrom.
		/// </summary>
		private IEnumerable<SignatureReportFormulaInfo> m_SignatureReportFormulaCollection;
		private IEnumerable<ReportFormulaInfo> m_ReportTimeOperatorFormulaCollection;
		private CellRange m_PrintArea;
		private CellRange m_PrintTitles;
		/// <summary>
		/// Exposed as PageOffset and written and read under the key "PageOffset".
		/// </summary>
		private int m_PageOffset;
		#endregion Fields

		#region Constructor
		/// <summary>SheetInfo Constructor.</summary>
		/// <param name="sheetName">The name of the sheet.</param>
		/// <param name="signatureReportFormulaCollection"></param>
		/// <param name="reportTimeOperatorFormulaCollection"></param>
		/// <param name="printArea"></param>
		/// <param name="printTitles"></param>
		/// <param name="pageOffset"></param>
		public SheetInfo(string sheetName, IEnumerable<SignatureReportFormulaInfo> signatureReportFormulaCollection,
			IEnumerable<ReportFormulaInfo> reportTimeOperatorFormulaCollection, CellRange printArea, CellRange printTitles, int pageOffset)
		{
			m_SheetName = sheetName;
			m_SignatureReportFormulaCollection = signatureReportFormulaCollection;
			m_ReportTimeOperatorFormulaCollection = reportTimeOperatorFormulaCollection;
			m_PrintArea = printArea;
			m_PrintTitles = printTitles;
			m_PageOffset = pageOffset;
		}

		/// <summary>Needed for serialization.</summary>
		private SheetInfo()
		{
			//Do nothing
		}
		#endregion Constructor

		#region Public Interface
		/// <summary>Gets the name of the sheet.</summary>
		public String SheetName
		{
			get { return m_SheetName; }
		}

		/// <summary>Gets the SignatureReportFormulaCollection.</summary>
		public IEnumerable<SignatureReportFormulaInfo> SignatureReportFormulaCollection
		{
			get { return m_SignatureReportFormulaCollection; }
		}

		/// <summary>Gets the ReportTimeOperatorFormulaCollection.</summary>
		public IEnumerable<ReportFormulaInfo> ReportTimeOperatorFormulaCollection
		{
			get { return m_ReportTimeOperatorFormulaCollection; }
		}

		/// <summary>Gets the print area.</summary>
		public CellRange PrintArea
		{
			get { return m_PrintArea; }
		}

		/// <summary>Gets the PrintTitle area.</summary>
		public CellRange PrintTitles
		{
			get { return m_PrintTitles; }
		}

		/// <summary>Gets the first page number.</summary>
		public int PageOffset
		{
			get { return m_PageOffset; }
			// The only setter in the class, so the page number is the sole value that can change
			// after construction.
			set { m_PageOffset = value; }
		}
		#endregion Public Interface

		#region ISerializable Members      
		void ICmSerializable.ReadFrom(ICmSerializationSource source)
		{
			// The three formula and range types are registered before any ReadKnownObject call
			// that reads them.
			source.RegisterKnownObject(typeof(SignatureReportFormulaInfo));
			source.RegisterKnownObject(typeof(ReportFormulaInfo));
			source.RegisterKnownObject(typeof(CellRange));
			// The last argument is true only for SheetName and SignatureReportFormulas among these
			// reads.
			source.ReadString("SheetName", out m_SheetName, true);
			// Read back as concrete Lists, whatever enumerable type the writing instance held.
			m_SignatureReportFormulaCollection = source.ReadKnownObject<List<SignatureReportFormulaInfo>>("SignatureReportFormulas", true);
			m_ReportTimeOperatorFormulaCollection = source.ReadKnownObject<List<ReportFormulaInfo>>("ReportTimeOperatorFormulas", false);
			m_PrintArea = source.ReadKnownObject<CellRange>("PrintArea", false);
			m_PrintTitles = source.ReadKnownObject<CellRange>("PrintTitles", false);
			source.ReadInteger("PageOffset", ref m_PageOffset, false);
		}

		void ICmSerializable.WriteTo(ICmSerializationTarget target)
		{
			// The keys written here match those read in ReadFrom; renaming one on either side
			// breaks reading of stored sheets.
			target.WriteString("SheetName", m_SheetName);
			target.WriteObject("SignatureReportFormulas", m_SignatureReportFormulaCollection);
			target.WriteObject("ReportTimeOperatorFormulas", m_ReportTimeOperatorFormulaCollection);
			target.WriteObject("PrintArea", m_PrintArea);
			target.WriteObject("PrintTitles", m_PrintTitles);
			target.WriteInteger("PageOffset", m_PageOffset);
		}
		#endregion ISerializable Members
	}
}
