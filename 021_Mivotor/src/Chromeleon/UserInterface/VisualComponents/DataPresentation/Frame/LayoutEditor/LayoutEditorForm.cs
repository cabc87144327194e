using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
    /// <summary>
    /// Form for creating a new chromatography data acquistion (CDA) window layout.
    /// </summary>
    public partial class LayoutEditorForm : Form, ILayoutEditor
    {
        // Color for unassigned modules, default system window text color.
        private static readonly Color s_DefaultNodeColor = SystemColors.WindowText;

        // Color for assigned modules, inactive caption color.
        private static readonly Color s_AssignedNodeColor = SystemColors.InactiveCaption;

        // Viewer for XML representing pane layout.
        private static readonly string s_XmlViewer = "notepad.exe";

        // UI refreshes postponed until idle.
        private bool m_UpdatePending;

        /// <summary>
        /// Gets or sets the change command target for applying the layout.
        /// </summary>
        public IChangeCommandTarget CommandTarget { get; set; }

        /// <summary>
        /// Gets or sets the initial pane layout for creating the editor layout.
        /// </summary>
        public PaneLayoutItem DefaultPaneLayout { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutEditorForm"/> class.
        /// </summary>
        public LayoutEditorForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised when the form has loaded.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Skipping this in the designer avoids touching resources and the static module list
            // at design time.
            if (!DesignMode)
            {
                // Populate the image list with pane preview icon.
                m_ImageList.Images.Add(string.Empty, Resources.PaneLayouts);

                // Populate the modules tree view.
                PopulateModules(ModuleInfo.KnownModules);

                // Initialize the pane layout.
                InitializeLayout();

                // Receive notification when the known module list changes.
                ModuleInfo.KnownModules.ListChanged += OnKnownModulesListChanged;
            }

            base.OnLoad(e);
        }

        /// <summary>
        /// Raised when the client size of the from has changed.
        /// </summary>
        /// <param name="e">Event data.</param>
        protected override void OnClientSizeChanged(EventArgs e)
        {
            // Every size change queues an idle refresh so the status text and the overlay follow
            // the new pane sizes.
            base.OnClientSizeChanged(e);
            UpdateStatus();
        }

        /// <summary>
        /// Called by Windows when a keyboard message is received (WM_KEYDOWN, WM_SYSKEYDOWN).
        /// </summary>
        /// <param name="msg">Encapsulated Windoes message.</param>
        /// <param name="keyData">Key data.</param>
        /// <returns>True if message is processed; false otherwise.</returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Determine if this is a pane resize command (shift+arrow key).
            var resizeKey = Keys.None;
            // Only Shift plus a bare arrow matches. Adding Ctrl or Alt falls through to the base
            // class, and so do unmodified arrows, which keep their usual focus and tree
            // navigation.
            switch (keyData)
            {
                case Keys.Shift | Keys.Up:
                    resizeKey = Keys.Up;
                    break;
                case Keys.Shift | Keys.Down:
                    resizeKey = Keys.Down;
                    break;
                case Keys.Shift | Keys.Left:
                    resizeKey = Keys.Left;
                    break;
                case Keys.Shift | Keys.Right:
                    resizeKey = Keys.Right;
                    break;
            }

            // Resize notification.
            if (resizeKey != Keys.None)
            {
                // Perform the pane resize.
                ResizePane(resizeKey);
                // Returning true consumes the key so the focused control, such as the tree view,
                // does not also act on Shift+arrow.
                return true;
            }

            // Let base class process the messsage.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Raised when the known module list has changed.
        /// </summary>
        /// <param name="sender">Event sender, the known module list.</param>
        /// <param name="e">Event data.</param>
        private void OnKnownModulesListChanged(object sender, ListChangedEventArgs e)
        {
            // Module assignment has changed.
            if (e.PropertyDescriptor != null
                && e.PropertyDescriptor.Name == "AssignedPane"
                && e.NewIndex >= 0
                && e.NewIndex < ModuleInfo.KnownModules.Count)
            {
                // Update the assigned and apply button UI.
                UpdateModuleAssignment(ModuleInfo.KnownModules[e.NewIndex]);
            }
        }

        /// <summary>
        /// Raised to switch the pane orientation.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnSwitchOrientation(object sender, EventArgs e)
        {
            // Get selected pane control for orientation switch.
            var selectedPane = SelectedPane();
            // Orientation belongs to the enclosing split, so a pane without a parent split has
            // nothing to toggle.
            if (selectedPane != null)
            {
                // Search parent chain for parent split pane.
                var parentSplit = ControlHelper.FindParent<DualPaneControl>(selectedPane.Control);
                if (parentSplit != null)
                {
                    // Toggle between vertical and horizontal split.
                    parentSplit.SwitchOrientation();
                    UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Raised to switch the pane order.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnSwitchPanes(object sender, EventArgs e)
        {
            // Get selected pane control for pane switch.
            var selectedPane = SelectedPane();
            if (selectedPane != null)
            {
                // Search parent chain for parent split pane.
                var parentSplit = ControlHelper.FindParent<DualPaneControl>(selectedPane.Control);
                if (parentSplit != null)
                {
                    // Toggle between left / right or top / bottom panes.
                    parentSplit.SwitchPanes();
                    UpdateStatus();
                }
            }
        }

        /// <summary>
        /// Raised when a user requests a new pane.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnAddPane(object sender, EventArgs e)
        {
            // Avoid controls drawing while reparenting.
            LayoutRoot.SuspendLayout();

            // Get parent split control.
            var selectedPane = SelectedPane();
            // SelectedPane is used without a null check. The split replaces the selected pane in
            // its immediate parent, whatever control type that parent is.
            var parentSplit = selectedPane.Control.Parent;

            // Remove selected control from parent.
            parentSplit.Controls.Remove(selectedPane.Control);
            // The module id is read before Dispose, because the pane is unusable afterwards. The
            // id carries the existing assignment into the new split; an unassigned pane passes an
            // empty id.
            var moduleId = (selectedPane.Module != null) ? selectedPane.Module.Id : string.Empty;
            selectedPane.Dispose();

            // Add split panes to place of selected pane.
            parentSplit.Controls.Add(DualPaneControl.Create(moduleId));

            // Resume drawing and force refresh.
            LayoutRoot.ResumeLayout(false);
            // ResumeLayout(false) defers the pass, and PerformLayout then runs it once for the
            // whole reparented tree.
            LayoutRoot.PerformLayout();

            UpdateStatus();
        }

        /// <summary>
        /// Raised when a user requests removal panes.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnRemovePane(object sender, EventArgs e)
        {
            // Get selected pane and search for parent split.
            var selectedPane = SelectedPane();
            var parentSplit = ControlHelper.FindParent<DualPaneControl>(selectedPane.Control);
            // A root pane with no enclosing split cannot be removed, so the request does nothing.
            if (parentSplit != null)
            {
                // Avoid controls drawing while reparenting.
                LayoutRoot.SuspendLayout();

                // Move unselected pane control to parent.
                var unselectedPane = parentSplit.GetUnselectedPaneControl(selectedPane.Control);
                // The surviving pane is detached before its split is disposed, because disposing a
                // control also disposes its children.
                unselectedPane.Parent = null;
                // The ancestor is captured before Dispose, while parentSplit.Parent is still
                // valid.
                var ancestor = parentSplit.Parent;

                // Remove split control.
                parentSplit.Dispose();

                // Replace split with unselected pane.
                ancestor.Controls.Add(unselectedPane);
                // The surviving side may itself be a nested split. In that case the first
                // selectable pane inside it receives the selection so that something stays
                // selected.
                var unselectedSelectable = (unselectedPane as ISelectablePane)
                    ?? ControlHelper.FindChild<ISelectablePane>(unselectedPane);
                unselectedSelectable.Selected = true;

                // Resume drawing and force refresh.
                LayoutRoot.ResumeLayout(false);
                LayoutRoot.PerformLayout();

                UpdateStatus();
            }
        }

        /// <summary>
        /// Raised when a user clears pane.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnClearPane(object sender, EventArgs e)
        {
            var selectedPane = SelectedPane();
            if (selectedPane != null)
            {
                // Remove module assignment from the selected pane.
                selectedPane.Module = null;
            }
        }

        /// <summary>
        /// Raised when a tree node drag is in progress.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnItemDrag(object sender, ItemDragEventArgs e)
        {
            // Get dragged node.
            var dragNode = e.Item as TreeNode;
            // Node colour doubles as the assignment flag. UpdateModuleAssignment sets it, and only
            // nodes still in the default colour may be dragged, so a module is never dropped onto
            // two panes.
            if (dragNode != null && dragNode.ForeColor == s_DefaultNodeColor)
            {
                // Drag only unassigned modules.
                IDataObject data = new DataObject(ModuleInfo.GetKnownModule(dragNode.Name));
                DoDragDrop(data, DragDropEffects.Copy);
            }
        }

        /// <summary>
        /// Raised when a tree node is double-clicked.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnNodeDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            var selectedPane = SelectedPane();
            // Double-click assigns even modules already shown in the assigned colour, unlike
            // dragging, which only allows unassigned ones.
            var data = ModuleInfo.GetKnownModule(e.Node.Name);
            if (data != null)
            {
                // Assign module to selected pane.
                selectedPane.Module = data;
            }
        }

        /// <summary>
        /// Raised when a user requests pane layout reset.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnReset(object sender, EventArgs e)
        {
            // Initialize or Reset the pane layout.
            InitializeLayout();
        }

        /// <summary>
        /// Raised when a user requests to apply the pane layout.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnApply(object sender, EventArgs e)
        {
            if (CommandTarget != null && DefaultPaneLayout != null)
            {
                // Apply the pane layout.
                try
                {
                    // Single throws unless LayoutRoot holds exactly one pane. That exception, like
                    // any failure in Execute, is reported rather than propagated.
                    var rootPane = LayoutRoot.Controls.OfType<IPane>().Single();
                    // Both the new layout and DefaultPaneLayout are handed to the command. Apply
                    // is skipped entirely when either CommandTarget or DefaultPaneLayout is unset.
                    var command = new ChangeCommand<PaneLayoutItem>(
                        "ChangeLayout",
                        "ChangeLayout",
                        "Change Layout",
                        "Change Layout",
                        rootPane.ToPaneLayout(),
                        DefaultPaneLayout);
                    CommandTarget.Execute(command);
                }
                catch (Exception ex)
                {
                    // Report unhandled error condition.
                    ChromeleonExceptionHandler.ReportError(ex);
                }
            }
        }

        /// <summary>
        /// Raised when a user requests to show xml representation of the pane layout.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event data.</param>
        private void OnShowXml(object sender, EventArgs e)
        {
            // Get root pane.
            var pane = LayoutRoot.Controls.OfType<IPane>().Single();

            // Create the pane layput xml temp file and display in an external viewer.
            Process process = null;
            try
            {
                // Save xml description to a temporary file.
                var tempPath = Path.GetTempFileName();
                File.WriteAllText(tempPath, pane.ToLayoutXml());
                // The viewer receives the temp file path as its argument. Only the process handle
                // is released afterwards; the temp file is left on disk for the viewer to read.
                process = Process.Start(s_XmlViewer, tempPath);
            }
            catch (Exception ex)
            {
                // Report unhandled error condition.
                ChromeleonExceptionHandler.ReportError(ex);
            }
            finally
            {
                // Release process handle.
                if (process != null)
                {
                    process.Dispose();
                }
            }
        }

        /// <summary>
        /// Populate the modules tree view.
        /// </summary>
        /// <param name="modules">Collection of available modules.</param>
        private void PopulateModules(IEnumerable<ModuleInfo> modules)
        {
            try
            {
                m_TreeViewModules.BeginUpdate();

                // Use node for application name
                var applicationNode = m_TreeViewModules.Nodes.OfType<TreeNode>().Single();
                // Clearing first makes repeated population replace the module nodes rather than
                // duplicate them.
                applicationNode.Nodes.Clear();
                foreach (var module in modules)
                {
                    // Add an application module to the tree node.
                    var moduleNode = CreateTreeNode(module);
                    // CreateTreeNode as shown never returns null, so this check never skips a
                    // module.
                    if (moduleNode != null)
                    {
                        applicationNode.Nodes.Add(moduleNode);
                    }
                }

                // Expand application node by default.
                applicationNode.ExpandAll();
            }
            finally
            {
                // Refresh the tree.
                m_TreeViewModules.EndUpdate();
            }
        }

        /// <summary>
        /// Create a tree node based on application module.
        /// </summary>
        /// <param name="module">Module information used to create tree node.</param>
        /// <returns>Tree node representing the application module.</returns>
        private TreeNode CreateTreeNode(ModuleInfo module)
        {
            // Create a tree node named by the module id.
            var node = new TreeNode
            {
                Name = module.Id,
                Text = module.Name,
                ForeColor = s_DefaultNodeColor
            };

            // Add the module image to the lookup if necessary.
            if (!m_ImageList.Images.ContainsKey(module.Id))
            {
                m_ImageList.Images.Add(module.Id, module.Image);
            }

            // Associate the module image with the node.
            node.ImageKey = module.Id;
            node.SelectedImageKey = module.Id;
            return node;
        }

        /// <summary>
        /// Retrieve the currently selected panel.
        /// </summary>
        /// <returns>Currently selected panel.</returns>
        private IPane SelectedPane()
        {
            return ControlHelper.GetSelectedPane(LayoutRoot);
        }

        /// <summary>
        /// Find a module node with the specified id.
        /// </summary>
        /// <param name="moduleId">Specified module identifier.</param>
        /// <returns>Module node found; null if no module found.</returns>
        private TreeNode FindModuleNode(string moduleId)
        {
            var applicationNode = m_TreeViewModules.Nodes.OfType<TreeNode>().Single();
            // The search is not recursive: only direct children of the application node are
            // searched. The result is null when the id is absent.
            return applicationNode.Nodes.Find(moduleId, false).FirstOrDefault();
        }

        /// <summary>
        /// Create a pane control to represent the specified pane layout.
        /// </summary>
        /// <param name="paneLayout">Pane layout for pane control creation.</param>
        /// <returns>Root control corresponding to pane layout.</returns>
        private Control CreatePaneControl(PaneLayoutItem paneLayout)
        {
            // Create the control based on the pane layout.
            var control = ControlHelper.CreateFromPaneLayout(paneLayout);

            // Select the first module for display.
            var selectablePane = ControlHelper.FindChild<ISelectablePane>(control);
            // When the created control has no selectable descendant, the control itself is tried
            // as the selectable pane. This covers a single-pane layout.
            if (selectablePane == null)
            {
                selectablePane = control as ISelectablePane;
            }

            if (selectablePane != null)
            {
                selectablePane.Selected = true;
            }

            return control;
        }

        /// <summary>
        /// (Re)Initialize the pane layout.
        /// </summary>
        private void InitializeLayout()
        {
            // Suspend drawing during layout initialization.
            LayoutRoot.SuspendLayout();

            // Dispose the existing layout.
            var oldRoot = LayoutRoot.Controls.OfType<IPane>().SingleOrDefault();
            // The old tree is disposed before Clear, because Clear only detaches controls and does
            // not dispose them.
            if (oldRoot != null)
            {
                // Dispose the old pane control.
                oldRoot.Dispose();
                LayoutRoot.Controls.Clear();
            }

            // Create the default layout.
            Control newRoot = (DefaultPaneLayout != null)
                ? CreatePaneControl(DefaultPaneLayout)
                : SinglePaneControl.Create(string.Empty, true);
            LayoutRoot.Controls.Add(newRoot);

            // Resume drawing and refresh.
            LayoutRoot.ResumeLayout(false);
            LayoutRoot.PerformLayout();

            UpdateStatus();
        }

        /// <summary>
        /// Update control states.
        /// </summary>
        private void UpdateControls()
        {
            // Assume not overlaying active pane.
            bool overlayActive = false;

            var selectedPane = SelectedPane();
            if (selectedPane != null)
            {
                // Show module name and sizing in status text.
                m_StatusLabel.Text = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}: {1}, {2}",
                    selectedPane.Module != null ? selectedPane.Module.Name : "Unassigned",
                    selectedPane.Control.Width,
                    selectedPane.Control.Height);

                // Attempt to overlay the active pane.
                overlayActive = OverlayActivePane(selectedPane.Control);
            }

            // Show or hide the overlay displaying the active pane.
            if (overlayActive)
            {
                // Make the panel visible on top of the layout editor.
                m_PanelOverlay.BringToFront();
                // Visibility is set after BringToFront so the overlay appears above the layout
                // panel in the z-order.
                m_PanelOverlay.Visible = true;
            }
            else
            {
                // No active pane, just hide the active pane overlay.
                m_PanelOverlay.Visible = false;
            }

            // Allow idle refreshes to continue.
            m_UpdatePending = false;
        }

        /// <summary>
        /// Try to overlay the active pane visual representing the current size.
        /// </summary>
        /// <param name="paneControl">Active pane control.</param>
        /// <returns>True if the active pane is visible; false if not visible.</returns>
        private bool OverlayActivePane(Control paneControl)
        {
            // Assume not visible, until bounds to graphical editor are determined.
            bool overlayActive = false;

            // Find the parent split panel.
            var parentSplit = ControlHelper.FindParent<DualPaneControl>(paneControl);
            if (parentSplit != null)
            {
                // Find the unselected control and get the bounding screen rectangle.
                var otherPane = parentSplit.GetUnselectedPaneControl(paneControl);
                if (otherPane != null)
                {
                    // Get the screen bounds for the other pane.
                    var screenBounds = otherPane.RectangleToScreen(otherPane.Bounds);

                    // Translate screen bounds into destination coordinates.
                    var clientBounds = m_SplitContainer.Panel2.RectangleToClient(screenBounds);

                    // Verify some sensible portion of the panel is visible.
                    if (clientBounds.Width > 2 && clientBounds.Height > 2)
                    {
                        // Set the panel bounds.
                        m_PanelOverlay.Bounds = clientBounds;

                        // Create a border outline.
                        using (GraphicsPath path = new GraphicsPath())
                        {
                            // The four one-pixel strips trace the edges of the other pane, so the
                            // region leaves the interior clickable and visible. With a width of
                            // 100 and a height of 50, the strips are the top row (0,0,100,1), the
                            // right column (99,1,1,49), the bottom row (0,49,100,1) and the left
                            // column (0,1,1,49).
                            path.AddRectangle(new Rectangle(0, 0, clientBounds.Width, 1));
                            path.AddRectangle(new Rectangle(clientBounds.Width - 1, 1, 1, clientBounds.Height - 1));
                            path.AddRectangle(new Rectangle(0, clientBounds.Height - 1, clientBounds.Width, 1));
                            path.AddRectangle(new Rectangle(0, 1, 1, clientBounds.Height - 1));

                            // Make the panel a hollow frame.
                            m_PanelOverlay.Region = new Region(path);
                        }

                        // Bounds visible in editor, show panel.
                        overlayActive = true;
                    }
                }
            }

            return overlayActive;
        }

        /// <summary>
        /// Update pane module assignment.
        /// </summary>
        /// <param name="data">Module info associated with assignment.</param>
        private void UpdateModuleAssignment(ModuleInfo data)
        {
            // Set the node color based on the assigned mode.
            var moduleNode = FindModuleNode(data.Id);
            // The result of FindModuleNode is used without a null check, so every assignment
            // notification must refer to a module that is in the tree.
            moduleNode.ForeColor = (data.AssignedPane != null)
                ? s_AssignedNodeColor
                : s_DefaultNodeColor;

            // Enable the apply button if the root pane is assigned.
            var rootPane = LayoutRoot.Controls.OfType<IPane>().FirstOrDefault();
            // Apply is enabled only when the whole root pane reports itself as assigned.
            m_ButtonApply.Enabled = (rootPane != null) && rootPane.Assigned;
        }

        /// <summary>
        /// Resize the current pane using arrow key to specify the resize direction.
        /// </summary>
        /// <param name="resizeKey">Arrow key (up, down, left, right).</param>
        private void ResizePane(Keys resizeKey)
        {
            var selectedPane = SelectedPane();
            if (selectedPane != null)
            {
                // Find the parent split pane.
                var parentSplit = ControlHelper.FindParent<DualPaneControl>(selectedPane.Control);
                if (parentSplit != null)
                {
                    // Attempt to resize selected pane.
                    if (parentSplit.ResizeSplit(selectedPane, resizeKey))
                    {
                        // Force update of visual pane.
                        UpdateStatus();
                    }
                }
            }
        }
        #region ILayoutEditor Members

        /// <summary>
        /// Refresh the status during idle time.
        /// </summary>
        public void UpdateStatus()
        {
            // BeginInvoke needs a window handle, so calls made before the handle exists are
            // dropped. The pending flag coalesces bursts of resize, split and key events into one
            // UpdateControls call per message-loop pass.
            if (IsHandleCreated && !m_UpdatePending)
            {
                // Update status after idle.
                BeginInvoke(new Action(UpdateControls));
                m_UpdatePending = true;
            }
        }

        /// <summary>
        /// Gets the control for the root pane layout.
        /// </summary>
        public Control LayoutRoot
        {
            get { return m_PanelLayout; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="LayoutEditorForm"/> and optionally
        /// releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release 
        /// only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Remove known module list change notification.
                ModuleInfo.KnownModules.ListChanged -= OnKnownModulesListChanged;

                // Dispose of object references and managed resources.
                DefaultPaneLayout = null;
                CommandTarget = null;

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
