/*
 * Provides a ribbon tool strip whose split button and drop-down checkboxes link chromatogram panes
 * to the current link source. All state comes from an IChangeCommandTarget: UpdateControls queries
 * status values by string id to set the button's enabled and checked state, and FillDropDownList
 * rebuilds one checkbox per pane each time the drop-down opens. User toggles go through
 * OnLinkButtonCheckedChanged, which builds a command that re-points the linked source id of every
 * affected target and executes it if the target allows it, then resynchronizes the controls. Two
 * flags, m_Initializing and m_InitializingDropDownMenu, mark programmatic updates so that the
 * checked-changed events they raise do not issue commands.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ToolStripItems;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using System.ComponentModel;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
    /// <summary>
    /// Shows nothing useful until ChangeCommandTarget is set, because UpdateControls and
    /// FillDropDownList both return early while it is null.
    /// </summary>
    internal class GeneralChromatogramLinkRibbonToolStripControl : UserControl
    {
        #region Instance Methods
        public GeneralChromatogramLinkRibbonToolStripControl()
        {
            InitializeComponent();

            //Format Link All Panes check box.
            m_MenuItemFont = linkAllCheckBox.Font;
            // The bold variant is derived from the link-all checkbox's designer font, captured
            // before any code changes it, so both fonts match in family and size.
            m_MenuItemBoldFont = new Font(m_MenuItemFont, FontStyle.Bold);

            //Avoid the drop down to be closed when the checkbox for a pane is checked or unchecked.
            checkableToolStripSplitButton.DropDown.Closing += OnDropDown_Closing;
        }

        /// <summary>
        /// Keeps the drop-down open so several pane checkboxes can be toggled in one go; closing
        /// for other reasons, such as clicking outside, is not cancelled.
        /// </summary>
        private void OnDropDown_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            //Don't close the drop down if an item in the dop down menu is clicked.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked)
            {
                e.Cancel = true;
            }
        }
        #endregion Instance Methods

        #region Instance Properties
        /// <summary>
        /// Exposes the inner tool strip so a host can merge it into its own ribbon.
        /// </summary>
        public ToolStripEx ToolStrip
        {
            get { return toolStripEx1; }
        }
        #endregion Instance Properties

        #region Instance Properties (Dependencies)
        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_ChangeCommandTarget;
            }
            set
            {
                // Unsubscribes from the previous target before replacing it, so a discarded target
                // can no longer trigger UpdateControls on this control.
                if (m_ChangeCommandTarget != null)
                {
                    m_ChangeCommandTarget.StatusChanged -=
                        OnChangeCommandTarget_StatusChanged;
                }

                m_ChangeCommandTarget = value;

                if (m_ChangeCommandTarget != null)
                {
                    m_ChangeCommandTarget.StatusChanged +=
                        OnChangeCommandTarget_StatusChanged;
                }

                // Refreshes immediately from the new target; assigning null leaves the controls in
                // their last state, because UpdateControls returns at once.
                UpdateControls();
            }
        }
        #endregion Instance Properties (Dependencies)

        #region Instance Methods (Controller)
        public void SetLinkButtonAcceleratorKey(SuperAccelerator accelerator, string key)
        {
            if (accelerator == null)
            {
                throw new ArgumentNullException("accelerator");
            }

            // An empty key is rejected with the same exception type as a null one.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            accelerator.SetAccelerator(checkableToolStripSplitButton, key);
        }

        /// <summary>
        /// Syncs the split button from the target's status; m_Initializing is set around the whole
        /// body so the IsChecked assignments do not reach OnSplitButtonCheckedChanged as user
        /// clicks.
        /// </summary>
        private void UpdateControls()
        {
            if (ChangeCommandTarget == null)
            {
                return;
            }

            try
            {
                m_Initializing = true;

                //Get command status.
                //Get information about whether the current pane that supports linkable charts should 
                //display all linkable charts with matching window id by default.
                object linkToAllTargets = ChangeCommandTarget.QueryStatus("AreAllVisiblePanesLinked", LinkSourceType.Chromatogram);

                //Exit because the command status is insufficient.
                if (linkToAllTargets == null)
                {
                    // A null status means the target cannot answer for chromatograms, and the
                    // button is left as it was.
                    return;
                }

                //Get information of whether the current pane supports chart linking and is linkable.
                object isPanePresentationObjectLinkable = ChangeCommandTarget.QueryStatus("IsSelectedPaneLinked", LinkSourceType.Chromatogram);

                //Exit because the command status is insufficient.
                if (isPanePresentationObjectLinkable == null)
                {
                    // This status value only gates the update; its value is not otherwise used.
                    return;
                }

                // The split button's checked state means all visible panes are linked, not only
                // the selected one.
                checkableToolStripSplitButton.IsChecked = (bool) linkToAllTargets;

                //Get information about the panes and their corresponding target that supports chart linking.
                var linkedTargetInfoValue = ChangeCommandTarget.QueryStatus("LinkedTargetInfoOfAllPanesAndCurrentTarget",
                    LinkSourceType.Chromatogram) as IEnumerable<LinkedTargetInfo>;

                //Only enable the chart link control and split button if a chart is selected and it is linkable.
                if (ChangeCommandTarget.MayExecute(CreateChangeLinkedSourceIdOfTargetCommand(linkedTargetInfoValue, string.Empty))
                    == MayExecuteResult.OK)
                {
                    // Enablement is decided by a dry-run MayExecute on a command that would clear
                    // the source id of the current targets; the command is never executed here.
                    checkableToolStripSplitButton.Enabled = true;
                }
                else
                {
                    //Disable the controls.
                    checkableToolStripSplitButton.Enabled = false;
                    // A disabled button is also unchecked, so it never shows as linked while
                    // unusable.
                    checkableToolStripSplitButton.IsChecked = false;
                }

                //If the drop down menu is visible, it needs to be updated too.
                if (checkableToolStripSplitButton.DropDown.Visible)
                {
                    // An open menu does not receive another DropDownOpening event, so it is
                    // rebuilt here to reflect status changes while it is shown.
                    FillDropDownList();
                }
            }
            finally
            {
                m_Initializing = false;
            }
        }

        /// <summary>
        ///     Fills the drop down list with all panes that support chart linking and the current target if applicable.
        /// </summary>
        private void FillDropDownList()
        {
            try
            {
                // Set before the old items are removed and the new CheckState values are assigned,
                // so OnMenuItemCheckedChanged ignores these programmatic changes.
                m_InitializingDropDownMenu = true;

                //Clean up drop down list.
                RemovePaneCheckboxes();

                if (ChangeCommandTarget == null)
                {
                    // The old pane items are already removed, so a missing target leaves only the
                    // link-all checkbox and the separator.
                    return;
                }

                //Get all panes that provide linkable charts.
                var panes = ChangeCommandTarget.QueryStatus("VisibleLinkTargetPresentationObjects", LinkSourceType.Chromatogram)
                            as IEnumerable<ILinkTargetPresentationObject>;

                //Find the current link source.
                string linkSourceId =
                    ChangeCommandTarget.QueryStatus("LinkSourceId", LinkSourceType.Chromatogram) as string;

                //Get the 'current target'. The current target provides the link settings.
                var selectedPane = ChangeCommandTarget.QueryStatus("SelectedLinkTargetPresentationObject",
                    LinkSourceType.Chromatogram) as ILinkTargetPresentationObject;

                if (panes == null)
                {
                    // Returning here skips the link-all state update, so that checkbox keeps its
                    // previous CheckState and font.
                    return;
                }

                // paneCount accumulates targets, not panes, so the link-all state compares linked
                // targets against all targets across every pane.
                int paneCount = 0;
                int checkedCount = 0;

                //Add all of them in the drop down list.
                foreach (var pane in panes)
                {
                    // create new menu item
                    var menuItem = new ToolStripCheckBoxMenuItem();
                    // Tag holds the pane itself, which OnMenuItemCheckedChanged reads back to know
                    // which pane's targets to change.
                    menuItem.Text = pane.Name;
                    menuItem.Tag = pane;

                    // format selected pane with bold font
                    if (pane == selectedPane)
                    {
                        // use bold font for the selected pane
                        menuItem.Font = m_MenuItemBoldFont;
                    }

                    // get the linked sources
                    var linkTargetsOfPane =
                        pane.LinkTargets.Cast<ILinkTarget>().SelectMany(
                            linkTarget => linkTarget.LinkSettingsCollection.Cast<ILinkSettings>(),
                            ((linkTarget, linkSettings) => new { linkTarget, linkSettings })).
                            Where(a => a.linkSettings.LinkedSourceId == linkSourceId).Select(
                                a => a.linkTarget);

                    // count the targets that are linked to currently selected source
                    var numberLinked = linkTargetsOfPane.ToList().Count;

                    // Example: a pane with 3 targets, 2 of them linked to linkSourceId, gives
                    // Indeterminate; a pane with no targets has 0 == 0 and shows as Checked.
                    if (numberLinked == pane.LinkTargets.Count())
                    {
                        menuItem.CheckState = CheckState.Checked;
                    }
                    else if (numberLinked == 0)
                    {
                        menuItem.CheckState = CheckState.Unchecked;
                    }
                    else
                    {
                        // some of the targets of this pane are linked, other not
                        // -> use indeterminate mode
                        menuItem.CheckState = CheckState.Indeterminate;
                    }

                    // Continuing the example, this pane adds 3 to paneCount and 2 to checkedCount;
                    // if it is the only pane, the link-all checkbox becomes Indeterminate.
                    paneCount += pane.LinkTargets.Count();
                    checkedCount += numberLinked;

                    // register the changed event
                    menuItem.CheckedChanged += OnMenuItemCheckedChanged;

                    //Add new menu item to the drop down list.
                    checkableToolStripSplitButton.DropDownItems.Add(menuItem);
                }

                // set link all checkbox in indeterminate mode:
                if (checkedCount == 0)
                {
                    // no panes are linked
                    linkAllCheckBox.CheckState = CheckState.Unchecked;
                }
                else if (checkedCount == paneCount)
                {
                    // all panes are are linked
                    linkAllCheckBox.CheckState = CheckState.Checked;
                }
                else
                {
                    // some of the panes are linked, other not
                    // -> use indeterminate mode
                    linkAllCheckBox.CheckState = CheckState.Indeterminate;
                }

                // make the link all menu item bold to indicate which pane is the selected pane
                // (because the "Link All Panes" checkbox affects all panes the font has been changed for the 
                // selected pane to bold outside the if-body)
                if (selectedPane == null)
                {
                    // With no selected pane, the bold link-all entry marks it as the item that
                    // applies to the current state.
                    linkAllCheckBox.Font = m_MenuItemBoldFont;
                }
                else
                {
                    linkAllCheckBox.Font = m_MenuItemFont;
                }
            }
            finally
            {
                // Cleared in finally so that an early return or an exception does not leave menu
                // clicks permanently ignored.
                m_InitializingDropDownMenu = false;
            }
        }

        private void RemovePaneCheckboxes()
        {
            // Items are gathered first and removed afterwards, because removing from DropDownItems
            // while enumerating it would invalidate the enumerator.
            var itemsToDelete = new List<ToolStripCheckBoxMenuItem>();

            foreach (ToolStripItem toolStripItem in checkableToolStripSplitButton.DropDownItems)
            {
                var menuItem = toolStripItem as ToolStripCheckBoxMenuItem;

                // The separator is not a checkbox item and the link-all item is excluded, so both
                // designer items survive every rebuild.
                if (menuItem != null && menuItem != linkAllCheckBox)
                {
                    itemsToDelete.Add(menuItem);
                }
            }

            // delete all checkboxes except the "All Panes" check box
            foreach (var menuItem in itemsToDelete)
            {
                checkableToolStripSplitButton.DropDownItems.Remove(menuItem);

                // unregister the event
                menuItem.CheckedChanged -= OnMenuItemCheckedChanged;

                // Each rebuild creates new items, so the old ones are unhooked and disposed here.
                menuItem.Dispose();
            }
        }
        #endregion Instance Methods (Controller)

        #region Instance Methods (Event Handlers)
        private void OnChangeCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Only these two status ids trigger a refresh; every other status change is ignored.
            if (e.StatusId == "CommandTargetListChanged" || e.StatusId == "LinkSettingsChanged")
            {
                UpdateControls();
            }
        }

        private void OnMenuItemCheckedChanged(object sender, EventArgs e)
        {
            if (ChangeCommandTarget == null)
            {
                return;
            }

            if (m_Initializing)
            {
                return;
            }

            // Both flags are checked because FillDropDownList can run inside UpdateControls or on
            // its own when the menu opens.
            if (m_InitializingDropDownMenu)
            {
                return;
            }

            var menuItem = sender as ToolStripCheckBoxMenuItem;

            if (sender == linkAllCheckBox)
            {
                // A null pane tells OnLinkButtonCheckedChanged to act on every pane and every
                // target.
                OnLinkButtonCheckedChanged(null, menuItem.Checked);
            }
            else
            {
                // A pane item changes only the targets of the pane stored in its Tag.
                OnLinkButtonCheckedChanged(menuItem.Tag as ILinkTargetPresentationObject, menuItem.Checked);
            }
        }

        private void OnSplitButtonCheckedChanged(object sender, EventArgs e)
        {
            if (ChangeCommandTarget == null)
            {
                return;
            }

            // Unlike the menu handler, this does not check m_InitializingDropDownMenu, since
            // FillDropDownList does not touch the split button's checked state.
            if (m_Initializing)
            {
                return;
            }

            OnLinkButtonCheckedChanged(null, checkableToolStripSplitButton.IsChecked);
        }

        /// <summary>
        /// Builds the target list (all panes when obj is null, otherwise one pane), picks the new
        /// source id, and runs the change only if MayExecute returns OK.
        /// </summary>
        private void OnLinkButtonCheckedChanged(ILinkTargetPresentationObject obj, bool isChecked)
        {
            IEnumerable<LinkedTargetInfo> oldTargetLinkedSources;
            if (obj == null)
            {
                //Get link settings from all panes and all their targets.
                oldTargetLinkedSources =
                    ChangeCommandTarget.QueryStatus("LinkedTargetInfoOfAllPanesAndAllTargets", LinkSourceType.Chromatogram)
                        as IEnumerable<LinkedTargetInfo>;
            }
            else
            {
                //Get link settings from the speicifed pane and all its targets.
                oldTargetLinkedSources =
                    ChangeCommandTarget.QueryStatus("LinkedTargetInfoOfPaneAndAllTargets",
                        new KeyValuePair<LinkSourceType, ILinkTargetPresentationObject>(LinkSourceType.Chromatogram,
                            obj)) as IEnumerable<LinkedTargetInfo>;
            }

            // An empty id unlinks the targets; checking links them to the current LinkSourceId.
            string newLinkedSourceId = string.Empty;
            if (isChecked)
            {
                //Retrieve current link source.
                newLinkedSourceId =
                    ChangeCommandTarget.QueryStatusObject<string>("LinkSourceId", LinkSourceType.Chromatogram);
            }

            var changeCommand = CreateChangeLinkedSourceIdOfTargetCommand(oldTargetLinkedSources, newLinkedSourceId);
            if (ChangeCommandTarget.MayExecute(changeCommand) == MayExecuteResult.OK)
            {
                ChangeCommandTarget.Execute(changeCommand);
            }

            // Called even when the command was refused, so the button and menu go back to the
            // target's real state instead of keeping the user's toggle.
            UpdateControls();
        }

        private void OnDropDownOpening(object sender, EventArgs e)
        {
            // Rebuilt on every opening, so the checkboxes always reflect the panes and link
            // settings at that moment.
            FillDropDownList();
        }

        #endregion Instance Methods (Event Handlers)

        #region Class Methods (Controller)
        /// <summary>
        /// Copies each entry with the same target and source type but the new id; the command
        /// carries both the new list and the original list.
        /// </summary>
        private static IChangeCommand CreateChangeLinkedSourceIdOfTargetCommand(IEnumerable<LinkedTargetInfo> oldTargetLinkedSources,
            string newLinkedSourceId)
        {
            IList<LinkedTargetInfo> newTargetLinkedSources = new List<LinkedTargetInfo>();

            foreach (LinkedTargetInfo item in oldTargetLinkedSources)
            {
                // Example: two targets linked to a source with empty newLinkedSourceId produce two
                // entries with an empty id, which unlinks both.
                newTargetLinkedSources.Add(new LinkedTargetInfo(item.LinkTarget, item.LinkSourceType, newLinkedSourceId));
            }

            return new ChangeCommand<IEnumerable<LinkedTargetInfo>>(
                "ChangeLinkedSourceIdOfTarget",
                "ChangeLinkedSourceIdOfTarget",
                Resources.ChangeCommand_LinkSource,
                Resources.ChangeCommand_LinkSource,
                newTargetLinkedSources,
                oldTargetLinkedSources);
        }
        #endregion Class Methods (Controller)

        #region Additional Instance Methods
        /// <summary>
        /// The bold font was created in the constructor and is owned here; m_MenuItemFont is the
        /// checkbox's own font and is not disposed by this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            m_MenuItemBoldFont.Dispose();

            // unregister event
            checkableToolStripSplitButton.DropDown.Closing -= OnDropDown_Closing;

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralChromatogramLinkRibbonToolStripControl));
            this.ribbonPanelMergeContainer1 = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.toolStripEx1 = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.checkableToolStripSplitButton = new Mivotor.Common.Controls.ToolStripItems.CheckableToolStripSplitButton(this.components);
            this.linkAllCheckBox = new Mivotor.Common.Controls.ToolStripCheckBoxMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.ribbonPanelMergeContainer1.SuspendLayout();
            this.toolStripEx1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainer1
            // 
            this.ribbonPanelMergeContainer1.Controls.Add(this.toolStripEx1);
            resources.ApplyResources(this.ribbonPanelMergeContainer1, "ribbonPanelMergeContainer1");
            this.ribbonPanelMergeContainer1.Name = "ribbonPanelMergeContainer1";
            this.ribbonPanelMergeContainer1.ScrollPosition = 0;
            // 
            // toolStripEx1
            // 
            this.toolStripEx1.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripEx1, "toolStripEx1");
            this.toolStripEx1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripEx1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripEx1.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Link_16x16;
            this.toolStripEx1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.checkableToolStripSplitButton});
            this.toolStripEx1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStripEx1.Name = "toolStripEx1";
            this.toolStripEx1.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Office2007;
            this.toolStripEx1.ShowLauncher = false;
            // 
            // checkableToolStripSplitButton
            // 
            this.checkableToolStripSplitButton.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.linkAllCheckBox,
            this.toolStripSeparator1});
            this.checkableToolStripSplitButton.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Link_32x32;
            resources.ApplyResources(this.checkableToolStripSplitButton, "checkableToolStripSplitButton");
            this.checkableToolStripSplitButton.IsChecked = false;
            this.checkableToolStripSplitButton.Name = "checkableToolStripSplitButton";
            this.checkableToolStripSplitButton.CheckedChanged += new System.EventHandler(this.OnSplitButtonCheckedChanged);
            this.checkableToolStripSplitButton.DropDownOpening += new System.EventHandler(this.OnDropDownOpening);
            // 
            // linkAllCheckBox
            // 
            this.linkAllCheckBox.CheckOnClick = true;
            this.linkAllCheckBox.Name = "linkAllCheckBox";
            resources.ApplyResources(this.linkAllCheckBox, "linkAllCheckBox");
            this.linkAllCheckBox.CheckedChanged += new System.EventHandler(this.OnMenuItemCheckedChanged);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // GeneralChromatogramLinkRibbonToolStripControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainer1);
            this.Name = "GeneralChromatogramLinkRibbonToolStripControl";
            this.ribbonPanelMergeContainer1.ResumeLayout(false);
            this.ribbonPanelMergeContainer1.PerformLayout();
            this.toolStripEx1.ResumeLayout(false);
            this.toolStripEx1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion Additional Instance Methods

        #region Instance Fields
        /// <summary>
        /// Set only through the ChangeCommandTarget property, which keeps the StatusChanged
        /// subscription matched to it.
        /// </summary>
        private IChangeCommandTarget m_ChangeCommandTarget;
        /// <summary>
        /// True while UpdateControls writes control state, so both checked-changed handlers ignore
        /// the events this raises.
        /// </summary>
        private bool m_Initializing;
        /// <summary>
        /// True while FillDropDownList rebuilds the menu, so OnMenuItemCheckedChanged ignores
        /// CheckState assignments.
        /// </summary>
        private bool m_InitializingDropDownMenu;
        /// <summary>
        /// Applied to the selected pane's menu item, or to the link-all item when no pane is
        /// selected.
        /// </summary>
        private Font m_MenuItemBoldFont;
        /// <summary>
        /// Restores the link-all item's normal font when a pane is selected.
        /// </summary>
        private Font m_MenuItemFont;
        #endregion

        #region Instance Fields (Components)
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;

        private RibbonPanelMergeContainer ribbonPanelMergeContainer1;
        private ToolStripEx toolStripEx1;
        private CheckableToolStripSplitButton checkableToolStripSplitButton;
        /// <summary>
        /// Stays in the drop-down across rebuilds and maps to a null pane, meaning every pane.
        /// </summary>
        private ToolStripCheckBoxMenuItem linkAllCheckBox;
        #endregion Instance Fields (Components)
    }
}
