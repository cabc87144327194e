namespace Mivotor.AdminConsole.UserManager.UserDBPolicies
{
  partial class LDAPExceptionsDialog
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LDAPExceptionsDialog));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.buttonRemoveException = new System.Windows.Forms.Button();
            this.buttonAddException = new System.Windows.Forms.Button();
            this.listViewLDAP = new System.Windows.Forms.ListView();
            this.columnHeaderLDAPAuthentication = new System.Windows.Forms.ColumnHeader();
            this.listViewNoLDAP = new System.Windows.Forms.ListView();
            this.columnHeaderChromeleonAuthentication = new System.Windows.Forms.ColumnHeader();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.BackColor = System.Drawing.SystemColors.Info;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.BackColor = System.Drawing.SystemColors.Info;
            this.label2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label2.ForeColor = System.Drawing.SystemColors.InfoText;
            this.label2.Name = "label2";
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.label3);
            this.splitContainer1.Panel1.Controls.Add(this.buttonRemoveException);
            this.splitContainer1.Panel1.Controls.Add(this.buttonAddException);
            this.splitContainer1.Panel1.Controls.Add(this.listViewLDAP);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.label4);
            this.splitContainer1.Panel2.Controls.Add(this.listViewNoLDAP);
            this.splitContainer1.Panel2.Controls.Add(this.label2);
            // 
            // buttonRemoveException
            // 
            resources.ApplyResources(this.buttonRemoveException, "buttonRemoveException");
            this.buttonRemoveException.Name = "buttonRemoveException";
            this.buttonRemoveException.UseVisualStyleBackColor = true;
            this.buttonRemoveException.Click += new System.EventHandler(this.buttonRemoveException_Click);
            // 
            // buttonAddException
            // 
            resources.ApplyResources(this.buttonAddException, "buttonAddException");
            this.buttonAddException.Name = "buttonAddException";
            this.buttonAddException.UseVisualStyleBackColor = true;
            this.buttonAddException.Click += new System.EventHandler(this.buttonAddException_Click);
            // 
            // listViewLDAP
            // 
            resources.ApplyResources(this.listViewLDAP, "listViewLDAP");
            this.listViewLDAP.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderLDAPAuthentication});
            this.listViewLDAP.FullRowSelect = true;
            this.listViewLDAP.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewLDAP.HideSelection = false;
            this.listViewLDAP.Name = "listViewLDAP";
            this.listViewLDAP.UseCompatibleStateImageBehavior = false;
            this.listViewLDAP.View = System.Windows.Forms.View.Details;
            this.listViewLDAP.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewLDAP_KeyDown);
            this.listViewLDAP.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewLDAP_MouseDoubleClick);
            this.listViewLDAP.SizeChanged += new System.EventHandler(this.listViewLDAP_SizeChanged);
            // 
            // columnHeaderLDAPAuthentication
            // 
            resources.ApplyResources(this.columnHeaderLDAPAuthentication, "columnHeaderLDAPAuthentication");
            // 
            // listViewNoLDAP
            // 
            resources.ApplyResources(this.listViewNoLDAP, "listViewNoLDAP");
            this.listViewNoLDAP.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderChromeleonAuthentication});
            this.listViewNoLDAP.FullRowSelect = true;
            this.listViewNoLDAP.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewNoLDAP.HideSelection = false;
            this.listViewNoLDAP.Name = "listViewNoLDAP";
            this.listViewNoLDAP.UseCompatibleStateImageBehavior = false;
            this.listViewNoLDAP.View = System.Windows.Forms.View.Details;
            this.listViewNoLDAP.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewNoLDAP_KeyDown);
            this.listViewNoLDAP.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listViewNoLDAP_MouseDoubleClick);
            this.listViewNoLDAP.SelectedIndexChanged += new System.EventHandler(this.listViewNoLDAP_SelectedIndexChanged);
            // 
            // columnHeaderChromeleonAuthentication
            // 
            resources.ApplyResources(this.columnHeaderChromeleonAuthentication, "columnHeaderChromeleonAuthentication");
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // LDAPExceptionsDialog
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LDAPExceptionsDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.Button buttonRemoveException;
    private System.Windows.Forms.Button buttonAddException;
    private System.Windows.Forms.ListView listViewLDAP;
    private System.Windows.Forms.ListView listViewNoLDAP;
    private System.Windows.Forms.ColumnHeader columnHeaderLDAPAuthentication;
    private System.Windows.Forms.ColumnHeader columnHeaderChromeleonAuthentication;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
  }
}
