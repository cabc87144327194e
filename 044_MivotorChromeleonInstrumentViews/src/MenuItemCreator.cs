/*
 * Builds menu items and tree nodes for panel items and panel sets, and routes the user's choice to
 * one shared Handler. Each created entry carries an OverlayData in its Tag with its text, tooltip,
 * image, device name, and the panel item or set. When an entry is clicked or a node is selected,
 * Handler is called with that OverlayData as the sender. Image and Enabled are copied into each
 * entry when it is created, so later changes to them only affect entries created afterwards.
 */
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Syncfusion.Windows.Forms.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.InstrumentViews
{
    internal class MenuItemCreator
    {
        public Image Image { get; set; }

        public bool Enabled { get; set; }

        public EventHandler Handler { get; set; }

        public MenuItemCreator(Image image, bool enabled, EventHandler handler)
        {
            Image = image;
            Enabled = enabled;
            Handler = handler;
        }

        /// <summary>
        /// Click handler for created menu items; it does nothing when Handler is null or when the
        /// item's Tag is not an OverlayData.
        /// </summary>
        private void OnMenuItemSelected(object sender, EventArgs args)
        {
            if (Handler != null)
            {
                ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
                if (menuItem != null)
                {
                    var overlayData = menuItem.Tag as OverlayData;
                    if (overlayData != null)
                        Handler(overlayData, args);
                }
            }
        }

        /// <summary>
        /// AfterSelect handler; it only acts when the sender is a TreeViewAdvDropDownItem whose
        /// selected node is tagged with an OverlayData.
        /// </summary>
        private void OnTreeViewAfterSelect(object sender, EventArgs args)
        {
            if (Handler != null)
            {
                var treeViewAdv = sender as TreeViewAdvDropDownItem;
                if (treeViewAdv != null)
                {
                    var treeViewItem = treeViewAdv.SelectedNode;
                    if (treeViewItem != null)
                    {
                        var overlayData = treeViewItem.Tag as OverlayData;
                        if (overlayData != null)
                        {
                            Handler(overlayData, args);
                            // Clearing the selection lets the same node be chosen again and raise
                            // a new selection.
                            treeViewAdv.SelectedNode = null;
                        }
                    }
                }
            }
        }

        public ToolStripMenuItem Create(IPanelItem panelItem, string deviceName)
        {
            var overlayData = new OverlayData
            {
                Text = panelItem.Description,
                ToolTipText = panelItem.HelpText,
                Image = Image,
                DeviceName = deviceName,
                PanelItem = panelItem
            };

            // Entries with a non-blank device name get four leading spaces, so "Pump" becomes "
            // Pump"; visibility comes from PanelStorage.CanBeShown.
            var menuItem = new ToolStripMenuItem
            {
                Text = string.IsNullOrWhiteSpace(deviceName)
                        ? panelItem.Description
                        : "    " + panelItem.Description,
                Tag = overlayData,
                Image = Image,
                Enabled = Enabled,
                ToolTipText = panelItem.HelpText,
                Visible = PanelStorage.CanBeShown(panelItem)
            };
            menuItem.Click += OnMenuItemSelected;

            return menuItem;
        }

        public ToolStripMenuItem Create(IPanelSet panelSet, string deviceName)
        {
            var overlayData = new OverlayData
            {
                Text = panelSet.Name,
                ToolTipText = panelSet.ToString(),
                Image = Image,
                DeviceName = deviceName,
                PanelSet = panelSet
            };

            // Same layout as the panel item overload, but the text comes from Name and the tooltip
            // from the set's ToString.
            var menuItem = new ToolStripMenuItem
            {
                Text = string.IsNullOrWhiteSpace(deviceName)
                        ? panelSet.Name
                        : "    " + panelSet.Name,
                Tag = overlayData,
                Image = Image,
                Enabled = Enabled,
                ToolTipText = panelSet.ToString(),
                Visible = PanelStorage.CanBeShown(panelSet)
            };
            menuItem.Click += OnMenuItemSelected;

            return menuItem;
        }

        public TreeNodeAdv CreateTreeNode(IPanelItem panelItem, TreeNodeAdv parentNode)
        {
            // The device name is taken from the parent node's text rather than from a parameter.
            var overlayData = new OverlayData
            {
                Text = panelItem.Description,
                ToolTipText = panelItem.HelpText,
                Image = Image,
                DeviceName = parentNode.Text,
                PanelItem = panelItem
            };

            var node = new TreeNodeAdv
            {
                Text = panelItem.Description,
                HelpText = panelItem.HelpText,
                Tag = overlayData,
                Enabled = Enabled
            };

            // The handler is attached to the parent's tree view, not to the node. This only
            // happens when the parent already belongs to a tree view, and each call attaches it
            // again.
            if (parentNode.TreeView != null)
                parentNode.TreeView.AfterSelect += OnTreeViewAfterSelect;

            return node;
        }
        public TreeNodeAdv CreateTreeNode(IPanelSet panelSet, TreeNodeAdv parentNode)
        {
            var overlayData = new OverlayData
            {
                Text = panelSet.Name,
                ToolTipText = panelSet.ToString(),
                Image = Image,
                DeviceName = parentNode.Text,
                PanelSet = panelSet
            };

            // Unlike the menu item, this node's help text is the set's Name rather than its
            // ToString.
            var node = new TreeNodeAdv
            {
                Text = panelSet.Name,
                HelpText = panelSet.Name,
                Tag = overlayData,
                Enabled = Enabled
            };

            if (parentNode.TreeView != null)
                parentNode.TreeView.AfterSelect += OnTreeViewAfterSelect;

            return node;
        }
    }
}
