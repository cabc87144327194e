namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    partial class SelectPeakByRetentionTimeControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectPeakByRetentionTimeControl));
            this.retentionTimeNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.windowInterpretationButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.windowInterpretationContextMenu = new Syncfusion.Windows.Forms.Tools.ContextMenuStripEx();
            this.components.Add(this.windowInterpretationContextMenu);
            this.windowInterpretationAbsoluteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowInterpretationRelativeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.componentMatchFirstToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.componentMatchGreatestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.componentMatchNearestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.interpretationDisplayLabel = new System.Windows.Forms.Label();
            this.windowNumericUpDown = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            ((System.ComponentModel.ISupportInitialize)(this.retentionTimeNumericUpDown)).BeginInit();
            this.windowInterpretationContextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.windowNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // retentionTimeNumericUpDown
            // 
            this.retentionTimeNumericUpDown.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.retentionTimeNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(177, 197, 218);
            this.retentionTimeNumericUpDown.ColorScheme = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.retentionTimeNumericUpDown.DecimalPlaces = 3;
            resources.ApplyResources(this.retentionTimeNumericUpDown, "retentionTimeNumericUpDown");
            this.retentionTimeNumericUpDown.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.retentionTimeNumericUpDown.Name = "retentionTimeNumericUpDown";
            this.retentionTimeNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.retentionTimeNumericUpDown.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // windowInterpretationButton
            // 
            resources.ApplyResources(this.windowInterpretationButton, "windowInterpretationButton");
            this.windowInterpretationButton.Name = "windowInterpretationButton";
            this.windowInterpretationButton.UseVisualStyleBackColor = true;
            this.windowInterpretationButton.Click += new System.EventHandler(this.windowInterpretationButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // windowInterpretationContextMenu
            // 
            this.windowInterpretationContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.windowInterpretationAbsoluteToolStripMenuItem,
            this.windowInterpretationRelativeToolStripMenuItem,
            this.toolStripMenuItem1,
            this.componentMatchFirstToolStripMenuItem,
            this.componentMatchGreatestToolStripMenuItem,
            this.componentMatchNearestToolStripMenuItem});
            this.windowInterpretationContextMenu.Name = "windowInterpretationContextMenu";
            resources.ApplyResources(this.windowInterpretationContextMenu, "windowInterpretationContextMenu");
            // 
            // windowInterpretationAbsoluteToolStripMenuItem
            // 
            this.windowInterpretationAbsoluteToolStripMenuItem.Name = "windowInterpretationAbsoluteToolStripMenuItem";
            resources.ApplyResources(this.windowInterpretationAbsoluteToolStripMenuItem, "windowInterpretationAbsoluteToolStripMenuItem");
            this.windowInterpretationAbsoluteToolStripMenuItem.Click += new System.EventHandler(this.windowInterpretationToolStripMenuItem_Click);
            // 
            // windowInterpretationRelativeToolStripMenuItem
            // 
            this.windowInterpretationRelativeToolStripMenuItem.Name = "windowInterpretationRelativeToolStripMenuItem";
            resources.ApplyResources(this.windowInterpretationRelativeToolStripMenuItem, "windowInterpretationRelativeToolStripMenuItem");
            this.windowInterpretationRelativeToolStripMenuItem.Click += new System.EventHandler(this.windowInterpretationToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // componentMatchFirstToolStripMenuItem
            // 
            this.componentMatchFirstToolStripMenuItem.Name = "componentMatchFirstToolStripMenuItem";
            resources.ApplyResources(this.componentMatchFirstToolStripMenuItem, "componentMatchFirstToolStripMenuItem");
            this.componentMatchFirstToolStripMenuItem.Click += new System.EventHandler(this.componentMatchToolStripMenuItem_Click);
            // 
            // componentMatchGreatestToolStripMenuItem
            // 
            this.componentMatchGreatestToolStripMenuItem.Name = "componentMatchGreatestToolStripMenuItem";
            resources.ApplyResources(this.componentMatchGreatestToolStripMenuItem, "componentMatchGreatestToolStripMenuItem");
            this.componentMatchGreatestToolStripMenuItem.Click += new System.EventHandler(this.componentMatchToolStripMenuItem_Click);
            // 
            // componentMatchNearestToolStripMenuItem
            // 
            this.componentMatchNearestToolStripMenuItem.Name = "componentMatchNearestToolStripMenuItem";
            resources.ApplyResources(this.componentMatchNearestToolStripMenuItem, "componentMatchNearestToolStripMenuItem");
            this.componentMatchNearestToolStripMenuItem.Click += new System.EventHandler(this.componentMatchToolStripMenuItem_Click);
            // 
            // interpretationDisplayLabel
            // 
            resources.ApplyResources(this.interpretationDisplayLabel, "interpretationDisplayLabel");
            this.interpretationDisplayLabel.Name = "interpretationDisplayLabel";
            // 
            // windowNumericUpDown
            // 
            this.windowNumericUpDown.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.windowNumericUpDown.BorderColor = System.Drawing.Color.FromArgb(177, 197, 218);
            this.windowNumericUpDown.ColorScheme = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.windowNumericUpDown.DecimalPlaces = 3;
            resources.ApplyResources(this.windowNumericUpDown, "windowNumericUpDown");
            this.windowNumericUpDown.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.windowNumericUpDown.Name = "windowNumericUpDown";
            this.windowNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.windowNumericUpDown.ValueChanged += new System.EventHandler(this.OnValueChanged);
            // 
            // SelectPeakByRetentionTimeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label3);
            this.Controls.Add(this.windowNumericUpDown);
            this.Controls.Add(this.interpretationDisplayLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.retentionTimeNumericUpDown);
            this.Controls.Add(this.windowInterpretationButton);
            this.Name = "SelectPeakByRetentionTimeControl";
            ((System.ComponentModel.ISupportInitialize)(this.retentionTimeNumericUpDown)).EndInit();
            this.windowInterpretationContextMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.windowNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt retentionTimeNumericUpDown;
        private System.Windows.Forms.Button windowInterpretationButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private Syncfusion.Windows.Forms.Tools.ContextMenuStripEx windowInterpretationContextMenu;
        private System.Windows.Forms.ToolStripMenuItem windowInterpretationAbsoluteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem windowInterpretationRelativeToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem componentMatchFirstToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem componentMatchGreatestToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem componentMatchNearestToolStripMenuItem;
        private System.Windows.Forms.Label interpretationDisplayLabel;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt windowNumericUpDown;
    }
}
