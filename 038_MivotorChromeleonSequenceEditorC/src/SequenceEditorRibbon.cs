/*
 * Provides a ribbon of tool strip groups whose buttons drive a sequence editor grid; the form is
 * not shown itself, but its ribbon container is handed out as a tab through HomeRibbonTab. Button
 * clicks either wrap a command ID and send it through a lazily built command-target link, or call
 * the editor view control directly. The view control is fetched lazily from the command target on
 * first use; at that point the ribbon subscribes to its events and binds the text finder to its
 * grid. Those events then refresh the enabled, checked and visible states of the buttons. Setting
 * ChangeCommandTarget drops the cached link, and setting Environment registers keyboard
 * accelerators.
 */
using System;
using Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.ObjectProperties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    public class SequenceEditorRibbon : Form
    {
        static readonly string m_RibbonID = @"ribbon:sequenceeditor_home";

        /// <summary>
        /// Static, so every instance reports the same identifier.
        /// </summary>
        public static string RibbonID
        {
            get { return m_RibbonID; }
        }

        /// <summary>
        /// Assigning a different target discards the cached link, so the next CommandTargetLink
        /// access wraps the new target. Assigning the same instance does nothing, and assigning
        /// null clears the target without a refresh. The cached view control in
        /// m_SequenceEditorControl is not reset here, so state reads keep going to the view control
        /// obtained first.
        /// </summary>
        internal IChangeCommandTarget ChangeCommandTarget
        {
            get { return m_ChangeCommandTarget; }
            set
            {
                if (value != m_ChangeCommandTarget)
                {
                    m_CommandTargetLink = null;
                    m_ChangeCommandTarget = value;
                    if (m_ChangeCommandTarget != null)
                    {
                        // UpdateControlsState reads SequenceEditorControl; on the first call this
                        // queries the view control through the new link and subscribes to its
                        // events.
                        UpdateControlsState();
                    }
                }
            }
        }
        IChangeCommandTarget m_ChangeCommandTarget;

        /// <summary>
        /// Built on first access around whatever target is current then, and rebuilt only after the
        /// ChangeCommandTarget setter sets it back to null.
        /// </summary>
        ChangeCommandTargetLink CommandTargetLink
        {
            get
            {
                if (m_CommandTargetLink == null)
                {
                    m_CommandTargetLink = new ChangeCommandTargetLink(m_ChangeCommandTarget);
                }

                return m_CommandTargetLink;
            }
        }
        ChangeCommandTargetLink m_CommandTargetLink;

        /// <summary>
        /// Accelerators are registered only when a different environment is assigned.
        /// InitAcceleratorKeys returns quietly when the frame controls or the active category are
        /// missing, so registration then waits for a later reassignment.
        /// </summary>
        internal IDataPresentationEnvironment Environment
        {
            get { return m_Environment; }
            set
            {
                if (m_Environment != value)
                {
                    m_Environment = value;

                    InitAcceleratorKeys();
                }
            }
        }
        IDataPresentationEnvironment m_Environment;

        /// <summary>
        /// Built once on first access; the tab takes this form's ribbon container as its panel and
        /// copies its caption. FixTabItemAssignment runs only after Panel is set.
        /// InitAcceleratorKeys also reads this property, so assigning Environment can create the
        /// tab.
        /// </summary>
        internal ToolStripTabItem HomeRibbonTab
        {
            get
            {
                if (m_ToolStripTabItemHome == null)
                {
                    m_ToolStripTabItemHome = new ToolStripTabItem();

                    m_ToolStripTabItemHome.Panel = this.m_RibbonContainerSequenceEditor;
                    m_ToolStripTabItemHome.Text = this.m_RibbonContainerSequenceEditor.Text;

                    m_ToolStripTabItemHome.FixTabItemAssignment();
                }

                return m_ToolStripTabItemHome;
            }
        }
        /// <summary>
        /// Resolved on first use by asking the command target link for a status object keyed by the
        /// enum member's name. The result is used at once, so the target must supply it before any
        /// ribbon button or state refresh runs. The three subscriptions sit inside the null check,
        /// so they happen once; Dispose removes the same three.
        /// </summary>
        private SequenceEditorViewControl SequenceEditorControl
        {
            get
            {
                if (m_SequenceEditorControl == null)
                {
                    m_SequenceEditorControl =
                        this.CommandTargetLink.
                        QueryStatusObject<SequenceEditorViewControl>(
                        SequenceEditorCommands.StatusId.SequenceEditorViewControl.ToString());
                    m_SequenceEditorControl.UpdateControlsState += OnUpdateControlsState;
                    m_SequenceEditorControl.SequencePropertyChanged += OnSequencePropertyChanged;
                    m_SequenceEditorControl.GroupingGrid.TableControlCellClick += OnTableControlCellClick;

                    // initialize the grid text finder control
                    m_GridTextFinder.Grid = this.m_SequenceEditorControl.GroupingGrid.TableControl;

                    // Re-entering this property from UpdateControls returns the field assigned
                    // above rather than querying again.
                    UpdateControls();
                }

                return m_SequenceEditorControl;
            }
        }
        SequenceEditorViewControl m_SequenceEditorControl;

        ToolStripTabItem m_ToolStripTabItemHome;
        /// <summary>
        /// Designer width of the split button's drop-down arrow. It is saved so
        /// UpdateToggleInjectionLock can restore it after setting the width to 0 to hide the arrow.
        /// </summary>
        int m_ToggleInjectionLockDropDownButtonWidth;

        public SequenceEditorRibbon()
        {
            InitializeComponent();

            // A collapsed group shows its own group title as its drop-down button text.
            this.m_ToolStripArrange.CollapsedDropDownButtonText = this.m_ToolStripArrange.Text;
            this.m_ToolStripClipboard.CollapsedDropDownButtonText = this.m_ToolStripClipboard.Text;
            this.m_ToolStripSequence.CollapsedDropDownButtonText = this.m_ToolStripSequence.Text;
            this.m_ToolStripEditing.CollapsedDropDownButtonText = this.m_ToolStripEditing.Text;
            this.m_ToolStripFilter.CollapsedDropDownButtonText = this.m_ToolStripFilter.Text;
            this.m_ToolStripFind.CollapsedDropDownButtonText = this.m_ToolStripFind.Text;
            // Captured after InitializeComponent has applied resources, so it holds the configured
            // width and not a later value.
            this.m_ToggleInjectionLockDropDownButtonWidth = this.m_SplitButtonToggleInjectionLock.DropDownButtonWidth;
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if(m_SequenceEditorControl != null)
                {
                    m_SequenceEditorControl.UpdateControlsState -= OnUpdateControlsState;
                    m_SequenceEditorControl.SequencePropertyChanged -= OnSequencePropertyChanged;
                    m_SequenceEditorControl.GroupingGrid.TableControlCellClick -= OnTableControlCellClick;

                    //must be done before dispose base object otherwise it will cause
                    //access error when close form which has virtual sequence grid
                    m_SequenceEditorControl = null;
                }

                // Detaching the finder from the grid table control leaves it without a reference
                // to the grid being torn down.
                if (null != this.m_GridTextFinder )
                {
                    this.m_GridTextFinder.Grid = null;
                }

                if (components != null)
                {
                   components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// View control events can arrive after this form is disposed; the guard keeps the refresh
        /// away from disposed buttons.
        /// </summary>
        private void OnUpdateControlsState(object sender, EventArgs e)
        {
            if (!this.IsDisposed)
            {
                UpdateControlsState();
            }
        }

        private void OnClearFiltersClick(object sender, EventArgs e)
        {
            ExecuteCommand(SequenceEditorCommands.BuildCommand(SequenceEditorCommands.CommandId.ClearFilters));
        }

        private void OnCopyClick(object sender, EventArgs e)
        {
            ExecuteCommand(SequenceEditorCommands.BuildCommand(SequenceEditorCommands.CommandId.ClipboardCopy));
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
            this.SequenceEditorControl.OnDelete();
        }

        /// <summary>
        /// Sent straight to the view control rather than through the command link.
        /// </summary>
        private void OnFillColumnClick(object sender, EventArgs e)
        {
            this.SequenceEditorControl.Execute(SequenceEditorCommands.CommandId.FillColumn);
        }

        /// <summary>
        /// With CheckOnClick the button flips Checked before Click fires, so Checked already holds
        /// the new state. Its negation, the state before the click, is passed as the second
        /// argument.
        /// </summary>
        private void OnFilteringClick(object sender, EventArgs e)
        {
            ExecuteCommand(
                SequenceEditorCommands.BuildCommand<bool>(
                    SequenceEditorCommands.CommandId.Filtering,
                    m_ButtonFiltering.Checked,
                    !m_ButtonFiltering.Checked));
        }

        private void OnFindNextClick(object sender, EventArgs e)
        {
            this.m_GridTextFinder.FindNext();
        }

        private void OnFindPreviousClick(object sender, EventArgs e)
        {
            this.m_GridTextFinder.FindPrevious();
        }

        /// <summary>
        /// Same pattern as filtering. UpdateControlsState later overwrites Checked from the grid's
        /// ShowGroupDropArea, keeping the button in sync.
        /// </summary>
        private void OnGroupingClick(object sender, EventArgs e)
        {
            ExecuteCommand(
                SequenceEditorCommands.BuildCommand<bool>(
                    SequenceEditorCommands.CommandId.ShowGroupArea,
                    m_ButtonGrouping.Checked,
                    !m_ButtonGrouping.Checked));
        }

        /// <summary>
        /// Opens the audit trail for the current sequence, identified by its URL.
        /// </summary>
        private void OnDataAuditTrailClick(object sender, EventArgs e)
        {
            ObjectAudittrail.Instance.OpenObjectAudittrail(this.SequenceEditorControl.Sequence.Url);
        }

        /// <summary>
        /// The main part of the split button inserts exactly one row.
        /// </summary>
        private void OnInsertRowsButtonClick(object sender, EventArgs e)
        {
            this.SequenceEditorControl.OnInsertRows(1);
        }

        /// <summary>
        /// Each drop-down item's display text, set from resources, is parsed as the row count; for
        /// example an item reading "5" inserts five rows. An item whose text is not an integer is
        /// ignored.
        /// </summary>
        private void OnInsertRowsItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            int rowCount;

            if (int.TryParse(e.ClickedItem.Text, out rowCount))
            {
                this.SequenceEditorControl.OnInsertRows(rowCount);
            }
        }

        private void OnOptimizeHeightsClick(object sender, EventArgs e)
        {
            ExecuteCommand(SequenceEditorCommands.BuildCommand(SequenceEditorCommands.CommandId.OptimizeHeights));
        }

        private void OnOptimizeWidthsClick(object sender, EventArgs e)
        {
            ExecuteCommand(SequenceEditorCommands.BuildCommand(SequenceEditorCommands.CommandId.OptimizeWidths));
        }

        private void OnPasteClick(object sender, EventArgs e)
        {
            //Report same errors as OnSequenceViewCellCommitted when Validation fails
            if (this.SequenceEditorControl.CheckPasteWithErrorReport())
            {
                // Runs only after the validation check reports success.
                this.SequenceEditorControl.Execute(SequenceEditorCommands.CommandId.ClipboardPaste);
            }
        }

        private void OnPropertiesClick(object sender, EventArgs e)
        {
            DataItemHelper.ShowItemProperties(this.SequenceEditorControl.Sequence, this.FindForm());
        }

        private void OnTableColumnsClick(object sender, EventArgs e)
        {
            ExecuteCommand(SequenceEditorCommands.BuildCommand(SequenceEditorCommands.CommandId.TableColumns));
        }

        /// <summary>
        /// The button text doubles as state. UpdateToggleInjectionLock sets it to the unlock item's
        /// text only when every selected injection is locked, so the comparison picks unlock; any
        /// other text means lock.
        /// </summary>
        private void OnToggleInjectionLock(object sender, EventArgs e)
        {
            if (this.m_SplitButtonToggleInjectionLock.Text == this.m_MenuItemUnlockInjections.Text)
            {
                OnUnlockInjections(sender, e);
            }
            else
            {
                this.SequenceEditorControl.LockSelectedInjections();
            }
        }

        private void OnUnlockInjections(object sender, EventArgs e)
        {
            this.SequenceEditorControl.UnlockSelectedInjections();
        }

        /// <summary>
        /// Builds seven tool strip groups inside the ribbon container and wires every click
        /// handler. Texts, sizes and layout come from the resource file. Layout is suspended on
        /// each strip while it is built and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceEditorRibbon));
            this.m_ButtonCopy = new System.Windows.Forms.ToolStripButton();
            this.m_SplitButtonInsertRows = new System.Windows.Forms.ToolStripSplitButton();
            this.m_MenuItemInsertThree = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemInsertFive = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemInsertSeven = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ButtonDelete = new System.Windows.Forms.ToolStripButton();
            this.m_SplitButtonToggleInjectionLock = new System.Windows.Forms.ToolStripSplitButton();
            this.m_MenuItemUnlockInjections = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ButtonFiltering = new System.Windows.Forms.ToolStripButton();
            this.m_ButtonClearFilters = new System.Windows.Forms.ToolStripButton();
            this.m_ButtonGrouping = new System.Windows.Forms.ToolStripButton();
            this.m_GridTextFinder = new Mivotor.Common.Controls.ToolStripGridTextFinder();
            this.m_ButtonFindNext = new System.Windows.Forms.ToolStripButton();
            this.m_ButtonFindPrevious = new System.Windows.Forms.ToolStripButton();
            this.m_ButtonProperties = new System.Windows.Forms.ToolStripButton();
            this.m_ButtonDataAuditTrail = new System.Windows.Forms.ToolStripButton();
            this.m_ButtonTableColumns = new System.Windows.Forms.ToolStripButton();
            this.m_ButtonOptimizeWidths = new System.Windows.Forms.ToolStripButton();
            this.m_ButtonOptimizeHeights = new System.Windows.Forms.ToolStripButton();
            this.m_ButtonInsertColumn = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_InsertReportColumnMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_InsertCustomColumnMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ButtonCustomColumnEdit = new System.Windows.Forms.ToolStripButton();
            this.m_ButtonCustomColumnDelete = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripFilter = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_ToolStripFind = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_ToolStripSequence = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_ToolStripArrange = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_RibbonContainerSequenceEditor = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.m_ToolStripClipboard = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_ButtonPaste = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripEditing = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_ButtonFillDown = new System.Windows.Forms.ToolStripButton();
            this.m_ToolStripCustomColumn = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.m_SuperToolTip = new Syncfusion.Windows.Forms.Tools.SuperToolTip(this);
            Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem2 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem3 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem4 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem5 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem6 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem7 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.m_ToolStripFilter.SuspendLayout();
            this.m_ToolStripFind.SuspendLayout();
            this.m_ToolStripSequence.SuspendLayout();
            this.m_ToolStripArrange.SuspendLayout();
            this.m_RibbonContainerSequenceEditor.SuspendLayout();
            this.m_ToolStripClipboard.SuspendLayout();
            this.m_ToolStripEditing.SuspendLayout();
            this.m_ToolStripCustomColumn.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripPanelItem1
            // 
            toolStripPanelItem1.CausesValidation = false;
            toolStripPanelItem1.ForeColor = System.Drawing.Color.MidnightBlue;
            toolStripPanelItem1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonCopy});
            toolStripPanelItem1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            toolStripPanelItem1.Name = "toolStripPanelItem1";
            resources.ApplyResources(toolStripPanelItem1, "toolStripPanelItem1");
            toolStripPanelItem1.Transparent = true;
            // 
            // m_ButtonCopy
            // 
            this.m_ButtonCopy.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Copy_16x16;
            resources.ApplyResources(this.m_ButtonCopy, "m_ButtonCopy");
            this.m_ButtonCopy.Name = "m_ButtonCopy";
            this.m_ButtonCopy.Click += new System.EventHandler(this.OnCopyClick);
            // 
            // toolStripPanelItem2
            // 
            toolStripPanelItem2.CausesValidation = false;
            toolStripPanelItem2.ForeColor = System.Drawing.Color.MidnightBlue;
            toolStripPanelItem2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_SplitButtonInsertRows,
            this.m_ButtonDelete,
            this.m_SplitButtonToggleInjectionLock});
            toolStripPanelItem2.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            toolStripPanelItem2.Name = "toolStripPanelItem2";
            resources.ApplyResources(toolStripPanelItem2, "toolStripPanelItem2");
            toolStripPanelItem2.Transparent = true;
            // 
            // m_SplitButtonInsertRows
            // 
            this.m_SplitButtonInsertRows.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemInsertThree,
            this.m_MenuItemInsertFive,
            this.m_MenuItemInsertSeven});
            this.m_SplitButtonInsertRows.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.InsertRow_16x16;
            resources.ApplyResources(this.m_SplitButtonInsertRows, "m_SplitButtonInsertRows");
            this.m_SplitButtonInsertRows.Name = "m_SplitButtonInsertRows";
            this.m_SplitButtonInsertRows.ButtonClick += new System.EventHandler(this.OnInsertRowsButtonClick);
            this.m_SplitButtonInsertRows.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnInsertRowsItemClicked);
            // 
            // m_MenuItemInsertThree
            // 
            this.m_MenuItemInsertThree.Name = "m_MenuItemInsertThree";
            resources.ApplyResources(this.m_MenuItemInsertThree, "m_MenuItemInsertThree");
            // 
            // m_MenuItemInsertFive
            // 
            this.m_MenuItemInsertFive.Name = "m_MenuItemInsertFive";
            resources.ApplyResources(this.m_MenuItemInsertFive, "m_MenuItemInsertFive");
            // 
            // m_MenuItemInsertSeven
            // 
            this.m_MenuItemInsertSeven.Name = "m_MenuItemInsertSeven";
            resources.ApplyResources(this.m_MenuItemInsertSeven, "m_MenuItemInsertSeven");
            // 
            // m_ButtonDelete
            // 
            this.m_ButtonDelete.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Delete_16x16;
            resources.ApplyResources(this.m_ButtonDelete, "m_ButtonDelete");
            this.m_ButtonDelete.Name = "m_ButtonDelete";
            this.m_ButtonDelete.Click += new System.EventHandler(this.OnDeleteClick);
            // 
            // m_SplitButtonToggleInjectionLock
            // 
            this.m_SplitButtonToggleInjectionLock.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemUnlockInjections});
            resources.ApplyResources(this.m_SplitButtonToggleInjectionLock, "m_SplitButtonToggleInjectionLock");
            this.m_SplitButtonToggleInjectionLock.Name = "m_SplitButtonToggleInjectionLock";
            this.m_SplitButtonToggleInjectionLock.ButtonClick += new System.EventHandler(this.OnToggleInjectionLock);
            // 
            // m_MenuItemUnlockInjections
            // 
            this.m_MenuItemUnlockInjections.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.NotLocked_16x16;
            this.m_MenuItemUnlockInjections.Name = "m_MenuItemUnlockInjections";
            resources.ApplyResources(this.m_MenuItemUnlockInjections, "m_MenuItemUnlockInjections");
            this.m_MenuItemUnlockInjections.Click += new System.EventHandler(this.OnUnlockInjections);
            // 
            // toolStripPanelItem3
            // 
            toolStripPanelItem3.CausesValidation = false;
            toolStripPanelItem3.ForeColor = System.Drawing.Color.MidnightBlue;
            toolStripPanelItem3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonFiltering,
            this.m_ButtonClearFilters,
            this.m_ButtonGrouping});
            toolStripPanelItem3.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            toolStripPanelItem3.Name = "toolStripPanelItem3";
            resources.ApplyResources(toolStripPanelItem3, "toolStripPanelItem3");
            toolStripPanelItem3.Transparent = true;
            // 
            // m_ButtonFiltering
            // 
            this.m_ButtonFiltering.CheckOnClick = true;
            this.m_ButtonFiltering.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Filter_16x16;
            resources.ApplyResources(this.m_ButtonFiltering, "m_ButtonFiltering");
            this.m_ButtonFiltering.Name = "m_ButtonFiltering";
            this.m_ButtonFiltering.Click += new System.EventHandler(this.OnFilteringClick);
            // 
            // m_ButtonClearFilters
            // 
            this.m_ButtonClearFilters.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.ClearFilters_16x16;
            resources.ApplyResources(this.m_ButtonClearFilters, "m_ButtonClearFilters");
            this.m_ButtonClearFilters.Name = "m_ButtonClearFilters";
            this.m_ButtonClearFilters.Click += new System.EventHandler(this.OnClearFiltersClick);
            // 
            // m_ButtonGrouping
            // 
            this.m_ButtonGrouping.CheckOnClick = true;
            this.m_ButtonGrouping.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Group_16x16;
            resources.ApplyResources(this.m_ButtonGrouping, "m_ButtonGrouping");
            this.m_ButtonGrouping.Name = "m_ButtonGrouping";
            this.m_ButtonGrouping.Click += new System.EventHandler(this.OnGroupingClick);
            // 
            // toolStripPanelItem4
            // 
            toolStripPanelItem4.CausesValidation = false;
            toolStripPanelItem4.ForeColor = System.Drawing.Color.MidnightBlue;
            toolStripPanelItem4.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_GridTextFinder,
            this.m_ButtonFindNext,
            this.m_ButtonFindPrevious});
            toolStripPanelItem4.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            toolStripPanelItem4.Name = "toolStripPanelItem4";
            resources.ApplyResources(toolStripPanelItem4, "toolStripPanelItem4");
            toolStripPanelItem4.Transparent = true;
            // 
            // m_GridTextFinder
            // 
            this.m_GridTextFinder.Name = "m_GridTextFinder";
            resources.ApplyResources(this.m_GridTextFinder, "m_GridTextFinder");
            // 
            // m_ButtonFindNext
            // 
            this.m_ButtonFindNext.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.FindNext_16x16;
            resources.ApplyResources(this.m_ButtonFindNext, "m_ButtonFindNext");
            this.m_ButtonFindNext.Name = "m_ButtonFindNext";
            this.m_ButtonFindNext.Click += new System.EventHandler(this.OnFindNextClick);
            // 
            // m_ButtonFindPrevious
            // 
            this.m_ButtonFindPrevious.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.FindPrevious_16x16;
            resources.ApplyResources(this.m_ButtonFindPrevious, "m_ButtonFindPrevious");
            this.m_ButtonFindPrevious.Name = "m_ButtonFindPrevious";
            this.m_ButtonFindPrevious.Click += new System.EventHandler(this.OnFindPreviousClick);
            // 
            // toolStripPanelItem5
            // 
            toolStripPanelItem5.CausesValidation = false;
            toolStripPanelItem5.ForeColor = System.Drawing.Color.MidnightBlue;
            toolStripPanelItem5.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonProperties,
            this.m_ButtonDataAuditTrail});
            toolStripPanelItem5.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            toolStripPanelItem5.Name = "toolStripPanelItem5";
            resources.ApplyResources(toolStripPanelItem5, "toolStripPanelItem5");
            toolStripPanelItem5.Transparent = true;
            // 
            // m_ButtonProperties
            // 
            this.m_ButtonProperties.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Properties_16x16;
            resources.ApplyResources(this.m_ButtonProperties, "m_ButtonProperties");
            this.m_ButtonProperties.Name = "m_ButtonProperties";
            this.m_ButtonProperties.Click += new System.EventHandler(this.OnPropertiesClick);
            // 
            // m_ButtonDataAuditTrail
            // 
            this.m_ButtonDataAuditTrail.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.ObjectAudittrail_16x16;
            resources.ApplyResources(this.m_ButtonDataAuditTrail, "m_ButtonDataAuditTrail");
            this.m_ButtonDataAuditTrail.Name = "m_ButtonDataAuditTrail";
            this.m_ButtonDataAuditTrail.Click += new System.EventHandler(this.OnDataAuditTrailClick);
            // 
            // toolStripPanelItem6
            // 
            toolStripPanelItem6.CausesValidation = false;
            toolStripPanelItem6.ForeColor = System.Drawing.Color.MidnightBlue;
            toolStripPanelItem6.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonTableColumns,
            this.m_ButtonOptimizeWidths,
            this.m_ButtonOptimizeHeights});
            toolStripPanelItem6.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            toolStripPanelItem6.Name = "toolStripPanelItem6";
            resources.ApplyResources(toolStripPanelItem6, "toolStripPanelItem6");
            toolStripPanelItem6.Transparent = true;
            // 
            // m_ButtonTableColumns
            // 
            this.m_ButtonTableColumns.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.ColumnManager_16x16;
            resources.ApplyResources(this.m_ButtonTableColumns, "m_ButtonTableColumns");
            this.m_ButtonTableColumns.Name = "m_ButtonTableColumns";
            this.m_ButtonTableColumns.Click += new System.EventHandler(this.OnTableColumnsClick);
            // 
            // m_ButtonOptimizeWidths
            // 
            this.m_ButtonOptimizeWidths.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.ColumnWidth_16x16;
            resources.ApplyResources(this.m_ButtonOptimizeWidths, "m_ButtonOptimizeWidths");
            this.m_ButtonOptimizeWidths.Name = "m_ButtonOptimizeWidths";
            this.m_ButtonOptimizeWidths.Click += new System.EventHandler(this.OnOptimizeWidthsClick);
            // 
            // m_ButtonOptimizeHeights
            // 
            this.m_ButtonOptimizeHeights.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.RowHeight_16x16;
            resources.ApplyResources(this.m_ButtonOptimizeHeights, "m_ButtonOptimizeHeights");
            this.m_ButtonOptimizeHeights.Name = "m_ButtonOptimizeHeights";
            this.m_ButtonOptimizeHeights.Click += new System.EventHandler(this.OnOptimizeHeightsClick);
            // 
            // toolStripPanelItem7
            // 
            toolStripPanelItem7.CausesValidation = false;
            toolStripPanelItem7.ForeColor = System.Drawing.Color.MidnightBlue;
            toolStripPanelItem7.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonInsertColumn,
            this.m_ButtonCustomColumnEdit,
            this.m_ButtonCustomColumnDelete});
            toolStripPanelItem7.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            toolStripPanelItem7.Name = "toolStripPanelItem7";
            toolStripPanelItem7.ShowItemToolTips = true;
            resources.ApplyResources(toolStripPanelItem7, "toolStripPanelItem7");
            toolStripPanelItem7.Transparent = true;
            // 
            // m_ButtonInsertColumn
            // 
            this.m_ButtonInsertColumn.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_InsertReportColumnMenuItem,
            this.m_InsertCustomColumnMenuItem});
            this.m_ButtonInsertColumn.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.InsertColumn_16x16;
            resources.ApplyResources(this.m_ButtonInsertColumn, "m_ButtonInsertColumn");
            this.m_ButtonInsertColumn.Name = "m_ButtonInsertColumn";
            this.m_ButtonInsertColumn.DropDownClosed += new System.EventHandler(this.OnCustomColumnDropDownClosed);
            this.m_ButtonInsertColumn.DropDownOpening += new System.EventHandler(this.OnCustomColumnDropDownOpening);
            this.m_ButtonInsertColumn.DropDownOpened += new System.EventHandler(this.OnCustomColumnDropDownOpened);
            // 
            // m_InsertReportColumnMenuItem
            // 
            this.m_InsertReportColumnMenuItem.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.InsertColumn_16x16;
            resources.ApplyResources(this.m_InsertReportColumnMenuItem, "m_InsertReportColumnMenuItem");
            this.m_InsertReportColumnMenuItem.Name = "m_InsertReportColumnMenuItem";
            this.m_InsertReportColumnMenuItem.Click += new System.EventHandler(this.OnInsertReportColumn);
            // 
            // m_InsertCustomColumnMenuItem
            // 
            this.m_InsertCustomColumnMenuItem.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.InsertColumn_16x16;
            resources.ApplyResources(this.m_InsertCustomColumnMenuItem, "m_InsertCustomColumnMenuItem");
            this.m_InsertCustomColumnMenuItem.Name = "m_InsertCustomColumnMenuItem";
            this.m_InsertCustomColumnMenuItem.Click += new System.EventHandler(this.OnInsertCustomColumn);
            // 
            // m_ButtonCustomColumnEdit
            // 
            resources.ApplyResources(this.m_ButtonCustomColumnEdit, "m_ButtonCustomColumnEdit");
            this.m_ButtonCustomColumnEdit.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.EditTable_16x16;
            this.m_ButtonCustomColumnEdit.Name = "m_ButtonCustomColumnEdit";
            this.m_ButtonCustomColumnEdit.Click += new System.EventHandler(this.OnEditCustomColumn);
            // 
            // m_ButtonCustomColumnDelete
            // 
            resources.ApplyResources(this.m_ButtonCustomColumnDelete, "m_ButtonCustomColumnDelete");
            this.m_ButtonCustomColumnDelete.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.DeleteColumn_16x16;
            this.m_ButtonCustomColumnDelete.Name = "m_ButtonCustomColumnDelete";
            this.m_ButtonCustomColumnDelete.Click += new System.EventHandler(this.OnDeleteCustomColumn);
            // 
            // m_ToolStripFilter
            // 
            resources.ApplyResources(this.m_ToolStripFilter, "m_ToolStripFilter");
            this.m_ToolStripFilter.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripFilter.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStripFilter.Image = null;
            this.m_ToolStripFilter.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripPanelItem3});
            this.m_ToolStripFilter.Name = "m_ToolStripFilter";
            this.m_ToolStripFilter.ShowLauncher = false;
            // 
            // m_ToolStripFind
            // 
            resources.ApplyResources(this.m_ToolStripFind, "m_ToolStripFind");
            this.m_ToolStripFind.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripFind.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStripFind.Image = null;
            this.m_ToolStripFind.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripPanelItem4});
            this.m_ToolStripFind.Name = "m_ToolStripFind";
            this.m_ToolStripFind.ShowLauncher = false;
            // 
            // m_ToolStripSequence
            // 
            resources.ApplyResources(this.m_ToolStripSequence, "m_ToolStripSequence");
            this.m_ToolStripSequence.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripSequence.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStripSequence.Image = null;
            this.m_ToolStripSequence.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripPanelItem5});
            this.m_ToolStripSequence.Name = "m_ToolStripSequence";
            this.m_ToolStripSequence.ShowLauncher = false;
            // 
            // m_ToolStripArrange
            // 
            resources.ApplyResources(this.m_ToolStripArrange, "m_ToolStripArrange");
            this.m_ToolStripArrange.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripArrange.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStripArrange.Image = null;
            this.m_ToolStripArrange.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripPanelItem6});
            this.m_ToolStripArrange.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.m_ToolStripArrange.Name = "m_ToolStripArrange";
            this.m_ToolStripArrange.ShowLauncher = false;
            // 
            // m_RibbonContainerSequenceEditor
            // 
            this.m_RibbonContainerSequenceEditor.Controls.Add(this.m_ToolStripClipboard);
            this.m_RibbonContainerSequenceEditor.Controls.Add(this.m_ToolStripEditing);
            this.m_RibbonContainerSequenceEditor.Controls.Add(this.m_ToolStripFilter);
            this.m_RibbonContainerSequenceEditor.Controls.Add(this.m_ToolStripFind);
            this.m_RibbonContainerSequenceEditor.Controls.Add(this.m_ToolStripArrange);
            this.m_RibbonContainerSequenceEditor.Controls.Add(this.m_ToolStripSequence);
            this.m_RibbonContainerSequenceEditor.Controls.Add(this.m_ToolStripCustomColumn);
            resources.ApplyResources(this.m_RibbonContainerSequenceEditor, "m_RibbonContainerSequenceEditor");
            this.m_RibbonContainerSequenceEditor.Name = "m_RibbonContainerSequenceEditor";
            this.m_RibbonContainerSequenceEditor.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
            this.m_RibbonContainerSequenceEditor.ScrollPosition = 0;
            // 
            // m_ToolStripClipboard
            // 
            resources.ApplyResources(this.m_ToolStripClipboard, "m_ToolStripClipboard");
            this.m_ToolStripClipboard.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripClipboard.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStripClipboard.Image = null;
            this.m_ToolStripClipboard.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonPaste,
            toolStripPanelItem1});
            this.m_ToolStripClipboard.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.m_ToolStripClipboard.Name = "m_ToolStripClipboard";
            this.m_ToolStripClipboard.ShowLauncher = false;
            // 
            // m_ButtonPaste
            // 
            this.m_ButtonPaste.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.Paste_32x32;
            resources.ApplyResources(this.m_ButtonPaste, "m_ButtonPaste");
            this.m_ButtonPaste.Name = "m_ButtonPaste";
            this.m_ButtonPaste.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.m_ButtonPaste.Click += new System.EventHandler(this.OnPasteClick);
            // 
            // m_ToolStripEditing
            // 
            resources.ApplyResources(this.m_ToolStripEditing, "m_ToolStripEditing");
            this.m_ToolStripEditing.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripEditing.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStripEditing.Image = null;
            this.m_ToolStripEditing.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonFillDown,
            toolStripPanelItem2});
            this.m_ToolStripEditing.Name = "m_ToolStripEditing";
            this.m_ToolStripEditing.ShowLauncher = false;
            // 
            // m_ButtonFillDown
            // 
            this.m_ButtonFillDown.Image = global::Mivotor.Chromeleon.SequenceEditorControl.Properties.Resources.FillCell_32x32;
            resources.ApplyResources(this.m_ButtonFillDown, "m_ButtonFillDown");
            this.m_ButtonFillDown.Name = "m_ButtonFillDown";
            this.m_ButtonFillDown.Click += new System.EventHandler(this.OnFillColumnClick);
            // 
            // m_ToolStripCustomColumn
            // 
            resources.ApplyResources(this.m_ToolStripCustomColumn, "m_ToolStripCustomColumn");
            this.m_ToolStripCustomColumn.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStripCustomColumn.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStripCustomColumn.Image = null;
            this.m_ToolStripCustomColumn.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripPanelItem7});
            this.m_ToolStripCustomColumn.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.m_ToolStripCustomColumn.Name = "m_ToolStripCustomColumn";
            this.m_ToolStripCustomColumn.ShowLauncher = false;
            // 
            // SequenceEditorRibbon
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_RibbonContainerSequenceEditor);
            this.Name = "SequenceEditorRibbon";
            this.m_ToolStripFilter.ResumeLayout(false);
            this.m_ToolStripFilter.PerformLayout();
            this.m_ToolStripFind.ResumeLayout(false);
            this.m_ToolStripFind.PerformLayout();
            this.m_ToolStripSequence.ResumeLayout(false);
            this.m_ToolStripSequence.PerformLayout();
            this.m_ToolStripArrange.ResumeLayout(false);
            this.m_ToolStripArrange.PerformLayout();
            this.m_RibbonContainerSequenceEditor.ResumeLayout(false);
            this.m_RibbonContainerSequenceEditor.PerformLayout();
            this.m_ToolStripClipboard.ResumeLayout(false);
            this.m_ToolStripClipboard.PerformLayout();
            this.m_ToolStripEditing.ResumeLayout(false);
            this.m_ToolStripEditing.PerformLayout();
            this.m_ToolStripCustomColumn.ResumeLayout(false);
            this.m_ToolStripCustomColumn.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripSequence;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripArrange;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripFilter;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripFind;
        private Syncfusion.Windows.Forms.Tools.SuperToolTip m_SuperToolTip;
        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer m_RibbonContainerSequenceEditor;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripClipboard;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripEditing;
        private System.Windows.Forms.ToolStripButton m_ButtonPaste;
        private System.Windows.Forms.ToolStripButton m_ButtonCopy;
        private System.Windows.Forms.ToolStripButton m_ButtonFillDown;
        private System.Windows.Forms.ToolStripSplitButton m_SplitButtonInsertRows;
        private System.Windows.Forms.ToolStripButton m_ButtonDelete;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemInsertThree;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemInsertFive;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemInsertSeven;
        private System.Windows.Forms.ToolStripButton m_ButtonFiltering;
        private System.Windows.Forms.ToolStripButton m_ButtonClearFilters;
        private System.Windows.Forms.ToolStripButton m_ButtonGrouping;
        private System.Windows.Forms.ToolStripButton m_ButtonFindNext;
        private System.Windows.Forms.ToolStripButton m_ButtonFindPrevious;
        private System.Windows.Forms.ToolStripButton m_ButtonProperties;
        private System.Windows.Forms.ToolStripButton m_ButtonTableColumns;
        private System.Windows.Forms.ToolStripButton m_ButtonOptimizeWidths;
        private System.Windows.Forms.ToolStripButton m_ButtonOptimizeHeights;
        private System.Windows.Forms.ToolStripButton m_ButtonDataAuditTrail;
        private Mivotor.Common.Controls.ToolStripGridTextFinder m_GridTextFinder;
        private System.Windows.Forms.ToolStripSplitButton m_SplitButtonToggleInjectionLock;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemUnlockInjections;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_ToolStripCustomColumn;
        private System.Windows.Forms.ToolStripButton m_ButtonCustomColumnEdit;
        private System.Windows.Forms.ToolStripButton m_ButtonCustomColumnDelete;
        private System.Windows.Forms.ToolStripDropDownButton m_ButtonInsertColumn;
        private System.Windows.Forms.ToolStripMenuItem m_InsertReportColumnMenuItem;
        private System.Windows.Forms.ToolStripMenuItem m_InsertCustomColumnMenuItem;

        /// <summary>
        /// Any sequence property change triggers a full refresh of the button states.
        /// </summary>
        private void OnSequencePropertyChanged(object sender, EventArgs e)
        {
            if (!this.IsDisposed)
            {
                UpdateControlsState();
            }
        }

        /// <summary>
        /// A cell click refreshes only the column buttons, because the enabled state of edit and
        /// delete depends on the current column.
        /// </summary>
        private void OnTableControlCellClick(object sender, Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventArgs e)
        {
            if (!this.IsDisposed)
            {
                UpdateControls();
            }
        }

        private void OnInsertReportColumn(object sender, EventArgs e)
        {
            this.SequenceEditorControl.ShowReportColumnWizard();
        }

        /// <summary>
        /// Passes both the injection and the sequence contexts to the wizard.
        /// </summary>
        private void OnInsertCustomColumn(object sender, EventArgs e)
        {
            // Offers the injection custom variables of the sequence.
            this.SequenceEditorControl.ShowCustomVariablesWizard(CustomFieldContext.Injection, CustomFieldContext.Sequence);
        }

        private void OnEditCustomColumn(object sender, EventArgs e)
        {
            this.SequenceEditorControl.EditCustomColumn();
        }

        private void OnDeleteCustomColumn(object sender, EventArgs e)
        {
            this.SequenceEditorControl.DeleteCustomColumn();
        }

        /// <summary>
        /// While the insert-column drop-down is open, the current column is shown selected; the
        /// Closed handler clears that selection.
        /// </summary>
        private void OnCustomColumnDropDownOpened(object sender, EventArgs e)
        {
            this.SequenceEditorControl.ReportVariableManager.SelectCurrentColumn();
        }


        private void OnCustomColumnDropDownClosed(object sender, EventArgs e)
        {
            this.SequenceEditorControl.ReportVariableManager.UnselectAllColumn();
        }

        /// <summary>
        /// Opening fires before the menu appears, so enabled states are current when the items are
        /// shown.
        /// </summary>
        private void OnCustomColumnDropDownOpening(object sender, EventArgs e)
        {
            this.UpdateControls();
        }

        /// <summary>
        /// Hands the edit and delete custom-column buttons to the column manager, together with a
        /// flag that is true when the sequence is read-only or contains locked injections.
        /// Insert-column is enabled only when both are false; for example, ReadOnly false with
        /// ContainsLockedInjections true gives flag true and disables insert.
        /// </summary>
        private void UpdateControls()
        {

            CustomColumnManager customColumnController = this.SequenceEditorControl.ReportVariableManager;

            List <ToolStripItem> customColumnControlList = new List<ToolStripItem>() { this.m_ButtonCustomColumnEdit, this.m_ButtonCustomColumnDelete };

            customColumnController.UpdateCustomColumnControls(customColumnControlList, (this.SequenceEditorControl.ReadOnly || this.SequenceEditorControl.ContainsLockedInjections));

            m_ButtonInsertColumn.Enabled = !this.SequenceEditorControl.ReadOnly && !this.SequenceEditorControl.ContainsLockedInjections;
        }

        /// <summary>
        /// Every command-ID button routes through here; a null command is ignored without error.
        /// </summary>
        void ExecuteCommand(IChangeCommand command)
        {
            if (command != null)
            {
                this.CommandTargetLink.Execute(command);
            }
        }

        /// <summary>
        /// Keys are registered with the accelerator of the active category's object type. Missing
        /// environment parts or a missing accelerator end the method without registering anything.
        /// </summary>
        void InitAcceleratorKeys()
        {
            if ((null == this.Environment) ||
                (null == this.Environment.FrameControls) ||
                (null == this.Environment.ActiveCategory))
            {
                return;
            }

            SuperAccelerator acc = this.Environment.FrameControls.GetKeyAccelerator(this.Environment.ActiveCategory.ObjectTypeID);
            if (null == acc)
            {
                return;
            }

            // Reading HomeRibbonTab creates the tab here if it does not exist yet.
            acc.SetAccelerator(this.HomeRibbonTab, "TH");
            acc.SetAccelerator(this.m_ButtonPaste, "V");
            acc.SetAccelerator(this.m_ButtonCopy, "C");
            acc.SetAccelerator(this.m_ButtonDelete, "D");
            acc.SetAccelerator(this.m_ButtonFillDown, "LD");
            acc.SetAccelerator(this.m_SplitButtonInsertRows, "I");
            acc.SetAccelerator(this.m_ButtonFiltering, "LT");
            acc.SetAccelerator(this.m_ButtonClearFilters, "LC");
            acc.SetAccelerator(this.m_ButtonGrouping, "G");
            acc.SetAccelerator(this.m_ButtonGrouping, "G");
            acc.SetAccelerator(this.m_ButtonFindNext, "N");
            acc.SetAccelerator(this.m_ButtonFindPrevious, "R");
            acc.SetAccelerator(this.m_GridTextFinder, "S");
            acc.SetAccelerator(this.m_ButtonProperties, "P");
            acc.SetAccelerator(this.m_ButtonDataAuditTrail, "AT");
            acc.SetAccelerator(this.m_ButtonTableColumns, "O");
            acc.SetAccelerator(this.m_ButtonOptimizeWidths, "W");
            acc.SetAccelerator(this.m_ButtonOptimizeHeights, "H");
        }

        /// <summary>
        /// Reads each enabled flag from the view control on every call, so it reflects the current
        /// selection. Data audit trail and properties use the same flag as copy.
        /// </summary>
        private void UpdateControlsState()
        {
            m_ButtonPaste.Enabled = this.SequenceEditorControl.EnablePaste;
            m_ButtonCopy.Enabled = this.SequenceEditorControl.CanCopy;
            m_ButtonFillDown.Enabled = this.SequenceEditorControl.EnableFillColumn;
            m_ButtonDelete.Enabled = this.SequenceEditorControl.EnableDelete;
            m_SplitButtonInsertRows.Enabled = this.SequenceEditorControl.EnableInsert;
            m_ButtonDataAuditTrail.Enabled = this.SequenceEditorControl.CanCopy;
            m_ButtonProperties.Enabled = this.SequenceEditorControl.CanCopy;

            // Pulls the check state from the grid, so the button matches a group area changed
            // elsewhere.
            m_ButtonGrouping.Checked = this.SequenceEditorControl.GroupingGrid.ShowGroupDropArea;

            this.UpdateToggleInjectionLock();
        }

        /// <summary>
        /// No flags hides the button. Exactly Locked shows the unlock text and image with the arrow
        /// width at 0, so a click unlocks. Otherwise the button shows the lock text, and the arrow
        /// comes back only when the Locked bit is also set, so a mixed selection can still unlock
        /// from the drop-down. For example, locked and unlocked rows selected together show Lock
        /// with the arrow.
        /// </summary>
        private void UpdateToggleInjectionLock()
        {
            SequenceEditorViewControl.InjectionLockStates stateFlags = this.SequenceEditorControl.SelectedInjectionLockStates;

            if (SequenceEditorViewControl.InjectionLockStates.None != stateFlags)
            {
                this.m_SplitButtonToggleInjectionLock.Visible = true;

                if (SequenceEditorViewControl.InjectionLockStates.Locked == stateFlags)
                {
                    this.m_SplitButtonToggleInjectionLock.Text = this.m_MenuItemUnlockInjections.Text;
                    this.m_SplitButtonToggleInjectionLock.Image = this.m_MenuItemUnlockInjections.Image;
                    this.m_SplitButtonToggleInjectionLock.DropDownButtonWidth = 0;
                }
                else
                {
                    this.m_SplitButtonToggleInjectionLock.Text = Properties.Resources.LockText;
                    this.m_SplitButtonToggleInjectionLock.Image = Properties.Resources.Locked_16x16;
                    this.m_SplitButtonToggleInjectionLock.DropDownButtonWidth = (SequenceEditorViewControl.InjectionLockStates.Locked & stateFlags) == SequenceEditorViewControl.InjectionLockStates.Locked ? this.m_ToggleInjectionLockDropDownButtonWidth : 0;
                }

                // Visible but disabled for a read-only sequence.
                this.m_SplitButtonToggleInjectionLock.Enabled = !this.SequenceEditorControl.ReadOnly;
            }
            else
            {
                this.m_SplitButtonToggleInjectionLock.Visible = false;
            }
        }
    }
}
