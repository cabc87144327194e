using System;

using System.Collections.Generic;

using System.Drawing;
using System.Transactions;
using System.Windows.Forms;

using Mivotor.Chromeleon.CommonControls.WizardControl;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.LogControl;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard
{
	/// <summary>
	/// Wizard to create an electronic report from a report definition.
	/// </summary>
	internal class ElectronicReportCreationWizard : IDisposable
	{
		#region Events

		/// <summary>
		/// Signals an action to close the dialog (finished)
		/// </summary>
		public event EventHandler WizardFinished;

		/// <summary>
		/// Signals an action to close the dialog (canceled)
		/// </summary>
		public event EventHandler WizardCanceled;

		#endregion

		#region Constants and Fields

		private readonly CommonWizardControl m_WizardControlView;
		private ElectronicReportCreationWizardContext m_WizardContext;
		private bool m_IsDisposed;

		private IElectronicReport m_ElectronicReport;

		/// <summary>
		/// Flag whether the freezing process is running
		/// </summary>
		private bool m_IsFreezing;

		#endregion

		#region Constructor (Dispose)

		/// <summary>
		/// Initializes a new instance of the <see cref="ElectronicReportCreationWizard"/> class.
		/// </summary>
		/// <param name="wizardEnvironment">Wizard running environment.</param>
		/// <param name="updateElectronicReport">true if the report should be updated.</param>
		/// <param name="dataContext">Current data presentation context</param>
		/// <param name="parent">Selected parent in data pres.</param>
		public ElectronicReportCreationWizard(
			WizardEnvironment wizardEnvironment,
			bool updateElectronicReport,
			IDataPresentationContext dataContext,
			IParentItem parent)
		{
			m_WizardContext =
				new ElectronicReportCreationWizardContext(wizardEnvironment, updateElectronicReport, dataContext, parent);

			m_WizardControlView = new CommonWizardControl(m_WizardContext);
			m_WizardControlView.Icon = Resources.ElectronicReport_32x32;
			m_WizardControlView.SelectionCompleted += OnWizardControlView_SelectionCompleted;
			m_WizardControlView.Cancel += OnWizardControlView_Cancel;

		}

		/// <summary>
		/// Destructor of the wizard.
		/// </summary>
		~ElectronicReportCreationWizard()
		{
			// On the finalizer path, managed members are not touched. Only the disposed flag is
			// set.
			Dispose(false);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the wizard control.
		/// </summary>
		public Control WizardControl
		{
			get { return m_WizardControlView; }
		}

		/// <summary>
		/// Gets the wizard context.
		/// </summary>
		public ElectronicReportCreationWizardContext WizardContext
		{
			get { return m_WizardContext; }
		}

		/// <summary>
		/// Gets the created/updated electronic report.
		/// </summary>
		public IElectronicReport ElectronicReport
		{
			get { return m_ElectronicReport; }
		}

		internal bool EnableCancelButton
		{
			get { return m_WizardControlView.CancelEnabled; }
			set
			{
				m_WizardControlView.CancelEnabled = value;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Starts the freezing process
		/// </summary>
		public void StartFreezing()
		{
			try
			{
				// Set inside the try so the finally clears it on every exit: a declined overwrite,
				// a thrown exception or a normal run.
				m_IsFreezing = true;

				IDataItem templateItem = WizardContext.SelectedReportDefinition.DataItem;
				if (templateItem.Deleted)
				{
					throw new ReportTemplateAccessViolationException(Resources.ERR_ReportTemplateDeleted);
				}

				// The overwrite prompt appears only when the template lies outside the parent, the
				// parent is a sequence, and the template is not that sequence's preferred
				// definition. It then asks only if a definition with the same name already exists
				// under the parent.
				if (templateItem.Parent != m_WizardContext.Parent)
				{
					var sequence = m_WizardContext.Parent as ISequence;
					if (sequence != null && !sequence.PreferredReportDefinitionName.Equals(templateItem.Url.AbsoluteUri))
					{
						string templateName = templateItem.Name;
						IDictionary<string, Mivotor.Chromeleon.Data.IReportDefinition> reportDefinitions =
							m_WizardContext.Parent.Children.ReportDefinitions;
						if (reportDefinitions.ContainsKey(templateName))
						{
							DialogResult result = MessageBox.Show(
								WizardControl,
								Resources.CreationWizardMessageBox_OverwriteExistingReportTemplate,
								Resources.CategoryName,
								MessageBoxButtons.OKCancel,
								MessageBoxIcon.Exclamation);
							if (result == DialogResult.Cancel)
							{
								// Declining the overwrite leaves through the finally without
								// raising WizardFinished or WizardCanceled, so the wizard stays
								// open for another choice.
								return;
							}
						}
					}
				}

				BatchPrintEngine batchEngine = null;
				// The progress dialog is disposed as soon as creation returns and before any error
				// log is shown, so the two dialogs never appear together.
				using (var progressDialog = new WindowsProgressDialog())
				{
					progressDialog.Show(WizardControl);
					batchEngine = new BatchPrintEngine(new ElectronicReportCreationProgressNotifier(progressDialog));
					// An exception thrown here passes through the finally, and neither event below
					// is raised.
					m_ElectronicReport = batchEngine.CreateElectronicReport(
						  WizardContext.SelectedReportDefinition,
						  new BatchReportInjectionCollection(WizardContext.Parent as ISequence),
						  WizardContext.Channel,
						  ItemCache.GetItem(WizardContext.Location) as IParentItem,
						  WizardContext.PrintSettings,
						  BatchMode.Execution);
				}

				if (batchEngine != null && batchEngine.Log.HasError)
				{
					using (var logDlg = new ElectronicReportCreationLogDialog(batchEngine.Log))
					{
						logDlg.ShowDialog(WizardControl);
					}
				}
			}
			finally
			{
				m_IsFreezing = false;
			}

			// A null report is handled as a cancel: WizardCanceled is raised and WizardFinished is
			// not.
			if (m_ElectronicReport == null)
			{
				OnWizardControlView_Cancel(this, new WizardControlEventArgs());
				return;
			}

			// Clearing the selection through the context setter disposes the definition just used.
			// This happens only after a report was created.
			WizardContext.SelectedReportDefinition = null;

			if (WizardFinished != null)
			{
				WizardFinished(this, new EventArgs());
			}
		}

		/// <summary>
		/// Handles the fact that the current control sucessfully validated
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Mivotor.Chromeleon.CommonControls.WizardControl.WizardControlEventArgs"/> instance containing the event data.</param>
		private void OnWizardControlView_SelectionCompleted(object sender, WizardControlEventArgs e)
		{
			// Only these three exception types are reported here. Any other exception from
			// StartFreezing propagates to whatever raised SelectionCompleted.
			try
			{
				// The algorithm-version check runs only when print settings exist and the parent
				// is a sequence. Otherwise freezing starts directly.
				if (m_WizardContext != null && m_WizardContext.PrintSettings != null)
				{
					var sequence = m_WizardContext.Parent as ISequence;
					if (sequence != null && AlgorithmVersionHelper.CheckForFutureAlgorithmVersion(sequence.Injections, true))
					{
						// The selected print settings contain a reprint operation of 
						// a newer algorithm version > cancel
						return;
					}
				}

				StartFreezing();
			}
			catch (ReportTemplateAccessViolationException exception)
			{
				ChromeleonExceptionHandler.ReportError(exception);
			}
			catch (Common.UserManagement.Core.MissingPrivilegeException exception)
			{
				ChromeleonExceptionHandler.ReportError(exception);
			}
			catch (Common.UserManagement.Core.NotInAnyAccessGroupException exception)
			{
				ChromeleonExceptionHandler.ReportError(exception);
			}
		}

		/// <summary>
		/// Handles the fact that the wizard cancel button was clicked
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="Mivotor.Chromeleon.CommonControls.WizardControl.WizardControlEventArgs"/> instance containing the event data.</param>
		private void OnWizardControlView_Cancel(object sender, WizardControlEventArgs e)
		{
			if (WizardCanceled != null)
			{
				WizardCanceled(this, new EventArgs());
			}
		}

		/// <summary>
		/// Displays an error message regarding the current page
		/// and disables the next button navigation
		/// </summary>
		/// <param name="errorTitle">The error title.</param>
		/// <param name="errorMessage">The error message.</param>
		public void SetError(string errorTitle, string errorMessage)
		{
			m_WizardControlView.SetError(errorTitle, errorMessage);
		}

		/// <summary>
		/// Reloads all the pages.
		/// </summary>
		public void ReloadPages()
		{
			m_WizardContext.ReloadPages();
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this); // Instructs the GC not to call the destructor if the object is garbage-collected.
		}

		private void Dispose(bool disposing)
		{
			// Guarded so that repeated Dispose calls release the context and control only once.
			if (!m_IsDisposed)
			{
				if (disposing)
				{
					// Disposing the context also disposes any definition still selected, as well
					// as the wizard page.
					m_WizardContext.Dispose();

					// The handlers are detached before the control is disposed, so the control no
					// longer references this wizard.
					m_WizardControlView.SelectionCompleted -= OnWizardControlView_SelectionCompleted;
					m_WizardControlView.Cancel -= OnWizardControlView_Cancel;
					m_WizardControlView.Dispose();
				}
				m_IsDisposed = true;
			}
		}

		#endregion

		#region

		/// <summary>
		/// Gets a flag whether the freezing process is running
		/// </summary>
		public bool IsFreezing
		{
			get { return m_IsFreezing; }
		}

		#endregion
	}
}
