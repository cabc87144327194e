/*
 * Builds the ribbon tab for the electronic report view and keeps its buttons in step with the
 * report control. Each button state is found by building a command object and asking the command
 * target whether it may execute it. The target is the report control passed to the constructor. A
 * click builds the same kind of command, asks again and executes it only on a Yes. Status events
 * from the context helper and from the report control trigger targeted refreshes, and LockRibbon
 * and UnlockRibbon let a caller disable the groups and later recompute them.
 */
#region using
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Syncfusion.Windows.Forms;
using System.Globalization;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Data;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// The control itself only hosts the designer-built merge container; callers get the ribbon
    /// content through RibbonTab. The constructor needs an environment whose Context feeds the
    /// helper, and a report control that also serves as the change command target.
    /// </summary>
    internal class ElectronicReportRibbonTab:UserControl
    {
        #region member fields
        /// <summary>
        /// The ribbon tab.
        /// </summary>
        private ToolStripTabItem m_RibbonTabItem = null;
        /// <summary>
        /// The command target.
        /// </summary>
        private IChangeCommandTarget m_ChangeCommandTarget = null;

        /// <summary>
        /// The Data presentation view environmeet.
        /// </summary>
        private IDataPresentationEnvironment m_Environment = null;

        /// <summary>
        /// Helper object handling context related changes.
        /// </summary>
        private DataPresentationContextHelper m_ContextHelper = null;

        /// <summary>
        /// The electronic report view.
        /// </summary>
        private ElectronicReportControl m_ElectronicReportView = null;
        /// <summary>
        /// False only while UpdateZoomButtons rewrites the Checked marks of the zoom menu items.
        /// OnZoomItemCheckedChanged returns at once during that window, so checking items from code
        /// sends no ChangeZoomFactor commands back to the report control.
        /// </summary>
        private bool m_HandleZoomItemControlEvents = true;
        #endregion

        #region designer fields
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds the five ribbon groups; RibbonTab hands this container to the tab item as its
        /// panel and copies its Text as the tab caption.
        /// </summary>
        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExNavigation;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemInjection;
        private System.Windows.Forms.ToolStripButton toolStripButtonPreviousInjection;
        private System.Windows.Forms.ToolStripButton toolStripButtonPreviousPage;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemPage;
        private System.Windows.Forms.ToolStripButton toolStripButtonNextInjection;
        private System.Windows.Forms.ToolStripButton toolStripButtonNextPage;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExPrint;
        private System.Windows.Forms.ToolStripButton toolStripButtonPrint;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExSignature;
        /// <summary>
        /// One button serves the submit, review and approve steps. UpdateSignatureButtons swaps its
        /// text and image and stores the target state in Tag, which the click handler reads.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButtonChangeSignStatus;
        private System.Windows.Forms.ToolStripButton toolStripButtonRemoveSignature;
        private System.Windows.Forms.ToolStripButton toolStripButtonVerifySignature;
        private System.Windows.Forms.ToolStripButton toolStripButtonPDFExport;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExZoomGroup;
        /// <summary>
        /// Its eight menu items carry their zoom factor as an invariant-culture string in Tag, from
        /// "0.25" to "2". These strings are compared against the current factor and converted into
        /// new factors.
        /// </summary>
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownZoomFactor;
        private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom25;
        private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom50;
        private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom75;
        private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom100;
        private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom125;
        private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom150;
        private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom175;
        private System.Windows.Forms.ToolStripMenuItem toolStripDropDownButtonZoom200;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelZoom;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoomIn;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoom100;
        private System.Windows.Forms.ToolStripButton toolStripButtonZoomOut;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExElectronicReport;
        private System.Windows.Forms.ToolStripLabel toolStripLabelUpdate1;
        private System.Windows.Forms.ToolStripButton toolStripButtonUpdateElectronicReport;
        private System.Windows.Forms.ToolStripLabel toolStripLabelUpdate2;
        #endregion

        #region constructors
        public ElectronicReportRibbonTab(IDataPresentationEnvironment environment, ElectronicReportControl electronicReportView)
        {
            // Must come first, since every later step reads or wires the designer-created
            // controls.
            InitializeComponent();
            
            m_Environment = environment;
            // The helper watches the environment's context; its "ContextSample" and
            // "CurrentPageChanged" events drive the navigation refreshes.
            m_ContextHelper = new DataPresentationContextHelper(
                                                    environment.Context);
           
            m_ContextHelper.StatusChanged += OnContextHelper_StatusChanged;
            // The same report control acts as command target and as the view used for printing and
            // PDF export. The target must be set before InitializeKeyTipps, which returns early
            // when it is null.
            m_ChangeCommandTarget = electronicReportView;
            m_ChangeCommandTarget.StatusChanged += OnChangeCommandTarget_StatusChanged;

            //init the member fields
            m_ElectronicReportView = electronicReportView;
            //Initialize the KeyTipps
            InitializeKeyTipps();
            // Runs after InitializeComponent has applied the resource texts, because it copies
            // each group's Text.
            InitCollapsedGroupText();
            
            // Sets the initial enabled states, so the buttons do not keep their designer defaults
            // until the first status event arrives.
            UpdateCurrentState();
        }
        #endregion

        #region IDataPresentationRibbonTab
        /// <summary>
        /// The ribbon tab item which contains all ribbon contents.
        /// </summary>
        public ToolStripTabItem RibbonTab
        {
            get
            {
                // Created lazily on first access, which the constructor already triggers through
                // InitializeKeyTipps when an accelerator is available. Later calls return the same
                // instance.
                if (m_RibbonTabItem == null)
                {
                    // create the tab item
                    m_RibbonTabItem = new ToolStripTabItem();
                    m_RibbonTabItem.Panel = ribbonPanelMergeContainer;
                    m_RibbonTabItem.Text = ribbonPanelMergeContainer.Text;
                    m_RibbonTabItem.FixTabItemAssignment();
                }
                return m_RibbonTabItem;
            }
        }
        #endregion
        #region private properties

        /// <summary>
        /// Each of these four properties builds a fresh navigation command and reports true only
        /// when MayExecute answers Yes. Any other result disables the matching button.
        /// </summary>
        private bool HasNextInjection
        {
            get
            {
                if (m_ChangeCommandTarget.MayExecute(CreateNextInjectionCommand()) == MayExecuteResult.Yes)
                {
                    return true;
                }
                return false;
            }
        }
        private bool HasPreviousInjection
        {
            get
            {
                if (m_ChangeCommandTarget.MayExecute(CreatePreviousInjectionCommand()) == MayExecuteResult.Yes)
                {
                    return true;
                }
                return false;
            }
        }
        private bool HasPreviousPage
        {
           get
            {
                if (m_ChangeCommandTarget.MayExecute(CreatePreviousPageCommand()) == MayExecuteResult.Yes)
                {
                    return true;
                }
                return false;
            }
        }
        private bool HasNextPage
        {
            get
            {
                if (m_ChangeCommandTarget.MayExecute(CreateNextPageCommand()) == MayExecuteResult.Yes)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Disables the signature, navigation, print and zoom groups without touching the
        /// individual buttons, so UnlockRibbon can restore them by a full recompute.
        /// </summary>
        public void LockRibbon()
        {
            //disable all ribbon groups
            EnableRibbonGroups(false);
        }
        /// <summary>
        /// Re-enables through UpdateCurrentState rather than enabling every group, so groups and
        /// buttons come back only as far as the current report and target allow.
        /// </summary>
        public void UnlockRibbon()
        {
            UpdateCurrentState();
        }
        #endregion
        #region private methods
        /// <summary>
        /// First switches the groups as a whole, then sets each button from the target's MayExecute
        /// answers. Call it after anything that can change the report, the sheet or the previewer.
        /// </summary>
        private void UpdateCurrentState()
        {
            // lock, if there is not report
            if (m_ContextHelper.CurrentElectronicReport == null)
            {
                EnableRibbonGroups(false);
            }
            else
            {
                EnableRibbonGroups(true);
            }

            // The report update group is not switched by EnableRibbonGroups, so its button depends
            // only on its own recreate check below.
            UpdateElectronicReportButtons();
            UpdateSignatureButtons();

            UpdateSampleNavigationButtons();
            UpdatePageNavigationButtons();

            UpdateZoomButtons();
        }
       
        private void UpdateElectronicReportButtons()
        {
            // Enabled only on a Yes; every other MayExecuteResult disables the update button.
            if (m_ChangeCommandTarget.MayExecute(CreateRecreateElectronicReportCommand()) == MayExecuteResult.Yes)
            {
                toolStripButtonUpdateElectronicReport.Enabled = true;
            }
            else
            {
                toolStripButtonUpdateElectronicReport.Enabled = false;
            }
        }

        private void UpdateSignatureButtons()
        {
            // Text from the target explaining why signing is blocked. It is null when the target
            // supplies none, and the tooltips then stay off.
            string toolTipForSignatureButtons = m_ChangeCommandTarget.QueryStatusObject<string>("Signature_ToolTipTextSignatureButtons", null);
            // Key tip for the submit case; the review and approve branches overwrite it with "R"
            // or "A", and the disabled case keeps "S".
            string superAcceleratorText = "S";
            #region SignProcess different buttons: Submit, Review, Approve
            //--------Signing Process------------------
            //submit
            if (m_ChangeCommandTarget.MayExecute(CreateChangeSignStatusCommand(SignatureStates.Unsigned, SignatureStates.Submitted)) == MayExecuteResult.Yes)
            {
                // The transitions are probed in the order Unsigned to Submitted, Submitted to
                // Reviewed, then Reviewed to Approved, and the first one the target allows decides
                // the button. If only the second probe passes, the button reads as review with key
                // tip R.
                toolStripButtonChangeSignStatus.Text = Resources.SignatureSubmit;
                toolStripButtonChangeSignStatus.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.SignatureSubmit_32x32;

                // Tag holds only the target state; OnSignatureButtonClick pairs it with the status
                // queried at click time to build the command it executes.
                toolStripButtonChangeSignStatus.Tag = SignatureStates.Submitted;
                toolStripButtonChangeSignStatus.Enabled = true;
                
            }
            else if (m_ChangeCommandTarget.MayExecute(CreateChangeSignStatusCommand(SignatureStates.Submitted, SignatureStates.Reviewed)) == MayExecuteResult.Yes)
            {
                toolStripButtonChangeSignStatus.Text = Resources.SignatureReview;
                toolStripButtonChangeSignStatus.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.SignatureReview_32x32;

                toolStripButtonChangeSignStatus.Tag = SignatureStates.Reviewed;
                toolStripButtonChangeSignStatus.Enabled = true;
                superAcceleratorText = "R";
            }
            else if (m_ChangeCommandTarget.MayExecute(CreateChangeSignStatusCommand(SignatureStates.Reviewed, SignatureStates.Approved)) == MayExecuteResult.Yes)
            {
                toolStripButtonChangeSignStatus.Text = Resources.SignatureApprove;
                toolStripButtonChangeSignStatus.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.SignatureApprove_32x32;

                toolStripButtonChangeSignStatus.Tag = SignatureStates.Approved;
                toolStripButtonChangeSignStatus.Enabled = true;
                superAcceleratorText = "A";
            }
            else
            {
                // When no step is allowed, the button falls back to the submit look. The null Tag
                // makes a click do nothing.
                toolStripButtonChangeSignStatus.Enabled = false;
                toolStripButtonChangeSignStatus.Text = Resources.SignatureSubmit;
                toolStripButtonChangeSignStatus.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.SignatureSubmit_32x32;

                toolStripButtonChangeSignStatus.Tag = null;
            }


            #endregion

            //----- remove signature button-----
            if (m_ChangeCommandTarget.MayExecute(CreateChangeSignStatusCommand(SignatureStates.Reviewed, SignatureStates.Unsigned)) == MayExecuteResult.Yes)
            {
                // The probe uses the Reviewed-to-Unsigned transition whatever the current status
                // is. A click instead builds current status to Unsigned.
                toolStripButtonRemoveSignature.Enabled = true;
                toolStripButtonRemoveSignature.ToolTipText = string.Empty;
            }
            else
            {
                toolStripButtonRemoveSignature.Enabled = false;
            }
            //------verify signature button------
            if (m_ChangeCommandTarget.MayExecute(CreateVerifySignatureCommand()) == MayExecuteResult.Yes)
            {
                toolStripButtonVerifySignature.Enabled = true;
                toolStripButtonVerifySignature.ToolTipText = string.Empty;
            }
            else
            {
                toolStripButtonVerifySignature.Enabled = false;
            }
            //the file can be signed but not with the active account
            toolStripButtonChangeSignStatus.ToolTipText = toolTipForSignatureButtons;
            // Item tooltips on the signature group show only when the change button is disabled
            // and the target gave a reason. An enabled button with a reason, or a disabled one
            // with null text, both leave them off.
            if (!toolStripButtonChangeSignStatus.Enabled && !string.IsNullOrEmpty(toolTipForSignatureButtons))
            {
                toolStripExSignature.ShowItemToolTips = true;
            }
            else
            {
                toolStripExSignature.ShowItemToolTips = false;
            }
            // Re-registers the change button's key tip on every refresh, because its letter
            // depends on which signing step is current.
            SuperAccelerator superAcceleratorControl = m_ChangeCommandTarget.QueryStatus("KeyAccelerator") as SuperAccelerator;
            if (superAcceleratorControl != null)
            {
                superAcceleratorControl.SetAccelerator(toolStripButtonChangeSignStatus, superAcceleratorText);
            }
        }
        // refreshes the sample navigation button accessibiltiy state
        private void UpdateSampleNavigationButtons()
        {
            try
            {
                //do not use CanExecute to avoid immediate update of values when switching between page, but use test with query status, which allows detailed messages to appear when button is disabled.
                toolStripButtonPreviousInjection.Enabled = HasPreviousInjection;
                toolStripButtonNextInjection.Enabled = HasNextInjection;
            }
            catch (Exception exception)
            {
                // Errors from the target while probing go to the environment's handler instead of
                // escaping into the status event or refresh that called this.
                m_Environment.HandleError(null, exception, true);
            }
        }
        /// <summary>
        /// Update the visible state of the page navigation group.
        /// </summary>
        private void UpdatePageNavigationButtons()
        {
            // Unlike the sample buttons, these probes are not wrapped in a try block, so an
            // exception here reaches the caller.
            toolStripButtonPreviousPage.Enabled = HasPreviousPage;
            toolStripButtonNextPage.Enabled = HasNextPage;
        }
        /// <summary>
        /// Update the zoom factor buttons and drop down button accessibility and selection status.
        /// </summary>
        private void UpdateZoomButtons()
        {
            // Suppresses the checked-changed handler while the marks are rewritten below; every
            // path reaches the reset at the end.
            m_HandleZoomItemControlEvents = false;
            // A null answer leaves the zoom group exactly as it was. Any other answer must be a
            // boxed double for the cast below.
            object o = m_ChangeCommandTarget.QueryStatus("ZoomFactor", null);
            if (o != null)
            {
                double zoomFactor = (double)o;
                toolStripExZoomGroup.Enabled = true;
                ToolStripMenuItem menuItem;
                foreach (ToolStripItem toolStripItem in toolStripDropDownZoomFactor.DropDownItems)
                {
                    menuItem = toolStripItem as ToolStripMenuItem;
                    if (menuItem != null && menuItem.Tag != null)
                    {
                        // Exact comparison: with a zoom factor of 1.5 only the item tagged "1.5"
                        // is checked, and a factor such as 1.3 leaves every item unchecked.
                        if (Convert.ToDouble(menuItem.Tag, CultureInfo.InvariantCulture) == zoomFactor)
                        {
                            menuItem.Checked = true;
                        }
                        else
                        {
                            menuItem.Checked = false;
                        }
                    }
                }
                // A ChangeZoomFactor command from 1.0 to 1.0 serves as a probe for whether zooming
                // is possible at all. If it is not, the whole group is disabled again after being
                // enabled above.
                if (m_ChangeCommandTarget.MayExecute(CreateZoomCommand(1.0, 1.0)) == MayExecuteResult.Yes)
                {
                    // When zooming is possible, the drop-down and the reset button are enabled
                    // outright. Zoom in and zoom out each get their own probe, so at a limit only
                    // one of them goes grey.
                    toolStripDropDownZoomFactor.Enabled = true;
                    toolStripButtonZoom100.Enabled = true;
                    if (m_ChangeCommandTarget.MayExecute(CreateZoomInCommand()) == MayExecuteResult.Yes)
                    {
                        toolStripButtonZoomIn.Enabled = true;
                    }
                    else
                    {
                        toolStripButtonZoomIn.Enabled = false;
                    }
                    if (m_ChangeCommandTarget.MayExecute(CreateZoomOutCommand()) == MayExecuteResult.Yes)
                    {
                        toolStripButtonZoomOut.Enabled = true;
                    }
                    else
                    {
                        toolStripButtonZoomOut.Enabled = false;
                    }
                }
                else
                {
                    toolStripExZoomGroup.Enabled = false;
                }
            }
            // Restored so user clicks on the zoom items again produce commands.
            m_HandleZoomItemControlEvents = true;
        }
        #endregion

        #region Command Helpers
        /// <summary>
        /// Enable/disable ribbon groups.
        /// </summary>
        private void EnableRibbonGroups(bool enable)
        {
            // Only these four groups are switched; the report update group keeps its state.
            toolStripExSignature.Enabled = enable;
            toolStripExNavigation.Enabled = enable;
            toolStripExPrint.Enabled = enable;
            toolStripExZoomGroup.Enabled = enable;
        }
        /// <summary>
        /// Goto the next sample in the electronic report
        /// </summary>
        private void GotoNextSample()
        {
            // Re-checks MayExecute at click time, because the target's state can change between
            // the last refresh and the click. When the answer is not Yes nothing happens.
            IChangeCommand command = CreateNextInjectionCommand();
            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }

        }
        /// <summary>
        /// Goto the previous sample in the electronic report
        /// </summary>
        private void GotoPreviousSample()
        {
            IChangeCommand command = CreatePreviousInjectionCommand();
            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }

        }

        /// <summary>
        /// Goto the next page in the electronic report
        /// </summary>
        private void GotoNextPage()
        {
            IChangeCommand command = CreateNextPageCommand();
            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }
        /// <summary>
        /// Goto the previous page in the electronic report
        /// </summary>
        private void GotoPreviousPage()
        {
            IChangeCommand command = CreatePreviousPageCommand();
            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }
 
        /// <summary>
        /// Goto the next sample
        /// </summary>
        private void GotoNextInjection()
        {
            // Builds the same command and applies the same check as GotoNextSample.
            IChangeCommand command = CreateNextInjectionCommand();
            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }
        /// <summary>
        /// Goto the previous Injection
        /// </summary>
        private void GotoPreviousInjection()
        {
            IChangeCommand command = CreatePreviousInjectionCommand();
            if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }
        /// <summary>
        /// Gets the Super Accelerator and Set the Keys to the ribbon Tabs and tabitem
        /// </summary>
        private void InitializeKeyTipps()
        {
            // Without a target, or when the target does not return a SuperAccelerator for
            // "KeyAccelerator", no key tips are set at all.
            if (m_ChangeCommandTarget == null)
                return;
            SuperAccelerator superAcceleratorControl = m_ChangeCommandTarget.QueryStatus("KeyAccelerator") as SuperAccelerator;
            //test if the super accelerator go through with the request
            if (superAcceleratorControl == null)
                return;
            //set the acceleratore keys for the tabpages
            superAcceleratorControl.SetAccelerator(RibbonTab, "TH");
            //set the key Tipps
            //ElectronicReport
            superAcceleratorControl.SetAccelerator(toolStripButtonUpdateElectronicReport, "U");
            //signature
            superAcceleratorControl.SetAccelerator(toolStripButtonRemoveSignature, "D");
            // The change-status button gets its key tip in UpdateSignatureButtons instead, since
            // its letter follows the current signing step.
            superAcceleratorControl.SetAccelerator(toolStripButtonVerifySignature, "V");
            //print
            superAcceleratorControl.SetAccelerator(toolStripButtonPrint, "PR");
            superAcceleratorControl.SetAccelerator(toolStripButtonPDFExport, "EX");
            //Sample Navigation
            superAcceleratorControl.SetAccelerator(toolStripButtonPreviousInjection, "IP");
            superAcceleratorControl.SetAccelerator(toolStripButtonNextInjection, "IN");
            //Page navigation
            superAcceleratorControl.SetAccelerator(toolStripButtonPreviousPage, "PP");
            superAcceleratorControl.SetAccelerator(toolStripButtonNextPage, "PN");
            //Zoom
            superAcceleratorControl.SetAccelerator(toolStripDropDownZoomFactor, "ZM");
            superAcceleratorControl.SetAccelerator(toolStripButtonZoomIn, "+");
            superAcceleratorControl.SetAccelerator(toolStripButtonZoom100, "Z1");
            superAcceleratorControl.SetAccelerator(toolStripButtonZoomOut, "-");
        }
        private void InitCollapsedGroupText()
        {
            // A collapsed group shows the same caption on its drop-down button as the expanded
            // group does.
            toolStripExElectronicReport.CollapsedDropDownButtonText = toolStripExElectronicReport.Text;
            toolStripExSignature.CollapsedDropDownButtonText = toolStripExSignature.Text;
            toolStripExNavigation.CollapsedDropDownButtonText = toolStripExNavigation.Text;
            toolStripExPrint.CollapsedDropDownButtonText = toolStripExPrint.Text;
            toolStripExZoomGroup.CollapsedDropDownButtonText = toolStripExZoomGroup.Text;
           
        }
        #endregion

        #region eventhandler
        #region context helper events
        /// <summary>
        /// Changes to the environment occurred.
        /// </summary>
        private void OnContextHelper_StatusChanged(
            object sender,
            StatusChangedEventArgs e)
        {
            // Status ids other than the two cases below are ignored.
            switch (e.StatusId)
            {
                // A new sample can change both the sample position and the pages available, so
                // both navigation pairs are refreshed.
                case "ContextSample":
                    {
                        UpdateSampleNavigationButtons();
                        UpdatePageNavigationButtons();
                    }
                    break;
                case "CurrentPageChanged":
                    {
                       
                            UpdatePageNavigationButtons();
                       
                        
                    }
                    break;
            }
        }
        #endregion

        #region change command target events
        /// <summary>
        /// Changes to the electronic report control occurred.
        /// </summary>
        private void OnChangeCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            switch (e.StatusId)
            {
                // A new sheet or a freshly initialised print previewer can affect every group, so
                // all groups and buttons are recomputed.
                case "SheetChanged":
                case "PrintPreviewerInitialized":
                    {
                        UpdateCurrentState();
                    }
                    break;
                // A page change only affects the page buttons; the sample buttons are left alone.
                case "CurrentPageChanged":
                    {

                       
                            UpdatePageNavigationButtons();
                        
                    }
                    break;
                // Refreshes the zoom marks under the suppression flag, so the report's own zoom
                // change is not echoed back as a new command.
                case "ZoomFactorChanged":
                    {
                        UpdateZoomButtons();
                    }
                    break;
                //Signature
                case "Signature_SignStatusChanged":
                    {
                        // Signing state changes affect only the signature group, including the
                        // change button's text, Tag and key tip.
                        UpdateSignatureButtons();
                    }
                    break;
                case "ElectronicReport_ElectronicReportChanged":
                    {
                        UpdateElectronicReportButtons();
                    }
                    break;
            }
        }
        #endregion

        #region button events
        /// <summary>
        /// The event handler for a click on the electronic report buttons.
        /// </summary>
        private void OnElectronicReportButtonClick(object sender, EventArgs e)
        {
            IChangeCommand command = null;
            // Only the update button routes here; any other sender leaves command null and nothing
            // runs.
            if (sender == toolStripButtonUpdateElectronicReport)
            {
                command = CreateRecreateElectronicReportCommand();
            }
            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }
        #region Signature button events
        /// <summary>
        /// The event handler for a click on the signature buttons.
        /// </summary>
        private void OnSignatureButtonClick(object sender, EventArgs e)
        {
            if (sender == toolStripButtonChangeSignStatus)
            {
                // Reads the current status at click time, so the command's old value matches the
                // report even if it changed since the last refresh.
                SignatureStates currentStatus = m_ChangeCommandTarget.QueryStatusObject<SignatureStates>("Signature_SignStatus");
                if (toolStripButtonChangeSignStatus.Tag != null)
                {
                    SignatureStates newStatus = (SignatureStates)toolStripButtonChangeSignStatus.Tag;
                    IChangeCommand command = CreateChangeSignStatusCommand(currentStatus, newStatus);
                    if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                    {
                        m_ChangeCommandTarget.Execute(command);
                    }
                    // Refreshes straight away, whether or not the command ran, so the button
                    // reflects what the target now allows without waiting for a status event.
                    UpdateSignatureButtons();
                    return;
                }
            }
            else if (sender == toolStripButtonRemoveSignature)
            {
                SignatureStates currentStatus = m_ChangeCommandTarget.QueryStatusObject<SignatureStates>("Signature_SignStatus");
                // Builds current status to Unsigned; if the target refuses, nothing happens and no
                // refresh is made here.
                IChangeCommand command = CreateChangeSignStatusCommand(currentStatus, SignatureStates.Unsigned);
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                    return;
                }
            }
            else if (sender == toolStripButtonVerifySignature)
            {
                IChangeCommand command = CreateVerifySignatureCommand();
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                    return;
                }
            }
        }
        #endregion
        #region print button events
        /// <summary>
        /// The event handler for a click on the print button.
        /// </summary>
        private void OnPrintButtonClick(object sender, EventArgs e)
        {
            // Printing and PDF export skip the command target and call the report control
            // directly, so no MayExecute check applies.
            m_ElectronicReportView.PrintCurrentElectronicReport(false);
        }
        /// <summary>
        /// The event handler for ExportPDF Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExportPDFButtonClick(object sender, EventArgs e)
        {
            m_ElectronicReportView.ExportCurrentElectronicReportToPDF();
        }
        #endregion
        #region navigation button events
        /// <summary>
        /// The event handler for a click on the navigation buttons.
        /// </summary>
        private void OnNavigationButtonClick(object sender, EventArgs e)
        {
            // Navigation failures go to the environment's handler, as with the sample button
            // refresh.
            try
            {
                if (sender == toolStripButtonNextInjection)
                {
                    GotoNextSample();
                }
                else if (sender == toolStripButtonPreviousInjection)
                {
                    GotoPreviousSample();
                }
                else if (sender == toolStripButtonNextPage)
                {
                    GotoNextPage();
                }
                else if (sender == toolStripButtonPreviousPage)
                {
                    GotoPreviousPage();
                }
              
            }
            catch (Exception exception)
            {
                m_Environment.HandleError(null, exception, true);
            }
        }
        #endregion
        #region ZOOM BUTTONS
        private void OnViewButtonClicked(object sender, EventArgs e)
        {
            // The current zoom factor becomes the old value of the reset-to-100% command; zoom in
            // and zoom out carry no values.
            double oldValue = m_ChangeCommandTarget.QueryStatusDouble("ZoomFactor");
            IChangeCommand command = null;
            if (sender == toolStripButtonZoom100)
            {
                command = CreateZoomCommand(1.0, oldValue);
            }
            else if (sender == toolStripButtonZoomIn)
            {
                command = CreateZoomInCommand();
            }
            else if (sender == toolStripButtonZoomOut)
            {
                command = CreateZoomOutCommand();
            }
            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }
        private void OnZoomItemCheckedChanged(object sender, EventArgs e)
        {
            // Set to false by UpdateZoomButtons while it marks items itself.
            if (!m_HandleZoomItemControlEvents)
            {
                return;
            }
            double oldValue = m_ChangeCommandTarget.QueryStatusDouble("ZoomFactor");
            IChangeCommand command = null;
            // With CheckOnClick, a click toggles the item's mark, and the handler runs on checking
            // and unchecking alike. Either way it sends the item's factor; clicking the item
            // tagged "0.75" at zoom 1 builds ChangeZoomFactor from 1 to 0.75.
            ToolStripMenuItem toolStripMenuItem = sender as ToolStripMenuItem;
            if (toolStripMenuItem != null && toolStripMenuItem.Tag != null)
            {
                double newValue = Convert.ToDouble(toolStripMenuItem.Tag as string, CultureInfo.InvariantCulture);
                command = CreateZoomCommand(newValue, oldValue);
            }
            if (command != null && m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
            {
                m_ChangeCommandTarget.Execute(command);
            }
        }
        #endregion
        #region PropertyPage events
        private void OnLauncherClick(object sender, EventArgs e)
        {
            string pageId = null;
            // Only the signature group shows a launcher, since the other groups set ShowLauncher
            // false. Any other sender leaves pageId null and nothing runs.
            if (sender == toolStripExSignature)
            {
                pageId = "SignatureStateProperties";
            }
            if (!string.IsNullOrEmpty(pageId))
            {
                IChangeCommand command = CreateShowPropertyPageCommand(pageId);
                if (m_ChangeCommandTarget.MayExecute(command) == MayExecuteResult.Yes)
                {
                    m_ChangeCommandTarget.Execute(command);
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region command creation
        /// <summary>
        /// Creates an IChangeCommand to refresh the Electronic Report
        /// </summary>
        /// <returns>An IChangeCommand.</returns>
        internal static IChangeCommand CreateRecreateElectronicReportCommand()
        {
            // Uses one name for both command names and the same resource text for both texts.
            return new SimpleChangeCommand(
                                "ElectronicReport_Recreate",
                                "ElectronicReport_Recreate",
                                Resources.UpdateElectronicReport,
                                Resources.UpdateElectronicReport);
        }
        /// <summary>
        /// Creates an IChangeCommand to goto the next page.
        /// </summary>
        /// <returns>An IChangeCommand.</returns>
        internal static IChangeCommand CreateNextPageCommand()
        {
            // The second name and text are those of the previous-page command, the opposite
            // direction; CreatePreviousPageCommand mirrors this pairing.
            return new SimpleChangeCommand(
                                "GotoNextPage",
                                "GotoPreviousPage",
                                Resources.NextPage,
                                Resources.PreviousPage);
        }

        /// <summary>
        /// Creates an IChangeCommand to goto the previous page.
        /// </summary>
        /// <returns>An IChangeCommand.</returns>
        internal static IChangeCommand CreatePreviousPageCommand()
        {
            return new SimpleChangeCommand(
                                "GotoPreviousPage",
                                "GotoNextPage",
                                Resources.PreviousPage,
                                Resources.NextPage);
        }
        /// <summary>
        /// Creates an IChangeCommand to goto the next Injection.
        /// </summary>
        /// <returns>An IChangeCommand.</returns>
        private static IChangeCommand CreateNextInjectionCommand()
        {
            // Uses the same pairing as the page commands, here between next and previous
            // injection. It serves both for probing the buttons and for executing.
            return new SimpleChangeCommand(
                                "GotoNextInjection",
                                "GotoPreviousInjection",
                                Resources.NextInjection,
                                Resources.PreviousInjection);
        }

        /// <summary>
        /// Creates an IChangeCommand to goto the previous injection.
        /// </summary>
        /// <returns>An IChangeCommand.</returns>
        private static IChangeCommand CreatePreviousInjectionCommand()
        {
            return new SimpleChangeCommand(
                                "GotoPreviousInjection",
                                "GotoNextInjection",
                                Resources.PreviousInjection,
                                Resources.NextInjection);
        }
        private IChangeCommand CreateZoomInCommand()
        {
            // Label and tooltip both come from the button's own text, so they follow the caption
            // applied from resources.
            return new SimpleChangeCommand(
                                "ZoomIn",
                                "ZoomOut",
                                toolStripButtonZoomIn.Text,
                                toolStripButtonZoomIn.Text);
        }
        private IChangeCommand CreateZoomOutCommand()
        {
            return new SimpleChangeCommand(
                                "ZoomOut",
                                "ZoomIn",
                                toolStripButtonZoomOut.Text,
                                toolStripButtonZoomOut.Text);
        }
        private IChangeCommand CreateZoomCommand(double newValue, double oldValue)
        {
            // Carries the new and old zoom factors; the drop-down text serves as both label and
            // tooltip, as marked inline.
            return new ChangeCommand<double>(
                                "ChangeZoomFactor",
                                "ChangeZoomFactor",
                                toolStripDropDownZoomFactor.Text, //command label
                                toolStripDropDownZoomFactor.Text, //tooltip
                                newValue,   //new value
                                oldValue);  //old value
        }
        #region signature command creation
        internal IChangeCommand CreateChangeSignStatusCommand(SignatureStates oldStatus, SignatureStates newStatus)
        {
            string text;
            // The text depends on the target state only; a state outside the four handled gets an
            // empty text. The old status travels only as the command's old value.
            if (newStatus == SignatureStates.Unsigned)
            {
                text = Resources.SignatureRemove;
            }
            else if (newStatus == SignatureStates.Submitted)
            {
                text = Resources.SignatureSubmit;
            }
            else if (newStatus == SignatureStates.Reviewed)
            {
                text = Resources.SignatureReview;
            }
            else if (newStatus == SignatureStates.Approved)
            {
                text = Resources.SignatureApprove;
            }
            else
            {
                text = string.Empty;
            }
            return new ChangeCommand<SignatureStates>(
                                    "Signature_ChangeSignStatus",
                                    "Signature_ChangeSignStatus",
                                    text,
                                    text,
                                    newStatus,
                                    oldStatus);
        }

        /// <summary>
        /// Verification is a simple command with no values; the verify text fills both text slots.
        /// </summary>
        private IChangeCommand CreateVerifySignatureCommand()
        {
            return new SimpleChangeCommand(
                    "Signature_Verify",
                    "Signature_Verify",
                    Resources.SignatureVerify,
                    Resources.SignatureVerify);
        }
        #endregion signature command creation
        /// <summary>
        /// The page id is passed as both new and old value, and one fixed name fills all four
        /// string slots.
        /// </summary>
        private static IChangeCommand CreateShowPropertyPageCommand(string pageId)
        {
            return new ChangeCommand<string>(
                                "ElectronicReport_ShowPropertyPage",
                                "ElectronicReport_ShowPropertyPage",
                                "ElectronicReport_ShowPropertyPage",
                                "ElectronicReport_ShowPropertyPage",
                                pageId,
                                pageId);
        }
        #endregion

        #region IDisposable implementation
        /// <summary>
        /// Disposes of used resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Runs only for explicit disposal; the designer components are disposed before the
            // handlers are detached.
            if (disposing)
            {
                if (null != this.components)
                {
                    this.components.Dispose();
                }

                //remove event handlers
                if (m_ContextHelper != null)
                {
                    // Detaching stops the helper and the report control from calling these
                    // handlers on a disposed control and from keeping it referenced through their
                    // events.
                    m_ContextHelper.StatusChanged -= OnContextHelper_StatusChanged;
                }
                if (m_ChangeCommandTarget != null)
                {
                    m_ChangeCommandTarget.StatusChanged -= OnChangeCommandTarget_StatusChanged;
                }
            }
            // The base class still runs for both disposing and finalizer paths.
            base.Dispose(disposing);
        }
        #endregion disposing

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectronicReportRibbonTab));
            this.ribbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.toolStripExElectronicReport = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripLabelUpdate1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripButtonUpdateElectronicReport = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabelUpdate2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripExSignature = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripButtonChangeSignStatus = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonRemoveSignature = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonVerifySignature = new System.Windows.Forms.ToolStripButton();
            this.toolStripExPrint = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripButtonPrint = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonPDFExport = new System.Windows.Forms.ToolStripButton();
            this.toolStripExNavigation = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripPanelItemInjection = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonPreviousInjection = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNextInjection = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripPanelItemPage = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonPreviousPage = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonNextPage = new System.Windows.Forms.ToolStripButton();
            this.toolStripExZoomGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripDropDownZoomFactor = new System.Windows.Forms.ToolStripDropDownButton();
            this.toolStripDropDownButtonZoom25 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonZoom50 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonZoom75 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonZoom100 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonZoom125 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonZoom150 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonZoom175 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButtonZoom200 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripPanelZoom = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripButtonZoomIn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonZoom100 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonZoomOut = new System.Windows.Forms.ToolStripButton();
            this.ribbonPanelMergeContainer.SuspendLayout();
            this.toolStripExElectronicReport.SuspendLayout();
            this.toolStripExSignature.SuspendLayout();
            this.toolStripExPrint.SuspendLayout();
            this.toolStripExNavigation.SuspendLayout();
            this.toolStripExZoomGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainer
            // 
            this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExElectronicReport);
            this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExSignature);
            this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExPrint);
            this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExNavigation);
            this.ribbonPanelMergeContainer.Controls.Add(this.toolStripExZoomGroup);
            resources.ApplyResources(this.ribbonPanelMergeContainer, "ribbonPanelMergeContainer");
            this.ribbonPanelMergeContainer.Name = "ribbonPanelMergeContainer";
            this.ribbonPanelMergeContainer.ScrollPosition = 0;
            // 
            // toolStripExElectronicReport
            // 
            this.toolStripExElectronicReport.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExElectronicReport, "toolStripExElectronicReport");
            this.toolStripExElectronicReport.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExElectronicReport.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExElectronicReport.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.ElectronicReport_32x32;
            this.toolStripExElectronicReport.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStripExElectronicReport.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabelUpdate1,
            this.toolStripButtonUpdateElectronicReport,
            this.toolStripLabelUpdate2});
            this.toolStripExElectronicReport.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStripExElectronicReport.Name = "toolStripExElectronicReport";
            this.toolStripExElectronicReport.ShowLauncher = false;
            this.toolStripExElectronicReport.Stretch = true;
            // 
            // toolStripLabelUpdate1
            // 
            this.toolStripLabelUpdate1.Margin = new System.Windows.Forms.Padding(5, 1, 5, 2);
            this.toolStripLabelUpdate1.Name = "toolStripLabelUpdate1";
            resources.ApplyResources(this.toolStripLabelUpdate1, "toolStripLabelUpdate1");
            // 
            // toolStripButtonUpdateElectronicReport
            // 
            this.toolStripButtonUpdateElectronicReport.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.ElectronicReportUpdate_32x32;
            resources.ApplyResources(this.toolStripButtonUpdateElectronicReport, "toolStripButtonUpdateElectronicReport");
            this.toolStripButtonUpdateElectronicReport.Name = "toolStripButtonUpdateElectronicReport";
            this.toolStripButtonUpdateElectronicReport.Click += new System.EventHandler(this.OnElectronicReportButtonClick);
            // 
            // toolStripLabelUpdate2
            // 
            this.toolStripLabelUpdate2.Margin = new System.Windows.Forms.Padding(5, 1, 5, 2);
            this.toolStripLabelUpdate2.Name = "toolStripLabelUpdate2";
            resources.ApplyResources(this.toolStripLabelUpdate2, "toolStripLabelUpdate2");
            // 
            // toolStripExSignature
            // 
            this.toolStripExSignature.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExSignature, "toolStripExSignature");
            this.toolStripExSignature.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExSignature.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExSignature.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.SignatureSubmit_32x32;
            this.toolStripExSignature.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonChangeSignStatus,
            this.toolStripButtonRemoveSignature,
            this.toolStripButtonVerifySignature});
            this.toolStripExSignature.Name = "toolStripExSignature";
            this.toolStripExSignature.LauncherClick += new System.EventHandler(this.OnLauncherClick);
            // 
            // toolStripButtonChangeSignStatus
            // 
            this.toolStripButtonChangeSignStatus.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.SignatureSubmit_32x32;
            resources.ApplyResources(this.toolStripButtonChangeSignStatus, "toolStripButtonChangeSignStatus");
            this.toolStripButtonChangeSignStatus.Name = "toolStripButtonChangeSignStatus";
            this.toolStripButtonChangeSignStatus.Click += new System.EventHandler(this.OnSignatureButtonClick);
            // 
            // toolStripButtonRemoveSignature
            // 
            this.toolStripButtonRemoveSignature.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.SignatureRemove_32x32;
            resources.ApplyResources(this.toolStripButtonRemoveSignature, "toolStripButtonRemoveSignature");
            this.toolStripButtonRemoveSignature.Name = "toolStripButtonRemoveSignature";
            this.toolStripButtonRemoveSignature.Click += new System.EventHandler(this.OnSignatureButtonClick);
            // 
            // toolStripButtonVerifySignature
            // 
            this.toolStripButtonVerifySignature.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.SignatureVerify_32x32;
            resources.ApplyResources(this.toolStripButtonVerifySignature, "toolStripButtonVerifySignature");
            this.toolStripButtonVerifySignature.Name = "toolStripButtonVerifySignature";
            this.toolStripButtonVerifySignature.Click += new System.EventHandler(this.OnSignatureButtonClick);
            // 
            // toolStripExPrint
            // 
            this.toolStripExPrint.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExPrint, "toolStripExPrint");
            this.toolStripExPrint.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExPrint.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExPrint.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.Print_32x32;
            this.toolStripExPrint.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonPrint,
            this.toolStripButtonPDFExport});
            this.toolStripExPrint.Name = "toolStripExPrint";
            this.toolStripExPrint.ShowLauncher = false;
            // 
            // toolStripButtonPrint
            // 
            this.toolStripButtonPrint.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.Print_32x32;
            resources.ApplyResources(this.toolStripButtonPrint, "toolStripButtonPrint");
            this.toolStripButtonPrint.Name = "toolStripButtonPrint";
            this.toolStripButtonPrint.Click += new System.EventHandler(this.OnPrintButtonClick);
            // 
            // toolStripButtonPDFExport
            // 
            this.toolStripButtonPDFExport.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.ElectronicReportPDFExport_32x32;
            resources.ApplyResources(this.toolStripButtonPDFExport, "toolStripButtonPDFExport");
            this.toolStripButtonPDFExport.Name = "toolStripButtonPDFExport";
            this.toolStripButtonPDFExport.Click += new System.EventHandler(this.OnExportPDFButtonClick);
            // 
            // toolStripExNavigation
            // 
            this.toolStripExNavigation.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExNavigation, "toolStripExNavigation");
            this.toolStripExNavigation.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExNavigation.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExNavigation.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.NextPage_16x16;
            this.toolStripExNavigation.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItemInjection,
            this.toolStripSeparator1,
            this.toolStripPanelItemPage});
            this.toolStripExNavigation.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStripExNavigation.Name = "toolStripExNavigation";
            this.toolStripExNavigation.ShowItemToolTips = true;
            this.toolStripExNavigation.ShowLauncher = false;
            // 
            // toolStripPanelItemInjection
            // 
            this.toolStripPanelItemInjection.CausesValidation = false;
            this.toolStripPanelItemInjection.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemInjection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonPreviousInjection,
            this.toolStripButtonNextInjection});
            this.toolStripPanelItemInjection.Name = "toolStripPanelItemInjection";
            this.toolStripPanelItemInjection.Padding = new System.Windows.Forms.Padding(2, 8, 2, 2);
            this.toolStripPanelItemInjection.RowCount = 1;
            this.toolStripPanelItemInjection.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemInjection, "toolStripPanelItemInjection");
            this.toolStripPanelItemInjection.Transparent = true;
            // 
            // toolStripButtonPreviousInjection
            // 
            this.toolStripButtonPreviousInjection.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.PreviousInjection16x16;
            resources.ApplyResources(this.toolStripButtonPreviousInjection, "toolStripButtonPreviousInjection");
            this.toolStripButtonPreviousInjection.Name = "toolStripButtonPreviousInjection";
            this.toolStripButtonPreviousInjection.Click += new System.EventHandler(this.OnNavigationButtonClick);
            // 
            // toolStripButtonNextInjection
            // 
            this.toolStripButtonNextInjection.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.NextInjection16x16;
            resources.ApplyResources(this.toolStripButtonNextInjection, "toolStripButtonNextInjection");
            this.toolStripButtonNextInjection.Name = "toolStripButtonNextInjection";
            this.toolStripButtonNextInjection.Click += new System.EventHandler(this.OnNavigationButtonClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripPanelItemPage
            // 
            this.toolStripPanelItemPage.CausesValidation = false;
            this.toolStripPanelItemPage.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItemPage.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonPreviousPage,
            this.toolStripButtonNextPage});
            this.toolStripPanelItemPage.Name = "toolStripPanelItemPage";
            this.toolStripPanelItemPage.Padding = new System.Windows.Forms.Padding(2, 8, 2, 2);
            this.toolStripPanelItemPage.RowCount = 2;
            this.toolStripPanelItemPage.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelItemPage, "toolStripPanelItemPage");
            this.toolStripPanelItemPage.Transparent = true;
            // 
            // toolStripButtonPreviousPage
            // 
            this.toolStripButtonPreviousPage.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.PreviousPage_16x16;
            resources.ApplyResources(this.toolStripButtonPreviousPage, "toolStripButtonPreviousPage");
            this.toolStripButtonPreviousPage.Name = "toolStripButtonPreviousPage";
            this.toolStripButtonPreviousPage.Click += new System.EventHandler(this.OnNavigationButtonClick);
            // 
            // toolStripButtonNextPage
            // 
            this.toolStripButtonNextPage.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.NextPage_16x16;
            resources.ApplyResources(this.toolStripButtonNextPage, "toolStripButtonNextPage");
            this.toolStripButtonNextPage.Name = "toolStripButtonNextPage";
            this.toolStripButtonNextPage.Click += new System.EventHandler(this.OnNavigationButtonClick);
            // 
            // toolStripExZoomGroup
            // 
            this.toolStripExZoomGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExZoomGroup, "toolStripExZoomGroup");
            this.toolStripExZoomGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExZoomGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExZoomGroup.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.Zoom_32x32;
            this.toolStripExZoomGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownZoomFactor,
            this.toolStripPanelZoom});
            this.toolStripExZoomGroup.Name = "toolStripExZoomGroup";
            this.toolStripExZoomGroup.ShowItemToolTips = true;
            this.toolStripExZoomGroup.ShowLauncher = false;
            // 
            // toolStripDropDownZoomFactor
            // 
            this.toolStripDropDownZoomFactor.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButtonZoom25,
            this.toolStripDropDownButtonZoom50,
            this.toolStripDropDownButtonZoom75,
            this.toolStripDropDownButtonZoom100,
            this.toolStripDropDownButtonZoom125,
            this.toolStripDropDownButtonZoom150,
            this.toolStripDropDownButtonZoom175,
            this.toolStripDropDownButtonZoom200});
            this.toolStripDropDownZoomFactor.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.Zoom_32x32;
            resources.ApplyResources(this.toolStripDropDownZoomFactor, "toolStripDropDownZoomFactor");
            this.toolStripDropDownZoomFactor.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
            this.toolStripDropDownZoomFactor.Name = "toolStripDropDownZoomFactor";
            // 
            // toolStripDropDownButtonZoom25
            // 
            this.toolStripDropDownButtonZoom25.CheckOnClick = true;
            this.toolStripDropDownButtonZoom25.Name = "toolStripDropDownButtonZoom25";
            resources.ApplyResources(this.toolStripDropDownButtonZoom25, "toolStripDropDownButtonZoom25");
            this.toolStripDropDownButtonZoom25.Tag = "0.25";
            this.toolStripDropDownButtonZoom25.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripDropDownButtonZoom50
            // 
            this.toolStripDropDownButtonZoom50.CheckOnClick = true;
            this.toolStripDropDownButtonZoom50.Name = "toolStripDropDownButtonZoom50";
            resources.ApplyResources(this.toolStripDropDownButtonZoom50, "toolStripDropDownButtonZoom50");
            this.toolStripDropDownButtonZoom50.Tag = "0.5";
            this.toolStripDropDownButtonZoom50.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripDropDownButtonZoom75
            // 
            this.toolStripDropDownButtonZoom75.CheckOnClick = true;
            this.toolStripDropDownButtonZoom75.Name = "toolStripDropDownButtonZoom75";
            resources.ApplyResources(this.toolStripDropDownButtonZoom75, "toolStripDropDownButtonZoom75");
            this.toolStripDropDownButtonZoom75.Tag = "0.75";
            this.toolStripDropDownButtonZoom75.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripDropDownButtonZoom100
            // 
            this.toolStripDropDownButtonZoom100.CheckOnClick = true;
            resources.ApplyResources(this.toolStripDropDownButtonZoom100, "toolStripDropDownButtonZoom100");
            this.toolStripDropDownButtonZoom100.Name = "toolStripDropDownButtonZoom100";
            this.toolStripDropDownButtonZoom100.Tag = "1";
            this.toolStripDropDownButtonZoom100.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripDropDownButtonZoom125
            // 
            this.toolStripDropDownButtonZoom125.CheckOnClick = true;
            this.toolStripDropDownButtonZoom125.Name = "toolStripDropDownButtonZoom125";
            resources.ApplyResources(this.toolStripDropDownButtonZoom125, "toolStripDropDownButtonZoom125");
            this.toolStripDropDownButtonZoom125.Tag = "1.25";
            this.toolStripDropDownButtonZoom125.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripDropDownButtonZoom150
            // 
            this.toolStripDropDownButtonZoom150.CheckOnClick = true;
            this.toolStripDropDownButtonZoom150.Name = "toolStripDropDownButtonZoom150";
            resources.ApplyResources(this.toolStripDropDownButtonZoom150, "toolStripDropDownButtonZoom150");
            this.toolStripDropDownButtonZoom150.Tag = "1.5";
            this.toolStripDropDownButtonZoom150.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripDropDownButtonZoom175
            // 
            this.toolStripDropDownButtonZoom175.CheckOnClick = true;
            this.toolStripDropDownButtonZoom175.Name = "toolStripDropDownButtonZoom175";
            resources.ApplyResources(this.toolStripDropDownButtonZoom175, "toolStripDropDownButtonZoom175");
            this.toolStripDropDownButtonZoom175.Tag = "1.75";
            this.toolStripDropDownButtonZoom175.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripDropDownButtonZoom200
            // 
            this.toolStripDropDownButtonZoom200.CheckOnClick = true;
            this.toolStripDropDownButtonZoom200.Name = "toolStripDropDownButtonZoom200";
            resources.ApplyResources(this.toolStripDropDownButtonZoom200, "toolStripDropDownButtonZoom200");
            this.toolStripDropDownButtonZoom200.Tag = "2";
            this.toolStripDropDownButtonZoom200.CheckedChanged += new System.EventHandler(this.OnZoomItemCheckedChanged);
            // 
            // toolStripPanelZoom
            // 
            this.toolStripPanelZoom.CausesValidation = false;
            this.toolStripPanelZoom.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelZoom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonZoomIn,
            this.toolStripButtonZoom100,
            this.toolStripButtonZoomOut});
            this.toolStripPanelZoom.Name = "toolStripPanelZoom";
            this.toolStripPanelZoom.ShowItemToolTips = true;
            resources.ApplyResources(this.toolStripPanelZoom, "toolStripPanelZoom");
            this.toolStripPanelZoom.Transparent = true;
            // 
            // toolStripButtonZoomIn
            // 
            this.toolStripButtonZoomIn.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.ZoomIn_16x16;
            resources.ApplyResources(this.toolStripButtonZoomIn, "toolStripButtonZoomIn");
            this.toolStripButtonZoomIn.Name = "toolStripButtonZoomIn";
            this.toolStripButtonZoomIn.Click += new System.EventHandler(this.OnViewButtonClicked);
            // 
            // toolStripButtonZoom100
            // 
            this.toolStripButtonZoom100.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.Zoom100_16x16;
            resources.ApplyResources(this.toolStripButtonZoom100, "toolStripButtonZoom100");
            this.toolStripButtonZoom100.Name = "toolStripButtonZoom100";
            this.toolStripButtonZoom100.Click += new System.EventHandler(this.OnViewButtonClicked);
            // 
            // toolStripButtonZoomOut
            // 
            this.toolStripButtonZoomOut.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.ZoomOut_16x16;
            resources.ApplyResources(this.toolStripButtonZoomOut, "toolStripButtonZoomOut");
            this.toolStripButtonZoomOut.Name = "toolStripButtonZoomOut";
            this.toolStripButtonZoomOut.Click += new System.EventHandler(this.OnViewButtonClicked);
            // 
            // ElectronicReportRibbonTab
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainer);
            this.Name = "ElectronicReportRibbonTab";
            this.ribbonPanelMergeContainer.ResumeLayout(false);
            this.ribbonPanelMergeContainer.PerformLayout();
            this.toolStripExElectronicReport.ResumeLayout(false);
            this.toolStripExElectronicReport.PerformLayout();
            this.toolStripExSignature.ResumeLayout(false);
            this.toolStripExSignature.PerformLayout();
            this.toolStripExPrint.ResumeLayout(false);
            this.toolStripExPrint.PerformLayout();
            this.toolStripExNavigation.ResumeLayout(false);
            this.toolStripExNavigation.PerformLayout();
            this.toolStripExZoomGroup.ResumeLayout(false);
            this.toolStripExZoomGroup.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}// namespace end
