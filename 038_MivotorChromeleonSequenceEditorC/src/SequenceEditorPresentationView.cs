/*
 * Hosts the sequence editor grid, a control bar and a message bar inside a data presentation
 * frame, and keeps them in step with the frame's current sequence. Setting Sequence passes the
 * value to the grid control. It passes it to the control bar only when the sequence is not
 * file-system based and the license check grants InstrumentOperation. It then moves the grid's
 * current row to the context's current sample. The environment's Notify event drives a save-as,
 * reopen and close path when a trace control closes, and RefreshView reloads the sequence from the
 * context.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Syncfusion.Windows.Forms.Grid;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
	/// <summary>
    /// This class contains all code which is not part of the design.
	/// </summary>
	public partial class SequenceEditorPresentationView : SequenceEditorBaseView
	{
        #region Data members
        private IDataPresentationEnvironment m_Environment;

        private ILicenseClient m_LicenseClient;

        private DataPresentationContextHelper m_ContextHelper;
        private Mivotor.Common.Controls.MultiMessageBarController m_MessageBarController;

        private ISequence m_SelectedSequence;
        #endregion

        #region Properties

        /// <summary>
        /// Built on first read around the designer's message bar, so the base class gets the same
        /// controller instance on every later read.
        /// </summary>
        protected override MultiMessageBarController MessageBarController
        {
            get
            {
                if (this.m_MessageBarController == null)
                {
                    this.m_MessageBarController = new MultiMessageBarController(this.m_MessageBar);
                }

                return this.m_MessageBarController;
            }
        }

        /// <summary>
        /// Stays null until an environment with a context is present. The first helper built is
        /// then cached and kept, even if Environment changes later, until Dispose clears it.
        /// </summary>
        private DataPresentationContextHelper ContextHelper
        {
            get
            {
                if (this.m_ContextHelper == null && Environment != null && Environment.Context != null)
                {
                    this.m_ContextHelper = new DataPresentationContextHelper(Environment.Context);
                }
                return this.m_ContextHelper;
            }
        }

        protected override ISequence SelectedSequence
        {
            get { return this.m_SelectedSequence; }
        }

        /// <summary>
        /// Resolved once from the service locator and cached; Dispose clears the cache so a later
        /// read would resolve it again.
        /// </summary>
        private ILicenseClient LicenseClient
        {
            get
            {
                if (m_LicenseClient == null)
                {
                    m_LicenseClient = ServiceLocator.GetService<ILicenseClient>();
                }
                return m_LicenseClient;
            }
        }

        /// <summary>
        /// Queries the license client with the logon's requested features on every read, with no
        /// caching. It is true only when InstrumentOperation is granted with a count above zero. A
        /// LicenseException yields false, so the control bar is hidden instead of the error
        /// propagating out of the Sequence setter.
        /// </summary>
        private bool IsInstrumentOperation
        {
            get
            {
                try
                {
                    IFeatureSet featureSet = new FeatureSet(LogonData.RequestedLicenses);
                    ILicenseInfo info = LicenseClient.GetLicense(LogonData.LicenseUserIdentification, featureSet);
                    return info.GrantedLicense["InstrumentOperation"] > 0;
                }
                catch (Mivotor.Chromeleon.Common.LicenseManagement.LicenseException)
                {
                    return false;
                }
            }
        }

		/// <summary>
		/// Reports the current record's position in source order, or -1 when no record is current,
		/// so callers see the same index regardless of grid sorting or grouping.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int CurrentInjectionIndex
        {
            get
            {
                if (this.m_SequenceEditorPresentationControl.GroupingGrid.Table.CurrentRecord == null)
                {
                    return -1;
                }
                else
                {
                    return this.m_SequenceEditorPresentationControl.GroupingGrid.Table.CurrentRecord.GetSourceIndex();
                }
            }

            // Negative values are ignored, as are values equal to the current index or at or
            // beyond the record count. For example, with five records, record 1 current and value
            // 3, UnsortedRecords[3] becomes current and its displayed row becomes the only
            // selected range.
            set
            {
                int srcRow = value;

                if (srcRow > -1)
                {
                    Syncfusion.Grouping.RecordsCollection rcs = this.m_SequenceEditorPresentationControl.GroupingGrid.Table.UnsortedRecords;

                    int curRow = this.m_SequenceEditorPresentationControl.GroupingGrid.Table.CurrentRecord != null ?
                        rcs.IndexOf(this.m_SequenceEditorPresentationControl.GroupingGrid.Table.CurrentRecord) : -1;

                    if (srcRow != curRow)
                    {
                        if (srcRow < rcs.Count)
                        {
                            // Replacing the selection right after setting the current record keeps
                            // the highlighted row and the current record in agreement.
                            rcs[srcRow].SetCurrent();
                            ((Syncfusion.Windows.Forms.Grid.GridControlBase)m_SequenceEditorPresentationControl.GroupingGrid.TableControl).Selections.Clear();
                            ((Syncfusion.Windows.Forms.Grid.GridControlBase)m_SequenceEditorPresentationControl.GroupingGrid.TableControl).Selections.SelectRange(GridRangeInfo.Row(((Syncfusion.Grouping.Element)rcs[srcRow]).GetRowIndex()), true);
                        }
					}
				}
        	}
        }
        /// <summary>
        /// Assigning the instance already shown does nothing. While the studio is not closing, the
        /// control bar is shown only for non-file-system sequences with an instrument-operation
        /// license and is hidden otherwise. During closing its visibility is left unchanged.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ISequence Sequence
        {
            get
            {
                return m_SequenceEditorPresentationControl.Sequence;
            }
            set
            {
                if (value != m_SequenceEditorPresentationControl.Sequence)
                {
                    if (!IsClosing)
                    {
                        if (value != null && value.DataSource.Type != DataSourceType.FileSystem)
                        {
                            m_SequenceControlBar.Visible = IsInstrumentOperation;
                        }
                        else
                        {
                            if (m_SequenceControlBar.Visible)
                            {
                                m_SequenceControlBar.Visible = false;
                            }
                        }
                    }
                    // The bar receives the sequence only while it is visible, so a hidden bar
                    // always holds null.
                    m_SequenceEditorPresentationControl.Sequence = value;
                    m_SelectedSequence = value;
                    m_SequenceControlBar.Sequence = m_SequenceControlBar.Visible ? value : null;

                    // Restores the context's current sample as the current row. The bounds check
                    // against Injections.Count keeps an index that is out of range for this
                    // sequence from being applied.
                    if (!IsClosing && value != null)
                    {
                        if (ContextHelper != null && ContextHelper.CurrentSampleIndex >= 0 && ContextHelper.CurrentSampleIndex < value.Injections.Count)
                        {
                            this.CurrentInjectionIndex = ContextHelper.CurrentSampleIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the Notify subscription from the old environment to the new one. Assigning null,
        /// as Dispose does, detaches the handler, and reassigning the same environment leaves
        /// exactly one subscription.
        /// </summary>
        public IDataPresentationEnvironment Environment
        {
            get { return m_Environment; }
            set
            {
                if (m_Environment != null)
                {
                    m_Environment.Notify -= OnEnvironmentNotify;
                }
                m_Environment = value;
                if (m_Environment != null)
                {
                    m_Environment.Notify += OnEnvironmentNotify;
                }
            }
        }

        /// <summary>
        /// With an environment present, closing means the studio state is StudioClosing; without
        /// one, the base class decides.
        /// </summary>
        protected override bool IsClosing
        {
            get 
            { 
                if (Environment == null)
                {
                    return base.IsClosing;
                }
                else
                {
                    return (Environment.State.EnvironmentState == EnvironmentState.StudioClosing);
                }
            }
        }

        protected override bool AllowMessages
        {
            get
            {
                return false;
            }
        }

        internal SequenceEditorViewControl SequenceEditorControl
        {
            get
            {
                return m_SequenceEditorPresentationControl;
            }
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Creates an instance of the SequenceEditorPresentationView
        /// </summary>
        public SequenceEditorPresentationView()
        {
            //Initialize the components
            InitializeComponent();

            // customize theme colors
            m_PanelBorder.BackColor = Syncfusion.Windows.Forms.Office2007Colors.Default.GroupBarBorderColor;

            // set the Change Command Target
            m_SequenceEditorPresentationControl.ChangeCommandTarget = this;
        }
        #endregion

        #region Methods

        protected override void RefreshView()
        {
            // Clearing first makes the setter's change check pass even when the context still
            // holds the same instance. This forces control bar visibility, grid content and the
            // current row to be reapplied.
            this.Sequence = null;

            this.Sequence = ContextHelper != null ? ContextHelper.CurrentSequence : null;
        }

        /// <summary>
        /// Event handler for intercepting all the notifications in the frame environment
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnEnvironmentNotify(object sender, Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameNotification.EventArgs e)
        {
            // Only TraceControlClosing is handled; every other notification is ignored.
            if (e.Notification.Type == Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameNotification.NotificationType.TraceControlClosing)
            {
                //Save the sequence under a new name
                ISequence seq;
                // Only a successful save-as that returns a sequence continues. The new sequence is
                // opened in a frame, switched to the sequence editor category and activated before
                // this frame is closed.
                var success = m_SequenceEditorPresentationControl.TrySaveAs(out seq);
                if (success)
                {
                    if (seq != null)
                    {
                        FrameInfo newframe = FrameManager.OpenFrame(seq);

                        newframe.SelectActiveCategory(CategoryIdentifier.SequenceEditorCategory);
                        newframe.ActivateFrame();
                        // Closing is queued with BeginInvoke so it runs after this notification
                        // handler has returned, rather than tearing down the frame from inside its
                        // own event.
                        this.BeginInvoke(new Action(CloseCurrentFrame));
                    }
                }
            }
        }

        private void CloseCurrentFrame()
        {
            // FrameManager.OpenFrame on this view's Sequence supplies the frame that is closed; a
            // null result closes nothing.
            FrameInfo inf = FrameManager.OpenFrame(Sequence);
            if (inf != null)
            {
                inf.Close(CloseReason.ApplicationExitCall);
            }
        }

        /// <summary>
        /// Unparsable status IDs, and parsed IDs with no case below, return null. The three handled
        /// IDs expose the grid control, its grouping grid and the data environment to command
        /// handlers.
        /// </summary>
        public override object QueryStatus(string statusId, object parameter )
        {
            object returnValue = null;

            SequenceEditorCommands.StatusId id;
            if (Mivotor.Common.Utilities.EnumHelper.TryParse<SequenceEditorCommands.StatusId>(statusId, out id) == true)
            {
                switch (id)
                {
                    case SequenceEditorCommands.StatusId.SequenceEditorViewControl:
                        returnValue = m_SequenceEditorPresentationControl;
                        break;
                    case SequenceEditorCommands.StatusId.SequenceEditorGrid:
                        returnValue = m_SequenceEditorPresentationControl.GroupingGrid;
                        break;
                    case SequenceEditorCommands.StatusId.DataEnvironment:
                        returnValue = Environment;
                        break;
                 }
             }
 
             return returnValue; 
        }
        #endregion

        /// <summary>
        /// Clearing Sequence and Environment through their setters detaches the grid and control
        /// bar from the sequence and unsubscribes from Notify before the cached helpers are
        /// dropped.
        /// </summary>
        protected override void Dispose(bool disposing)
	    {
            if(disposing)
            {
                Sequence = null;
                Environment = null;
                m_ContextHelper = null;
                m_LicenseClient = null;

                if(components != null)
                {
                    components.Dispose();
                }
		    }
		    base.Dispose(disposing);
		}
    }
}
