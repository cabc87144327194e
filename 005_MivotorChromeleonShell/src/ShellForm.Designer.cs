namespace Mivotor.Chromeleon.Shell {
  partial class ShellForm {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.MenuStrip m_MenuStrip;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemFile;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemExit;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemEdit;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemUndo;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemRedo;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemCut;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemCopy;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemPaste;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemTools;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemHelp;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemHelpIndex;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemAbout;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemExport;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemLockClient;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemRename;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemDelete;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemStationQualification;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemInstrumentQualification;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemViews;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemInstrumentView;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemDataView;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemEworkflowView;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemRefresh;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemCustomVariables;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemCreate;
    private System.Windows.Forms.ContextMenuStrip m_ContextMenuCreate;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewFolder;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewSequence;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewInstrumentMethod;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewProcessingMethod;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewReportDefinition;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewInjectionQuery;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNeweWorkFlow;
    private System.Windows.Forms.ToolStripMenuItem m_ButtonHelp;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewSpectralLibrary;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemPreferences;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemDiscoveryManager;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemSaveAs;
    private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewViewSettings;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemVirtualColumn;
    private MenuStripNavigationButton m_ButtonNavigateBack;
    private MenuStripNavigationButton m_ButtonNavigateForward;
    private System.Windows.Forms.Timer m_TimerNavigate;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewElectronicReport;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem m_MenutItemAdminConsole;
    private Mivotor.Common.Controls.MessageBar m_MessageBar;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemNewSequenceFromWorklist;
    private System.Windows.Forms.ToolStripMenuItem m_ImportMenu;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemImport;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemImportExternalData;
    private System.Windows.Forms.ToolStripMenuItem m_MenuItemCustomFormulas;

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShellForm));
      this.m_MenuStrip = new System.Windows.Forms.MenuStrip();
      this.m_ButtonNavigateBack = new MenuStripNavigationButton();
      this.m_ButtonNavigateForward = new MenuStripNavigationButton();
      this.m_MenuItemCreate = new System.Windows.Forms.ToolStripMenuItem();
      this.m_ContextMenuCreate = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.m_MenuItemNewFolder = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemNewSequence = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemNewSequenceFromWorklist = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemNewInstrumentMethod = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemNewProcessingMethod = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemNewReportDefinition = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemNewInjectionQuery = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemNewSpectralLibrary = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemNewViewSettings = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemNeweWorkFlow = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemNewElectronicReport = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemFile = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemExport = new System.Windows.Forms.ToolStripMenuItem();
      this.m_ImportMenu = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemImport = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemImportExternalData = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemSaveAs = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.m_MenuItemLockClient = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.m_MenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemUndo = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemRedo = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.m_MenuItemCut = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemPaste = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
      this.m_MenuItemRename = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemViews = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemInstrumentView = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemDataView = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemEworkflowView = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemRefresh = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemTools = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemStationQualification = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemInstrumentQualification = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
      this.m_MenuItemCustomVariables = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemDiscoveryManager = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenutItemAdminConsole = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemPreferences = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
      this.m_MenuItemVirtualColumn = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
      this.m_MenuItemHelpIndex = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
      this.m_MenuItemAbout = new System.Windows.Forms.ToolStripMenuItem();
      this.m_ButtonHelp = new System.Windows.Forms.ToolStripMenuItem();
      this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
      this.m_MessageBar = new Mivotor.Common.Controls.MessageBar();
      this.m_TimerNavigate = new System.Windows.Forms.Timer(this.components);
      this.m_MenuItemCustomFormulas = new System.Windows.Forms.ToolStripMenuItem();
      toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
      MenuStripSeparator menuStripSeparator1 = new MenuStripSeparator();
      MenuStripSeparator menuStripSeparator2 = new MenuStripSeparator();
      this.m_MenuStrip.SuspendLayout();
      this.m_ContextMenuCreate.SuspendLayout();
      this.SuspendLayout();
      // 
      // toolStripSeparator6
      // 
      toolStripSeparator6.Name = "toolStripSeparator6";
      resources.ApplyResources(toolStripSeparator6, "toolStripSeparator6");
      // 
      // menuStripSeparator1
      // 
      resources.ApplyResources(menuStripSeparator1, "menuStripSeparator1");
      menuStripSeparator1.Name = "menuStripSeparator1";
      // 
      // menuStripSeparator2
      // 
      resources.ApplyResources(menuStripSeparator2, "menuStripSeparator2");
      menuStripSeparator2.Name = "menuStripSeparator2";
      // 
      // m_MenuStrip
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_MenuStrip, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_ButtonNavigateBack,
            this.m_ButtonNavigateForward,
            menuStripSeparator1,
            this.m_MenuItemCreate,
            menuStripSeparator2,
            this.m_MenuItemFile,
            this.m_MenuItemEdit,
            this.m_MenuItemViews,
            this.m_MenuItemTools,
            this.m_MenuItemHelp,
            this.m_ButtonHelp});
      resources.ApplyResources(this.m_MenuStrip, "m_MenuStrip");
      this.m_MenuStrip.Name = "m_MenuStrip";
      this.m_MenuStrip.ShowItemToolTips = true;
      // 
      // m_ButtonNavigateBack
      // 
      this.m_ButtonNavigateBack.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Back_16x16;
      resources.ApplyResources(this.m_ButtonNavigateBack, "m_ButtonNavigateBack");
      this.m_ButtonNavigateBack.Name = "m_ButtonNavigateBack";
      this.m_ButtonNavigateBack.Padding = new System.Windows.Forms.Padding(0);
      this.m_ButtonNavigateBack.DropDownClosed += new System.EventHandler(this.OnNavigationDropDownClosed);
      this.m_ButtonNavigateBack.DropDownOpening += new System.EventHandler(this.OnNavigationDropDownOpening);
      this.m_ButtonNavigateBack.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnNavigationDropDownItemClicked);
      this.m_ButtonNavigateBack.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnNavigationButtonMouseDown);
      this.m_ButtonNavigateBack.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnNavigationButtonMouseUp);
      // 
      // m_ButtonNavigateForward
      // 
      this.m_ButtonNavigateForward.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_ButtonNavigateForward.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Forward_16x16;
      resources.ApplyResources(this.m_ButtonNavigateForward, "m_ButtonNavigateForward");
      this.m_ButtonNavigateForward.Name = "m_ButtonNavigateForward";
      this.m_ButtonNavigateForward.Padding = new System.Windows.Forms.Padding(0, 0, 1, 0);
      this.m_ButtonNavigateForward.DropDownClosed += new System.EventHandler(this.OnNavigationDropDownClosed);
      this.m_ButtonNavigateForward.DropDownOpening += new System.EventHandler(this.OnNavigationDropDownOpening);
      this.m_ButtonNavigateForward.DropDownItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.OnNavigationDropDownItemClicked);
      this.m_ButtonNavigateForward.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnNavigationButtonMouseDown);
      this.m_ButtonNavigateForward.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnNavigationButtonMouseUp);
      // 
      // m_MenuItemCreate
      // 
      this.m_MenuItemCreate.DropDown = this.m_ContextMenuCreate;
      resources.ApplyResources(this.m_MenuItemCreate, "m_MenuItemCreate");
      this.m_MenuItemCreate.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
      this.m_MenuItemCreate.Name = "m_MenuItemCreate";
      this.m_MenuItemCreate.Padding = new System.Windows.Forms.Padding(0);
      // 
      // m_ContextMenuCreate
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ContextMenuCreate, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_ContextMenuCreate.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemNewFolder,
            this.m_MenuItemNewSequence,
            this.m_MenuItemNewSequenceFromWorklist,
            this.m_MenuItemNewInstrumentMethod,
            this.m_MenuItemNewProcessingMethod,
            this.m_MenuItemNewReportDefinition,
            this.m_MenuItemNewInjectionQuery,
            this.m_MenuItemNewSpectralLibrary,
            this.m_MenuItemNewViewSettings,
            this.m_MenuItemNeweWorkFlow,
            this.m_MenuItemNewElectronicReport});
      this.m_ContextMenuCreate.Name = "m_ContextMenuStripCreate";
      this.m_ContextMenuCreate.OwnerItem = this.m_MenuItemCreate;
      resources.ApplyResources(this.m_ContextMenuCreate, "m_ContextMenuCreate");
      this.m_ContextMenuCreate.Opening += new System.ComponentModel.CancelEventHandler(this.OnCreateMenuOpening);
      // 
      // m_MenuItemNewFolder
      // 
      this.m_MenuItemNewFolder.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Folder_16x16;
      this.m_MenuItemNewFolder.Name = "m_MenuItemNewFolder";
      resources.ApplyResources(this.m_MenuItemNewFolder, "m_MenuItemNewFolder");
      this.m_MenuItemNewFolder.Click += new System.EventHandler(this.OnNewFolder);
      // 
      // m_MenuItemNewSequence
      // 
      this.m_MenuItemNewSequence.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Sequence_16x16;
      this.m_MenuItemNewSequence.Name = "m_MenuItemNewSequence";
      resources.ApplyResources(this.m_MenuItemNewSequence, "m_MenuItemNewSequence");
      this.m_MenuItemNewSequence.Click += new System.EventHandler(this.OnNewSequence);
      // 
      // m_MenuItemNewSequenceFromWorklist
      // 
      this.m_MenuItemNewSequenceFromWorklist.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Sequence_16x16;
      this.m_MenuItemNewSequenceFromWorklist.Name = "m_MenuItemNewSequenceFromWorklist";
      resources.ApplyResources(this.m_MenuItemNewSequenceFromWorklist, "m_MenuItemNewSequenceFromWorklist");
      this.m_MenuItemNewSequenceFromWorklist.Click += new System.EventHandler(this.OnNewSequenceFromWorklist);
      // 
      // m_MenuItemNewInstrumentMethod
      // 
      this.m_MenuItemNewInstrumentMethod.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.InstrumentMethod_16x16;
      this.m_MenuItemNewInstrumentMethod.Name = "m_MenuItemNewInstrumentMethod";
      resources.ApplyResources(this.m_MenuItemNewInstrumentMethod, "m_MenuItemNewInstrumentMethod");
      this.m_MenuItemNewInstrumentMethod.Click += new System.EventHandler(this.OnNewInstrumentMethod);
      // 
      // m_MenuItemNewProcessingMethod
      // 
      this.m_MenuItemNewProcessingMethod.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.ProcessingMethod_16x16;
      this.m_MenuItemNewProcessingMethod.Name = "m_MenuItemNewProcessingMethod";
      resources.ApplyResources(this.m_MenuItemNewProcessingMethod, "m_MenuItemNewProcessingMethod");
      this.m_MenuItemNewProcessingMethod.Click += new System.EventHandler(this.OnNewProcessingMethod);
      // 
      // m_MenuItemNewReportDefinition
      // 
      this.m_MenuItemNewReportDefinition.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.ReportDefinition_16x16;
      this.m_MenuItemNewReportDefinition.Name = "m_MenuItemNewReportDefinition";
      resources.ApplyResources(this.m_MenuItemNewReportDefinition, "m_MenuItemNewReportDefinition");
      this.m_MenuItemNewReportDefinition.Click += new System.EventHandler(this.OnNewReportDefinition);
      // 
      // m_MenuItemNewInjectionQuery
      // 
      this.m_MenuItemNewInjectionQuery.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Query_16x16;
      this.m_MenuItemNewInjectionQuery.Name = "m_MenuItemNewInjectionQuery";
      resources.ApplyResources(this.m_MenuItemNewInjectionQuery, "m_MenuItemNewInjectionQuery");
      this.m_MenuItemNewInjectionQuery.Click += new System.EventHandler(this.OnNewInjectionQuery);
      // 
      // m_MenuItemNewSpectralLibrary
      // 
      this.m_MenuItemNewSpectralLibrary.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.SpectralLibrary_16x16;
      this.m_MenuItemNewSpectralLibrary.Name = "m_MenuItemNewSpectralLibrary";
      resources.ApplyResources(this.m_MenuItemNewSpectralLibrary, "m_MenuItemNewSpectralLibrary");
      this.m_MenuItemNewSpectralLibrary.Click += new System.EventHandler(this.OnNewSpectralLibrary);
      // 
      // m_MenuItemNewViewSettings
      // 
      this.m_MenuItemNewViewSettings.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Presentation_16x16;
      this.m_MenuItemNewViewSettings.Name = "m_MenuItemNewViewSettings";
      resources.ApplyResources(this.m_MenuItemNewViewSettings, "m_MenuItemNewViewSettings");
      this.m_MenuItemNewViewSettings.Click += new System.EventHandler(this.OnNewViewSettings);
      // 
      // m_MenuItemNeweWorkFlow
      // 
      this.m_MenuItemNeweWorkFlow.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Procedure_16x16;
      this.m_MenuItemNeweWorkFlow.Name = "m_MenuItemNeweWorkFlow";
      resources.ApplyResources(this.m_MenuItemNeweWorkFlow, "m_MenuItemNeweWorkFlow");
      this.m_MenuItemNeweWorkFlow.Click += new System.EventHandler(this.OnNewEworkflow);
      // 
      // m_MenuItemNewElectronicReport
      // 
      this.m_MenuItemNewElectronicReport.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.ElectronicReport_16x16;
      this.m_MenuItemNewElectronicReport.Name = "m_MenuItemNewElectronicReport";
      resources.ApplyResources(this.m_MenuItemNewElectronicReport, "m_MenuItemNewElectronicReport");
      this.m_MenuItemNewElectronicReport.Click += new System.EventHandler(this.OnNewElectronicReport);
      // 
      // m_MenuItemFile
      // 
      this.m_MenuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemExport,
            this.m_ImportMenu,
            this.m_MenuItemSaveAs,
            this.toolStripSeparator1,
            this.m_MenuItemLockClient,
            this.toolStripSeparator2,
            this.m_MenuItemExit});
      this.m_MenuItemFile.Margin = new System.Windows.Forms.Padding(1, 0, 0, 0);
      this.m_MenuItemFile.Name = "m_MenuItemFile";
      resources.ApplyResources(this.m_MenuItemFile, "m_MenuItemFile");
      this.m_MenuItemFile.DropDownOpening += new System.EventHandler(this.OnFileMenuOpening);
      // 
      // m_MenuItemExport
      // 
      this.m_MenuItemExport.Name = "m_MenuItemExport";
      resources.ApplyResources(this.m_MenuItemExport, "m_MenuItemExport");
      this.m_MenuItemExport.Click += new System.EventHandler(this.OnBackup);
      // 
      // m_ImportMenu
      // 
      this.m_ImportMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemImport,
            this.m_MenuItemImportExternalData});
      this.m_ImportMenu.Name = "m_ImportMenu";
      resources.ApplyResources(this.m_ImportMenu, "m_ImportMenu");
      // 
      // m_MenuItemImport
      // 
      this.m_MenuItemImport.Name = "m_MenuItemImport";
      resources.ApplyResources(this.m_MenuItemImport, "m_MenuItemImport");
      this.m_MenuItemImport.Click += new System.EventHandler(this.OnRestore);
      // 
      // m_MenuItemImportExternalData
      // 
      this.m_MenuItemImportExternalData.Name = "m_MenuItemImportExternalData";
      resources.ApplyResources(this.m_MenuItemImportExternalData, "m_MenuItemImportExternalData");
      this.m_MenuItemImportExternalData.Click += new System.EventHandler(this.OnImportExternalData);
      // 
      // m_MenuItemSaveAs
      // 
      this.m_MenuItemSaveAs.Name = "m_MenuItemSaveAs";
      resources.ApplyResources(this.m_MenuItemSaveAs, "m_MenuItemSaveAs");
      this.m_MenuItemSaveAs.Click += new System.EventHandler(this.OnSaveAs);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // m_MenuItemLockClient
      // 
      this.m_MenuItemLockClient.Name = "m_MenuItemLockClient";
      resources.ApplyResources(this.m_MenuItemLockClient, "m_MenuItemLockClient");
      this.m_MenuItemLockClient.Click += new System.EventHandler(this.OnLockClient);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // m_MenuItemExit
      // 
      this.m_MenuItemExit.Name = "m_MenuItemExit";
      resources.ApplyResources(this.m_MenuItemExit, "m_MenuItemExit");
      this.m_MenuItemExit.Click += new System.EventHandler(this.OnExit);
      // 
      // m_MenuItemEdit
      // 
      this.m_MenuItemEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemUndo,
            this.m_MenuItemRedo,
            this.toolStripSeparator3,
            this.m_MenuItemCut,
            this.m_MenuItemCopy,
            this.m_MenuItemPaste,
            this.toolStripSeparator4,
            this.m_MenuItemRename,
            this.m_MenuItemDelete});
      this.m_MenuItemEdit.Name = "m_MenuItemEdit";
      resources.ApplyResources(this.m_MenuItemEdit, "m_MenuItemEdit");
      this.m_MenuItemEdit.DropDownOpening += new System.EventHandler(this.OnEditMenuDropDownOpening);
      // 
      // m_MenuItemUndo
      // 
      resources.ApplyResources(this.m_MenuItemUndo, "m_MenuItemUndo");
      this.m_MenuItemUndo.Name = "m_MenuItemUndo";
      this.m_MenuItemUndo.Click += new System.EventHandler(this.OnUndo);
      // 
      // m_MenuItemRedo
      // 
      resources.ApplyResources(this.m_MenuItemRedo, "m_MenuItemRedo");
      this.m_MenuItemRedo.Name = "m_MenuItemRedo";
      this.m_MenuItemRedo.Click += new System.EventHandler(this.OnRedo);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
      // 
      // m_MenuItemCut
      // 
      resources.ApplyResources(this.m_MenuItemCut, "m_MenuItemCut");
      this.m_MenuItemCut.Name = "m_MenuItemCut";
      this.m_MenuItemCut.Click += new System.EventHandler(this.OnCut);
      // 
      // m_MenuItemCopy
      // 
      resources.ApplyResources(this.m_MenuItemCopy, "m_MenuItemCopy");
      this.m_MenuItemCopy.Name = "m_MenuItemCopy";
      this.m_MenuItemCopy.Click += new System.EventHandler(this.OnCopy);
      // 
      // m_MenuItemPaste
      // 
      resources.ApplyResources(this.m_MenuItemPaste, "m_MenuItemPaste");
      this.m_MenuItemPaste.Name = "m_MenuItemPaste";
      this.m_MenuItemPaste.Click += new System.EventHandler(this.OnPaste);
      // 
      // toolStripSeparator4
      // 
      this.toolStripSeparator4.Name = "toolStripSeparator4";
      resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
      // 
      // m_MenuItemRename
      // 
      this.m_MenuItemRename.Name = "m_MenuItemRename";
      resources.ApplyResources(this.m_MenuItemRename, "m_MenuItemRename");
      this.m_MenuItemRename.Click += new System.EventHandler(this.OnRename);
      // 
      // m_MenuItemDelete
      // 
      this.m_MenuItemDelete.Name = "m_MenuItemDelete";
      resources.ApplyResources(this.m_MenuItemDelete, "m_MenuItemDelete");
      this.m_MenuItemDelete.Click += new System.EventHandler(this.OnDelete);
      // 
      // m_MenuItemViews
      // 
      this.m_MenuItemViews.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemInstrumentView,
            this.m_MenuItemDataView,
            this.m_MenuItemEworkflowView,
            toolStripSeparator6,
            this.m_MenuItemRefresh});
      this.m_MenuItemViews.Name = "m_MenuItemViews";
      resources.ApplyResources(this.m_MenuItemViews, "m_MenuItemViews");
      this.m_MenuItemViews.DropDownOpening += new System.EventHandler(this.OnViewMenuOpening);
      // 
      // m_MenuItemInstrumentView
      // 
      this.m_MenuItemInstrumentView.Name = "m_MenuItemInstrumentView";
      resources.ApplyResources(this.m_MenuItemInstrumentView, "m_MenuItemInstrumentView");
      this.m_MenuItemInstrumentView.Click += new System.EventHandler(this.OnInstrumentCategory);
      // 
      // m_MenuItemDataView
      // 
      this.m_MenuItemDataView.Name = "m_MenuItemDataView";
      resources.ApplyResources(this.m_MenuItemDataView, "m_MenuItemDataView");
      this.m_MenuItemDataView.Click += new System.EventHandler(this.OnDataCategory);
      // 
      // m_MenuItemEworkflowView
      // 
      this.m_MenuItemEworkflowView.Name = "m_MenuItemEworkflowView";
      resources.ApplyResources(this.m_MenuItemEworkflowView, "m_MenuItemEworkflowView");
      this.m_MenuItemEworkflowView.Click += new System.EventHandler(this.OnEworkflowsCategory);
      // 
      // m_MenuItemRefresh
      // 
      this.m_MenuItemRefresh.Name = "m_MenuItemRefresh";
      resources.ApplyResources(this.m_MenuItemRefresh, "m_MenuItemRefresh");
      this.m_MenuItemRefresh.Click += new System.EventHandler(this.OnRefresh);
      // 
      // m_MenuItemTools
      // 
      this.m_MenuItemTools.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemStationQualification,
            this.m_MenuItemInstrumentQualification,
            this.toolStripSeparator9,
            this.m_MenuItemCustomVariables,
            this.m_MenuItemCustomFormulas,
            this.m_MenuItemDiscoveryManager,
            this.m_MenutItemAdminConsole,
            this.m_MenuItemPreferences,
            this.toolStripSeparator5,
            this.m_MenuItemVirtualColumn});
      this.m_MenuItemTools.Name = "m_MenuItemTools";
      resources.ApplyResources(this.m_MenuItemTools, "m_MenuItemTools");
      this.m_MenuItemTools.DropDownOpening += new System.EventHandler(this.OnToolsMenuDropDownOpening);
      // 
      // m_MenuItemStationQualification
      // 
      this.m_MenuItemStationQualification.Name = "m_MenuItemStationQualification";
      resources.ApplyResources(this.m_MenuItemStationQualification, "m_MenuItemStationQualification");
      this.m_MenuItemStationQualification.Click += new System.EventHandler(this.OnStationQualification);
      // 
      // m_MenuItemInstrumentQualification
      // 
      this.m_MenuItemInstrumentQualification.Name = "m_MenuItemInstrumentQualification";
      resources.ApplyResources(this.m_MenuItemInstrumentQualification, "m_MenuItemInstrumentQualification");
      this.m_MenuItemInstrumentQualification.Click += new System.EventHandler(this.OnInstrumentQualificationMenuItemClick);
      // 
      // toolStripSeparator9
      // 
      this.toolStripSeparator9.Name = "toolStripSeparator9";
      resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
      // 
      // m_MenuItemCustomVariables
      // 
      this.m_MenuItemCustomVariables.Name = "m_MenuItemCustomVariables";
      resources.ApplyResources(this.m_MenuItemCustomVariables, "m_MenuItemCustomVariables");
      this.m_MenuItemCustomVariables.Click += new System.EventHandler(this.OnCustomVariables);
      // 
      // m_MenuItemDiscoveryManager
      // 
      this.m_MenuItemDiscoveryManager.Name = "m_MenuItemDiscoveryManager";
      resources.ApplyResources(this.m_MenuItemDiscoveryManager, "m_MenuItemDiscoveryManager");
      this.m_MenuItemDiscoveryManager.Click += new System.EventHandler(this.OnShowDiscoveryManager);
      // 
      // m_MenutItemAdminConsole
      // 
      this.m_MenutItemAdminConsole.Name = "m_MenutItemAdminConsole";
      resources.ApplyResources(this.m_MenutItemAdminConsole, "m_MenutItemAdminConsole");
      this.m_MenutItemAdminConsole.Click += new System.EventHandler(this.OnLaunchAdminConsole);
      // 
      // m_MenuItemPreferences
      // 
      this.m_MenuItemPreferences.Name = "m_MenuItemPreferences";
      resources.ApplyResources(this.m_MenuItemPreferences, "m_MenuItemPreferences");
      this.m_MenuItemPreferences.Click += new System.EventHandler(this.OnShowPreferences);
      // 
      // toolStripSeparator5
      // 
      this.toolStripSeparator5.Name = "toolStripSeparator5";
      resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
      // 
      // m_MenuItemVirtualColumn
      // 
      this.m_MenuItemVirtualColumn.Name = "m_MenuItemVirtualColumn";
      resources.ApplyResources(this.m_MenuItemVirtualColumn, "m_MenuItemVirtualColumn");
      this.m_MenuItemVirtualColumn.Click += new System.EventHandler(this.OnShowVirtualColumn);
      // 
      // m_MenuItemHelp
      // 
      this.m_MenuItemHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemHelpIndex,
            this.toolStripSeparator10,
            this.m_MenuItemAbout});
      this.m_MenuItemHelp.Name = "m_MenuItemHelp";
      resources.ApplyResources(this.m_MenuItemHelp, "m_MenuItemHelp");
      // 
      // m_MenuItemHelpIndex
      // 
      this.m_MenuItemHelpIndex.Name = "m_MenuItemHelpIndex";
      resources.ApplyResources(this.m_MenuItemHelpIndex, "m_MenuItemHelpIndex");
      this.m_MenuItemHelpIndex.Click += new System.EventHandler(this.OnHelpIndex);
      // 
      // toolStripSeparator10
      // 
      this.toolStripSeparator10.Name = "toolStripSeparator10";
      resources.ApplyResources(this.toolStripSeparator10, "toolStripSeparator10");
      // 
      // m_MenuItemAbout
      // 
      this.m_MenuItemAbout.Name = "m_MenuItemAbout";
      resources.ApplyResources(this.m_MenuItemAbout, "m_MenuItemAbout");
      this.m_MenuItemAbout.Click += new System.EventHandler(this.OnAbout);
      // 
      // m_ButtonHelp
      // 
      this.m_ButtonHelp.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
      this.m_ButtonHelp.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      this.m_ButtonHelp.Image = global::Mivotor.Chromeleon.Shell.Properties.Resources.Help_16x16;
      resources.ApplyResources(this.m_ButtonHelp, "m_ButtonHelp");
      this.m_ButtonHelp.Name = "m_ButtonHelp";
      this.m_ButtonHelp.Padding = new System.Windows.Forms.Padding(0);
      this.m_ButtonHelp.Click += new System.EventHandler(this.OnHelpIndex);
      // 
      // m_MessageBar
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_MessageBar, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.m_MessageBar.AutoHeight = true;
      this.m_MessageBar.AutoHideOnResponse = true;
      resources.ApplyResources(this.m_MessageBar, "m_MessageBar");
      this.m_MessageBar.AutoShowOnNewMessage = true;
      ((System.Windows.Forms.UserControl)(this.m_MessageBar)).BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.m_MessageBar.Message = null;
      ((System.Windows.Forms.Control)(this.m_MessageBar)).Name = "m_MessageBar";
      this.m_MessageBar.SlideEffect = true;
      // 
      // m_TimerNavigate
      // 
      this.m_TimerNavigate.Interval = 250;
      this.m_TimerNavigate.Tick += new System.EventHandler(this.OnTimerNavigateTick);
      // 
      // m_MenuItemCustomFormulas
      // 
      this.m_MenuItemCustomFormulas.Name = "m_MenuItemCustomFormulas";
      resources.ApplyResources(this.m_MenuItemCustomFormulas, "m_MenuItemCustomFormulas");
      this.m_MenuItemCustomFormulas.Click += new System.EventHandler(this.OnMenuItemCustomFormulasClick);
      // 
      // ShellForm
      // 
      this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.Console);
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_MessageBar);
      this.Controls.Add(this.m_MenuStrip);
      this.KeyPreview = true;
      this.Name = "ShellForm";
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
      this.m_MenuStrip.ResumeLayout(false);
      this.m_MenuStrip.PerformLayout();
      this.m_ContextMenuCreate.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
