namespace Mivotor.AdminConsole.UserManager.UserDBPolicies
{
  partial class ConfirmLdapChangesDialog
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfirmLdapChangesDialog));
            this.labelLdapEnabled = new System.Windows.Forms.Label();
            this.labelLdapDisabled = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxUserName = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.labelLdapSwitchedToGlobal = new System.Windows.Forms.Label();
            this.labelLdapDomains = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonAdvCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonAdvOk = new Syncfusion.Windows.Forms.ButtonAdv();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelLdapEnabled
            // 
            resources.ApplyResources(this.labelLdapEnabled, "labelLdapEnabled");
            this.labelLdapEnabled.BackColor = System.Drawing.Color.Transparent;
            this.labelLdapEnabled.Name = "labelLdapEnabled";
            // 
            // labelLdapDisabled
            // 
            resources.ApplyResources(this.labelLdapDisabled, "labelLdapDisabled");
            this.labelLdapDisabled.BackColor = System.Drawing.Color.Transparent;
            this.labelLdapDisabled.Name = "labelLdapDisabled";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Name = "label2";
            // 
            // textBoxUserName
            // 
            resources.ApplyResources(this.textBoxUserName, "textBoxUserName");
            this.textBoxUserName.Name = "textBoxUserName";
            // 
            // textBoxPassword
            // 
            resources.ApplyResources(this.textBoxPassword, "textBoxPassword");
            this.textBoxPassword.Name = "textBoxPassword";
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.ForwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.labelLdapSwitchedToGlobal);
            this.formBackgroundPanel1.Controls.Add(this.labelLdapDomains);
            this.formBackgroundPanel1.Controls.Add(this.label3);
            this.formBackgroundPanel1.Controls.Add(this.buttonAdvCancel);
            this.formBackgroundPanel1.Controls.Add(this.buttonAdvOk);
            this.formBackgroundPanel1.Controls.Add(this.labelLdapDisabled);
            this.formBackgroundPanel1.Controls.Add(this.textBoxPassword);
            this.formBackgroundPanel1.Controls.Add(this.labelLdapEnabled);
            this.formBackgroundPanel1.Controls.Add(this.textBoxUserName);
            this.formBackgroundPanel1.Controls.Add(this.label2);
            this.formBackgroundPanel1.Controls.Add(this.label1);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // labelLdapSwitchedToGlobal
            // 
            resources.ApplyResources(this.labelLdapSwitchedToGlobal, "labelLdapSwitchedToGlobal");
            this.labelLdapSwitchedToGlobal.BackColor = System.Drawing.Color.Transparent;
            this.labelLdapSwitchedToGlobal.Name = "labelLdapSwitchedToGlobal";
            // 
            // labelLdapDomains
            // 
            resources.ApplyResources(this.labelLdapDomains, "labelLdapDomains");
            this.labelLdapDomains.BackColor = System.Drawing.Color.Transparent;
            this.labelLdapDomains.Name = "labelLdapDomains";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.Name = "label3";
            // 
            // buttonAdvCancel
            // 
            resources.ApplyResources(this.buttonAdvCancel, "buttonAdvCancel");
            this.buttonAdvCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAdvCancel.Name = "buttonAdvCancel";
            // 
            // buttonAdvOk
            // 
            resources.ApplyResources(this.buttonAdvOk, "buttonAdvOk");
            this.buttonAdvOk.Name = "buttonAdvOk";
            this.buttonAdvOk.Click += new System.EventHandler(this.buttonAdvOk_Click);
            // 
            // ConfirmLdapChangesDialog
            // 
            this.AcceptButton = this.buttonAdvOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAdvCancel;
            this.Controls.Add(this.formBackgroundPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmLdapChangesDialog";
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Label labelLdapEnabled;
    private System.Windows.Forms.Label labelLdapDisabled;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox textBoxUserName;
    private System.Windows.Forms.TextBox textBoxPassword;
    private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
    private Syncfusion.Windows.Forms.ButtonAdv buttonAdvCancel;
    private Syncfusion.Windows.Forms.ButtonAdv buttonAdvOk;
    private System.Windows.Forms.Label labelLdapDomains;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label labelLdapSwitchedToGlobal;
  }
}
