/*
 * Property panel for a UV raw report table, with a check box and text box for an absorbance
 * threshold and three radio buttons plus a text box for the normalization mode. User edits go out
 * through static UvRawReportTableCommands setters against the current change-command target. The
 * panel is filled again from UvRawReportTableCommands.GetProperties whenever a target is assigned
 * or the target reports a PropertiesChanged status. Text boxes are validated on each text change
 * but their values are only sent when focus leaves them.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.UvRaw
{
  public class UvRawPropCtrl : System.Windows.Forms.UserControl, Mivotor.Common.LogicUtil.Commands.IObjectWithChangeCommandTarget
  {
    /// <summary>
    /// Link to the edited command target, created on the first ChangeCommandTarget assignment and
    /// reused afterwards, so the StatusChanged handler is attached once; while it is null,
    /// ChangeCommandTarget reads as null.
    /// </summary>
    private Mivotor.Common.LogicUtil.Commands.ChangeCommandTargetLink m_CommandTarget = null;
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
    private Mivotor.Common.Controls.SeparatorLine separatorLine1;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvThreshold;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvRelMax;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvAbsMax;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv radioButtonAdvFixed;
    private Syncfusion.Windows.Forms.Tools.TextBoxExt textBoxExtWavelength;
    private Syncfusion.Windows.Forms.Tools.TextBoxExt textBoxExtThreshold;
    private Mivotor.Common.Controls.SeparatorLine separatorLine2;
    private System.Windows.Forms.ErrorProvider errorProvider1;
    private System.Windows.Forms.Label labelWavelenghUnit;
    private System.Windows.Forms.Label labelThresholdUnit;

    public UvRawPropCtrl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The threshold value box is editable only while the threshold is in use, and the new flag is
    /// sent at once rather than on focus loss.
    /// </summary>
    void OnCheckBoxThreshold_CheckStateChanged(object sender, System.EventArgs e)
    {
      textBoxExtThreshold.Enabled = checkBoxAdvThreshold.Checked;
      UvRawReportTableCommands.SetUseThreshold(ChangeCommandTarget, checkBoxAdvThreshold.Checked);
    }

    /// <summary>
    /// Validation only: text that does not parse as a float in the current culture, such as "abc",
    /// puts an error marker on the unit label, and "12.5" clears it; the value itself is sent in
    /// OnTextBoxThreshold_Leave.
    /// </summary>
    void OnTextBoxThreshold_TextChanged(object sender, System.EventArgs e)
    {
      float thresholdValue;
      if (!float.TryParse(textBoxExtThreshold.Text, out thresholdValue))
      {
        errorProvider1.SetError(labelThresholdUnit, Properties.Resources.ErrorProvider_ThresholdMessage);
        return;
      }
      errorProvider1.SetError(labelThresholdUnit, "");
    }

    /// <summary>
    /// Same check as for the threshold box, marked on the wavelength unit label; nothing is sent
    /// from here.
    /// </summary>
    void OnTextBoxWavelength_TextChanged(object sender, System.EventArgs e)
    {
      float wavelengthValue;
      if (!float.TryParse(textBoxExtWavelength.Text, out wavelengthValue))
      {
        errorProvider1.SetError(labelWavelenghUnit, Properties.Resources.ErrorProvider_WavelengthMessage);
        return;
      }
      errorProvider1.SetError(labelWavelenghUnit, "");
    }

    /// <summary>
    /// Sends the wavelength when focus leaves the box; unparsable text sends nothing, so the target
    /// keeps its previous value while the box still shows the rejected text.
    /// </summary>
    void OnTextBoxWavelength_Leave(object sender, System.EventArgs e)
    {
      float wavelengthValue;
      if (float.TryParse(textBoxExtWavelength.Text, out wavelengthValue))
        UvRawReportTableCommands.SetFixedWavelengthValue(ChangeCommandTarget, wavelengthValue);
    }

    void OnTextBoxThreshold_Leave(object sender, System.EventArgs e)
    {
      float thresholdValue;
      if (float.TryParse(textBoxExtThreshold.Text, out thresholdValue))
        UvRawReportTableCommands.SetThresholdValue(ChangeCommandTarget, thresholdValue);
    }

    /// <summary>
    /// CheckChanged fires when a button is cleared as well as when it is set, so acting only when
    /// Checked is true means clearing a button sends nothing.
    /// </summary>
    void OnRadioButtonAbsMax_CheckChanged(object sender, System.EventArgs e)
    {
      if (radioButtonAdvAbsMax.Checked)
        UvRawReportTableCommands.SetNormalization(ChangeCommandTarget, AbsorbanceNormalization.AbsoluteMaximum);
    }

    void OnRadioButtonRelMax_CheckChanged(object sender, System.EventArgs e)
    {
      if (radioButtonAdvRelMax.Checked)
        UvRawReportTableCommands.SetNormalization(ChangeCommandTarget, AbsorbanceNormalization.RelativeMaximum);
    }

    /// <summary>
    /// The wavelength box applies only to fixed-wavelength normalization, so its enabled state
    /// follows this button whether it is being checked or cleared.
    /// </summary>
    void OnRadioButtonFixed_CheckChanged(object sender, System.EventArgs e)
    {
      textBoxExtWavelength.Enabled = radioButtonAdvFixed.Checked;
      if (radioButtonAdvFixed.Checked)
        UvRawReportTableCommands.SetNormalization(ChangeCommandTarget, AbsorbanceNormalization.FixedWavelength);
    }

    /// <summary>
    /// Called by the ChangeCommandTarget setter after the link is updated; UpdateAllControls is
    /// virtual, so derived classes can refresh more controls here.
    /// </summary>
    protected void OnCommandTargetChanged()
    {
      UpdateAllControls();
    }

    /// <summary>
    /// Only PropertiesChanged refreshes the panel; any other status id is ignored.
    /// </summary>
    void OnCommandTarget_StatusChanged(object sender, Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs e)
    {
      switch (e.StatusId)
      {
        case "PropertiesChanged":
          UpdateAllControls();
          break;
      }
    }

    #region IObjectWithChangeCommandTarget Members

    public Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget ChangeCommandTarget
    {
      get { return m_CommandTarget != null ? m_CommandTarget.CommandTarget : null; }
      // The first assignment creates the link and subscribes to it; later assignments point the
      // existing link at the new target, so the subscription is kept. In both cases the controls
      // are then refreshed.
      set
      {
        if (m_CommandTarget == null)
        {
          m_CommandTarget = new Mivotor.Common.LogicUtil.Commands.ChangeCommandTargetLink(value);
          m_CommandTarget.StatusChanged += new System.EventHandler<Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs>(OnCommandTarget_StatusChanged);
        }
        else
          m_CommandTarget.CommandTarget = value;
        OnCommandTargetChanged();
      }
    }

    /// <summary>
    /// Reads a snapshot of properties from the target and writes it into the controls. When the
    /// check box or a radio button actually changes state, its handler above runs, sending the
    /// value back through UvRawReportTableCommands and updating the text box enabled states; the
    /// text assignments run the validation handlers. A normalization outside the three cases leaves
    /// the radio buttons untouched.
    /// </summary>
    protected virtual void UpdateAllControls()
    {
      UvRawReportTableProperties properties = UvRawReportTableCommands.GetProperties(ChangeCommandTarget);
      textBoxExtThreshold.Text = properties.ThresholdValue.ToString();
      textBoxExtWavelength.Text = properties.FixedWavelengthValue.ToString();
      checkBoxAdvThreshold.Checked = properties.UseThreshold;
      switch (properties.Normalization)
      {
        case AbsorbanceNormalization.RelativeMaximum:
          radioButtonAdvRelMax.Checked = true;
          break;
        case AbsorbanceNormalization.AbsoluteMaximum:
          radioButtonAdvAbsMax.Checked = true;
          break;
        case AbsorbanceNormalization.FixedWavelength:
          radioButtonAdvFixed.Checked = true;
          break;
      }
    }

    #endregion

    #region Component Designer generated code
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components owns the error provider and the background panel, both created with it in
      // InitializeComponent; they are released only when disposing is true.
      if (disposing)
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }


    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UvRawPropCtrl));
      this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
      this.checkBoxAdvThreshold = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.radioButtonAdvFixed = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.radioButtonAdvRelMax = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.radioButtonAdvAbsMax = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.textBoxExtWavelength = new Syncfusion.Windows.Forms.Tools.TextBoxExt();
      this.textBoxExtThreshold = new Syncfusion.Windows.Forms.Tools.TextBoxExt();
      this.separatorLine2 = new Mivotor.Common.Controls.SeparatorLine();
      this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
      this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
      this.labelThresholdUnit = new System.Windows.Forms.Label();
      this.labelWavelenghUnit = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
      this.formBackgroundPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvThreshold)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvFixed)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRelMax)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvAbsMax)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxExtWavelength)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxExtThreshold)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
      this.SuspendLayout();
      // 
      // formBackgroundPanel1
      // 
      this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo((Syncfusion.Drawing.GradientStyle)4, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
      this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
      this.formBackgroundPanel1.Controls.Add(this.labelWavelenghUnit);
      this.formBackgroundPanel1.Controls.Add(this.labelThresholdUnit);
      this.formBackgroundPanel1.Controls.Add(this.checkBoxAdvThreshold);
      this.formBackgroundPanel1.Controls.Add(this.radioButtonAdvFixed);
      this.formBackgroundPanel1.Controls.Add(this.radioButtonAdvRelMax);
      this.formBackgroundPanel1.Controls.Add(this.radioButtonAdvAbsMax);
      this.formBackgroundPanel1.Controls.Add(this.textBoxExtWavelength);
      this.formBackgroundPanel1.Controls.Add(this.textBoxExtThreshold);
      this.formBackgroundPanel1.Controls.Add(this.separatorLine2);
      this.formBackgroundPanel1.Controls.Add(this.separatorLine1);
      resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
      this.formBackgroundPanel1.Name = "formBackgroundPanel1";
      this.formBackgroundPanel1.Office2007ColorSchema = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
      // 
      // checkBoxAdvThreshold
      // 
      resources.ApplyResources(this.checkBoxAdvThreshold, "checkBoxAdvThreshold");
      this.checkBoxAdvThreshold.Name = "checkBoxAdvThreshold";
      this.checkBoxAdvThreshold.Office2007ColorScheme = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
      this.checkBoxAdvThreshold.Style = (Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle)1;
      this.checkBoxAdvThreshold.ThemesEnabled = false;
      this.checkBoxAdvThreshold.CheckStateChanged += new System.EventHandler(this.OnCheckBoxThreshold_CheckStateChanged);
      // 
      // radioButtonAdvFixed
      // 
      resources.ApplyResources(this.radioButtonAdvFixed, "radioButtonAdvFixed");
      this.radioButtonAdvFixed.Name = "radioButtonAdvFixed";
      this.radioButtonAdvFixed.Office2007ColorScheme = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
      this.radioButtonAdvFixed.Style = (Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle)1;
      this.radioButtonAdvFixed.ThemesEnabled = false;
      this.radioButtonAdvFixed.CheckChanged += new System.EventHandler(this.OnRadioButtonFixed_CheckChanged);
      // 
      // radioButtonAdvRelMax
      // 
      resources.ApplyResources(this.radioButtonAdvRelMax, "radioButtonAdvRelMax");
      this.radioButtonAdvRelMax.Name = "radioButtonAdvRelMax";
      this.radioButtonAdvRelMax.Office2007ColorScheme = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
      this.radioButtonAdvRelMax.Style = (Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle)1;
      this.radioButtonAdvRelMax.ThemesEnabled = false;
      this.radioButtonAdvRelMax.CheckChanged += new System.EventHandler(this.OnRadioButtonRelMax_CheckChanged);
      // 
      // radioButtonAdvAbsMax
      // 
      resources.ApplyResources(this.radioButtonAdvAbsMax, "radioButtonAdvAbsMax");
      this.radioButtonAdvAbsMax.Name = "radioButtonAdvAbsMax";
      this.radioButtonAdvAbsMax.Office2007ColorScheme = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
      this.radioButtonAdvAbsMax.Style = (Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle)1;
      this.radioButtonAdvAbsMax.ThemesEnabled = false;
      this.radioButtonAdvAbsMax.CheckChanged += new System.EventHandler(this.OnRadioButtonAbsMax_CheckChanged);
      // 
      // textBoxExtWavelength
      // 
      resources.ApplyResources(this.textBoxExtWavelength, "textBoxExtWavelength");
      this.textBoxExtWavelength.Name = "textBoxExtWavelength";
      this.textBoxExtWavelength.Leave += new System.EventHandler(this.OnTextBoxWavelength_Leave);
      this.textBoxExtWavelength.TextChanged += new System.EventHandler(this.OnTextBoxWavelength_TextChanged);
      // 
      // textBoxExtThreshold
      // 
      resources.ApplyResources(this.textBoxExtThreshold, "textBoxExtThreshold");
      this.textBoxExtThreshold.Name = "textBoxExtThreshold";
      this.textBoxExtThreshold.Leave += new System.EventHandler(this.OnTextBoxThreshold_Leave);
      this.textBoxExtThreshold.TextChanged += new System.EventHandler(this.OnTextBoxThreshold_TextChanged);
      // 
      // separatorLine2
      // 
      resources.ApplyResources(this.separatorLine2, "separatorLine2");
      this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine2.Image = null;
      this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
      this.separatorLine2.Name = "separatorLine2";
      this.separatorLine2.TabStop = false;
      // 
      // separatorLine1
      // 
      resources.ApplyResources(this.separatorLine1, "separatorLine1");
      this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine1.Image = null;
      this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
      this.separatorLine1.Name = "separatorLine1";
      this.separatorLine1.TabStop = false;
      // 
      // errorProvider1
      // 
      this.errorProvider1.ContainerControl = this;
      // 
      // labelThresholdUnit
      // 
      resources.ApplyResources(this.labelThresholdUnit, "labelThresholdUnit");
      this.labelThresholdUnit.Name = "labelThresholdUnit";
      // 
      // labelWavelenghUnit
      // 
      resources.ApplyResources(this.labelWavelenghUnit, "labelWavelenghUnit");
      this.labelWavelenghUnit.Name = "labelWavelenghUnit";
      // 
      // UvReportTablePropertiesControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.formBackgroundPanel1);
      this.Name = "UvReportTablePropertiesControl";
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
      this.formBackgroundPanel1.ResumeLayout(false);
      this.formBackgroundPanel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvThreshold)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvFixed)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvRelMax)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.radioButtonAdvAbsMax)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxExtWavelength)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.textBoxExtThreshold)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
  }
}
