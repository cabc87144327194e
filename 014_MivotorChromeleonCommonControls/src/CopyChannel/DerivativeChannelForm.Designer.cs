namespace Mivotor.Chromeleon.CommonControls.CopyChannel
{
  partial class DerivativeChannelForm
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DerivativeChannelForm));
      this.buttonOk = new Syncfusion.Windows.Forms.ButtonAdv();
      this.buttonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
      this.simpleBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
      this.m_ApplyToInjectionsControl = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.ApplyToInjectionsControl();
      this.m_DerivativeActionControl = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.DerivativeActionControl();
      this.simpleBackgroundPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // buttonOk
      // 
      resources.ApplyResources(this.buttonOk, "buttonOk");
      this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.UseVisualStyleBackColor = true;
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.CausesValidation = false;
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // simpleBackgroundPanel
      // 
      this.simpleBackgroundPanel.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
      this.simpleBackgroundPanel.Controls.Add(this.m_ApplyToInjectionsControl);
      this.simpleBackgroundPanel.Controls.Add(this.m_DerivativeActionControl);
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
      // m_DerivativeActionControl
      // 
      this.m_DerivativeActionControl.ApplyAction = default(Mivotor.Chromeleon.Data.Common.ApplyInjectionResponse);
      this.m_DerivativeActionControl.Injection = null;
      this.m_DerivativeActionControl.InjectionType = default(Mivotor.Chromeleon.Data.SampleType);
      this.m_DerivativeActionControl.IsValidResultName = false;
      resources.ApplyResources(this.m_DerivativeActionControl, "m_DerivativeActionControl");
      this.m_DerivativeActionControl.Name = "m_DerivativeActionControl";
      this.m_DerivativeActionControl.OverwriteChannel = false;
      // 
      // DerivativeChannelForm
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
      this.Name = "DerivativeChannelForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnDerivativeChannelFormHelpButtonClicked);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnDerivativeChannelFormClosing);
      this.Load += new System.EventHandler(this.OnDerivativeChannelFormLoad);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnDerivativeChannelFormHelpRequested);
      this.simpleBackgroundPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private Syncfusion.Windows.Forms.ButtonAdv buttonOk;
    private Syncfusion.Windows.Forms.ButtonAdv buttonCancel;
    private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel;
    private Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.ApplyToInjectionsControl m_ApplyToInjectionsControl;
    private Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.DerivativeActionControl m_DerivativeActionControl;
  }
}
