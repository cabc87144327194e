using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
  partial class AddPrinterDialog
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddPrinterDialog));
      this.labelAlias = new System.Windows.Forms.Label();
      this.m_textBoxAlias = new System.Windows.Forms.TextBox();
      this.labelPrinters = new System.Windows.Forms.Label();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.m_listViewPrinters = new System.Windows.Forms.ListView();
      this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
      this.columnHeaderStatus = new System.Windows.Forms.ColumnHeader();
      this.m_errorProviderAlias = new System.Windows.Forms.ErrorProvider(this.components);
      this.m_errorProviderPrinter = new System.Windows.Forms.ErrorProvider(this.components);
      this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
      this.labelOrgUnit = new System.Windows.Forms.Label();
      this.m_TextBoxOrgUnit = new System.Windows.Forms.TextBox();
      ((System.ComponentModel.ISupportInitialize)(this.m_errorProviderAlias)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_errorProviderPrinter)).BeginInit();
      this.SuspendLayout();
      // 
      // labelAlias
      // 
      resources.ApplyResources(this.labelAlias, "labelAlias");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelAlias, default(HelpTopicId));
      this.labelAlias.Name = "labelAlias";
      // 
      // m_textBoxAlias
      // 
      resources.ApplyResources(this.m_textBoxAlias, "m_textBoxAlias");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_textBoxAlias, default(HelpTopicId));
      this.m_textBoxAlias.Name = "m_textBoxAlias";
      this.m_textBoxAlias.TextChanged += new System.EventHandler(this.OnTextBoxAliasTextChanged);
      this.m_textBoxAlias.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnTextBoxAliasKeyPress);
      this.m_textBoxAlias.Validating += new System.ComponentModel.CancelEventHandler(this.OnTextBoxAliasValidating);
      this.m_textBoxAlias.Validated += new System.EventHandler(this.OnTextBoxAliasValidated);
      // 
      // labelPrinters
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelPrinters, default(HelpTopicId));
      resources.ApplyResources(this.labelPrinters, "labelPrinters");
      this.labelPrinters.Name = "labelPrinters";
      // 
      // buttonOK
      // 
      resources.ApplyResources(this.buttonOK, "buttonOK");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonOK, default(HelpTopicId));
      this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.OnButtonOkClick);
      // 
      // buttonCancel
      // 
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.buttonCancel, default(HelpTopicId));
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
      // 
      // m_listViewPrinters
      // 
      resources.ApplyResources(this.m_listViewPrinters, "m_listViewPrinters");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_listViewPrinters, default(HelpTopicId));
      this.m_listViewPrinters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderStatus});
      this.m_listViewPrinters.FullRowSelect = true;
      this.m_listViewPrinters.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.m_listViewPrinters.HideSelection = false;
      this.m_listViewPrinters.MultiSelect = false;
      this.m_listViewPrinters.Name = "m_listViewPrinters";
      this.m_listViewPrinters.Sorting = System.Windows.Forms.SortOrder.Ascending;
      this.m_listViewPrinters.UseCompatibleStateImageBehavior = false;
      this.m_listViewPrinters.View = System.Windows.Forms.View.Details;
      this.m_listViewPrinters.Validating += new System.ComponentModel.CancelEventHandler(this.OnListViewPrintersValidating);
      this.m_listViewPrinters.Validated += new System.EventHandler(this.OnListViewPrintersValidated);
      // 
      // columnHeaderName
      // 
      resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
      // 
      // columnHeaderStatus
      // 
      resources.ApplyResources(this.columnHeaderStatus, "columnHeaderStatus");
      // 
      // m_errorProviderAlias
      // 
      this.m_errorProviderAlias.ContainerControl = this;
      // 
      // m_errorProviderPrinter
      // 
      this.m_errorProviderPrinter.ContainerControl = this;
      // 
      // labelOrgUnit
      // 
      resources.ApplyResources(this.labelOrgUnit, "labelOrgUnit");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.labelOrgUnit, default(HelpTopicId));
      this.labelOrgUnit.Name = "labelOrgUnit";
      // 
      // m_TextBoxOrgUnit
      // 
      resources.ApplyResources(this.m_TextBoxOrgUnit, "m_TextBoxOrgUnit");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TextBoxOrgUnit, default(HelpTopicId));
      this.m_TextBoxOrgUnit.Name = "m_TextBoxOrgUnit";
      // 
      // AddPrinterDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, default(HelpTopicId));
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_TextBoxOrgUnit);
      this.Controls.Add(this.labelOrgUnit);
      this.Controls.Add(this.m_listViewPrinters);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.m_textBoxAlias);
      this.Controls.Add(this.labelPrinters);
      this.Controls.Add(this.labelAlias);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AddPrinterDialog";
      this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnAddPrinterDialogFormClosing);
      this.Load += new System.EventHandler(this.OnLoad);
      this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
      ((System.ComponentModel.ISupportInitialize)(this.m_errorProviderAlias)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_errorProviderPrinter)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Label labelAlias;
    private System.Windows.Forms.TextBox m_textBoxAlias;
    private System.Windows.Forms.Label labelPrinters;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.ListView m_listViewPrinters;
    private System.Windows.Forms.ColumnHeader columnHeaderName;
    private System.Windows.Forms.ColumnHeader columnHeaderStatus;
    private System.Windows.Forms.ErrorProvider m_errorProviderAlias;
    private System.Windows.Forms.ErrorProvider m_errorProviderPrinter;
    private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
    private System.Windows.Forms.Label labelOrgUnit;
    private System.Windows.Forms.TextBox m_TextBoxOrgUnit;
  }
}
