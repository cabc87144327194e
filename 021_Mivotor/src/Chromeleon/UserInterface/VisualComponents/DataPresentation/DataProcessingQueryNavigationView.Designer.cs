namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation {
    /// <summary>Designer part of the data processing navigation view</summary>
    internal partial class DataProcessingQueryNavigationView {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataProcessingQueryNavigationView));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonGroupingOnOff = new System.Windows.Forms.ToolStripButton();
            this.panelListArea = new System.Windows.Forms.Panel();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonGroupingOnOff});
            this.toolStrip1.Name = "toolStrip1";
            // 
            // toolStripButtonGroupingOnOff
            // 
            this.toolStripButtonGroupingOnOff.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Group_16x16;
            resources.ApplyResources(this.toolStripButtonGroupingOnOff, "toolStripButtonGroupingOnOff");
            this.toolStripButtonGroupingOnOff.Name = "toolStripButtonGroupingOnOff";
            this.toolStripButtonGroupingOnOff.Click += new System.EventHandler(this.toolStripButtonGroupingOnOff_Click);
            // 
            // panelListArea
            // 
            resources.ApplyResources(this.panelListArea, "panelListArea");
            this.panelListArea.Name = "panelListArea";
            // 
            // DataProcessingQueryNavigationView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelListArea);
            this.Controls.Add(this.toolStrip1);
            this.Name = "DataProcessingQueryNavigationView";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>The toolstrip containing the grouping button at the lower border</summary>
        private System.Windows.Forms.ToolStrip toolStrip1;
        /// <summary>The toolstrip button containing the grouping button in the toolstrip</summary>
        private System.Windows.Forms.ToolStripButton toolStripButtonGroupingOnOff;
        /// <summary>Panel containing the list area</summary>
        private System.Windows.Forms.Panel panelListArea;

    }
}
