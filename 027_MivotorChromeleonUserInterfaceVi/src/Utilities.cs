using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
	/// <summary>Utilities regarding Electronic Report Definitions.</summary>
	public class Utilities
	{
		/// <summary>Creates a new instance of an electronic report definition.</summary>
		/// <param name="reportTemplate">
		/// the report definition used during the export of the sequence (this report definition 
		/// is not used for further calculations).
		/// </param>
		/// <param name="channel">The detector channel name collected in this sequence.</param>
		/// <param name="printSettings">The printer settings used during the export of the sequence.</param>
		/// <param name="numberOfPages">The number pages of the exported spreadsheet.</param>
		/// <param name="sequence">The sequence associated with this electronic report.</param>
		/// <returns>The Electronic Report Definition object</returns>
		public static IElectronicReportDefinition CreateElectronicReportDefinition(
			IReportDefinition reportTemplate, string channel,
			IPrintSettings printSettings, int numberOfPages, ISequence sequence)
		{
			// This overload always requires header page interpretation; MS callers that need false
			// use the other overload.
			return CreateElectronicReportDefinition(reportTemplate, channel, printSettings, numberOfPages, true, sequence);
		}

		/// <summary>Creates a new instance of an electronic report definition.</summary>
		/// <param name="reportTemplate">
		/// The report definition used during the export of the sequence (this report definition 
		/// is not used for further calculations) - may be null in a M/S scenario.
		/// </param>
		/// <param name="channel">The detector channel name collected in this sequence - may be null in a M/S scenario.</param>
		/// <param name="printSettings">The printer settings used during the export of the sequence - may be null in a M/S scenario.</param>
		/// <param name="numberOfPages">The number pages of the exported spreadsheet - may be 0 in a M/S scenario.</param>
		/// <param name="requireHeaderPageInterpretation">
		/// The flag indicating whether header data is requiered to be stored in an eReport.
		/// In terms of Mass Spectormetry this one indicates the use of a common LC channel to export the LC spreadsheet components in case of a present MS component.
		/// </param>
		/// <param name="sequence">The sequence associated with this electronic report.</param>
		/// <returns>The Electronic Report Definition object</returns>
		public static IElectronicReportDefinition CreateElectronicReportDefinition(
			IReportDefinition reportTemplate, string channel,
			IPrintSettings printSettings, int numberOfPages, bool requireHeaderPageInterpretation, ISequence sequence)
		{
			return new ElectronicReportDefinition(
				reportTemplate, channel, printSettings, numberOfPages, requireHeaderPageInterpretation, sequence);
		}

		/// <summary>Creates a new instance of an electronic report definition.</summary>
		/// <param name="electronicReport">
		/// ELectronic report from data base
		/// </param>
		public static IElectronicReportDefinition CreateElectronicReportDefinition(IElectronicReport electronicReport)
		{
			return new ElectronicReportDefinition(electronicReport);
		}

        /// <summary>
        /// Creates a dialog requesting a user decision about whether to continue despite external library references.
        /// </summary>
        /// <param name="affectedItems">
        /// List of library references info.
        /// </param>
        /// <param name="owner">
        /// The <see cref="IWin32Window"/> interface representing any top-level window from the Chromeleon client <br/>
        /// the dialog should belong to.
        /// </param>
        /// <returns>
        /// <see cref="DialogResult.Yes"/> if the user chose to proceed despite external library references.<br/>
        /// <see cref="DialogResult.No"/> otherwise.
        /// </returns>
        public static DialogResult ShowContinueWithExternalLibraryReferencesDlg(IEnumerable<LibraryReferenceInfo> affectedItems, IWin32Window owner = null)
        {
            // The dialog is disposed when the using block ends, after ShowDialog returns.
            using (var dialog = new LibraryReferenceDlg(
                Resources.ExternalLibrariesCaption,
                Resources.ExternalLibrariesQuestion,
                affectedItems,
                LibraryReferenceDlgButtons.YesNo,
                LibraryReferenceDlgIcon.Question))
            {
                // With a null owner, ShowDialog uses the currently active window as the owner.
                return dialog.ShowDialog(owner);
            }
        }

        /// <summary> Get the list of used sheets by Setup</summary>
        /// <param name="eReport">Electronic report is used to get the list of used sheets.</param>
        /// <returns>List of the names of the active setups. Empty if there is no active setup in the electronic report.</returns>
        public static IEnumerable<string> GetUsedSheets(IElectronicReportDefinition eReport)
        {
            var sheetsList = new List<string>();

            // Inactive setups are skipped, and the result keeps the setup order with any duplicate
            // names.
            foreach (ISetup setup in eReport.SetupCollection)
            {
                if (setup.IsActive)
                    sheetsList.Add(setup.Name);
            }

            return sheetsList;
        }
	}
}
