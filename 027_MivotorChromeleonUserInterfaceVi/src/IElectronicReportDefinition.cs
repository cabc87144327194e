using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
	/// <summary>Contains properties for establishing an electronic report.</summary>
	public interface IElectronicReportDefinition
	{
		/// <summary>
		/// Adds an ElectronicInjectionReport
		/// </summary>
		/// <param name="injection">The injection.</param>
		/// <param name="sheetInfoCollection">The sheet infos.</param>
		/// <param name="uncompressedSpreadsheetBlob">The binary code of the spreadsheet to report this injection.</param>
		void AddElectronicInjectionReport(IInjection injection, IEnumerable<SheetInfo> sheetInfoCollection,
			byte[] uncompressedSpreadsheetBlob);

		/// <summary>
		/// CREpLIf rendering API -Render an injection.
		/// </summary>
		/// <param name="workbook">Any based spreadsheet to be rendered.</param>
		/// <param name="relativeInjectionId">The relative injection id.</param>
		Boolean Render(IWorkbook workbook, Int32 relativeInjectionId);

		/// <summary>
		/// Determines if this electronic report contains the specific
		/// injection
		/// </summary>
		/// <param name="relativeInjectionId">Id of the injection.</param>
		InjectionInfo GetInjectionInfo(Int32 relativeInjectionId);

		/// <summary>
		/// Determines if this electronic report contains the previous
		/// injection
		/// </summary>
		/// <param name="relativeInjectionId">Id of the injection.</param>
		InjectionInfo GetPreviousInjectionInfo(Int32 relativeInjectionId);

		/// <summary>
		/// Determines if this electronic report contains the next
		/// injection
		/// </summary>
		/// <param name="relativeInjectionId">Id of the injection.</param>
		InjectionInfo GetNextInjectionInfo(Int32 relativeInjectionId);

		/// <summary>Gets all injection infos.</summary>
		IEnumerable<InjectionInfo> InjectionInfos { get; }

		/// <summary>Gets all injection reports.</summary>
		IEnumerable<IElectronicInjectionReportDefinition> InjectionReports { get; }

		/// <summary>Gets the injection report.</summary>
		/// <param name="relativeInjectionId">The ralative injection id that identifies the injection.</param>
		IElectronicInjectionReportDefinition GetInjectionReport(Int32 relativeInjectionId);

		/// <summary>Gets the <b>CopiedId</b> of the Report Template that has been used to generate this report.</summary>
		Guid UsedReportTemplateCopiedId { get; }

		/// <summary>Gets the channel name of the used detector.</summary>
		String UsedChannel { get; }

		/// <summary>Gets the Printer Settings of the used printer.</summary>
		PrinterSettings PrinterSettings { get; }

		/// <summary>Gets the number of pages of the exported sheet.</summary>
		Int32 NumberOfPages { get; set; }

		/// <summary>
		/// Gets the collection of setup used during the file export of this report.
		/// For Information about the setup read the help of the batch report editor.
		/// </summary>
		IEnumerable<ISetup> SetupCollection { get; }

		/// <summary>Gets the data item that mirrors this electronic report definition.</summary>
		IElectronicReport DataItem { get; }

		/// <summary>
		/// Creates/updates the ER for the given sequence. In case the ER for this sequence 
		/// does already exist it will be updated and replace the existing ER. 
		/// In case it does not exists it will be created. 
		/// Prefere the given report definition of the sequence, otherwise use the preferred report.
		/// </summary>
		/// <param name="source"></param>
		/// <param name="dest">parent for the new Electronic report</param>
		IElectronicReport CreateOrUpdateAndAssignElectronicReportDataItem(ISequence source, IParentItem dest);

        /// <summary> Read the name of the report template in the uncompressed form </summary>
        /// <returns>FileName of the report template</returns>
        String GetUsedReportTemplate();

		/// <summary>Determines if this eReport is of the type CM6 Report</summary>
		Boolean IsCM6Report { get; }

		/// <summary>Gets the flag indicating whether header data is required and needs to be stored in an eReport.</summary>
		Boolean RequireHeaderPageInterpretation { get; }
	}
}
