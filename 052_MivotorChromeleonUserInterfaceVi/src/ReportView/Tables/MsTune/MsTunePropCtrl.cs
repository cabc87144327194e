/*
 * Shows a two-choice setting, all tune data sets or a single set number, and keeps it in step with
 * the properties reached through MsTuneReportTableCommands. Assigning ChangeCommandTarget links
 * the control to a target and fills the controls from its current properties. User changes to the
 * radio buttons or the number box are sent back as commands. Status changes reported by the link
 * refresh the controls again. Each handler compares with the stored properties before sending, so
 * a refresh that sets the controls in code does not send the same values back.
 */
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsTune
{
  /// <summary>
  /// Summary description for MsTunePropCtrl.
  /// </summary>
  public class MsTunePropCtrl : System.Windows.Forms.UserControl, IObjectWithChangeCommandTarget
  {
    /// <summary>
    /// Stays null until ChangeCommandTarget is first assigned, which is why the getter returns null
    /// before that.
    /// </summary>
    private ChangeCommandTargetLink m_CommandTarget;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    public MsTunePropCtrl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
    }

    #region Windows Form Designer generated code
		
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if (components != null) 
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsTunePropCtrl));
      this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
      this.m_RadioButtonSetNo = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_RadioButtonAllSets = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_LabelTitle = new System.Windows.Forms.Label();
      this.m_NumericUpDownSetNumber = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
      this.formBackgroundPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonSetNo)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonAllSets)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownSetNumber)).BeginInit();
      this.SuspendLayout();
      // 
      // formBackgroundPanel1
      // 
      this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
      this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
      this.formBackgroundPanel1.Controls.Add(this.m_RadioButtonSetNo);
      this.formBackgroundPanel1.Controls.Add(this.m_RadioButtonAllSets);
      this.formBackgroundPanel1.Controls.Add(this.m_LabelTitle);
      this.formBackgroundPanel1.Controls.Add(this.m_NumericUpDownSetNumber);
      resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
      this.formBackgroundPanel1.Name = "formBackgroundPanel1";
      this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(((((((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaBlack) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaBlue) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaOlive) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaSilver)));
      // 
      // m_RadioButtonSetNo
      // 
      resources.ApplyResources(this.m_RadioButtonSetNo, "m_RadioButtonSetNo");
      this.m_RadioButtonSetNo.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonSetNo.Name = "m_RadioButtonSetNo";
      this.m_RadioButtonSetNo.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaBlack) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaBlue) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaOlive) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaSilver)));
      this.m_RadioButtonSetNo.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonSetNo.ThemesEnabled = false;
      this.m_RadioButtonSetNo.CheckChanged += new System.EventHandler(this.OnRadioButtons_CheckedChanged);
      // 
      // m_RadioButtonAllSets
      // 
      resources.ApplyResources(this.m_RadioButtonAllSets, "m_RadioButtonAllSets");
      this.m_RadioButtonAllSets.MetroColor = System.Drawing.Color.Empty;
      this.m_RadioButtonAllSets.Name = "m_RadioButtonAllSets";
      this.m_RadioButtonAllSets.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaBlack) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaBlue) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaOlive) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaSilver)));
      this.m_RadioButtonAllSets.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
      this.m_RadioButtonAllSets.ThemesEnabled = false;
      this.m_RadioButtonAllSets.CheckChanged += new System.EventHandler(this.OnRadioButtons_CheckedChanged);
      // 
      // m_LabelTitle
      // 
      resources.ApplyResources(this.m_LabelTitle, "m_LabelTitle");
      this.m_LabelTitle.Name = "m_LabelTitle";
      // 
      // m_NumericUpDownSetNumber
      // 
      this.m_NumericUpDownSetNumber.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.m_NumericUpDownSetNumber.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
      this.m_NumericUpDownSetNumber.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(((((((((Syncfusion.Windows.Forms.Office2007Theme.Blue | Syncfusion.Windows.Forms.Office2007Theme.Silver) 
            | Syncfusion.Windows.Forms.Office2007Theme.Black) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaGlass) 
            | Syncfusion.Windows.Forms.Office2007Theme.VistaBlack) 
            | Syncfusion.Windows.Forms.Office2007Theme.Aqua) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaBlue) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaOlive) 
            | Syncfusion.Windows.Forms.Office2007Theme.LunaSilver)));
      resources.ApplyResources(this.m_NumericUpDownSetNumber, "m_NumericUpDownSetNumber");
      this.m_NumericUpDownSetNumber.Maximum = new decimal(int.MaxValue);
      this.m_NumericUpDownSetNumber.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
      this.m_NumericUpDownSetNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.m_NumericUpDownSetNumber.Name = "m_NumericUpDownSetNumber";
      this.m_NumericUpDownSetNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.m_NumericUpDownSetNumber.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
      this.m_NumericUpDownSetNumber.ValueChanged += new System.EventHandler(this.OnNumericUpDownSetNumber_ValueChanged);
      this.m_NumericUpDownSetNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnNumericUpDownExtSetNumber_KeyDown);
      // 
      // MsTunePropCtrl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.formBackgroundPanel1);
      this.Name = "MsTunePropCtrl";
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
      this.formBackgroundPanel1.ResumeLayout(false);
      this.formBackgroundPanel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonSetNo)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonAllSets)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_NumericUpDownSetNumber)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
    private Label m_LabelTitle;
    private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_NumericUpDownSetNumber;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonSetNo;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonAllSets;

    private void OnRadioButtons_CheckedChanged(object sender, EventArgs e)
    {
      var radioButton = sender as Syncfusion.Windows.Forms.Tools.RadioButtonAdv;
      // Switching buttons also raises the event for the button being cleared, so unchecked senders
      // are ignored and only the newly checked button can issue a command.
      if (radioButton != null && radioButton.Checked)
      {
        var props = MsTuneReportTableCommands.GetProperties(ChangeCommandTarget);
        // Comparing with the stored flag stops a refresh, which sets Checked in code, from sending
        // the value it just read.
        if (radioButton == m_RadioButtonAllSets && !props.AllTuneDataSets)
        {
          MsTuneReportTableCommands.SetAllTuneDataSets(ChangeCommandTarget, true);
        }
        else if (radioButton == m_RadioButtonSetNo && props.AllTuneDataSets)
        {
          // The number box is enabled at once when the user picks a single set; only
          // UpdateAllControls disables it again.
          m_NumericUpDownSetNumber.Enabled = true;
          MsTuneReportTableCommands.SetAllTuneDataSets(ChangeCommandTarget, false);
        }
      }
    }

    private void OnCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
    {
      UpdateAllControls();
    }

    /// <summary>
    /// The target to which all change commands will be addressed.
    /// </summary>
    public IChangeCommandTarget ChangeCommandTarget
    {
      get
      {
        if (m_CommandTarget == null)
          return null;
        return m_CommandTarget.CommandTarget;
      }
      set
      {
        // The link is created and subscribed on the first assignment only, so later assignments
        // just retarget it and the status handler is never attached twice.
        if (m_CommandTarget == null)
        {
          m_CommandTarget = new ChangeCommandTargetLink(value);
          m_CommandTarget.StatusChanged += new EventHandler<StatusChangedEventArgs>(OnCommandTarget_StatusChanged);
        }
        else
          m_CommandTarget.CommandTarget = value;
        OnCommandTargetChanged();
      }
    }

    private void OnNumericUpDownExtSetNumber_KeyDown(object sender, KeyEventArgs e)
    {
      // Blocking decimal separators and minus signs keeps typed input to whole numbers, which with
      // a minimum of 1 means positive set numbers only.
      if ((e.KeyCode == Keys.Decimal) || (e.KeyCode == Keys.Oemcomma) || (e.KeyCode == Keys.OemPeriod) || (e.KeyCode == Keys.Subtract) || (e.KeyCode == Keys.OemMinus))
      {
        e.SuppressKeyPress = true;
      }
    }
    
    private void OnNumericUpDownSetNumber_ValueChanged(object sender, EventArgs e)
    {
      var oldProps = MsTuneReportTableCommands.GetProperties(ChangeCommandTarget);
      // The decimal value is cast to int and compared first: if the properties hold 3 and a
      // refresh sets the box to 3, no command is sent.
      if (oldProps.SetNumber != (int)m_NumericUpDownSetNumber.Value)
      {
        MsTuneReportTableCommands.SetSetNumber(ChangeCommandTarget, (int)m_NumericUpDownSetNumber.Value);
      }
    }

    protected void OnCommandTargetChanged()
    {
      UpdateAllControls();
    }

    /// <summary>
    /// Reads the properties once and pushes them into every control, enabling the number box only
    /// when a single set is chosen.
    /// </summary>
    private void UpdateAllControls()
    {
      var props = MsTuneReportTableCommands.GetProperties(ChangeCommandTarget);
      m_RadioButtonAllSets.Checked = props.AllTuneDataSets;
      m_RadioButtonSetNo.Checked = !props.AllTuneDataSets;
      m_NumericUpDownSetNumber.Value = (decimal)props.SetNumber;
      m_NumericUpDownSetNumber.Enabled = m_RadioButtonSetNo.Checked;
    }

  }
}
