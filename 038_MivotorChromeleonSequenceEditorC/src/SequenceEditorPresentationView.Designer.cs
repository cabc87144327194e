namespace Mivotor.Chromeleon.SequenceEditorControl
{
	partial class SequenceEditorPresentationView
	{
        private System.ComponentModel.IContainer components = null;
        private SequenceEditorViewControl m_SequenceEditorPresentationControl;
        private SequenceControlBar m_SequenceControlBar;
        private System.Windows.Forms.Panel m_PanelBorder;
        private Mivotor.Common.Controls.MessageBar m_MessageBar;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceEditorPresentationView));
            this.m_SequenceControlBar = new SequenceControlBar();
            this.m_SequenceEditorPresentationControl = new SequenceEditorViewControl();
            this.m_PanelBorder = new System.Windows.Forms.Panel();
            this.m_MessageBar = new Mivotor.Common.Controls.MessageBar();
            this.m_PanelBorder.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_SequenceControlBar
            // 
            resources.ApplyResources(this.m_SequenceControlBar, "m_SequenceControlBar");
            this.m_SequenceControlBar.BackColor = System.Drawing.Color.FromArgb(99, 146, 206);
            this.m_SequenceControlBar.ForeColor = System.Drawing.Color.FromArgb(16, 65, 140);
            this.m_SequenceControlBar.Name = "m_SequenceControlBar";
            this.m_SequenceControlBar.Office2007Theme = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
            // 
            // m_SequenceEditorPresentationControl
            // 
            this.m_SequenceEditorPresentationControl.CausesValidation = false;
            resources.ApplyResources(this.m_SequenceEditorPresentationControl, "m_SequenceEditorPresentationControl");
            this.m_SequenceEditorPresentationControl.Name = "m_SequenceEditorPresentationControl";
            this.m_SequenceEditorPresentationControl.ReadOnlyAlways = false;
            // 
            // m_PanelBorder
            // 
            this.m_PanelBorder.Controls.Add(this.m_SequenceEditorPresentationControl);
            resources.ApplyResources(this.m_PanelBorder, "m_PanelBorder");
            this.m_PanelBorder.Name = "m_PanelBorder";
            // 
            // m_MessageBar
            // 
            this.m_MessageBar.AutoHeight = true;
            this.m_MessageBar.AutoHideOnResponse = true;
            this.m_MessageBar.AutoShowOnNewMessage = true;
            this.m_MessageBar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.m_MessageBar, "m_MessageBar");
            this.m_MessageBar.Message = null;
            this.m_MessageBar.Name = "m_MessageBar";
            // 
            // SequenceEditorPresentationView
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_PanelBorder);
            this.Controls.Add(this.m_MessageBar);
            this.Controls.Add(this.m_SequenceControlBar);
            this.Name = "SequenceEditorPresentationView";
            this.m_PanelBorder.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
