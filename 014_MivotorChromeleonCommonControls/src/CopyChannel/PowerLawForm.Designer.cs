namespace Mivotor.Chromeleon.CommonControls.CopyChannel
{
  partial class PowerLawForm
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PowerLawForm));
      this.buttonOk = new Syncfusion.Windows.Forms.ButtonAdv();
      this.buttonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
      this.simpleBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
      this.m_ApplyToInjectionsControl = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.ApplyToInjectionsControl();
      this.m_PowerLawControl = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.PowerLawControl();
      this.powerLawControl1 = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.PowerLawControl();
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
      this.simpleBackgroundPanel.Controls.Add(this.m_PowerLawControl);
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
      // m_PowerLawControl
      // 
      this.m_PowerLawControl.ApplyAction = default(Mivotor.Chromeleon.Data.Common.ApplyInjectionResponse);
      this.m_PowerLawControl.Injection = null;
      this.m_PowerLawControl.InjectionType = default(Mivotor.Chromeleon.Data.SampleType);
      this.m_PowerLawControl.IsValidResultName = false;
      resources.ApplyResources(this.m_PowerLawControl, "m_PowerLawControl");
      this.m_PowerLawControl.Name = "m_PowerLawControl";
      this.m_PowerLawControl.OverwriteChannel = false;
      // 
      // powerLawControl1
      // 
      this.powerLawControl1.ApplyAction = default(Mivotor.Chromeleon.Data.Common.ApplyInjectionResponse);
      this.powerLawControl1.Injection = null;
      this.powerLawControl1.InjectionType = default(Mivotor.Chromeleon.Data.SampleType);
      this.powerLawControl1.IsValidResultName = false;
      resources.ApplyResources(this.powerLawControl1, "powerLawControl1");
      this.powerLawControl1.Name = "powerLawControl1";
      this.powerLawControl1.OverwriteChannel = false;
      // 
      // PowerLawForm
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
      this.Name = "PowerLawForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnPowerLawFormHelpButtonClicked);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnPowerLawFormClosing);
      this.Load += new System.EventHandler(this.OnPowerLawFormLoad);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnPowerLawFormHelpRequested);
      this.simpleBackgroundPanel.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    #endregion

    private Syncfusion.Windows.Forms.ButtonAdv buttonOk;
    private Syncfusion.Windows.Forms.ButtonAdv buttonCancel;
    private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel;
    private Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.PowerLawControl powerLawControl1;
    private Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.ApplyToInjectionsControl m_ApplyToInjectionsControl;
    private Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.PowerLawControl m_PowerLawControl;
  }
}
