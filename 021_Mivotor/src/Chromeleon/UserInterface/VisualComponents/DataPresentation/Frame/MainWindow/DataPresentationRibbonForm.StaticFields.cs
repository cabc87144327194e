/*
 * Holds the static members of the partial ribbon form: a log4net logger for the form type, and two
 * read-only string ids, OpenDownloadedSequenceLink and ConvertSequenceLink, shared by every
 * instance.
 */
#region Using Directives
using log4net;
using Syncfusion.Windows.Forms.Tools;

#endregion


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
	#region Class DataPresentationRibbonForm

	internal partial class DataPresentationRibbonForm : RibbonForm, IDataPresentationFrameControls
	{
		#region Static field declarations

		/// <summary>
		/// log4net returns the same logger for the same type, so all form instances log through one
		/// logger.
		/// </summary>
		private static readonly ILog s_Log = LogManager.GetLogger(typeof (DataPresentationRibbonForm));

		#endregion

		#region Constant declarations

		private static readonly string m_OpenDownloadedSequenceLinkId = "OpenDownloadedSequenceLink";
		private static readonly string m_ConvertSequenceLinkId = "ConvertSequenceLink";

		#endregion
	}

	#endregion
}
