namespace Mivotor.Chromeleon.CommonControls.CopyChannel
{
  partial class CopyChannelForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyChannelForm));
      this.simpleBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
      this.m_ApplyToInjectionsControl = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.ApplyToInjectionsControl();
      this.m_CopyChannelControl = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.CopyChannelControl();
      this.buttonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
      this.buttonOk = new Syncfusion.Windows.Forms.ButtonAdv();
      this.simpleBackgroundPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // simpleBackgroundPanel
      // 
      this.simpleBackgroundPanel.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
      this.simpleBackgroundPanel.Controls.Add(this.m_ApplyToInjectionsControl);
      this.simpleBackgroundPanel.Controls.Add(this.m_CopyChannelControl);
      this.simpleBackgroundPanel.Controls.Add(this.buttonCancel);
      this.simpleBackgroundPanel.Controls.Add(this.buttonOk);
      resources.ApplyResources(this.simpleBackgroundPanel, "simpleBackgroundPanel");
      this.simpleBackgroundPanel.Name = "simpleBackgroundPanel";
      this.simpleBackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Managed;
      // 
      // m_ApplyToInjectionsControl
      // 
      resources.ApplyResources(this.m_ApplyToInjectionsControl, "m_ApplyToInjectionsControl");
      this.m_ApplyToInjectionsControl.Name = "m_ApplyToInjectionsControl";
      // 
      // m_CopyChannelControl
      // 
      this.m_CopyChannelControl.ApplyAction = default(Mivotor.Chromeleon.Data.Common.ApplyInjectionResponse);
      this.m_CopyChannelControl.Injection = null;
      this.m_CopyChannelControl.InjectionType = default(Mivotor.Chromeleon.Data.SampleType);
      this.m_CopyChannelControl.IsValidResultName = false;
      resources.ApplyResources(this.m_CopyChannelControl, "m_CopyChannelControl");
      this.m_CopyChannelControl.Name = "m_CopyChannelControl";
      this.m_CopyChannelControl.OverwriteChannel = false;
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.CausesValidation = false;
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // buttonOk
      // 
      resources.ApplyResources(this.buttonOk, "buttonOk");
      this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.UseVisualStyleBackColor = true;
      // 
      // CopyChannelForm
      // 
      this.AcceptButton = this.buttonOk;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.simpleBackgroundPanel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "CopyChannelForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.CopyChannelForm_HelpButtonClicked);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnCopyChannelFormClosing);
      this.Load += new System.EventHandler(this.OnCopyChannelFormLoad);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.CopyChannelForm_HelpRequested);
      this.simpleBackgroundPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel;
    private Syncfusion.Windows.Forms.ButtonAdv buttonCancel;
    private Syncfusion.Windows.Forms.ButtonAdv buttonOk;
    private Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.ApplyToInjectionsControl m_ApplyToInjectionsControl;
    private Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.CopyChannelControl m_CopyChannelControl;
  }
}
