/*
 * Shows a fixed-size dialog in which the user picks one inject device from a list bound to the
 * supplied devices. Pressing OK (or Enter, through AcceptButton) copies the list's selected item
 * into a field that callers read through SelectedInjectDevice once the dialog has closed. Cancel
 * (or Escape, through CancelButton) clears that field instead.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.VisualComponents
{
  public class InjectDeviceSelection : Syncfusion.Windows.Forms.Office2007Form
  {
    /// <summary>
    /// Holds the device chosen on OK; it is null until then and is set back to null by Cancel.
    /// </summary>
    private IDevice m_SelectedInjectDevice;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.ListBox m_DeviceNames;
    private System.Windows.Forms.Button m_Cancel;
    private System.Windows.Forms.Button m_Ok;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;

    protected InjectDeviceSelection()
    {
      InitializeComponent();
    }

    public InjectDeviceSelection(IList<IDevice> samplerNames) : this()
    {
      // The list is bound to the given collection itself, so each list item is an IDevice object
      // that OnOkClick can cast back.
      m_DeviceNames.DataSource = samplerNames;
    }

    public IDevice SelectedInjectDevice
    {
      get
      {
        return m_SelectedInjectDevice;
      }
    }

    private void OnOkClick(object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;
      // The as cast yields null when nothing is selected, so OK can close with DialogResult.OK and
      // a null device; callers have to check for null.
      m_SelectedInjectDevice = m_DeviceNames.SelectedItem as IDevice;
      Close();
    }

    private void OnCancelClick(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      m_SelectedInjectDevice = null;
      Close();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager(typeof(InjectDeviceSelection));
      m_DeviceNames = new System.Windows.Forms.ListBox();
      m_Cancel = new System.Windows.Forms.Button();
      m_Ok = new System.Windows.Forms.Button();
      label1 = new System.Windows.Forms.Label();
      label2 = new System.Windows.Forms.Label();
      label3 = new System.Windows.Forms.Label();
      formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(components);
      ((System.ComponentModel.ISupportInitialize)formBackgroundPanel1).BeginInit();
      formBackgroundPanel1.SuspendLayout();
      SuspendLayout();
      // 
      // m_DeviceNames
      // 
      m_DeviceNames.FormattingEnabled = true;
      resources.ApplyResources(m_DeviceNames, "m_DeviceNames");
      m_DeviceNames.Name = "m_DeviceNames";
      // 
      // m_Cancel
      // 
      m_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(m_Cancel, "m_Cancel");
      m_Cancel.Name = "m_Cancel";
      m_Cancel.UseVisualStyleBackColor = true;
      m_Cancel.Click += OnCancelClick;
      // 
      // m_Ok
      // 
      resources.ApplyResources(m_Ok, "m_Ok");
      m_Ok.Name = "m_Ok";
      m_Ok.UseVisualStyleBackColor = true;
      m_Ok.Click += OnOkClick;
      // 
      // label1
      // 
      resources.ApplyResources(label1, "label1");
      label1.BackColor = System.Drawing.Color.Transparent;
      label1.Name = "label1";
      // 
      // label2
      // 
      label2.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(label2, "label2");
      label2.Name = "label2";
      // 
      // label3
      // 
      resources.ApplyResources(label3, "label3");
      label3.BackColor = System.Drawing.Color.Transparent;
      label3.Name = "label3";
      // 
      // formBackgroundPanel1
      // 
      formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(
        Syncfusion.Drawing.GradientStyle.BackwardDiagonal,
        System.Drawing.Color.WhiteSmoke,
        System.Drawing.Color.FromArgb(231, 243, 255));
      formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
      formBackgroundPanel1.BorderColor = System.Drawing.Color.Black;
      formBackgroundPanel1.Controls.Add(m_DeviceNames);
      formBackgroundPanel1.Controls.Add(label3);
      formBackgroundPanel1.Controls.Add(m_Cancel);
      formBackgroundPanel1.Controls.Add(label2);
      formBackgroundPanel1.Controls.Add(m_Ok);
      formBackgroundPanel1.Controls.Add(label1);
      resources.ApplyResources(formBackgroundPanel1, "formBackgroundPanel1");
      formBackgroundPanel1.Name = "formBackgroundPanel1";
      formBackgroundPanel1.Office2007ColorSchema = (Syncfusion.Windows.Forms.Office2007Theme)(-1);
      // 
      // InjectDeviceSelection
      // 
      AcceptButton = m_Ok;
      resources.ApplyResources(this, "$this");
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = m_Cancel;
      Controls.Add(formBackgroundPanel1);
      DoubleBuffered = true;
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "InjectDeviceSelection";
      ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)formBackgroundPanel1).EndInit();
      formBackgroundPanel1.ResumeLayout(false);
      formBackgroundPanel1.PerformLayout();
      ResumeLayout(false);
    }
  }
}
