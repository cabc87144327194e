namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
  partial class ManagerForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private DiscoveryManager m_DiscoveryManager;
    private Mivotor.Common.Controls.FormBackgroundPanel m_PanelBottom;
    private Syncfusion.Windows.Forms.ButtonAdv m_ButtonCancel;
    private Syncfusion.Windows.Forms.ButtonAdv m_ButtonOK;
    private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
    private System.Windows.Forms.Panel m_PanelLoading;
    private System.Windows.Forms.PictureBox m_PictureBoxWait;
    private System.Windows.Forms.Label m_LabelPleaseWait;
    private System.Windows.Forms.ToolStrip m_ToolStrip;
    private System.Windows.Forms.ToolStripButton m_ButtonSave;
    private System.Windows.Forms.ToolStripButton m_ButtonRollBack;
    private System.Windows.Forms.ToolStripButton m_ButtonReport;
    private System.Windows.Forms.ToolStripSeparator m_Separator1;
    private System.Windows.Forms.ToolStripButton m_ButtonManageDataVaults;
    private System.Windows.Forms.ToolStripButton m_ButtonShowVaultProperties;
    private System.Windows.Forms.ToolStripButton m_ButtonConfigureInstrument;
    private System.Windows.Forms.ToolStripButton m_ButtonConfigureInstrumentController;
    private System.Windows.Forms.ToolStripButton m_ButtonManageComputerActivity;
    private System.Windows.Forms.ToolStripButton m_ButtonCleanUpSubscribers;
    private System.Windows.Forms.ToolStripSeparator m_Separator2;
    private System.Windows.Forms.ToolStripButton m_ButtonRemove;
    private System.Windows.Forms.ToolStripButton m_ButtonUpdaterRepository;
    private System.Windows.Forms.ToolStripButton m_ButtonCreateImportUpdaterPackage;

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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManagerForm));
      this.m_PanelBottom = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
      this.m_ButtonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
      this.m_ButtonOK = new Syncfusion.Windows.Forms.ButtonAdv();
      this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
      this.m_PanelLoading = new System.Windows.Forms.Panel();
      this.m_PictureBoxWait = new System.Windows.Forms.PictureBox();
      this.m_LabelPleaseWait = new System.Windows.Forms.Label();
      this.m_ToolStrip = new System.Windows.Forms.ToolStrip();
      this.m_ButtonSave = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonRollBack = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonReport = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonCreateImportUpdaterPackage = new System.Windows.Forms.ToolStripButton();
      this.m_Separator1 = new System.Windows.Forms.ToolStripSeparator();
      this.m_ButtonManageDataVaults = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonShowVaultProperties = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonConfigureInstrument = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonConfigureInstrumentController = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonManageComputerActivity = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonUpdaterRepository = new System.Windows.Forms.ToolStripButton();
      this.m_ButtonCleanUpSubscribers = new System.Windows.Forms.ToolStripButton();
      this.m_Separator2 = new System.Windows.Forms.ToolStripSeparator();
      this.m_ButtonRemove = new System.Windows.Forms.ToolStripButton();
      this.m_DiscoveryManager = new DiscoveryManager();
      ((System.ComponentModel.ISupportInitialize)(this.m_PanelBottom)).BeginInit();
      this.m_PanelBottom.SuspendLayout();
      this.m_PanelLoading.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxWait)).BeginInit();
      this.m_ToolStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_PanelBottom
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelBottom, 0);
      this.m_PanelBottom.BackColor = System.Drawing.Color.Transparent;
      this.m_PanelBottom.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
      this.m_PanelBottom.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
      this.m_PanelBottom.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.m_PanelBottom.Controls.Add(this.m_ButtonCancel);
      this.m_PanelBottom.Controls.Add(this.m_ButtonOK);
      resources.ApplyResources(this.m_PanelBottom, "m_PanelBottom");
      this.m_PanelBottom.Name = "m_PanelBottom";
      this.m_PanelBottom.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
      // 
      // m_ButtonCancel
      // 
      resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
      this.m_ButtonCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonCancel, 0);
      this.m_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.m_ButtonCancel.Name = "m_ButtonCancel";
      this.m_ButtonCancel.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_ButtonCancel.UseVisualStyle = true;
      this.m_ButtonCancel.Click += new System.EventHandler(this.OnCancel);
      // 
      // m_ButtonOK
      // 
      resources.ApplyResources(this.m_ButtonOK, "m_ButtonOK");
      this.m_ButtonOK.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonOK, 0);
      this.m_ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.m_ButtonOK.Name = "m_ButtonOK";
      this.m_ButtonOK.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
      this.m_ButtonOK.UseVisualStyle = true;
      this.m_ButtonOK.Click += new System.EventHandler(this.OnOK);
      // 
      // m_PanelLoading
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PanelLoading, 0);
      this.m_PanelLoading.BackColor = System.Drawing.SystemColors.Window;
      this.m_PanelLoading.Controls.Add(this.m_PictureBoxWait);
      this.m_PanelLoading.Controls.Add(this.m_LabelPleaseWait);
      resources.ApplyResources(this.m_PanelLoading, "m_PanelLoading");
      this.m_PanelLoading.Name = "m_PanelLoading";
      // 
      // m_PictureBoxWait
      // 
      resources.ApplyResources(this.m_PictureBoxWait, "m_PictureBoxWait");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PictureBoxWait, 0);
      this.m_PictureBoxWait.Image = global::Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.Connecting;
      this.m_PictureBoxWait.InitialImage = global::Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.Connecting;
      this.m_PictureBoxWait.Name = "m_PictureBoxWait";
      this.m_PictureBoxWait.TabStop = false;
      // 
      // m_LabelPleaseWait
      // 
      resources.ApplyResources(this.m_LabelPleaseWait, "m_LabelPleaseWait");
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelPleaseWait, 0);
      this.m_LabelPleaseWait.Name = "m_LabelPleaseWait";
      // 
      // m_ToolStrip
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_ToolStrip, 0);
      this.m_ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonSave,
            this.m_ButtonRollBack,
            this.m_ButtonReport,
            this.m_ButtonCreateImportUpdaterPackage,
            this.m_Separator1,
            this.m_ButtonManageDataVaults,
            this.m_ButtonShowVaultProperties,
            this.m_ButtonConfigureInstrument,
            this.m_ButtonConfigureInstrumentController,
            this.m_ButtonManageComputerActivity,
            this.m_ButtonUpdaterRepository,
            this.m_ButtonCleanUpSubscribers,
            this.m_Separator2,
            this.m_ButtonRemove});
      resources.ApplyResources(this.m_ToolStrip, "m_ToolStrip");
      this.m_ToolStrip.Name = "m_ToolStrip";
      // 
      // m_ButtonSave
      // 
      resources.ApplyResources(this.m_ButtonSave, "m_ButtonSave");
      this.m_ButtonSave.Image = global::Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.Save_16x16;
      this.m_ButtonSave.Name = "m_ButtonSave";
      this.m_ButtonSave.Click += new System.EventHandler(this.OnSave);
      // 
      // m_ButtonRollBack
      // 
      resources.ApplyResources(this.m_ButtonRollBack, "m_ButtonRollBack");
      this.m_ButtonRollBack.Image = global::Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.Rollback_16x16;
      this.m_ButtonRollBack.Name = "m_ButtonRollBack";
      this.m_ButtonRollBack.Click += new System.EventHandler(this.OnRollBack);
      // 
      // m_ButtonReport
      // 
      this.m_ButtonReport.Image = global::Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.ReportDefinition_16x16;
      resources.ApplyResources(this.m_ButtonReport, "m_ButtonReport");
      this.m_ButtonReport.Name = "m_ButtonReport";
      this.m_ButtonReport.Click += new System.EventHandler(this.OnReport);
      // 
      // m_ButtonCreateImportUpdaterPackage
      // 
      resources.ApplyResources(this.m_ButtonCreateImportUpdaterPackage, "m_ButtonCreateImportUpdaterPackage");
      this.m_ButtonCreateImportUpdaterPackage.Name = "m_ButtonCreateImportUpdaterPackage";
      this.m_ButtonCreateImportUpdaterPackage.Click += new System.EventHandler(this.OnCreateUpdaterPackage);
      // 
      // m_Separator1
      // 
      this.m_Separator1.Name = "m_Separator1";
      resources.ApplyResources(this.m_Separator1, "m_Separator1");
      // 
      // m_ButtonManageDataVaults
      // 
      resources.ApplyResources(this.m_ButtonManageDataVaults, "m_ButtonManageDataVaults");
      this.m_ButtonManageDataVaults.Name = "m_ButtonManageDataVaults";
      this.m_ButtonManageDataVaults.Click += new System.EventHandler(this.OnManageDataVaults);
      // 
      // m_ButtonShowVaultProperties
      // 
      resources.ApplyResources(this.m_ButtonShowVaultProperties, "m_ButtonShowVaultProperties");
      this.m_ButtonShowVaultProperties.Name = "m_ButtonShowVaultProperties";
      this.m_ButtonShowVaultProperties.Click += new System.EventHandler(this.OnShowVaultProperties);
      // 
      // m_ButtonConfigureInstrument
      // 
      resources.ApplyResources(this.m_ButtonConfigureInstrument, "m_ButtonConfigureInstrument");
      this.m_ButtonConfigureInstrument.Name = "m_ButtonConfigureInstrument";
      this.m_ButtonConfigureInstrument.Click += new System.EventHandler(this.OnConfigureInstrument);
      // 
      // m_ButtonConfigureInstrumentController
      // 
      resources.ApplyResources(this.m_ButtonConfigureInstrumentController, "m_ButtonConfigureInstrumentController");
      this.m_ButtonConfigureInstrumentController.Name = "m_ButtonConfigureInstrumentController";
      this.m_ButtonConfigureInstrumentController.Click += new System.EventHandler(this.OnConfigureInstrumentController);
      // 
      // m_ButtonManageComputerActivity
      // 
      resources.ApplyResources(this.m_ButtonManageComputerActivity, "m_ButtonManageComputerActivity");
      this.m_ButtonManageComputerActivity.Name = "m_ButtonManageComputerActivity";
      this.m_ButtonManageComputerActivity.Click += new System.EventHandler(this.OnManageComputerActivity);
      //
      // m_ButtonUpdaterRepository
      //
      resources.ApplyResources(this.m_ButtonUpdaterRepository, "m_ButtonUpdaterRepository");
      this.m_ButtonUpdaterRepository.Name = "m_ButtonUpdaterRepository";
      this.m_ButtonUpdaterRepository.Click += new System.EventHandler(this.OnUpdaterRepository);
      // 
      // m_ButtonCleanUpSubscribers
      // 
      this.m_ButtonCleanUpSubscribers.Image = global::Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.Clear_16x16;
      resources.ApplyResources(this.m_ButtonCleanUpSubscribers, "m_ButtonCleanUpSubscribers");
      this.m_ButtonCleanUpSubscribers.Name = "m_ButtonCleanUpSubscribers";
      this.m_ButtonCleanUpSubscribers.Click += new System.EventHandler(this.OnCleanupSubscribers);
      // 
      // m_Separator2
      // 
      this.m_Separator2.Name = "m_Separator2";
      resources.ApplyResources(this.m_Separator2, "m_Separator2");
      // 
      // m_ButtonRemove
      // 
      this.m_ButtonRemove.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      resources.ApplyResources(this.m_ButtonRemove, "m_ButtonRemove");
      this.m_ButtonRemove.Image = global::Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.Delete_16x16;
      this.m_ButtonRemove.Name = "m_ButtonRemove";
      this.m_ButtonRemove.Click += new System.EventHandler(this.OnRemove);
      // 
      // m_DiscoveryManager
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_DiscoveryManager, 0);
      resources.ApplyResources(this.m_DiscoveryManager, "m_DiscoveryManager");
      this.m_DiscoveryManager.Name = "m_DiscoveryManager";
      this.m_DiscoveryManager.Offline = false;
      this.m_DiscoveryManager.OrgUnitFilter = null;
      this.m_DiscoveryManager.TabVisibility = DiscoveryManager.TabVisibilities.Instrument | DiscoveryManager.TabVisibilities.InstrumentController | DiscoveryManager.TabVisibilities.DataVault | DiscoveryManager.TabVisibilities.DataServer | DiscoveryManager.TabVisibilities.Console | DiscoveryManager.TabVisibilities.AllResources | DiscoveryManager.TabVisibilities.Computers;
      // 
      // ManagerForm
      // 
      this.AcceptButton = this.m_ButtonOK;
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, (Mivotor.Chromeleon.Help.HelpTopicId)21600200);
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.m_ButtonCancel;
      this.Controls.Add(this.m_PanelLoading);
      this.Controls.Add(this.m_DiscoveryManager);
      this.Controls.Add(this.m_PanelBottom);
      this.Controls.Add(this.m_ToolStrip);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ManagerForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      ((System.ComponentModel.ISupportInitialize)(this.m_PanelBottom)).EndInit();
      this.m_PanelBottom.ResumeLayout(false);
      this.m_PanelLoading.ResumeLayout(false);
      this.m_PanelLoading.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxWait)).EndInit();
      this.m_ToolStrip.ResumeLayout(false);
      this.m_ToolStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
