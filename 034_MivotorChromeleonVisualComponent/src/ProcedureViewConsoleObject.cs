using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Discovery;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
	/// <summary>
	/// ProcedureViewConsoleObject class for the console framework
	/// </summary>
	public class ProcedureViewConsoleObject : ConsoleObjectBase
	{	
		#region Method Section

		/// <summary>
		/// ConsoleObject control overridden to create the new instance for ProcedureConsoleView
		/// </summary>
		/// <returns>The procedure view control of this console object</returns>
		protected override Control Control
		{
			get 
			{
				// The view control is created on first access and kept; Refresh and QueryStatus
				// use the field directly, so they rely on this getter having run first.
				if (m_ProcedureConsoleView == null)
				{
					// Control related to the console object
					// Create the control
					m_ProcedureConsoleView = new ProcedureConsoleView(ConsoleEnvironment);
				}
				return m_ProcedureConsoleView;
			}
		}

		/// <summary>
		/// Id of the console object
		/// </summary>
		protected override ConsoleObjectId ObjectId { get { return ConsoleObjectId.eWorkflowView; } }

		/// <summary>
		/// Supported features on this pane
		/// </summary>
		protected override ConsoleFeatures SupportedFeatures
		{
			get
			{
				ConsoleFeatures features = 
					ConsoleFeatures.ImportFrom |
					ConsoleFeatures.ShowProperties |
					ConsoleFeatures.CreateEworkflow;
                // Rename, Delete and ExportTo need a selected procedure, as in the navigator pane.
                if ( ConsoleEnvironment.SelectedEworkflow != null )
                {
                    features |= ConsoleFeatures.Rename |
                                ConsoleFeatures.Delete |
                                ConsoleFeatures.SendTo;
                }
                // ImportExternalData is handled by the navigator, so this pane offers it only when
                // the navigator does; this assumes the navigator object is registered, as a null
                // result would throw here.
                IConsoleObject navigatorView = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.eWorkflowNavigator);
                ConsoleFeatures navigatorViewFeatures = navigatorView.SupportedFeatures;
                
                if ((navigatorViewFeatures & ConsoleFeatures.ImportExternalData) == ConsoleFeatures.ImportExternalData)
                {
                    features |= ConsoleFeatures.ImportExternalData;
                }
				return features;
			}
		}

		/// <summary>
		/// Creates new instance of ProcedureViewConsoleObject object
		/// </summary>
		/// <param name="consoleEnvironment">Environment for this console object</param>
		public ProcedureViewConsoleObject(IConsoleEnvironment consoleEnvironment) : base(consoleEnvironment)
		{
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
			// Delete, import and rename are forwarded to the navigator pane so both panes act on
			// the same selection and share one implementation.
			ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.eWorkflowNavigator, ConsoleFeatures.Delete, arguments);
		}

		/// <summary>
		/// Feature handler for ConsoleFeatures.ImportFrom
		/// </summary>
		/// <param name="arguments">Filename to restore</param>
		protected override void ImportFrom(params object[] arguments)
		{
			ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.eWorkflowNavigator, ConsoleFeatures.ImportFrom, arguments);
		}

        /// <summary>
        /// Feature handler for ConsoleFeatures.ImportExternalData
        /// Forwards the external import to the procedure navigator
        /// </summary>
        /// <param name="arguments">Arguments specified to the import</param>
        protected override void ImportExternalData(params object[] arguments)
        {
            ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.eWorkflowNavigator, ConsoleFeatures.ImportExternalData, arguments);
        }
        #endregion

        #region Essentual features - only one real object will handle them
		/// <summary>
		/// Feature handler for ConsoleFeatures.CreateEworkflow
		/// Just refreshes the procedure view
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void Refresh(params object[] arguments)
		{
			m_ProcedureConsoleView.RefreshView();
		}

		/// <summary>
		/// Feature handler for ConsoleFeatures.Rename
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void Rename(params object[] arguments)
		{
			ConsoleHelper.InvokeObjectFeature(ConsoleEnvironment, ConsoleObjectId.eWorkflowNavigator, ConsoleFeatures.Rename, arguments);
		}

		/// <summary>
		/// Feature handler for SendTo - backs up the selected procedure
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void SendTo(params object[] arguments)
		{
			// Unlike the navigator, this passes no owner window and does not check the selection
			// first.
			ProcedureHelper.BackupProcedure(ConsoleEnvironment.SelectedEworkflow);
		}

		#endregion
		#region Nested feature to handle selection change - forwards to another Console Object
		/// <summary>
		/// Feature handler for ConsoleFeatures.SelectPreviousPane
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void SelectPreviousPane(params object[] arguments)
		{
			ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.eWorkflowNavigator);
		}

		/// <summary>
		/// Feature handler for ConsoleFeatures.SelectNextPane
		/// </summary>
		/// <param name="arguments">Not used</param>
		protected override void SelectNextPane(params object[] arguments)
		{
			ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject(ConsoleObjectId.eWorkflowNavigator);
		}

		/// <summary>
		/// Console framework passes query status enum to find message to query
		/// </summary>
		/// <param name="status">Query status signifies what data needs to be queried</param>
		/// <returns>Data based on the status enum passed</returns>
		protected override object QueryStatus(ConsoleObjectStatus status)
		{
			switch (status)
			{
				case ConsoleObjectStatus.QueryImplementorUris:	//Returns the current instrument uri
					// Without a current instrument there is no implementor URI, so null is
					// returned rather than an empty list.
					if (m_ProcedureConsoleView.CurrentInstrument == null)
					{
						return null;
					}
					// A single-item list holding the application URI of the instrument shown in
					// the view.
					return new List<Uri>() { m_ProcedureConsoleView.CurrentInstrument.ApplicationUri };
				default:
					// Other status queries get the default answer from the base class.
					return base.QueryStatus(status);
			}
		}

		#endregion
		#endregion

		#region Private data
		private ProcedureConsoleView m_ProcedureConsoleView = null;
		#endregion
    }
}
