using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
    partial class LayoutEditorForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(
                typeof(LayoutEditorForm));
            m_TreeViewModules = new System.Windows.Forms.TreeView();
            m_ImageList = new System.Windows.Forms.ImageList(components);
            m_SplitContainer = new SplitContainerAdv();
            m_PanelOverlay = new GradientPanel();
            m_PanelLayout = new System.Windows.Forms.Panel();
            m_ToolStrip = new ToolStripEx();
            m_ButtonAddPane = new System.Windows.Forms.ToolStripButton();
            m_ButtonRemovePane = new System.Windows.Forms.ToolStripButton();
            m_ButtonClearPane = new System.Windows.Forms.ToolStripButton();
            toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            m_ButtonSwitch = new System.Windows.Forms.ToolStripDropDownButton();
            m_MenuItemOrientation = new System.Windows.Forms.ToolStripMenuItem();
            m_MenuItemPanes = new System.Windows.Forms.ToolStripMenuItem();
            toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            m_ButtonReset = new System.Windows.Forms.ToolStripButton();
            m_ButtonApply = new System.Windows.Forms.ToolStripButton();
            m_ButtonShowXml = new System.Windows.Forms.ToolStripButton();
            m_StatusStrip = new System.Windows.Forms.StatusStrip();
            m_StatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            ((System.ComponentModel.ISupportInitialize)(m_SplitContainer)).BeginInit();
            m_SplitContainer.Panel1.SuspendLayout();
            m_SplitContainer.Panel2.SuspendLayout();
            m_SplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(m_PanelOverlay)).BeginInit();
            m_ToolStrip.SuspendLayout();
            m_StatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TreeViewModules
            // 
            resources.ApplyResources(this.m_TreeViewModules, "m_TreeViewModules");
            this.m_TreeViewModules.ImageList = this.m_ImageList;
            this.m_TreeViewModules.ItemHeight = 20;
            this.m_TreeViewModules.Name = "m_TreeViewModules";
            this.m_TreeViewModules.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("m_TreeViewModules.Nodes")))});
            this.m_TreeViewModules.ShowPlusMinus = false;
            this.m_TreeViewModules.ShowRootLines = false;
            this.m_TreeViewModules.NodeMouseDoubleClick +=
                new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.OnNodeDoubleClick);
            this.m_TreeViewModules.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.OnItemDrag);
            // 
            // m_ImageList
            // 
            this.m_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.m_ImageList, "m_ImageList");
            this.m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // m_SplitContainer
            // 
            resources.ApplyResources(this.m_SplitContainer, "m_SplitContainer");
            this.m_SplitContainer.FixedPanel = Syncfusion.Windows.Forms.Tools.Enums.FixedPanel.Panel1;
            this.m_SplitContainer.HotExpandLine = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(107)))), ((int)(((byte)(207)))));
            this.m_SplitContainer.Name = "m_SplitContainer";
            // 
            // m_SplitContainer.Panel1
            // 
            this.m_SplitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(
                Syncfusion.Drawing.GradientStyle.ForwardDiagonal,
                System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))),
                System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
            this.m_SplitContainer.Panel1.Controls.Add(this.m_TreeViewModules);
            // 
            // m_SplitContainer.Panel2
            // 
            this.m_SplitContainer.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(
                Syncfusion.Drawing.GradientStyle.ForwardDiagonal,
                System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))),
                System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
            this.m_SplitContainer.Panel2.Controls.Add(this.m_PanelOverlay);
            this.m_SplitContainer.Panel2.Controls.Add(this.m_PanelLayout);
            this.m_SplitContainer.Panel2.Controls.Add(this.m_ToolStrip);
            this.m_SplitContainer.SplitterDistance = 190;
            this.m_SplitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2007;
            // 
            // m_PanelOverlay
            // 
            this.m_PanelOverlay.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(238)))), ((int)(((byte)(147)))), ((int)(((byte)(17)))));
            this.m_PanelOverlay.BorderSingle = System.Windows.Forms.ButtonBorderStyle.Dashed;
            this.m_PanelOverlay.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_PanelOverlay, "m_PanelOverlay");
            this.m_PanelOverlay.Name = "m_PanelOverlay";
            // 
            // m_PanelLayout
            // 
            resources.ApplyResources(this.m_PanelLayout, "m_PanelLayout");
            this.m_PanelLayout.Name = "m_PanelLayout";
            // 
            // m_ToolStrip
            // 
            this.m_ToolStrip.BorderStyle = System.Windows.Forms.ToolStripBorderStyle.Etched;
            this.m_ToolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_ToolStrip.Image = null;
            this.m_ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonAddPane,
            this.m_ButtonRemovePane,
            this.m_ButtonClearPane,
            this.toolStripSeparator1,
            this.m_ButtonSwitch,
            this.toolStripSeparator2,
            this.m_ButtonReset,
            this.m_ButtonApply,
            this.m_ButtonShowXml});
            resources.ApplyResources(this.m_ToolStrip, "m_ToolStrip");
            this.m_ToolStrip.Name = "m_ToolStrip";
            this.m_ToolStrip.ShowCaption = false;
            // 
            // m_ButtonAddPane
            // 
            resources.ApplyResources(this.m_ButtonAddPane, "m_ButtonAddPane");
            this.m_ButtonAddPane.Name = "m_ButtonAddPane";
            this.m_ButtonAddPane.Click += new System.EventHandler(this.OnAddPane);
            // 
            // m_ButtonRemovePane
            // 
            resources.ApplyResources(this.m_ButtonRemovePane, "m_ButtonRemovePane");
            this.m_ButtonRemovePane.Name = "m_ButtonRemovePane";
            this.m_ButtonRemovePane.Click += new System.EventHandler(this.OnRemovePane);
            // 
            // m_ButtonClearPane
            // 
            resources.ApplyResources(this.m_ButtonClearPane, "m_ButtonClearPane");
            this.m_ButtonClearPane.Name = "m_ButtonClearPane";
            this.m_ButtonClearPane.Click += new System.EventHandler(this.OnClearPane);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_ButtonSwitch
            // 
            this.m_ButtonSwitch.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemOrientation,
            this.m_MenuItemPanes});
            resources.ApplyResources(this.m_ButtonSwitch, "m_ButtonSwitch");
            this.m_ButtonSwitch.Name = "m_ButtonSwitch";
            // 
            // m_MenuItemOrientation
            // 
            this.m_MenuItemOrientation.Name = "m_MenuItemOrientation";
            resources.ApplyResources(this.m_MenuItemOrientation, "m_MenuItemOrientation");
            this.m_MenuItemOrientation.Click += new System.EventHandler(this.OnSwitchOrientation);
            // 
            // m_MenuItemPanes
            // 
            this.m_MenuItemPanes.Name = "m_MenuItemPanes";
            resources.ApplyResources(this.m_MenuItemPanes, "m_MenuItemPanes");
            this.m_MenuItemPanes.Click += new System.EventHandler(this.OnSwitchPanes);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // m_ButtonReset
            // 
            resources.ApplyResources(this.m_ButtonReset, "m_ButtonReset");
            this.m_ButtonReset.Name = "m_ButtonReset";
            this.m_ButtonReset.Click += new System.EventHandler(this.OnReset);
            // 
            // m_ButtonApply
            // 
            resources.ApplyResources(this.m_ButtonApply, "m_ButtonApply");
            this.m_ButtonApply.Name = "m_ButtonApply";
            this.m_ButtonApply.Click += new System.EventHandler(this.OnApply);
            // 
            // m_ButtonShowXml
            // 
            resources.ApplyResources(this.m_ButtonShowXml, "m_ButtonShowXml");
            this.m_ButtonShowXml.Name = "m_ButtonShowXml";
            this.m_ButtonShowXml.Click += new System.EventHandler(this.OnShowXml);
            // 
            // m_StatusStrip
            // 
            this.m_StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_StatusLabel});
            resources.ApplyResources(this.m_StatusStrip, "m_StatusStrip");
            this.m_StatusStrip.Name = "m_StatusStrip";
            // 
            // m_StatusLabel
            // 
            this.m_StatusLabel.Name = "m_StatusLabel";
            resources.ApplyResources(this.m_StatusLabel, "m_StatusLabel");
            this.m_StatusLabel.Spring = true;
            // 
            // LayoutEditorForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_SplitContainer);
            this.Controls.Add(this.m_StatusStrip);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LayoutEditorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.m_SplitContainer.Panel1.ResumeLayout(false);
            this.m_SplitContainer.Panel2.ResumeLayout(false);
            this.m_SplitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_SplitContainer)).EndInit();
            this.m_SplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_PanelOverlay)).EndInit();
            this.m_ToolStrip.ResumeLayout(false);
            this.m_ToolStrip.PerformLayout();
            this.m_StatusStrip.ResumeLayout(false);
            this.m_StatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TreeView m_TreeViewModules;
        private SplitContainerAdv m_SplitContainer;
        private ToolStripEx m_ToolStrip;
        private System.Windows.Forms.ToolStripButton m_ButtonAddPane;
        private System.Windows.Forms.ToolStripButton m_ButtonRemovePane;
        private System.Windows.Forms.ToolStripButton m_ButtonClearPane;
        private System.Windows.Forms.ToolStripButton m_ButtonShowXml;
        private System.Windows.Forms.ToolStripButton m_ButtonReset;
        private System.Windows.Forms.ToolStripButton m_ButtonApply;
        private System.Windows.Forms.StatusStrip m_StatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel m_StatusLabel;
        private System.Windows.Forms.ImageList m_ImageList;
        private Panel m_PanelLayout;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripDropDownButton m_ButtonSwitch;
        private ToolStripMenuItem m_MenuItemOrientation;
        private ToolStripMenuItem m_MenuItemPanes;
        private GradientPanel m_PanelOverlay;
    }
}
