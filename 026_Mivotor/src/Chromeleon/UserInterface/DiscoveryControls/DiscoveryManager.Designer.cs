using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Syncfusion.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
	public partial class DiscoveryManager
	{
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mivotor.Chromeleon.UserInterface.DiscoveryControls.DiscoveryManager));
			this.m_ImageList = new System.Windows.Forms.ImageList(this.components);
			this.m_TabControlAdv = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
			this.m_TabPageAllResources = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.m_MenuItemManageDataVaults = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemDataVaultProperties = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemShowDataVaultManagerAuditTrail = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemConvertToDataVaults = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemConvertToXvaults = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemConfigureInstrument = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemConfigureInstrumentController = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemShowInstrumentConfigurationAuditTrail = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemManageMaintenanceWindow = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemUpdaterRepository = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemShowStationAuditTrail = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemShowRawServiceData = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemAddPrinter = new System.Windows.Forms.ToolStripMenuItem();
			this.m_MenuItemRemove = new System.Windows.Forms.ToolStripMenuItem();
			this.m_GridAllResources = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.m_TabPageComputers = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_GridComputers = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.m_TabPageAdvInstruments = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_GridInstruments = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.m_TabPageAdvDataVaults = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_GridDataVaults = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.m_TabPageAdvConsoles = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_GridConsoles = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.m_TabPageAdvDataServers = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_GridDataServers = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.m_TabPageAdvInstrumentControllers = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_GridInstrumentControllers = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.m_TabPageAdvUpdaters = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_GridUpdaters = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.m_TabPageAdvPrinters = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_GridPrinters = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.m_TabPageAdvPrintServers = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_GridPrintServers = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			this.m_PictureBox = new System.Windows.Forms.PictureBox();
			this.m_Timer = new System.Windows.Forms.Timer(this.components);
			this.m_MenuItemEditPrinter = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.m_TabControlAdv)).BeginInit();
			this.m_TabControlAdv.SuspendLayout();
			this.m_TabPageAllResources.SuspendLayout();
			this.m_ContextMenu.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridAllResources)).BeginInit();
			this.m_TabPageComputers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridComputers)).BeginInit();
			this.m_TabPageAdvInstruments.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridInstruments)).BeginInit();
			this.m_TabPageAdvDataVaults.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridDataVaults)).BeginInit();
			this.m_TabPageAdvConsoles.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridConsoles)).BeginInit();
			this.m_TabPageAdvDataServers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridDataServers)).BeginInit();
			this.m_TabPageAdvInstrumentControllers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridInstrumentControllers)).BeginInit();
			this.m_TabPageAdvUpdaters.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridUpdaters)).BeginInit();
			this.m_TabPageAdvPrinters.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridPrinters)).BeginInit();
			this.m_TabPageAdvPrintServers.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_GridPrintServers)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// m_ImageList
			// 
			this.m_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources(this.m_ImageList, "m_ImageList");
			this.m_ImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// m_TabControlAdv
			// 
			resources.ApplyResources(this.m_TabControlAdv, "m_TabControlAdv");
			this.m_TabControlAdv.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_TabControlAdv.Controls.Add(this.m_TabPageAllResources);
			this.m_TabControlAdv.Controls.Add(this.m_TabPageComputers);
			this.m_TabControlAdv.Controls.Add(this.m_TabPageAdvInstruments);
			this.m_TabControlAdv.Controls.Add(this.m_TabPageAdvDataVaults);
			this.m_TabControlAdv.Controls.Add(this.m_TabPageAdvConsoles);
			this.m_TabControlAdv.Controls.Add(this.m_TabPageAdvDataServers);
			this.m_TabControlAdv.Controls.Add(this.m_TabPageAdvInstrumentControllers);
			this.m_TabControlAdv.Controls.Add(this.m_TabPageAdvUpdaters);
			this.m_TabControlAdv.Controls.Add(this.m_TabPageAdvPrinters);
			this.m_TabControlAdv.Controls.Add(this.m_TabPageAdvPrintServers);
			this.m_TabControlAdv.Name = "m_TabControlAdv";
			this.m_TabControlAdv.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
			this.m_TabControlAdv.TabPanelBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(216)))), ((int)(((byte)(237)))));
			this.m_TabControlAdv.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererOffice2007);
			this.m_TabControlAdv.ThemesEnabled = true;
			// 
			// m_TabPageAllResources
			// 
			this.m_TabPageAllResources.ContextMenuStrip = this.m_ContextMenu;
			this.m_TabPageAllResources.Controls.Add(this.m_GridAllResources);
			this.m_TabPageAllResources.Image = null;
			this.m_TabPageAllResources.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageAllResources, "m_TabPageAllResources");
			this.m_TabPageAllResources.Name = "m_TabPageAllResources";
			this.m_TabPageAllResources.ShowCloseButton = true;
			this.m_TabPageAllResources.ThemesEnabled = true;
			// 
			// m_ContextMenu
			// 
			this.m_ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.m_MenuItemManageDataVaults,
			this.m_MenuItemDataVaultProperties,
			this.m_MenuItemShowDataVaultManagerAuditTrail,
			this.m_MenuItemConvertToDataVaults,
			this.m_MenuItemConvertToXvaults,
			this.m_MenuItemConfigureInstrument,
			this.m_MenuItemConfigureInstrumentController,
			this.m_MenuItemShowInstrumentConfigurationAuditTrail,
			this.m_MenuItemManageMaintenanceWindow,
			this.m_MenuItemUpdaterRepository,
			this.m_MenuItemShowStationAuditTrail,
			this.m_MenuItemShowRawServiceData,
			this.m_MenuItemAddPrinter,
			this.m_MenuItemEditPrinter,
			this.m_MenuItemRemove});
			this.m_ContextMenu.Name = "m_ContextMenu";
			resources.ApplyResources(this.m_ContextMenu, "m_ContextMenu");
			this.m_ContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
			// 
			// m_MenuItemManageDataVaults
			// 
			this.m_MenuItemManageDataVaults.Name = "m_MenuItemManageDataVaults";
			resources.ApplyResources(this.m_MenuItemManageDataVaults, "m_MenuItemManageDataVaults");
			this.m_MenuItemManageDataVaults.Click += new System.EventHandler(this.OnManageDataVaults);
			// 
			// m_MenuItemDataVaultProperties
			// 
			this.m_MenuItemDataVaultProperties.Name = "m_MenuItemDataVaultProperties";
			resources.ApplyResources(this.m_MenuItemDataVaultProperties, "m_MenuItemDataVaultProperties");
			this.m_MenuItemDataVaultProperties.Click += new System.EventHandler(this.OnShowVaultProperties);
			// 
			// m_MenuItemShowDataVaultManagerAuditTrail
			// 
			this.m_MenuItemShowDataVaultManagerAuditTrail.Name = "m_MenuItemShowDataVaultManagerAuditTrail";
			resources.ApplyResources(this.m_MenuItemShowDataVaultManagerAuditTrail, "m_MenuItemShowDataVaultManagerAuditTrail");
			this.m_MenuItemShowDataVaultManagerAuditTrail.Click += new System.EventHandler(this.OnShowDataVaultManagerAuditTrail);
			// 
			// m_MenuItemConvertToDataVaults
			// 
			this.m_MenuItemConvertToDataVaults.Name = "m_MenuItemConvertToDataVaults";
			resources.ApplyResources(this.m_MenuItemConvertToDataVaults, "m_MenuItemConvertToDataVaults");
			this.m_MenuItemConvertToDataVaults.Click += new System.EventHandler(this.OnConvertToDataVaults);
			// 
			// m_MenuItemConvertToXvaults
			// 
			this.m_MenuItemConvertToXvaults.Name = "m_MenuItemConvertToXvaults";
			resources.ApplyResources(this.m_MenuItemConvertToXvaults, "m_MenuItemConvertToXvaults");
			this.m_MenuItemConvertToXvaults.Click += new System.EventHandler(this.OnConvertToXVaults);
			// 
			// m_MenuItemConfigureInstrument
			// 
			this.m_MenuItemConfigureInstrument.Name = "m_MenuItemConfigureInstrument";
			resources.ApplyResources(this.m_MenuItemConfigureInstrument, "m_MenuItemConfigureInstrument");
			this.m_MenuItemConfigureInstrument.Click += new System.EventHandler(this.OnConfigureInstrument);
			// 
			// m_MenuItemConfigureInstrumentController
			// 
			this.m_MenuItemConfigureInstrumentController.Name = "m_MenuItemConfigureInstrumentController";
			resources.ApplyResources(this.m_MenuItemConfigureInstrumentController, "m_MenuItemConfigureInstrumentController");
			this.m_MenuItemConfigureInstrumentController.Click += new System.EventHandler(this.OnConfigureInstrumentController);
			// 
			// m_MenuItemShowInstrumentConfigurationAuditTrail
			// 
			this.m_MenuItemShowInstrumentConfigurationAuditTrail.Name = "m_MenuItemShowInstrumentConfigurationAuditTrail";
			resources.ApplyResources(this.m_MenuItemShowInstrumentConfigurationAuditTrail, "m_MenuItemShowInstrumentConfigurationAuditTrail");
			this.m_MenuItemShowInstrumentConfigurationAuditTrail.Click += new System.EventHandler(this.OnShowInstrumentConfigurationAuditTrail);
			// 
			// m_MenuItemManageMaintenanceWindow
			// 
			this.m_MenuItemManageMaintenanceWindow.Name = "m_MenuItemManageMaintenanceWindow";
			resources.ApplyResources(this.m_MenuItemManageMaintenanceWindow, "m_MenuItemManageMaintenanceWindow");
			this.m_MenuItemManageMaintenanceWindow.Click += new System.EventHandler(this.OnManageComputerActivity);
			// 
			// m_MenuItemUpdaterRepository
			// 
			this.m_MenuItemUpdaterRepository.Name = "m_MenuItemUpdaterRepository";
			resources.ApplyResources(this.m_MenuItemUpdaterRepository, "m_MenuItemUpdaterRepository");
			this.m_MenuItemUpdaterRepository.Click += new System.EventHandler(this.OnManageUpdaterRepository);
			// 
			// m_MenuItemShowStationAuditTrail
			// 
			this.m_MenuItemShowStationAuditTrail.Name = "m_MenuItemShowStationAuditTrail";
			resources.ApplyResources(this.m_MenuItemShowStationAuditTrail, "m_MenuItemShowStationAuditTrail");
			this.m_MenuItemShowStationAuditTrail.Click += new System.EventHandler(this.OnShowStationAuditTrail);
			// 
			// m_MenuItemShowRawServiceData
			// 
			this.m_MenuItemShowRawServiceData.Name = "m_MenuItemShowRawServiceData";
			resources.ApplyResources(this.m_MenuItemShowRawServiceData, "m_MenuItemShowRawServiceData");
			this.m_MenuItemShowRawServiceData.Click += new System.EventHandler(this.OnShowRawResourceData);
			// 
			// m_MenuItemAddPrinter
			// 
			this.m_MenuItemAddPrinter.Name = "m_MenuItemAddPrinter";
			resources.ApplyResources(this.m_MenuItemAddPrinter, "m_MenuItemAddPrinter");
			this.m_MenuItemAddPrinter.Click += new System.EventHandler(this.OnAddPrinter);
			// 
			// m_MenuItemRemove
			// 
			this.m_MenuItemRemove.Name = "m_MenuItemRemove";
			resources.ApplyResources(this.m_MenuItemRemove, "m_MenuItemRemove");
			this.m_MenuItemRemove.Click += new System.EventHandler(this.OnRemove);
			// 
			// m_GridAllResources
			// 
			this.m_GridAllResources.AutoPopulateRelations = false;
			this.m_GridAllResources.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridAllResources.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridAllResources.ContextMenuStrip = this.m_ContextMenu;
			resources.ApplyResources(this.m_GridAllResources, "m_GridAllResources");
			this.m_GridAllResources.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridAllResources.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
			this.m_GridAllResources.Name = "m_GridAllResources";
			this.m_GridAllResources.Office2007ScrollBars = true;
			this.m_GridAllResources.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridAllResources.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.MetroNoFocus;
			this.m_GridAllResources.ShowNestedPropertiesFields = false;
			this.m_GridAllResources.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridAllResources.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridAllResources.TopLevelGroupOptions.ShowSummaries = false;
			this.m_GridAllResources.UseRightToLeftCompatibleTextBox = true;
			this.m_GridAllResources.VersionInfo = "11.3040.0.30";
			this.m_GridAllResources.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnCellDoubleClick);
			this.m_GridAllResources.SelectedRecordsChanging += new Syncfusion.Grouping.SelectedRecordsChangedEventHandler(this.OnSelectedRecordsChanging);
			// 
			// m_TabPageComputers
			// 
			this.m_TabPageComputers.ContextMenuStrip = this.m_ContextMenu;
			this.m_TabPageComputers.Controls.Add(this.m_GridComputers);
			this.m_TabPageComputers.Image = null;
			this.m_TabPageComputers.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageComputers, "m_TabPageComputers");
			this.m_TabPageComputers.Name = "m_TabPageComputers";
			this.m_TabPageComputers.ShowCloseButton = true;
			this.m_TabPageComputers.ThemesEnabled = true;
			// 
			// m_GridComputers
			// 
			this.m_GridComputers.AutoPopulateRelations = false;
			this.m_GridComputers.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridComputers.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridComputers.ContextMenuStrip = this.m_ContextMenu;
			resources.ApplyResources(this.m_GridComputers, "m_GridComputers");
			this.m_GridComputers.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridComputers.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
			this.m_GridComputers.Name = "m_GridComputers";
			this.m_GridComputers.Office2007ScrollBars = true;
			this.m_GridComputers.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridComputers.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.MetroNoFocus;
			this.m_GridComputers.ShowNestedPropertiesFields = false;
			this.m_GridComputers.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridComputers.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridComputers.TopLevelGroupOptions.ShowSummaries = false;
			this.m_GridComputers.UseRightToLeftCompatibleTextBox = true;
			this.m_GridComputers.VersionInfo = "11.3040.0.30";
			this.m_GridComputers.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnCellDoubleClick);
			this.m_GridComputers.SelectedRecordsChanging += new Syncfusion.Grouping.SelectedRecordsChangedEventHandler(this.OnSelectedRecordsChanging);
			// 
			// m_TabPageAdvInstruments
			// 
			this.m_TabPageAdvInstruments.ContextMenuStrip = this.m_ContextMenu;
			this.m_TabPageAdvInstruments.Controls.Add(this.m_GridInstruments);
			this.m_TabPageAdvInstruments.Image = null;
			this.m_TabPageAdvInstruments.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageAdvInstruments, "m_TabPageAdvInstruments");
			this.m_TabPageAdvInstruments.Name = "m_TabPageAdvInstruments";
			this.m_TabPageAdvInstruments.ShowCloseButton = true;
			this.m_TabPageAdvInstruments.ThemesEnabled = true;
			// 
			// m_GridInstruments
			// 
			this.m_GridInstruments.AutoPopulateRelations = false;
			this.m_GridInstruments.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridInstruments.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridInstruments.ContextMenuStrip = this.m_ContextMenu;
			resources.ApplyResources(this.m_GridInstruments, "m_GridInstruments");
			this.m_GridInstruments.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridInstruments.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
			this.m_GridInstruments.Name = "m_GridInstruments";
			this.m_GridInstruments.Office2007ScrollBars = true;
			this.m_GridInstruments.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridInstruments.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.MetroNoFocus;
			this.m_GridInstruments.ShowNestedPropertiesFields = false;
			this.m_GridInstruments.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridInstruments.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridInstruments.TopLevelGroupOptions.ShowSummaries = false;
			this.m_GridInstruments.UseRightToLeftCompatibleTextBox = true;
			this.m_GridInstruments.VersionInfo = "11.3040.0.30";
			this.m_GridInstruments.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnCellDoubleClick);
			this.m_GridInstruments.SelectedRecordsChanging += new Syncfusion.Grouping.SelectedRecordsChangedEventHandler(this.OnSelectedRecordsChanging);
			// 
			// m_TabPageAdvDataVaults
			// 
			this.m_TabPageAdvDataVaults.ContextMenuStrip = this.m_ContextMenu;
			this.m_TabPageAdvDataVaults.Controls.Add(this.m_GridDataVaults);
			this.m_TabPageAdvDataVaults.Image = null;
			this.m_TabPageAdvDataVaults.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageAdvDataVaults, "m_TabPageAdvDataVaults");
			this.m_TabPageAdvDataVaults.Name = "m_TabPageAdvDataVaults";
			this.m_TabPageAdvDataVaults.ShowCloseButton = true;
			this.m_TabPageAdvDataVaults.ThemesEnabled = true;
			// 
			// m_GridDataVaults
			// 
			this.m_GridDataVaults.AutoPopulateRelations = false;
			this.m_GridDataVaults.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridDataVaults.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridDataVaults.ContextMenuStrip = this.m_ContextMenu;
			resources.ApplyResources(this.m_GridDataVaults, "m_GridDataVaults");
			this.m_GridDataVaults.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridDataVaults.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
			this.m_GridDataVaults.Name = "m_GridDataVaults";
			this.m_GridDataVaults.Office2007ScrollBars = true;
			this.m_GridDataVaults.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridDataVaults.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.MetroNoFocus;
			this.m_GridDataVaults.ShowNestedPropertiesFields = false;
			this.m_GridDataVaults.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridDataVaults.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridDataVaults.TopLevelGroupOptions.ShowSummaries = false;
			this.m_GridDataVaults.UseRightToLeftCompatibleTextBox = true;
			this.m_GridDataVaults.VersionInfo = "11.3040.0.30";
			this.m_GridDataVaults.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnCellDoubleClick);
			this.m_GridDataVaults.SelectedRecordsChanging += new Syncfusion.Grouping.SelectedRecordsChangedEventHandler(this.OnSelectedRecordsChanging);
			// 
			// m_TabPageAdvConsoles
			// 
			this.m_TabPageAdvConsoles.ContextMenuStrip = this.m_ContextMenu;
			this.m_TabPageAdvConsoles.Controls.Add(this.m_GridConsoles);
			this.m_TabPageAdvConsoles.Image = null;
			this.m_TabPageAdvConsoles.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageAdvConsoles, "m_TabPageAdvConsoles");
			this.m_TabPageAdvConsoles.Name = "m_TabPageAdvConsoles";
			this.m_TabPageAdvConsoles.ShowCloseButton = true;
			this.m_TabPageAdvConsoles.ThemesEnabled = true;
			// 
			// m_GridConsoles
			// 
			this.m_GridConsoles.AutoPopulateRelations = false;
			this.m_GridConsoles.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridConsoles.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridConsoles.ContextMenuStrip = this.m_ContextMenu;
			resources.ApplyResources(this.m_GridConsoles, "m_GridConsoles");
			this.m_GridConsoles.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridConsoles.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
			this.m_GridConsoles.Name = "m_GridConsoles";
			this.m_GridConsoles.Office2007ScrollBars = true;
			this.m_GridConsoles.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridConsoles.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.MetroNoFocus;
			this.m_GridConsoles.ShowNestedPropertiesFields = false;
			this.m_GridConsoles.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridConsoles.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridConsoles.TopLevelGroupOptions.ShowSummaries = false;
			this.m_GridConsoles.UseRightToLeftCompatibleTextBox = true;
			this.m_GridConsoles.VersionInfo = "11.3040.0.30";
			this.m_GridConsoles.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnCellDoubleClick);
			this.m_GridConsoles.SelectedRecordsChanging += new Syncfusion.Grouping.SelectedRecordsChangedEventHandler(this.OnSelectedRecordsChanging);
			// 
			// m_TabPageAdvDataServers
			// 
			this.m_TabPageAdvDataServers.ContextMenuStrip = this.m_ContextMenu;
			this.m_TabPageAdvDataServers.Controls.Add(this.m_GridDataServers);
			this.m_TabPageAdvDataServers.Image = null;
			this.m_TabPageAdvDataServers.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageAdvDataServers, "m_TabPageAdvDataServers");
			this.m_TabPageAdvDataServers.Name = "m_TabPageAdvDataServers";
			this.m_TabPageAdvDataServers.ShowCloseButton = true;
			this.m_TabPageAdvDataServers.ThemesEnabled = true;
			// 
			// m_GridDataServers
			// 
			this.m_GridDataServers.AutoPopulateRelations = false;
			this.m_GridDataServers.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridDataServers.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridDataServers.ContextMenuStrip = this.m_ContextMenu;
			resources.ApplyResources(this.m_GridDataServers, "m_GridDataServers");
			this.m_GridDataServers.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridDataServers.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
			this.m_GridDataServers.Name = "m_GridDataServers";
			this.m_GridDataServers.Office2007ScrollBars = true;
			this.m_GridDataServers.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridDataServers.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.MetroNoFocus;
			this.m_GridDataServers.ShowNestedPropertiesFields = false;
			this.m_GridDataServers.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridDataServers.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridDataServers.TopLevelGroupOptions.ShowSummaries = false;
			this.m_GridDataServers.UseRightToLeftCompatibleTextBox = true;
			this.m_GridDataServers.VersionInfo = "11.3040.0.30";
			this.m_GridDataServers.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnCellDoubleClick);
			this.m_GridDataServers.SelectedRecordsChanging += new Syncfusion.Grouping.SelectedRecordsChangedEventHandler(this.OnSelectedRecordsChanging);
			// 
			// m_TabPageAdvInstrumentControllers
			// 
			this.m_TabPageAdvInstrumentControllers.ContextMenuStrip = this.m_ContextMenu;
			this.m_TabPageAdvInstrumentControllers.Controls.Add(this.m_GridInstrumentControllers);
			this.m_TabPageAdvInstrumentControllers.Image = null;
			this.m_TabPageAdvInstrumentControllers.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageAdvInstrumentControllers, "m_TabPageAdvInstrumentControllers");
			this.m_TabPageAdvInstrumentControllers.Name = "m_TabPageAdvInstrumentControllers";
			this.m_TabPageAdvInstrumentControllers.ShowCloseButton = true;
			this.m_TabPageAdvInstrumentControllers.ThemesEnabled = true;
			// 
			// m_GridInstrumentControllers
			// 
			this.m_GridInstrumentControllers.AutoPopulateRelations = false;
			this.m_GridInstrumentControllers.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridInstrumentControllers.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridInstrumentControllers.ContextMenuStrip = this.m_ContextMenu;
			resources.ApplyResources(this.m_GridInstrumentControllers, "m_GridInstrumentControllers");
			this.m_GridInstrumentControllers.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridInstrumentControllers.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
			this.m_GridInstrumentControllers.Name = "m_GridInstrumentControllers";
			this.m_GridInstrumentControllers.Office2007ScrollBars = true;
			this.m_GridInstrumentControllers.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridInstrumentControllers.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.MetroNoFocus;
			this.m_GridInstrumentControllers.ShowNestedPropertiesFields = false;
			this.m_GridInstrumentControllers.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridInstrumentControllers.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridInstrumentControllers.TopLevelGroupOptions.ShowSummaries = false;
			this.m_GridInstrumentControllers.UseRightToLeftCompatibleTextBox = true;
			this.m_GridInstrumentControllers.VersionInfo = "11.3040.0.30";
			this.m_GridInstrumentControllers.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnCellDoubleClick);
			this.m_GridInstrumentControllers.SelectedRecordsChanging += new Syncfusion.Grouping.SelectedRecordsChangedEventHandler(this.OnSelectedRecordsChanging);
			// 
			// m_TabPageAdvUpdaters
			// 
			this.m_TabPageAdvUpdaters.Controls.Add(this.m_GridUpdaters);
			this.m_TabPageAdvUpdaters.Image = null;
			this.m_TabPageAdvUpdaters.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageAdvUpdaters, "m_TabPageAdvUpdaters");
			this.m_TabPageAdvUpdaters.Name = "m_TabPageAdvUpdaters";
			this.m_TabPageAdvUpdaters.ShowCloseButton = true;
			this.m_TabPageAdvUpdaters.ThemesEnabled = true;
			// 
			// m_GridUpdaters
			// 
			this.m_GridUpdaters.AutoPopulateRelations = false;
			this.m_GridUpdaters.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridUpdaters.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridUpdaters.ContextMenuStrip = this.m_ContextMenu;
			resources.ApplyResources(this.m_GridUpdaters, "m_GridUpdaters");
			this.m_GridUpdaters.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridUpdaters.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
			this.m_GridUpdaters.Name = "m_GridUpdaters";
			this.m_GridUpdaters.Office2007ScrollBars = true;
			this.m_GridUpdaters.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridUpdaters.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.MetroNoFocus;
			this.m_GridUpdaters.ShowNestedPropertiesFields = false;
			this.m_GridUpdaters.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridUpdaters.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridUpdaters.TopLevelGroupOptions.ShowSummaries = false;
			this.m_GridUpdaters.UseRightToLeftCompatibleTextBox = true;
			this.m_GridUpdaters.VersionInfo = "11.3040.0.30";
			// 
			// m_TabPageAdvPrinters
			// 
			this.m_TabPageAdvPrinters.ContextMenuStrip = this.m_ContextMenu;
			this.m_TabPageAdvPrinters.Controls.Add(this.m_GridPrinters);
			this.m_TabPageAdvPrinters.Image = null;
			this.m_TabPageAdvPrinters.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageAdvPrinters, "m_TabPageAdvPrinters");
			this.m_TabPageAdvPrinters.Name = "m_TabPageAdvPrinters";
			this.m_TabPageAdvPrinters.ShowCloseButton = true;
			this.m_TabPageAdvPrinters.ThemesEnabled = true;
			// 
			// m_GridPrinters
			// 
			this.m_GridPrinters.AutoPopulateRelations = false;
			this.m_GridPrinters.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridPrinters.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridPrinters.ContextMenuStrip = this.m_ContextMenu;
			resources.ApplyResources(this.m_GridPrinters, "m_GridPrinters");
			this.m_GridPrinters.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridPrinters.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
			this.m_GridPrinters.Name = "m_GridPrinters";
			this.m_GridPrinters.Office2007ScrollBars = true;
			this.m_GridPrinters.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridPrinters.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.MetroNoFocus;
			this.m_GridPrinters.ShowNestedPropertiesFields = false;
			this.m_GridPrinters.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridPrinters.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridPrinters.TopLevelGroupOptions.ShowSummaries = false;
			this.m_GridPrinters.UseRightToLeftCompatibleTextBox = true;
			this.m_GridPrinters.VersionInfo = "11.3040.0.30";
			this.m_GridPrinters.TableControlCellDoubleClick += new Syncfusion.Windows.Forms.Grid.Grouping.GridTableControlCellClickEventHandler(this.OnCellDoubleClick);
			this.m_GridPrinters.SelectedRecordsChanging += new Syncfusion.Grouping.SelectedRecordsChangedEventHandler(this.OnSelectedRecordsChanging);
			// 
			// m_TabPageAdvPrintServers
			// 
			this.m_TabPageAdvPrintServers.ContextMenuStrip = this.m_ContextMenu;
			this.m_TabPageAdvPrintServers.Controls.Add(this.m_GridPrintServers);
			this.m_TabPageAdvPrintServers.Image = null;
			this.m_TabPageAdvPrintServers.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_TabPageAdvPrintServers, "m_TabPageAdvPrintServers");
			this.m_TabPageAdvPrintServers.Name = "m_TabPageAdvPrintServers";
			this.m_TabPageAdvPrintServers.ShowCloseButton = true;
			this.m_TabPageAdvPrintServers.ThemesEnabled = false;
			// 
			// m_GridPrintServers
			// 
			this.m_GridPrintServers.AutoPopulateRelations = false;
			this.m_GridPrintServers.BackColor = System.Drawing.SystemColors.Window;
			this.m_GridPrintServers.ChildGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridPrintServers.ContextMenuStrip = this.m_ContextMenu;
			resources.ApplyResources(this.m_GridPrintServers, "m_GridPrintServers");
			this.m_GridPrintServers.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
			this.m_GridPrintServers.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Metro;
			this.m_GridPrintServers.Name = "m_GridPrintServers";
			this.m_GridPrintServers.Office2007ScrollBars = true;
			this.m_GridPrintServers.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
			this.m_GridPrintServers.ShowCurrentCellBorderBehavior = Syncfusion.Windows.Forms.Grid.GridShowCurrentCellBorder.MetroNoFocus;
			this.m_GridPrintServers.ShowNestedPropertiesFields = false;
			this.m_GridPrintServers.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.m_GridPrintServers.TopLevelGroupOptions.ShowCaption = false;
			this.m_GridPrintServers.TopLevelGroupOptions.ShowSummaries = false;
			this.m_GridPrintServers.UseRightToLeftCompatibleTextBox = true;
			this.m_GridPrintServers.VersionInfo = "11.3040.0.30";
			// 
			// m_PictureBox
			// 
			resources.ApplyResources(this.m_PictureBox, "m_PictureBox");
			this.m_PictureBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(216)))), ((int)(((byte)(237)))));
			this.m_PictureBox.Image = global::Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.Unconnected;
			this.m_PictureBox.InitialImage = global::Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties.Resources.Unconnected;
			this.m_PictureBox.Name = "m_PictureBox";
			this.m_PictureBox.TabStop = false;
			// 
			// m_Timer
			// 
			this.m_Timer.Interval = 60000;
			this.m_Timer.Tick += new System.EventHandler(this.OnTimerTick);
			// 
			// m_MenuItemEditPrinter
			// 
			this.m_MenuItemEditPrinter.Name = "m_MenuItemEditPrinter";
			resources.ApplyResources(this.m_MenuItemEditPrinter, "m_MenuItemEditPrinter");
			this.m_MenuItemEditPrinter.Click += new System.EventHandler(this.OnEditPrinter);
			// 
			// DiscoveryManager
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_PictureBox);
			this.Controls.Add(this.m_TabControlAdv);
			this.Name = "DiscoveryManager";
			((System.ComponentModel.ISupportInitialize)(this.m_TabControlAdv)).EndInit();
			this.m_TabControlAdv.ResumeLayout(false);
			this.m_TabPageAllResources.ResumeLayout(false);
			this.m_ContextMenu.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_GridAllResources)).EndInit();
			this.m_TabPageComputers.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_GridComputers)).EndInit();
			this.m_TabPageAdvInstruments.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_GridInstruments)).EndInit();
			this.m_TabPageAdvDataVaults.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_GridDataVaults)).EndInit();
			this.m_TabPageAdvConsoles.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_GridConsoles)).EndInit();
			this.m_TabPageAdvDataServers.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_GridDataServers)).EndInit();
			this.m_TabPageAdvInstrumentControllers.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_GridInstrumentControllers)).EndInit();
			this.m_TabPageAdvUpdaters.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_GridUpdaters)).EndInit();
			this.m_TabPageAdvPrinters.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_GridPrinters)).EndInit();
			this.m_TabPageAdvPrintServers.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_GridPrintServers)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
