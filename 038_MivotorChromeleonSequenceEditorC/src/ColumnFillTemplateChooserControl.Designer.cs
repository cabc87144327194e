namespace Mivotor.Chromeleon.SequenceEditorControl
{
	partial class ColumnFillTemplateChooserControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mivotor.Chromeleon.SequenceEditorControl.ColumnFillTemplateChooserControl));
            this.m_ButtonAdvChooser = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_DummyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.m_ContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ButtonAdvChooser
            // 
            this.m_ButtonAdvChooser.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
            this.m_ButtonAdvChooser.BackColor = System.Drawing.SystemColors.Control;
            this.m_ButtonAdvChooser.ButtonType = Syncfusion.Windows.Forms.Tools.ButtonTypes.DropDown;
            this.m_ButtonAdvChooser.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.m_ButtonAdvChooser, "m_ButtonAdvChooser");
            this.m_ButtonAdvChooser.Name = "m_ButtonAdvChooser";
            this.m_ToolTip.SetToolTip(this.m_ButtonAdvChooser, resources.GetString("m_ButtonAdvChooser.ToolTip"));
            this.m_ButtonAdvChooser.UseVisualStyle = true;
            this.m_ButtonAdvChooser.UseVisualStyleBackColor = true;
            this.m_ButtonAdvChooser.Click += new System.EventHandler(this.OnClick);
            // 
            // m_ContextMenuStrip
            // 
            this.m_ContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_DummyToolStripMenuItem});
            this.m_ContextMenuStrip.Name = "m_ContextMenuStrip";
            resources.ApplyResources(this.m_ContextMenuStrip, "m_ContextMenuStrip");
            this.m_ContextMenuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnMenuItemClicked);
            // 
            // m_DummyToolStripMenuItem
            // 
            this.m_DummyToolStripMenuItem.Name = "m_DummyToolStripMenuItem";
            resources.ApplyResources(this.m_DummyToolStripMenuItem, "m_DummyToolStripMenuItem");
            // 
            // ColumnFillTemplateChooserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ButtonAdvChooser);
            this.Name = "ColumnFillTemplateChooserControl";
            this.EnabledChanged += new System.EventHandler(this.OnEnabledChanged);
            this.m_ContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		#endregion

        private Syncfusion.Windows.Forms.ButtonAdv m_ButtonAdvChooser;
        private System.Windows.Forms.ContextMenuStrip m_ContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem m_DummyToolStripMenuItem;
        private System.Windows.Forms.ToolTip m_ToolTip;
	}
}
