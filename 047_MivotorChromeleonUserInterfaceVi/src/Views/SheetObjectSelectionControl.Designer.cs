using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views {
    partial class SheetObjectSelectionControl {
        private IContainer components;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem toolStripMenuItem25;
        private ToolStripMenuItem toolStripMenuItem50;
        private ToolStripMenuItem toolStripMenuItem75;
        private ToolStripMenuItem toolStripMenuItem100;
        private ToolStripMenuItem toolStripMenuItem125;
        private ToolStripMenuItem toolStripMenuItem150;
        private ToolStripMenuItem toolStripMenuItem175;
        private ToolStripMenuItem toolStripMenuItem200;
        private Label labelNoSheetObjectFound;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SheetObjectSelectionControl));
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem25 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem50 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem75 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem100 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem125 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem150 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem175 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem200 = new System.Windows.Forms.ToolStripMenuItem();
            this.labelNoSheetObjectFound = new System.Windows.Forms.Label();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new ToolStripItem[] {
            this.toolStripMenuItem25,
            this.toolStripMenuItem50,
            this.toolStripMenuItem75,
            this.toolStripMenuItem100,
            this.toolStripMenuItem125,
            this.toolStripMenuItem150,
            this.toolStripMenuItem175,
            this.toolStripMenuItem200});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            this.contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
            // 
            // toolStripMenuItem25
            // 
            this.toolStripMenuItem25.CheckOnClick = true;
            this.toolStripMenuItem25.Name = "toolStripMenuItem25";
            resources.ApplyResources(this.toolStripMenuItem25, "toolStripMenuItem25");
            this.toolStripMenuItem25.Tag = "25";
            this.toolStripMenuItem25.CheckedChanged += new System.EventHandler(this.OnContextMenuItemCheckedChanged);
            // 
            // toolStripMenuItem50
            // 
            this.toolStripMenuItem50.CheckOnClick = true;
            this.toolStripMenuItem50.Name = "toolStripMenuItem50";
            resources.ApplyResources(this.toolStripMenuItem50, "toolStripMenuItem50");
            this.toolStripMenuItem50.Tag = "50";
            this.toolStripMenuItem50.CheckedChanged += new System.EventHandler(this.OnContextMenuItemCheckedChanged);
            // 
            // toolStripMenuItem75
            // 
            this.toolStripMenuItem75.CheckOnClick = true;
            this.toolStripMenuItem75.Name = "toolStripMenuItem75";
            resources.ApplyResources(this.toolStripMenuItem75, "toolStripMenuItem75");
            this.toolStripMenuItem75.Tag = "75";
            this.toolStripMenuItem75.CheckedChanged += new System.EventHandler(this.OnContextMenuItemCheckedChanged);
            // 
            // toolStripMenuItem100
            // 
            this.toolStripMenuItem100.CheckOnClick = true;
            this.toolStripMenuItem100.Name = "toolStripMenuItem100";
            resources.ApplyResources(this.toolStripMenuItem100, "toolStripMenuItem100");
            this.toolStripMenuItem100.Tag = "100";
            this.toolStripMenuItem100.CheckedChanged += new System.EventHandler(this.OnContextMenuItemCheckedChanged);
            // 
            // toolStripMenuItem125
            // 
            this.toolStripMenuItem125.CheckOnClick = true;
            this.toolStripMenuItem125.Name = "toolStripMenuItem125";
            resources.ApplyResources(this.toolStripMenuItem125, "toolStripMenuItem125");
            this.toolStripMenuItem125.Tag = "125";
            this.toolStripMenuItem125.CheckedChanged += new System.EventHandler(this.OnContextMenuItemCheckedChanged);
            // 
            // toolStripMenuItem150
            // 
            this.toolStripMenuItem150.CheckOnClick = true;
            this.toolStripMenuItem150.Name = "toolStripMenuItem150";
            resources.ApplyResources(this.toolStripMenuItem150, "toolStripMenuItem150");
            this.toolStripMenuItem150.Tag = "150";
            this.toolStripMenuItem150.CheckedChanged += new System.EventHandler(this.OnContextMenuItemCheckedChanged);
            // 
            // toolStripMenuItem175
            // 
            this.toolStripMenuItem175.CheckOnClick = true;
            this.toolStripMenuItem175.Name = "toolStripMenuItem175";
            resources.ApplyResources(this.toolStripMenuItem175, "toolStripMenuItem175");
            this.toolStripMenuItem175.Tag = "175";
            this.toolStripMenuItem175.CheckedChanged += new System.EventHandler(this.OnContextMenuItemCheckedChanged);
            // 
            // toolStripMenuItem200
            // 
            this.toolStripMenuItem200.CheckOnClick = true;
            this.toolStripMenuItem200.Name = "toolStripMenuItem200";
            resources.ApplyResources(this.toolStripMenuItem200, "toolStripMenuItem200");
            this.toolStripMenuItem200.Tag = "200";
            this.toolStripMenuItem200.CheckedChanged += new System.EventHandler(this.OnContextMenuItemCheckedChanged);
            // 
            // labelNoSheetObjectFound
            //
            resources.ApplyResources(this.labelNoSheetObjectFound, "labelNoSheetObjectFound");
            this.labelNoSheetObjectFound.Name = "labelNoSheetObjectFound";
            // 
            // SheetObjectSelectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.labelNoSheetObjectFound);
            this.Name = "SheetObjectSelectionControl";
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
