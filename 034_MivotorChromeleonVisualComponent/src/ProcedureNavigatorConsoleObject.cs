using System;
using System.Windows.Forms;
using System.Globalization;

using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Discovery;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	/// <summary>
	/// ProcedureNavigatorConsoleObject class for the console framework
	/// </summary>
	public class ProcedureNavigatorConsoleObject : ConsoleObjectBase
	{	
		#region Method Section

		/// <summary>
		/// ConsoleObject control overridden to create the new instance for ProcedureListControl
		/// </summary>
		/// <returns>The procedure list control of this console object</returns>
		protected override Control Control
		{
			get 
			{
				// The list control is created on first access and kept for the life of this
				// object; handlers below use the field directly, so they rely on this getter
				// having run first.
				if (m_ProcedureListControl == null)
				{
					// Control related to the console object
					// Create the control
					m_ProcedureListControl = new ProcedureListControl(ConsoleEnvironment);
				}
				return m_ProcedureListControl;
			}
		}

		/// <summary>
		/// Id of the console object
		/// </summary>
		protected override ConsoleObjectId ObjectId { get { return ConsoleObjectId.eWorkflowNavigator; } }

		/// <summary>
		/// Supported features on this pane
		/// </summary>
		protected override ConsoleFeatures SupportedFeatures
		{
			get
			{
				// These features are offered whatever the selection; the ones added below need a
				// selected procedure.
				ConsoleFeatures features = 
					ConsoleFeatures.ImportExternalData |
						ConsoleFeatures.ImportFrom |
						ConsoleFeatures.ShowProperties |
						ConsoleFeatures.CreateEworkflow;
                // Rename, Delete and ExportTo act on the selected procedure, so they are offered
                // only when one exists.
                if ( ConsoleEnvironment.SelectedEworkflow != null )
                {
                    features |= ConsoleFeatures.Rename |
                                ConsoleFeatures.Delete |
                                ConsoleFeatures.SendTo;
                }
                return features;
			}
		}

		/// <summary>
		/// Creates new instance of ProcedureNavigatorConsoleObject object
		/// </summary>
		/// <param name="consoleEnvironment">Environment for this console object</param>
		public ProcedureNavigatorConsoleObject(IConsoleEnvironment consoleEnvironment) : base(consoleEnvironment)
		{
		}

		/// <summary>
		/// Override call to check if console can be closed
		/// </summary>
		/// <param name="reason">Can be ignored - not used</param>
		/// <returns>True - if close is OK, false - if Procedure Editor fails to close or prompt for saving</returns>
		protected override bool CanClose(CloseReason reason)
		{
			// Closing is refused when any open procedure editor does not close, so unsaved edits
			// are not lost with the pane.
			return ProcedureEditorManager.Instance.CloseOpenEditors();
		}

		#region Compulsory features which are always enabled

		/// <summary>
		/// Feature handler for ConsoleFeatures.CreateEworkflow
		/// Invoke property tool window with new instance
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void CreateEworkflow(params object[] arguments)
		{
			ProcedureHelper.InvokeProcedureEditor(); // no data to pass to this method
		}

		#endregion
        
        #region Performed by ProcedureNavigator or ProcedureView (depended on focus)
		/// <summary>
		/// Feature handler for ConsoleFeatures.Delete
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void Delete(params object[] arguments)
		{
			m_ProcedureListControl.DeleteSelectedProcedure();
		}

		/// <summary>
		/// Feature handler for ConsoleFeatures.ImportFrom
		/// </summary>
		/// <param name="arguments">Filename to restore</param>
		protected override void ImportFrom(params object[] arguments)
		{
			// Reading Control here also creates the list control if it does not exist yet, so the
			// field used below is set.
			IWin32Window win = null;
			if(Control != null)
			{
				// The owning form, or null if the control is not yet on one, parents any dialogs
				// the restore shows.
				win = Control.FindForm();
			}
			// With a file name the restore uses it directly; without one the list control chooses
			// the file itself.
			if(arguments.Length > 0)
			{
				m_ProcedureListControl.RestoreProcedure(arguments[0].ToString(), win);
			}
			else
			{
				m_ProcedureListControl.RestoreProcedure(win);
			}
		}

        /// <summary>
        /// Feature handler for ConsoleFeatures.ImportExternalData
        /// Invokes the external import for the parent of the current selected item
        /// </summary>
        /// <param name="args">Not used</param>
        protected override void ImportExternalData(params object[] args)
        {
            // The import goes to the parent of the selected item, so with nothing selected there
            // is no destination and a warning is shown instead.
            if (ConsoleEnvironment.SelectedDataItem != null)
            {
                ConsoleHelper.PerformExternalDataImport(ConsoleHelper.GetParentUrl(ConsoleEnvironment.SelectedDataItem));
            }
            else
            {
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture, Properties.Resources.NoImportDestination),
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion

        #region Essentual features - only one real object will handle them
		/// <summary>
		/// Feature handler for ConsoleFeatures.CreateEworkflow
		/// Just refreshes the procedure list
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void Refresh(params object[] arguments)
		{
			m_ProcedureListControl.RefreshList();
		}

		/// <summary>
		/// Feature handler for ConsoleFeatures.Rename
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void Rename(params object[] arguments)
		{
			m_ProcedureListControl.RenameSelectedProcedure();
		}

		/// <summary>
		/// Feature handler for SendTo - backs up the selected procedure
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void SendTo(params object[] arguments)
		{
			IWin32Window win = null;
			if(Control != null)
			{
				win = Control.FindForm();
			}
			// With no selected procedure there is nothing to back up, so the call is skipped
			// without a message.
			if(ConsoleEnvironment.SelectedEworkflow != null)
			{
				ProcedureHelper.BackupProcedure(ConsoleEnvironment.SelectedEworkflow, win);
			}
		}
		#endregion
		#region Nested feature to handle selection change - forwards to another Console Object
		/// <summary>
		/// Feature handler for ConsoleFeatures.SelectPreviousPane
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void SelectPreviousPane(params object[] arguments)
		{
			// Both previous and next lead to the procedure view, as this console has only the two
			// panes.
			ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.eWorkflowView);
		}

		/// <summary>
		/// Feature handler for ConsoleFeatures.SelectNextPane
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void SelectNextPane(params object[] arguments)
		{
			ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.eWorkflowView);
		}

		/// <summary>
		/// Feature handler for ConsoleFeatures.SelectItem
		/// </summary>
		/// <param name="arguments">IProcedure to be selected</param>
		protected override void SelectItem(params object[] arguments)
		{
            // Arguments that are missing or not an IProcedure are ignored and the selection stays
            // as it is.
            if (arguments.Length > 0 && (arguments[0] as IProcedure) != null)
            {
                ((ProcedureListControl)Control).SelectProcedure(arguments[0] as IProcedure);
            }
		}
		#endregion
		#endregion
  
		#region Private data
		private ProcedureListControl m_ProcedureListControl = null;
		#endregion
	}
}
