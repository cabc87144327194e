/*
 * A fixed dialog with retry, manual move and cancel buttons. It reports the choice only through
 * DialogResult: Retry, Ignore or Cancel. Each click handler sets that result and then closes the
 * form, so a caller using ShowDialog gets the choice as the returned value. Layout, images and
 * text come from the designer method and the form's resources.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Syncfusion.Drawing;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.InstrumentViews {

//*******************************************************************************************

public class UploadOptionsForm: System.Windows.Forms.Form {
/// <summary>
/// Required designer variable.
/// </summary>
private System.ComponentModel.Container components = null;
private FormBackgroundPanel formBackgroundPanel1;
private ButtonAdv m_ButtonCancel;
private ButtonAdv m_ButtonMove;
private ButtonAdv m_ButtonRetry;

    public UploadOptionsForm() {
        InitializeComponent();
    }

    private void OnRetryUpload(object sender, EventArgs e) {
        DialogResult = DialogResult.Retry;
        Close();
    }

    /// <summary>
    /// Ignore stands for the manual move, because DialogResult has no value of its own for moving.
    /// </summary>
    private void OnManualMove(object sender, EventArgs e) {
        DialogResult = DialogResult.Ignore;
        Close();
    }

    /// <summary>
    /// The designer also gives the cancel button DialogResult.Cancel, so this handler repeats that
    /// value.
    /// </summary>
    private void OnCancel(object sender, EventArgs e) {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UploadOptionsForm));
        this.formBackgroundPanel1 = new FormBackgroundPanel(this.components);
        this.m_ButtonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
        this.m_ButtonMove = new Syncfusion.Windows.Forms.ButtonAdv();
        this.m_ButtonRetry = new Syncfusion.Windows.Forms.ButtonAdv();
        this.formBackgroundPanel1.BeginInit();
        this.formBackgroundPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // formBackgroundPanel1
        // 
        this.formBackgroundPanel1.BackgroundColor = new BrushInfo(GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int) (((byte) (231)))), ((int) (((byte) (243)))), ((int) (((byte) (255))))));
        this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
        this.formBackgroundPanel1.Controls.Add(this.m_ButtonMove);
        this.formBackgroundPanel1.Controls.Add(this.m_ButtonCancel);
        this.formBackgroundPanel1.Controls.Add(this.m_ButtonRetry);
        resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
        this.formBackgroundPanel1.Name = "formBackgroundPanel1";
        this.formBackgroundPanel1.Office2007ColorSchema = Office2007Theme.None;
        // 
        // m_ButtonCancel
        // 
        this.m_ButtonCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
        this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
        this.m_ButtonCancel.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Cancel_32x32;
        this.m_ButtonCancel.Name = "m_ButtonCancel";
        this.m_ButtonCancel.Office2007ColorScheme = Office2007Theme.None;
        this.m_ButtonCancel.UseVisualStyle = true;
        this.m_ButtonCancel.Click += new System.EventHandler(this.OnCancel);
        // 
        // m_ButtonMove
        // 
        this.m_ButtonMove.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
        resources.ApplyResources(this.m_ButtonMove, "m_ButtonMove");
        this.m_ButtonMove.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.move_32x32;
        this.m_ButtonMove.Name = "m_ButtonMove";
        this.m_ButtonMove.Office2007ColorScheme = Office2007Theme.None;
        this.m_ButtonMove.UseVisualStyle = true;
        this.m_ButtonMove.Click += new System.EventHandler(this.OnManualMove);
        // 
        // m_ButtonRetry
        // 
        this.m_ButtonRetry.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Metro;
        this.m_ButtonRetry.BorderStyleAdv = ButtonAdvBorderStyle.None;
        resources.ApplyResources(this.m_ButtonRetry, "m_ButtonRetry");
        this.m_ButtonRetry.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.UpArrow_32x32;
        this.m_ButtonRetry.Name = "m_ButtonRetry";
        this.m_ButtonRetry.Office2007ColorScheme = Office2007Theme.None;
        this.m_ButtonRetry.UseVisualStyle = true;
        this.m_ButtonRetry.Click += new System.EventHandler(this.OnRetryUpload);
        // 
        // UploadOptionsForm
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        resources.ApplyResources(this, "$this");
        this.Controls.Add(this.formBackgroundPanel1);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "UploadOptionsForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.formBackgroundPanel1.EndInit();
        this.formBackgroundPanel1.ResumeLayout(false);
        this.ResumeLayout(false);

    }
    #endregion
}

//*******************************************************************************************

internal static class NativeConstants {
    /// <summary>
    /// These are the Win32 WM_MOUSEACTIVATE message and the MA_ codes a window returns to it, to
    /// accept or refuse activation and to keep or discard the click.
    /// </summary>
    public const uint WM_MOUSEACTIVATE                  = 0x0021;

    public const uint MA_ACTIVATE                       = 1;
    public const uint MA_ACTIVATEANDEAT                 = 2;
    public const uint MA_NOACTIVATE                     = 3;
    public const uint MA_NOACTIVATEANDEAT               = 4;
}
}
