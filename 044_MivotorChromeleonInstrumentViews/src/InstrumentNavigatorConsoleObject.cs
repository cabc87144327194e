using System;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.ConsoleFramework;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Console object that represents the Instrument Navigator
    /// </summary>
    public class InstrumentNavigatorConsoleObject : ConsoleObjectBase
    {
        #region Fields

        // Control containing the OutlookInstrumentView (only created when accessed)
        private OutlookInstrumentView m_InstrumentListControl;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="consoleEnvironment">Console manager of this console object.</param>
        public InstrumentNavigatorConsoleObject (IConsoleEnvironment consoleEnvironment)
            : base (consoleEnvironment)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the ControlTemplate for this console object.
        /// </summary>
        protected override Control Control
        {
            // The view is created on first access and reused afterwards.
            get
            {
                if (m_InstrumentListControl == null)
                {
                    m_InstrumentListControl = new OutlookInstrumentView (ConsoleEnvironment);
                }

                return m_InstrumentListControl;
            }
        }

        /// <summary>
        /// Returns the unique ID of this specific Console Object.
        /// </summary>
        protected override ConsoleObjectId ObjectId
        {
            get { return ConsoleObjectId.InstrumentNavigator; }
        }

        /// <summary>
        /// Returns the supported ConsoleFeatures for this Console Object.
        /// </summary>
        protected override ConsoleFeatures SupportedFeatures
        {
            get
            {
                // These features match the ImportExternalData, SendTo, ImportFrom and Refresh
                // overrides below.
                return
                    ConsoleFeatures.ImportExternalData |
                        ConsoleFeatures.SendTo |
                            ConsoleFeatures.ImportFrom |
                                ConsoleFeatures.Refresh;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Cancel closing of the Instrument Navigator view if the dependent forms cannot be closed.
        /// </summary>
        /// <param name="reason">The cause of the pending close operation.</param>
        /// <returns><see langword="true"/> if the close operation is allowed to proceed; <see langword="false"/> otherwise.</returns>
        protected override bool CanClose (CloseReason reason)
        {
            // The dependent forms are closed first.
            if (FormManager<InstrumentViewForm>.HasInstance && !InstrumentViewFormManager.Instance.CloseAllForms ())
            {
                return false;
            }

            if (FormManager<InstrumentLogForm>.HasInstance && !InstrumentLogFormManager.Instance.CloseAllForms ())
            {
                return false;
            }

            if (FormManager<EditorForm>.HasInstance && !PanelEditorFormManager.Instance.CloseAllForms ())
            {
                return false;
            }

            return base.CanClose (reason);
        }

        /// <summary>
        /// Import component definitions into the AppName Archive
        /// </summary>
        /// <param name="arguments">Optional arguments.</param>
        protected override void ImportFrom (params object[] arguments)
        {
            // Import, refresh and send-to are carried out by the archive pane, not here.
            ConsoleHelper.InvokeObjectFeature (ConsoleEnvironment, ConsoleObjectId.InstrumentView, ConsoleFeatures.ImportFrom, arguments);
        }

        /// <summary>
        /// Import controling information into the selected directory.
        /// </summary>
        /// <param name="arguments">Optional arguments.</param>
        protected override void ImportExternalData (params object[] arguments)
        {
            // The parent URL of the selected item is the import destination. With nothing
            // selected, there is no destination, so only a warning is shown.
            if (ConsoleEnvironment.SelectedDataItem != null)
            {
                ConsoleHelper.PerformExternalDataImport (ConsoleHelper.GetParentUrl (ConsoleEnvironment.SelectedDataItem));
            }
            else
            {
                MessageBox.Show (
                    string.Format (
                        CultureInfo.CurrentCulture,
                        Properties.Resources.NoImportDestination
                        ),
                        Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation
                    );
            }
        }

        /// <summary>
        /// Refresh the instrument navigator tree
        /// </summary>
        /// <param name="arguments">Optional arguments.</param>
        protected override void Refresh (params object[] arguments)
        {
            ConsoleHelper.InvokeObjectFeature (ConsoleEnvironment, ConsoleObjectId.InstrumentView, ConsoleFeatures.Refresh, arguments);
        }

        /// <summary>
        /// Send a selected item to another module
        /// </summary>
        /// <param name="arguments">Optional arguments.</param>
        protected override void SendTo (params object[] arguments)
        {
            ConsoleHelper.InvokeObjectFeature (ConsoleEnvironment, ConsoleObjectId.InstrumentView, ConsoleFeatures.SendTo, arguments);
        }

        /// <summary>
        /// Selects the previous pane.
        /// </summary>
        /// <param name="arguments">Optional arguments.</param>
        protected override void SelectPreviousPane (params object[] arguments)
        {
            // Both the previous and the next pane are the archive pane.
            ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject (ConsoleObjectId.InstrumentView);
        }

        /// <summary>
        /// Selects the next pane.
        /// </summary>
        /// <param name="arguments">Optional arguments.</param>
        protected override void SelectNextPane (params object[] arguments)
        {
            ConsoleEnvironment.SelectedObject = ConsoleEnvironment.GetConsoleObject (ConsoleObjectId.InstrumentView);
        }

        #endregion


        /// <summary>
        /// Handles item requests coming from outside the console.
        /// </summary>
        /// <param name="arguments">Optional arguments.</param>
        protected override void SelectItem(params object[] arguments)
        {
            if (arguments.Length > 0)
            {
                // Only a Uri in the first argument selects an instrument. Any other arguments are
                // ignored.
                if (arguments[0] is Uri uri)
                {
                    ((OutlookInstrumentView)Control).SelectInstrument(uri);
                }
            }
        }
    }
}
