using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brimerel.Chromeleon.SystemStatusReport;
using Brimerel.TriPlusII.Controls;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.Views;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.InstrumentHost;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers;
using Mivotor.Chromeleon.UserManager.UserInterface.ElectronicSignature;
using Mivotor.Chromeleon.UserManager.UserInterface.Logon;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Utilities;
using Xunit;
using BatchMode = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.BatchMode;
using ExportEditMode = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExportSettingsControl.EditMode;
using AutoRepeatType = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.AutoRepeatType;
using IAutoRepeatAreaDescription = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IAutoRepeatAreaDescription;

namespace Chromeleon.Tests.Layout
{
    /// <summary>
    /// The forms and user controls of the built parts that read their layout from their .resx (ApplyResources), opened as
    /// the program opens them (under xvfb): each visible control has a size, lies inside its parent and overlaps none of
    /// its visible siblings.
    /// </summary>
    public partial class LayoutTests
    {
        /// <summary>Every such class; CustomMethodCtrl is left out: its editor needs WPF, which mono does not have.</summary>
        private static readonly string[] Classes =
        {
            "ICFPanelControl", "TriPlus100LsStatusControl", "ICFSoftConfigControl", "TriPlusRSHStatusControl", "StatusForm",
            "GenericContainerControl", "ChangeSignaturePasswordDialog", "AuthorizationCommentDialog", "AuthorizationControl",
            "LogonDialog", "ServiceLogonDialog", "SyncCtrl", "ITEXMethodGeneralCtrl", "LVInjectionSpeedCtrl", "ITEXSyringeCtrl",
            "SPMEMethodConfigurationCtrl", "ITEXMethodConfigurationCtrl", "SPMEFiberConditioningOffline", "CoolTrayCtrl",
            "SPMEWashesCtrl", "WashesOfflineCtrl", "HSSyncCtrl", "SPMEArrowMethodGeneralCtrl", "AdvancedCtrl",
            "ITEXConditioningCtrl", "SPMEArrowMethodConfigurationCtrl", "SelectModulesCtrl", "TemplateCtrl", "HSSyringeCtrl",
            "LiquidMethodConfigurationCtrl", "EditSamplerModuleCtrl", "SPMEMethodGeneralCtrl", "HSAdvancedCtrl",
            "SPMEFiberConditioningCtrl", "EnrichmentCtrl", "HSMethodGeneralCtrl", "SecondInjectorPortCtrl", "BarcodeVialCtrl",
            "SelectModulesCtrl2", "HSWashesCtrl", "ITEXSyncCtrl", "ConfigurationCtrl", "WashesCtrl",
            "SPMEArrowFiberConditioningCtrl", "ColoredComboBox", "ColoredListBox", "IPAddressControl", "TriPlusIIPage",
            "FractionCollectionGeneralPage", "SaveTemplateDialog", "StatusMonitorView", "SPMEFiberConditioningOfflineDialog",
            "StatusDisplayView2", "MethodEditorView", "ConfigurationView", "SyringeExchangeDialog", "FilteredTopicIdEditor",
            "WizardControlBase", "ReportsPage", "ImportForm", "ImporterControl", "FileSearchForm",
            "SequenceArrangementDialog", "FullDateTimePicker",
            "CustomVariablesDialog", "CustomVariableManagerControl", "CustomVariablesWizard", "CustomVariableControl",
            "TextControl", "NumericControl", "ListControl", "DateTimeControl", "CustomVariablesBrowser",
            "ManagerForm", "DiscoveryManager", "DiscoveryConnectionProgressDialog", "DiscoveryConnectionControl", "LocatorForm",
            "DiscoveryLocator", "DetailsForm", "DomainItemsForm", "LocalPublishersUpdateForm", "AddPrinterDialog", "MaintenanceWindowSettingsForm",
            "AuditTrailForm", "AuditTrailControl", "AuditTrailRecordListControl",
            "BackupOptionsForm", "RestoreOptionsForm", "RestoreTreeControl", "ProgressForm", "ProgressTreeControl", "ExceptionDetails",
            "BackupProcedureForm", "RestoreProcedureForm", "ProcedureLinkChecker", "BusyForm", "OverwriteMessageForm",
            "ImportErrorMessageForm", "Chromeleon6SignatureVerificationFailedForm",
            "DataPresentationRibbonForm", "DataPresentationControl", "ObjectBox", "ErrorControl", "OutlookMainContextButtons",
            "DataProcessingNavigationView", "LayoutEditorForm", "SinglePaneControl", "DualPaneControl", "BasePaneControl",
            "LinkSourceSelectionDialog", "ChromatogramLinkSettingsControl", "LinkedObjectsPropertiesControl",
            "ChromatogramLinkRibbonToolStripControl", "LibraryReferenceDlg",
            "DataPresentationPropertiesDialog", "PropertyDialogNavigator", "EmptyPropertyDialog", "FullSaveDialog", "DeleteChannelDialog",
            "AccessDeniedControl", "AccessGroupBasicsControl", "AccessGroupEditControl", "AccessGroupListControl",
            "AccessGroupMemberListControl", "ArchiveAuditTrailPolicyControl", "AskForPasswordRecoveryDialog",
            "CharacterSetPolicyControl", "ChoosePasswordRecoveryModeControl", "ConfirmEnableUserModeDialog",
            "ConfirmLdapChangesDialog", "DetectionAlgorithmVersionPolicyControl", "EditControlBase",
            "EditGlobalPoliciesControl", "EditUserControlBase", "FurtherAuthenticationPolicyControl",
            "GlobalPoliciesNotAvailableControl", "HostNameResolutionPolicyControl", "InjectionLockingPolicyControl",
            "LDAPExceptionsDialog", "LdapLogonPolicyControl", "MainControlNoUserMode",
            "MinimalPasswordLengthPolicyControl", "MountOrgUnitConflictsDialog", "MountOrgUnitSelectionDialog",
            "MultiTabViewObjectControl", "MultiUserLogonPolicyControl", "NewOrgUnitDialog", "NewUserDialog",
            "OrgUnitSelectionControl", "OrgUnitsMainControl", "PasswordAttemptsPolicyControl",
            "PasswordHistoryPolicyControl", "PasswordRecoveryPolicyControl", "PrivilegedActionsPolicyControl",
            "RawDataPolicyControl", "RemoteDataVaultsPolicyControl", "RoleBasicsControl", "RoleEditControl",
            "RoleLicensesControl", "RoleListControl", "RoleLogonControl", "RoleMemberListControl",
            "SignatureFlagsPolicyControl", "SignaturePasswordSettingsControl", "SignatureProgramsPolicyControl",
            "SinglePolicyEditControl", "StationAuditPolicyControl", "SubOrgUnitControl", "TagsMainControl",
            "UICustomizationsPolicyControl", "UserAccessGroupsControl", "UserEditControl", "UserListControl",
            "UserMainDataControl", "UserModePolicyControl", "UserObjectGridControl", "UserPasswordSettingsControl",
            "UserRolesControl", "UserTemplatesLocationPolicyControl", "VersionInfoControl", "ViewObjectControl",
            "WaterMarkPolicyControl",
            "ReportViewControl", "ColumnPropertiesPropertyPage", "RowPropertiesPropertyPage", "InsertReportDialog",
            "InjectionPrintPreviewControl",
        };

        private static readonly eWorkingMode[] Modes =
            { eWorkingMode.GC_Liquids, eWorkingMode.GC_HeadSpace, eWorkingMode.SPME, eWorkingMode.SPMEArrow, eWorkingMode.ITEX };

        /// <summary>Controls whose children are their own parts, not laid out by a designer.</summary>
        private static readonly Type[] Leaves =
            { typeof(ComboBox), typeof(UpDownBase), typeof(TextBoxBase), typeof(ListView), typeof(ListBox), typeof(DataGridView) };

        private readonly HashSet<string> m_Seen = new HashSet<string>();
        private readonly List<string> m_Faults = new List<string>();
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "layout-" + Guid.NewGuid().ToString("N"));

        private void Check(Control parent, string path)
        {
            for (Type t = parent.GetType(); t != typeof(Control); t = t.BaseType)
                m_Seen.Add(t.Name);
            if (Leaves.Any(t => t.IsInstanceOfType(parent)))
                return;
            var tabs = parent as TabControl;
            if (tabs != null && tabs.TabCount > 0)
            {
                // Each page is looked at while it is the one shown.
                for (int i = 0; i < tabs.TabCount; i++)
                {
                    tabs.SelectedIndex = i;
                    Application.DoEvents();
                    CheckChildren(parent, path, new[] { tabs.TabPages[i] });
                }
                return;
            }
            CheckChildren(parent, path, parent.Controls.Cast<Control>().Where(k => k.Visible && !Collapsed(k)).ToList());
        }

        /// <summary>A control in a table row or column that the code has given no height or width.</summary>
        private static bool Collapsed(Control control)
        {
            var table = control.Parent as TableLayoutPanel;
            if (table == null)
                return false;
            TableLayoutPanelCellPosition cell = table.GetPositionFromControl(control);
            return cell.Row >= 0 && cell.Row < table.RowStyles.Count && table.RowStyles[cell.Row].SizeType == SizeType.Absolute && table.RowStyles[cell.Row].Height == 0
                || cell.Column >= 0 && cell.Column < table.ColumnStyles.Count && table.ColumnStyles[cell.Column].SizeType == SizeType.Absolute && table.ColumnStyles[cell.Column].Width == 0;
        }

        private void CheckChildren(Control parent, string path, IList<Control> kids)
        {
            Rectangle area = parent.ClientRectangle;
            var scrolling = parent as ScrollableControl;
            if (scrolling != null && scrolling.AutoScroll)
                area = Rectangle.Union(area, scrolling.DisplayRectangle);
            for (int i = 0; i < kids.Count; i++)
            {
                Control kid = kids[i];
                string name = path + "/" + kid.Name;
                if (kid.Width <= 0 || kid.Height <= 0)
                    m_Faults.Add(name + " has no size: " + kid.Bounds);
                else if (!area.Contains(kid.Bounds))
                    m_Faults.Add(name + " " + kid.Bounds + " lies outside " + area);
                for (int j = i + 1; j < kids.Count; j++)
                    if (kids[j].Bounds.IntersectsWith(kid.Bounds))
                        m_Faults.Add(name + " " + kid.Bounds + " overlaps " + kids[j].Name + " " + kids[j].Bounds);
                Check(kid, name);
            }
        }

        /// <summary>Shows the form, checks it and closes it.</summary>
        private void Open(string what, Form form)
        {
            using (form)
            {
                form.StartPosition = FormStartPosition.Manual;
                form.Show();
                Application.DoEvents();
                Check(form, what);
                form.Close();
            }
        }

        /// <summary>An audit trail record's details as the audit trail writes them: a root object with one property.</summary>
        private static Mivotor.Common.Serialization.IBaseNode AuditTrailNode(string value)
        {
            var writer = new Mivotor.Common.Serialization.Implementation.CmUnifiedDataWriter();
            writer.Target.AddSubObject("Root", "Root", "chrom://").WriteProperty("Value", value);
            return writer.RootNode;
        }

        /// <summary>A control on a form of its own size, filling it.</summary>
        private static Form Host(Control control)
        {
            var form = new Form { ClientSize = control.Size };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            return form;
        }

        private static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Call(object owner, string method, object argument)
        {
            owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new[] { argument });
        }

        private class Instrument : InstrumentStandIn
        {
            internal Instrument() : base(null, "Instrument") { }
        }

        private class GC : ISymbol
        {
            public string Name { get { return "GC"; } }
            public SymbolType Type { get { return SymbolType.Device; } }
            public IEnumerable<ISymbol> Children { get { return new ISymbol[0]; } }
            public ISymbol Child(string name) { return null; }
        }

        [Fact]
        public void EveryVisibleControlHasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            // TriPlus II: every method control on each working mode, as the editor and the offline commands hand it a method
            foreach (Type type in typeof(MethodBaseCtrl).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(MethodBaseCtrl)) && Classes.Contains(t.Name)))
                foreach (eWorkingMode mode in Modes)
                {
                    var control = (MethodBaseCtrl)Activator.CreateInstance(type);
                    control.SetData(new TriPlusIIMethodData { WorkingMode = mode });
                    Open(type.Name + " (" + mode + ")", Host(control));
                }
            Open("IPAddressControl", Host(new Brimerel.GCMS.Controls.IPAddressControl()));
            Open("ColoredListBox", Host(new Brimerel.GCMS.Controls.ColoredListBox()));
            Open("ConfigurationCtrl", Host(new ConfigurationCtrl()));

            // the method editor view of each working mode, each page in turn
            foreach (eWorkingMode mode in Modes.Concat(new[] { eWorkingMode.Unknown }))
            {
                var view = new MethodEditorView();
                view.Initialize();
                var form = Host(view);
                new MethodEditorManager { VirtualInstrumentManager = new VirtualInstrumentManager(), MethodEditorView = view }
                    .MethodData = new TriPlusIIMethodData { WorkingMode = mode };
                Open("MethodEditorView (" + mode + ")", form);
            }
            Directory.CreateDirectory(m_Folder);
            try
            {
                // the same view on the V2 method editor page, in the host's editor window
                string symbols = Path.Combine(m_Folder, "TriPlus.sym");
                File.WriteAllLines(symbols, new[] { "Device TriPlus", "InstID = 1: 0..16", "ServerAddress: '127.0.0.1'", "Inject()" });
                MethodEditorSession session = MethodEditorSession.Open(typeof(Brimerel.TriPlusII.CmDDKV2.TriPlusIIPage).Assembly.Location, symbols, "TriPlus", null);
                Form window = session.CreateWindow();
                window.Show();
                session.Enter(session.Pages.Single());
                Open("TriPlusIIPage", window);

                File.WriteAllLines(symbols, new[] { "Device FractionCollector", "CollectMode: SawHorizontal, SawVertical, Meander",
                    "MovementMode: Stepwise, Continue", "MoveToRinsePosOnSeqEnd: Off, On", "Valve: Drain, Collect" }
                    .Concat(Enumerable.Range(1, 6).Select(i => "Rack" + i + ": NotUsed, Bottle, 21Pos")));
                session = MethodEditorSession.Open(typeof(Mivotor.DDK.V2.ASX280FC.EditorPlugIn.FractionCollectionGeneralPage).Assembly.Location, symbols, "FractionCollector", null);
                window = session.CreateWindow();
                window.Show();
                session.Enter(session.Pages.Single());
                Open("FractionCollectionGeneralPage", window);

                var configuration = new ConfigurationView { FileName = Path.Combine(m_Folder, "config.xml"), IsDirectServerAccess = false };
                Form host = Host(configuration);
                host.Show();
                configuration.Initialize();
                Open("ConfigurationView", host);
            }
            finally
            {
                Directory.Delete(m_Folder, true);
            }
            Open("SaveTemplateDialog", new SaveTemplateDialog());
            Open("SPMEFiberConditioningOfflineDialog", new SPMEFiberConditioningOfflineDialog());
            Open("SyringeExchangeDialog", new SyringeExchangeDialog());
            Open("StatusMonitorView", Host(new StatusMonitorView()));
            Open("StatusDisplayView2", Host(new StatusDisplayView2()));

            // third-party panel controls (shown once their show-if expression holds): their designer panels are built when the
            // vendor's view arrives
            var softConfig = new ICFSoftConfigControl();
            Call(softConfig, "AddSoftConfigUIControl", new UserControl());
            var container = new GenericContainerControl();
            Call(container, "AddHostedUserControl", new UserControl());
            foreach (Control panelControl in new Control[] { softConfig, container, new ICFPanelControl(), new TriPlus100LsStatusControl(), new TriPlusRSHStatusControl() })
            {
                panelControl.Visible = true;
                Open(panelControl.GetType().Name, Host(panelControl));
            }
            Open("StatusForm", new StatusForm(new ShowStatusCommand(new Instrument(), new GC())));

            // user management dialogs, with a user module that refuses nothing it is not asked
            LogonData.InstallCustomUserManagementModule(new UserManagerUserInterface.RecordingUserModule());
            LogonData.SetUnitTestUserMode(true, new UserDatabasePolicies());
            LogonData.InitComputerDefaultOrgUnit(null);
            Open("LogonDialog", new LogonDialog());
            Open("ServiceLogonDialog", (Form)Activator.CreateInstance(typeof(LogonDialog).Assembly.GetType("Mivotor.Chromeleon.UserManager.UserInterface.Logon.ServiceLogonDialog"), true));
            Open("ChangeSignaturePasswordDialog", new ChangeSignaturePasswordDialog());
            Open("AuthorizationCommentDialog", new AuthorizationCommentDialog());
            Open("AuthorizationCommentDialog (authorization)", new AuthorizationCommentDialog { ShowAuthorizationOnly = true });

            Open("FilteredTopicIdEditor", Host((Control)Activator.CreateInstance(typeof(Mivotor.Chromeleon.Help.HelpManager).Assembly.GetType("Mivotor.Chromeleon.Help.FilteredTopicIdEditor"),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { null }, null)));
            Open("SystemStatusReportWizard", new SystemStatusReportWizard(true));
            Open("FullDateTimePicker", Host(new Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.TimeSpanExtended.FullDateTimePicker()));

            // the data importer: its form as the client opens it (a destination and a file), the file search dialog without
            // the search it starts when shown, the sequence arrangement of two files (the progress dialog is left out: once
            // shown it runs its tasks, and closing it while they run asks the user)
            using (var services = new Mivotor.Chromeleon.Common.ServiceLocatorScope())
            {
                services.AddService(new Brimerel.DataImport.Utilities.ImportAddinManager());
                Brimerel.DataImporter.DataImporterApplication.InitializeAddins();
                var plugin = new Brimerel.DataImport.Utilities.ImportAddinManager().GetImportPlugins().Single(p => p.Id == "AnDiImporter");
                var files = new[] { new FileInfo(Path.Combine(Path.GetTempPath(), "run1.cdf")), new FileInfo(Path.Combine(Path.GetTempPath(), "run2.cdf")) };
                Open("ImportForm", new Brimerel.DataImporter.ImportUI.ImportForm(new Uri("chrom://localhost/Vault/Import"), new[] { files[0].FullName }));
                Open("FileSearchForm", (Form)Activator.CreateInstance(typeof(Brimerel.DataImporter.ImportUI.FileSearchForm), true));
                Open("SequenceArrangementDialog", new Brimerel.DataImporter.ImportUI.SequenceArrangementDialog(
                    new[] { new KeyValuePair<string, IEnumerable<FileInfo>>("Sequence", files) }, plugin));
            }

            // the custom variable manager on a vault of the tests, as the console shows it; its wizard as Add opens it, on the
            // new variable page with each kind of variable, and on the page of the data vault's variables once they are read
            // (the page's list of vaults holds two)
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            using (vault.OpenCache())
            {
                vault.CreateVault();
                var dataSource = Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IDataSource>(vault.Url);
                Open("CustomVariablesDialog", new CustomVariablesDialog(dataSource, CustomFieldContext.Global));
                for (int kind = 0; kind <= 4; kind++)
                {
                    var wizard = new CustomVariablesWizard(new CustomVariablesContext
                    {
                        CustomFieldType = CustomFieldContext.Injection, ContainerType = CustomFieldContext.Global,
                        DataSource = dataSource, FilteredFields = new Mivotor.Chromeleon.Data.CustomFieldCollection(),
                    }) { EnableAllContextOptions = true, StartPosition = FormStartPosition.Manual };
                    using (wizard)
                    {
                        wizard.Show();
                        Application.DoEvents();
                        var pages = (Syncfusion.Windows.Forms.Tools.WizardControl)Field(wizard, "m_WizardControl");
                        ((RadioButton)Field(wizard, kind < 4 ? "m_RadioButtonNewCustomVariable" : "m_RadioButtonMasterList")).PerformClick();
                        pages.NextButton.PerformClick();
                        if (kind < 4)
                            ((ComboBox)Field(Field(wizard, "m_CustomVariableControl"), "m_ComboBoxType")).SelectedIndex = kind;
                        for (DateTime end = DateTime.Now.AddSeconds(20); DateTime.Now < end && Field(Field(wizard, "m_CustomVariablesBrowser"), "m_WaitingPanel") is Control waiting && waiting.Visible;)
                            Application.DoEvents();
                        Application.DoEvents();
                        Check(wizard, "CustomVariablesWizard (" + pages.SelectedWizardPage.Name + ", " + kind + ")");
                        wizard.Close();
                    }
                }
            }

            // the discovery manager (026) on the tests' discovery location in memory, the administrator logged on: the manager
            // form once its first resources are shown (its loading panel covers the manager until then), its dialogs and views
            using (new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            {
                var discovery = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Instance;
                using (var managerForm = new Mivotor.Chromeleon.UserInterface.DiscoveryControls.ManagerForm())
                {
                    managerForm.StartPosition = FormStartPosition.Manual;
                    managerForm.Show();
                    var loading = (Control)typeof(Mivotor.Chromeleon.UserInterface.DiscoveryControls.ManagerForm).GetField("m_PanelLoading", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(managerForm);
                    for (DateTime end = DateTime.Now.AddSeconds(30); loading.Visible && DateTime.Now < end; System.Threading.Thread.Sleep(50))
                        Application.DoEvents();
                    Check(managerForm, "ManagerForm");
                    managerForm.Close();
                }
                Open("DiscoveryConnectionProgressDialog", new Mivotor.Chromeleon.UserInterface.DiscoveryControls.DiscoveryConnectionProgressDialog());
                Open("DiscoveryConnectionControl", Host(new Mivotor.Chromeleon.UserInterface.DiscoveryControls.DiscoveryConnectionControl()));
                Open("LocatorForm", new Mivotor.Chromeleon.UserInterface.DiscoveryControls.LocatorForm());
                Open("DetailsForm", new Mivotor.Chromeleon.UserInterface.DiscoveryControls.DetailsForm());
                Open("DomainItemsForm", new Mivotor.Chromeleon.UserInterface.DiscoveryControls.DomainItemsForm());
                Open("LocalPublishersUpdateForm", new Mivotor.Chromeleon.UserInterface.DiscoveryControls.LocalPublishersUpdateForm(discovery) { TargetLocation = discovery.Source });
                // as the manager opens it for the computers selected in its grid (here one without a maintenance window yet)
                Type computer = typeof(Mivotor.Chromeleon.UserInterface.DiscoveryControls.ManagerForm).Assembly
                    .GetType("Mivotor.Chromeleon.UserInterface.DiscoveryControls.DiscoveryManager+ComputerData", true);
                var computers = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(computer));
                computers.Add(Activator.CreateInstance(computer, true));
                Open("MaintenanceWindowSettingsForm", (Form)Activator.CreateInstance(typeof(Mivotor.Chromeleon.UserInterface.DiscoveryControls.ManagerForm).Assembly
                    .GetType("Mivotor.Chromeleon.UserInterface.DiscoveryControls.MaintenanceWindowSettingsForm", true),
                    BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { computers, null, false }, null));
                // as it edits a printer (closing a dialog validates it under mono: a field left invalid sets the active control,
                // which mono validates again, without end)
                Open("AddPrinterDialog", new Mivotor.Chromeleon.UserInterface.DiscoveryControls.AddPrinterDialog(
                    new[] { new Mivotor.Chromeleon.Common.PrintServer.PrinterInfo { Name = "Printer1", Status = "Ready" } }, "Printer1", "Lab printer", "server", "Lab"));

                // the audit trail views the discovery manager opens (042): a station audit trail, and the details of a record
                // compared with its previous version
                Open("AuditTrailForm", new Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView.AuditTrailForm(
                    new Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView.AuditTrailViewContext(
                        Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView.AuditTrailViewContext.ViewerContextType.Station)));
                Open("DetailsForm (audit trail)", new Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView.DetailsForm(
                    new Mivotor.DiffModule.Engine.UnifiedXmlDiffDocument(AuditTrailNode("1"), AuditTrailNode("2"), Mivotor.DiffModule.Engine.ComparisonType.Textual),
                    null, null, true));
            }
            // backup and restore (010): the dialogs as the client opens them before it has items or an archive for them (their
            // controls then stay disabled), the progress dialog of a backup, the questions the progress dialog asks
            Assembly backupUI = typeof(Mivotor.BackupRestore.UI.BackupOptionsForm).Assembly;
            Func<string, object[], object> create = (name, arguments) => Activator.CreateInstance(backupUI.GetType("Mivotor.BackupRestore.UI." + name),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arguments, null);
            Open("BackupOptionsForm", new Mivotor.BackupRestore.UI.BackupOptionsForm(new Uri[0]));
            Open("RestoreOptionsForm", new Mivotor.BackupRestore.UI.RestoreOptionsForm());
            Open("BackupProcedureForm", new Mivotor.BackupRestore.UI.BackupProcedureForm());
            Open("RestoreProcedureForm", (Form)create("RestoreProcedureForm", null));
            Open("ProcedureLinkChecker", (Form)create("ProcedureLinkChecker", null));
            Open("BusyForm", (Form)create("BusyForm", new object[] { "samples.cmbx" }));
            using (var engine = Mivotor.BackupRestore.Engine.Backup.GetBackupEngine(true))
                Open("ProgressForm", new Mivotor.BackupRestore.UI.ProgressForm(engine, Path.Combine(Path.GetTempPath(), "samples.cmbx")));
            Open("ExceptionDetails", Host(new Mivotor.BackupRestore.UI.UserControls.ExceptionDetails()));
            var overwrite = (Form)create("OverwriteMessageForm", null);
            overwrite.GetType().GetProperty("ItemName").SetValue(overwrite, "Run 1");
            overwrite.GetType().GetProperty("ItemLocation").SetValue(overwrite, "chrom://localhost/Vault/Samples/Run%201.seq");
            Open("OverwriteMessageForm", overwrite);
            var importError = (Form)create("ImportErrorMessageForm", null);
            importError.GetType().GetProperty("ItemLocation").SetValue(importError, "chrom://localhost/Vault/Samples/Run 1.seq");
            Open("ImportErrorMessageForm", importError);
            Open("Chromeleon6SignatureVerificationFailedForm", new Mivotor.BackupRestore.UI.Chromeleon6SignatureVerificationFailedForm { ItemName = "Run 1" });

            // the Studio (021) as the frame manager opens it on a sequence of a vault of the tests (its panes hold the error
            // control where a presentation object is not in the build), its layout editor on the Studio's layout, the link
            // dialogs and pages
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            using (vault.OpenCache())
            {
                Uri url;
                using (var scope = new Mivotor.Chromeleon.Data.CacheTransactionScope())
                {
                    var sequence = new Mivotor.Chromeleon.Data.Sequence("Run 1", Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IDataSource>(vault.Url));
                    new Mivotor.Chromeleon.Data.Injection("Blank", sequence);
                    scope.Complete();
                    url = sequence.Url;
                }
                var studio = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.OpenFrame(
                    Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.ISequence>(url));
                studio.Window.StartPosition = FormStartPosition.Manual;
                studio.ActivateFrame();
                Application.DoEvents();
                Check(studio.Window, "DataPresentationRibbonForm");
                var environment = (Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.IDataPresentationEnvironment)studio.Window.GetType().GetProperty("Environment").GetValue(studio.Window);
                Open("LayoutEditorForm", new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor.LayoutEditorForm
                    { DefaultPaneLayout = environment.MainViewPane.GetCurrentLayout() });
                // the editor outlines the selected pane's neighbour with a hollow frame laid over it on purpose
                m_Faults.RemoveAll(fault => fault.StartsWith("LayoutEditorForm/m_SplitContainer///m_PanelOverlay ", StringComparison.Ordinal));
                // the Studio's property window, its page navigator and the empty page shown while no object gives pages
                var properties = (Form)environment.PropertyWindow;
                properties.StartPosition = FormStartPosition.Manual;
                properties.Show();
                Application.DoEvents();
                Check(properties, "DataPresentationPropertiesDialog");
                properties.Hide();
                Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                // the save dialog as a save opens it on an edit of the sequence
                var edited = Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.ISequence>(url);
                var context = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.DataTransactionContext.CreateTxContext(edited, this);
                edited.Injections.Cast<Mivotor.Chromeleon.Data.IInjection>().Single().Comment.Value = "needle rinsed";
                EventHandler look = null;
                look = (sender, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal && form.GetType().Name == "FullSaveDialog");
                    if (dialog == null)
                        return;
                    Application.Idle -= look;
                    Check(dialog, "FullSaveDialog");
                    dialog.Close();
                };
                Application.Idle += look;
                Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.DataTransactionContext.DoSaveDialog(context, false, false);
                Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.DataTransactionContext.RollbackAllItems(edited);
                Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions.DataTransactionContext.CloseContext(context, this);
            }
            Open("LinkSourceSelectionDialog", new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects.LinkSourceSelectionDialog(
                Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects.LinkSourceType.Chromatogram));
            Open("ChromatogramLinkSettingsControl", Host(new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects.ChromatogramLinkSettingsControl()));
            Open("LinkedObjectsPropertiesControl", Host(new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LinkedObjectsPropertiesControl()));
            Open("ChromatogramLinkRibbonToolStripControl", Host(new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ChromatogramLinkRibbonToolStripControl()));
            Open("DeleteChannelDialog", new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities.DeleteChannelDialog(
                "Delete the channel UV_VIS_1 of the injection Blank?"));
            // as locking injections opens it (its OK button alone in the last column)
            Open("LibraryReferenceDlg", new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities.LibraryReferenceDlg("Library References",
                "Injections using external spectral libraries cannot be locked.", new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities.LibraryReferenceInfo[0],
                Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities.LibraryReferenceDlgButtons.Ok,
                Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities.LibraryReferenceDlgIcon.Error));

            // the admin console's user management (041) on the user module in this process: every node's editor (each
            // policy, each tab), with org units off and on, and the dialogs the editors open
            Chromeleon.Tests.AdminConsoleUserManager.UserManagerLayouts.OpenAll(Open, Check);
            // the report pane (052) in the Studio, its row property page and its insert dialog
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            {
                vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
                using (vault.OpenCache())
                {
                    Uri url;
                    using (var scope = new Mivotor.Chromeleon.Data.CacheTransactionScope())
                    {
                        var sequence = new Mivotor.Chromeleon.Data.Sequence("Run 1", Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IDataSource>(vault.Url));
                        new Mivotor.Chromeleon.Data.Injection("Blank", sequence);
                        scope.Complete();
                        url = sequence.Url;
                    }
                    var studio = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.OpenFrame(
                        Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.ISequence>(url));
                    studio.Window.StartPosition = FormStartPosition.Manual;
                    studio.ActivateFrame();
                    studio.SelectActiveObject(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.ReportViewObject.OBJECT_TYPE_ID);
                    Application.DoEvents();
                    Control reportView = studio.Environment.ActiveObject.Window;
                    Check(reportView, "ReportViewControl");
                    // the column page of an integration table's properties, as the property window gets it from the table
                    var table = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.ReportTableFactory.CreateReportTable(
                        "integration", studio.Environment, Guid.NewGuid());
                    var content = table.CreateReportTablePropertyWindowContent();
                    // as the report view links the content to its current table
                    ((Mivotor.Common.LogicUtil.Commands.IObjectWithChangeCommandTarget)content).ChangeCommandTarget = (Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget)table;
                    for (int i = 0; i < content.NumberOfPages; i++)
                        if (content.GetPageName(i) == "Report column")
                            Open("ColumnPropertiesPropertyPage", Host(content.GetPage(i)));
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                }
            }
            Open("RowPropertiesPropertyPage", Host(new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages.RowPropertiesPropertyPage()));
            Open("InsertReportDialog", new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Dialogs.InsertReportDialog());
            Open("InjectionPrintPreviewControl", Host(new Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing.InjectionPrintPreviewControl()));

            string[] unseen = Classes.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }
        /// <summary>014's forms and controls that read their layout through ApplyResources (and 042's access control editor on the folder access page).</summary>
        private static readonly string[] CommonControls014 =
        {
            "PropertiesForm", "SequenceProperties", "GeneralProperties", "LockingControl", "SignatureProperties", "SignatureStatesControl",
            "SignatureControl", "NotificationProperties", "RawDataStatistics", "FolderProperties", "FolderAccess", "AccessControlListEditControl",
            "DataVaultProperties", "DataVaultDatabaseStatistics", "DataVaultRawDataStatistics", "ActionControlContainer", "ActionControl",
            "AbortActionControl", "PauseActionControl", "ReInjectActionControl", "InsertInjectionActionControl", "AutoDilutionActionControl",
            "ArithmeticCombinationActionControl", "CopyChannelControl", "DerivativeActionControl", "SmoothActionControl", "PowerLawControl",
            "ExtractFrom3DControl", "ExtractOptIntControl", "ExtractMSChannelControl", "ChannelActionControl", "OriginalChannelControl",
            "SpectralFieldNameControl", "ApplyToInjectionsControl", "CopyChannelForm", "DerivativeChannelForm", "PowerLawForm",
            "SmoothChannelForm", "ChannelForm", "ExtractMSChannel", "SmoothingParametersControl", "PrintPageSelector", "SplashForm",
            "SelectUserDialog", "ADAddVariableForm", "CustomFormulasList", "TemplatePickerControl", "TemplatePickerWizardPage",
            "DataVaultControl",
        };

        [Fact]
        public void EveryVisibleControlOf014HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            {
                vault.AddService<Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.IConsoleProxy>(new Chromeleon.Tests.CommonControls.PropertiesDialogTests.Console());
                vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
                Uri folderUrl, sequenceUrl;
                using (vault.OpenCache())
                using (var scope = new Mivotor.Chromeleon.Data.CacheTransactionScope())
                {
                    var folder = new Mivotor.Chromeleon.Data.SubFolder("Samples", Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IDataSource>(vault.Url));
                    sequenceUrl = new Mivotor.Chromeleon.Data.Sequence("Run 1", folder).Url;
                    folderUrl = folder.Url;
                    scope.Complete();
                }
                // the properties dialogs of a sequence, a folder and the data vault, as the console opens them, each page in turn
                foreach (Uri url in new[] { sequenceUrl, folderUrl, vault.Url })
                    using (vault.OpenCache())
                    using (var owner = new Form())
                    using (var timer = new Timer { Interval = 100 })
                    {
                        owner.Show();
                        timer.Tick += (sender, e) =>
                        {
                            var dialog = Application.OpenForms.OfType<Mivotor.Chromeleon.CommonControls.ObjectProperties.PropertiesForm>().FirstOrDefault(form => form.Visible);
                            if (dialog == null)
                                return;
                            timer.Stop();
                            Check(dialog, "PropertiesForm " + url.Segments.Last());
                            dialog.Controls.Find("m_ButtonCancel", true).OfType<Button>().Single().PerformClick();
                        };
                        timer.Start();
                        Mivotor.Chromeleon.CommonControls.ObjectProperties.DataItemHelper.ShowItemProperties(Mivotor.Chromeleon.Data.ItemCache.GetItem(url), owner);
                    }

                // the pages the dialogs add only while user mode is on (the discovery access refreshes the mode from
                // the vault's policies), as the dialog makes them
                using (vault.OpenCache())
                {
                    var signatures = new Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureProperties { Sequence = Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.ISequence>(sequenceUrl) };
                    Open("SignatureProperties", Host(signatures));
                    // (an unsigned sequence shows none of its signature steps)
                    Open("SignatureControl", Host(new Mivotor.Chromeleon.CommonControls.ObjectProperties.SignatureControl()));
                    Open("FolderAccess", Host(new Mivotor.Chromeleon.CommonControls.ObjectProperties.FolderAccess(Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IFolder>(folderUrl))));
                }

                // the editors of the post-acquisition actions, one of each kind as the container makes them, each on its own
                // (in the container neighbouring editors and their number labels overlap by one pixel so that their borders
                // share a line); the container itself while it holds none
                foreach (Mivotor.Chromeleon.Data.IRCAction action in new Mivotor.Chromeleon.Data.IRCAction[]
                {
                    new Mivotor.Chromeleon.Data.AbortAction(), new Mivotor.Chromeleon.Data.PauseAction(), new Mivotor.Chromeleon.Data.ReInjectAction(),
                    new Mivotor.Chromeleon.Data.InsertInjectionAction(), new Mivotor.Chromeleon.Data.AutoDilutionAction(),
                    new Mivotor.Chromeleon.Data.ArithmeticProcessingAction(), new Mivotor.Chromeleon.Data.CopyChannelAction(),
                    new Mivotor.Chromeleon.Data.DerivativeAction(), new Mivotor.Chromeleon.Data.SmoothChannelAction(), new Mivotor.Chromeleon.Data.PowerLawAction(),
                    new Mivotor.Chromeleon.Data.ExtractFrom3DAction(), new Mivotor.Chromeleon.Data.ExtractOptIntChannelAction(), new Mivotor.Chromeleon.Data.ExtractMSChannelAction(),
                })
                {
                    var maker = new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.ActionControlContainer();
                    Control editor = maker.AddAction(action);
                    maker.Controls.Remove(editor);
                    maker.Dispose();
                    Open(editor.GetType().Name, Host(editor));
                }
                Open("ActionControlContainer", Host(new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.ActionControlContainer()));

                Open("CopyChannelForm", new Mivotor.Chromeleon.CommonControls.CopyChannel.CopyChannelForm());
                Open("DerivativeChannelForm", new Mivotor.Chromeleon.CommonControls.CopyChannel.DerivativeChannelForm());
                Open("PowerLawForm", new Mivotor.Chromeleon.CommonControls.CopyChannel.PowerLawForm());
                Open("SmoothChannelForm", new Mivotor.Chromeleon.CommonControls.CopyChannel.SmoothChannelForm());
                Open("ExtractMSChannel", new Mivotor.Chromeleon.CommonControls.ExtractChannel.ExtractMSChannel());
                Open("PrintPageSelector", new Mivotor.Chromeleon.CommonControls.Printing.View.PrintPageSelector(new[] { "Injections", "Summary" }));
                Open("SplashForm", new Mivotor.Chromeleon.CommonControls.SplashForm());
                Open("SelectUserDialog", new Mivotor.Chromeleon.CommonControls.Notifications.SelectUserDialog());
                Open("ADAddVariableForm", new Mivotor.Chromeleon.CommonControls.PostAcquisitionActions.ADAddVariableForm(new List<string> { "Dilution" }));
                Open("CustomFormulasList", Host(new Mivotor.Chromeleon.CommonControls.CustomFormulasList.CustomFormulasList()));
                Open("TemplatePickerWizardPage", Host(new Mivotor.Chromeleon.CommonControls.TemplatePicker.TemplatePickerWizardPage(Mivotor.Chromeleon.Data.Common.ItemTypeId.ProcessingMethod)));
                Open("DataVaultControl", Host(new Mivotor.Chromeleon.CommonControls.DataVaultControl.DataVaultControl()));
                // the control asks each vault's lock on a pool thread (for up to two seconds): those asks end while the vault exists
                for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end; System.Threading.Thread.Sleep(50))
                    Application.DoEvents();
            }

            string[] unseen = CommonControls014.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }

        /// <summary>052's table property pages, dialogs and ribbon groups that read their layout through ApplyResources; left out:
        /// those that ask their table (the change command target the table hands them) as soon as they are shown or bound
        /// (MsRawSpecFilterPropCtrl, MsRawSpectraReportTableRibbonTabs), MsRawSpecSpecSelPropCtrl (062's
        /// SelectPeakByRetentionTimeControl in it has no layout yet), and the ribbon groups whose tool strips lay out their
        /// items beyond their group on their own (UvRawRibbonTab, FilterFractionsRibbonToolStrip, MsStatusLogRibbonTab,
        /// ObjectRibbonToolStrip).</summary>
        private static readonly string[] ReportTables052 =
        {
            "ColumnFormulaRibbonToolStrip", "PropertiesControl", "PropertiesObject", "PropertiesOperation",
            "PropertiesSort", "PropertiesTime", "PropertiesUser", "SortRibbonToolStrip", "CompTableRprtTableSortOptionsDialog",
            "FractionReportTablePropertiesControl", "ExtendedChannelFilterPropertiesDialog",
            "IntegrationReportTableChannelDialog", "IntegrationReportTableGroupingOptionsDialog", "IntegrationReportTablePeakFilterDialog",
            "IntegrationReportTablePropertiesDialog", "PeakCriteriaRibbonToolStrip", "MsDetSettingsPropertiesControl", "MsDetSettingsRibbonTabs",
            "MsRawSpecBslCorrPropCtrl", "MsRawSpecNoiseRedPropCtrl",
            "MsStatusLogPropCtrl", "MsTunePropCtrl", "MsTuneRibbonTab",
            "FrameTableFilterPropertiesView", "FrameTableFilterView", "FrameTablePropertiesView", "FrameTableSortOptionsView", "ReportTableView",
            "ReportTablePropertiesControl", "ReportTableRibbonTabs", "ChartingRibbonToolStrip", "GroupStatisticsParameterEditorControl",
            "CustomInjectionFilterControl", "InjectionFilterRibbonToolStrip", "InjectionTypeFilterControl", "SummaryReportTableGroupingOptionsDialog",
            "SummaryReportTableInjectionFilterDialog", "CaseFilterRibbonToolStrip", "FilterByCasePropertiesDialog", "FilterResultsPropertiesDialog",
            "FilterResultsRibbonToolStrip", "GroupingOptionsPropertiesDialog", "GroupingOptionsRibbonToolStrip", "IRCCaseFilterRibbonToolStrip",
            "IRCFilterByCasePropertiesDialog", "IRCPropertiesDialog", "PropertiesDialog", "TubeReportTablePropertiesControl", "UvRawPropCtrl",
        };

        [Fact]
        public void EveryVisibleControlOf052sTablesHasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            // the property pages (the table properties dialog creates each page from its type) and ribbon groups (the
            // tables create them when they are shown) of the report tables, the administrator logged on to the user module in
            // the process; then the frames table's view, as its presentation object makes it, in the Studio's environment
            var report = typeof(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.ReportViewObject).Assembly;
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            {
                vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
                using (vault.OpenCache())
                {
                    foreach (Type type in report.GetTypes().Where(t => ReportTables052.Contains(t.Name) && t.GetConstructor(Type.EmptyTypes) != null && t.Namespace.Contains(".Tables.")))
                        Open(type.FullName, Host((Control)Activator.CreateInstance(type)));
                    Uri url;
                    using (var scope = new Mivotor.Chromeleon.Data.CacheTransactionScope())
                    {
                        var sequence = new Mivotor.Chromeleon.Data.Sequence("Run 1", Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IDataSource>(vault.Url));
                        new Mivotor.Chromeleon.Data.Injection("Blank", sequence);
                        scope.Complete();
                        url = sequence.Url;
                    }
                    var studio = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.OpenFrame(
                        Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.ISequence>(url));
                    studio.Window.StartPosition = FormStartPosition.Manual;
                    studio.ActivateFrame();
                    Application.DoEvents();
                    Open("ReportTableView", Host((Control)Activator.CreateInstance(report.GetType("Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS.ReportTableView"), studio.Environment)));
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                }
            }

            string[] unseen = ReportTables052.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }

        /// <summary>
        /// 032's forms and controls that read their layout through ApplyResources; the version 6 history control (and its
        /// dialog) not yet: under mono its find box in the tool strip is laid out without width.
        /// </summary>
        private static readonly string[] ObjectAuditTrail032 =
        {
            "ObjectAuditTrailDialog", "ObjectAuditTrailControl", "CompareForm",
        };

        [Fact]
        public void EveryVisibleControlOf032HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            foreach (Type type in typeof(Mivotor.ObjectAuditTrail.AuditTrailBindingList).Assembly.GetTypes().Where(t => ObjectAuditTrail032.Contains(t.Name)))
            {
                var created = Activator.CreateInstance(type);
                Open(type.Name, created as Form ?? Host((Control)created));
            }

            string[] unseen = ObjectAuditTrail032.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }

        /// <summary>047's forms and controls that read their layout through ApplyResources: the printer layout editor and its
        /// navigation view in the Studio (its ribbon tabs' groups in the Studio's ribbon), the template properties dialog, the
        /// editor's dialogs (autorepeat area, page setup pages, cell property page, the export settings as its Export opens them
        /// with the parameters of their formats and the external program, export log, the insert forms, print settings in both
        /// modes, the service mode's plot dialog), the console's export and print.</summary>
        private static readonly string[] PrinterLayout047 =
        {
            "PrinterLayoutEditor", "PrinterLayoutNavigationView", "ReportDefinitionEditPropertiesForm",
            "AutorepeatAreaSetupDialog", "AutorepeatGeneralSettings", "AutorepeatChannelSettingsControl", "AutorepeatInjectionSettings",
            "AutorepeatComponentSettings", "AutorepeatPeakSettings", "AutorepeatPreviewControl", "AutorepeatInfoBox",
            "ExportLogDialog", "PrintSequences", "InsertPlotObjectControl", "InsertSheetObjectControl", "CellPropertiesPropertyPage",
            "MarginSettingsControl", "HeaderFooterControl",
            "ReportTemplateCreationForm", "ReportTemplateCreationControl", "TemplateSelectionControl", "TemplateFilePickerControl",
            "ReportTemplatePreviewControl", "ReportTemplateRenamingDialog", "PrintLogDialog", "SheetObjectSelectionControl",
            "PlotSelectionControl", "SheetSelectionControl", "ReportTableSelectionControl",
            "PrintSettingsForm", "PrintSettingsControl", "PrintSettingsFormExtended", "PDFResultExportParametersForm",
            "TextResultExportParametersForm", "ResultExportParametersControl", "TextRawDataExportParametersForm", "SelectChannelsControl",
            "RawFormatExportParametersForm", "CmbxExportParametersForm", "SelectInjCondControl", "MoveCopySheetControl", "PageSetupDialog",
            "PageSettingsControl", "SheetSettingsControl", "MarginsVisualizationControl", "SetupConditionDropDownControl",
            "ExportSettingsForm", "ExportSettingsControl", "ExportSettingsFormExtended", "ExportSequences", "ExcelResultExportParameters",
            "GAMLExportParametersForm", "FilenameFormulaControl", "InsertSheetForm", "InsertPlotForm", "InsertReportTableForm",
            "ExternalProgramParametersForm", "ExternalProgramSetupControl",
        };

        [Fact]
        public void EveryVisibleControlOf047HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            // an exception in a form's handler is a fault (mono's own handling would close every open form, the Studio
            // too, behind the frame manager's back: its navigator's timers then read the closed vault in the next tests);
            // not the one of the console's export destination check, as mono reads no access rules of a folder
            System.Threading.ThreadExceptionEventHandler thrown = (sender, e) =>
            {
                if (!(e.Exception is PlatformNotSupportedException))
                    m_Faults.Add(e.Exception.ToString());
            };
            Application.ThreadException += thrown;
            // the Studio as the frame manager opens a report template of a sequence
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            {
                vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
                using (vault.OpenCache())
                {
                    Mivotor.Chromeleon.Data.ReportDefinition report;
                    Uri sequenceUrl;
                    using (var scope = new Mivotor.Chromeleon.Data.CacheTransactionScope())
                    {
                        var sequence = new Mivotor.Chromeleon.Data.Sequence("Run 1", Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IDataSource>(vault.Url));
                        new Mivotor.Chromeleon.Data.Injection("Blank", sequence);
                        report = new Mivotor.Chromeleon.Data.ReportDefinition("Report", new System.Xml.XmlDocument(), sequence);
                        sequenceUrl = sequence.Url;
                        scope.Complete();
                    }
                    var studio = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.OpenReportDefinition(report);
                    studio.Window.StartPosition = FormStartPosition.Manual;
                    Application.DoEvents();
                    Check(studio.Window, "DataPresentationRibbonForm (printer layout)");

                    // the editor's dialogs, made as its ribbon tabs make them
                    Func<Control, IEnumerable<Control>> all = null;
                    all = c => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(all(k)));
                    var editor = all(studio.Window).OfType<Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.PrinterLayoutEditor>().First();
                    var sheet = editor.CurrentReportDefinition.CurrentSheet;
                    // the autorepeat area dialog on the sheet's new area (its custom conditions hold no query yet), for each kind
                    // of repeating (each shows its own tabs). A cell of the area pinned to a component: its components can't be
                    // repeated (the pages' info box tells so).
                    sheet.Renderer.CellRenderer.Selection = new Mivotor.Common.Controls.CellRange(0, 0);
                    var formula = sheet.AddReportFormulaObject("smp.name");
                    formula.FixedComponent = "Peak 1";
                    sheet.Renderer.CellRenderer.Selection = new Mivotor.Common.Controls.CellRange(0, 0, 4, 2);
                    foreach (var type in new[] { AutoRepeatType.RepeatInjections, AutoRepeatType.RepeatComponents, AutoRepeatType.RepeatPeaks })
                    {
                        var area = (IAutoRepeatAreaDescription)((ICloneable)sheet.AutoRepeatAreaDescription).Clone();
                        area.AutoRepeatType = type;
                        area.CombineWithChannelRepeating = true;
                        Open("AutorepeatAreaSetupDialog (" + type + ")", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.AutorepeatAreaSetupDialog(area, new Mivotor.Common.Controls.CellRange(0, 0, 4, 2)));
                    }

                    Assembly views = typeof(Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExportSettingsForm).Assembly;
                    const string ns = "Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.";
                    const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    var environment = (Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.IDataPresentationEnvironment)Field(editor, "m_Environment");

                    // the property page of the sheet's report formula, as the property window gets it from the formula's controls
                    var content = (Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow.IPropertyWindowContent)Activator.CreateInstance(
                        views.GetType(ns + "ReportFormulaPropertyWindowContent"), any, null, new object[] { environment }, null);
                    content.GetType().GetProperty("ChangeCommandTarget").SetValue(content, formula, null);
                    Open("CellPropertiesPropertyPage", Host(content.GetPage(0)));

                    // the margins and the header and footer pages of the page setup, on a copy of the sheet's page setup, as the
                    // page setup dialog gives it them
                    var pageSetup = (Mivotor.Common.Controls.IPageSetup)Activator.CreateInstance(views.GetType(ns + "SheetlessPageSetup"), any, null,
                        new[] { sheet.QueryStatus("PageLayoutCurrentPageSetup", null) }, null);
                    Open("MarginSettingsControl", Host(new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.MarginSettingsControl { PageSetup = pageSetup }));
                    Open("HeaderFooterControl", Host(new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.HeaderFooterControl
                    {
                        PageSetup = pageSetup,
                        ReportContext = editor.CurrentReportDefinition.CurrentReportContext,
                        AllowFormulaCustomization = true,
                        Environment = environment,
                    }));

                    // the export settings of the editor, the parameters of their formats and the external program as the settings
                    // open them, the log of an export; the export of the sequence from the console (its sequences list)
                    object helper = Field(editor, "m_ContextHelper");
                    var sample = (Mivotor.Chromeleon.Data.IInjection)helper.GetType().GetProperty("CurrentSample").GetValue(helper, null);
                    Func<Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchReportInjectionCollection> injections = () => (Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchReportInjectionCollection)
                        editor.GetType().GetMethod("CreateBatchReportInjectionCollection", any, null, Type.EmptyTypes, null).Invoke(editor, null);
                    // (to a folder not yet made: mono reads no access rules of a folder, which the form checks on one that exists)
                    editor.CurrentReportDefinition.ExportSettings.Location = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                    var export = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExportSettingsForm(ExportEditMode.EditAndExport, editor.CurrentReportDefinition, injections(), sample, BatchMode.BatchReport);
                    var settings = export.EditingObject;
                    Open("GAMLExportParametersForm", (Form)Activator.CreateInstance(views.GetType(ns + "GAMLExportParametersForm"), any, null, new object[] { settings.GAMLExportParameters, injections() }, null));
                    Open("ExcelResultExportParameters", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExcelResultExportParameters(settings.ExcelResultParameters, injections()));
                    Open("ExternalProgramParametersForm", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExternalProgramParametersForm(
                        settings.ExternalProgramParameters, injections(), ExportEditMode.EditAndExport, BatchMode.BatchReport));
                    Open("ExportSettingsForm", export);
                    Open("ExportLogDialog", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExportLogDialog(new Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog.ExportLog()));
                    Open("ExportSettingsFormExtended", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ExportSettingsFormExtended(
                        new Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchReportExportSequenceCollection(new[] { Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.ISequence>(sequenceUrl) })));

                    // the print settings' list of the sequences to print, as the print settings of the console make it
                    Open("PrintSequences", Host((Control)Activator.CreateInstance(views.GetType(ns + "PrintSequences"), any, null, new object[] {
                        new Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchReportPrintSequenceCollection(new[] { Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.ISequence>(sequenceUrl) }) }, null)));

                    // the insert forms of the ribbon's insertion tab on the editor's environment (their template lists load another
                    // report in the editor: they come last), the plot dialog of the service mode
                    // (the sequence's report as the editor saves it: the template lists read the report of a saved template)
                    editor.CurrentReportDefinition.GetType().GetMethod("SaveToCache").Invoke(editor.CurrentReportDefinition, null);
                    Open("InsertSheetForm", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.InsertSheetForm(environment));
                    Open("InsertPlotForm", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.InsertPlotForm(environment));
                    Open("InsertReportTableForm", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.InsertReportTableForm(environment));
                    Open("InsertPlotObjectControl", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.InsertPlotObjectControl());

                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                }
            }
            Open("ReportDefinitionEditPropertiesForm", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.ReportDefinitionEditPropertiesForm(null, "Report", "Summary of the run"));

            // the new report template wizard and the renaming of a template, as the category and the navigator open them on a
            // sequence of the vault; the print log as the editor shows it; the object selections of the insert forms
            const string viewNamespace = "Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.";
            Assembly printerLayout = typeof(Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PrintLogDialog).Assembly;
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            {
                vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
                using (vault.OpenCache())
                {
                    Uri url, reportUrl;
                    using (var scope = new Mivotor.Chromeleon.Data.CacheTransactionScope())
                    {
                        var created = new Mivotor.Chromeleon.Data.Sequence("Run 2", Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IDataSource>(vault.Url));
                        new Mivotor.Chromeleon.Data.Injection("Sample", created);
                        reportUrl = new Mivotor.Chromeleon.Data.ReportDefinition("Report", new System.Xml.XmlDocument(), created).Url;
                        scope.Complete();
                        url = created.Url;
                    }
                    var sequence = Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.ISequence>(url);
                    Open("ReportTemplateCreationForm", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ReportTemplateCreationForm(sequence, null));
                    Open("ReportTemplateRenamingDialog", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ReportTemplateRenamingDialog(sequence, "Report"));

                    // the editor's print, page setup and sheet dialogs and the export settings' format dialogs, as they open
                    // them on the editor's report template and injections
                    var studio = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.OpenReportDefinition(
                        Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IReportDefinition>(reportUrl));
                    studio.Window.StartPosition = FormStartPosition.Manual;
                    Application.DoEvents();
                    Func<Control, IEnumerable<Control>> all = null;
                    all = k => new[] { k }.Concat(k.Controls.Cast<Control>().SelectMany(all));
                    var editor = all(studio.Window).OfType<Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.PrinterLayoutEditor>().First();
                    const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    var injections = (Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchReportInjectionCollection)editor.GetType()
                        .GetMethod("CreateBatchReportInjectionCollection", any, null, Type.EmptyTypes, null).Invoke(editor, null);
                    var definition = editor.CurrentReportDefinition;
                    Open("MoveCopySheetControl", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.MoveCopySheetControl(
                        (Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections.ISheetDescriptionCollection)definition.QueryStatus("ReportDefinitionSheetCollection", null)));
                    Open("PageSetupDialog", (Form)Activator.CreateInstance(printerLayout.GetType(viewNamespace + "PageSetupDialog"), any, null, new object[] {
                        Activator.CreateInstance(printerLayout.GetType(viewNamespace + "SheetlessPageSetup"), any, null, new[] { definition.QueryStatus("PageLayoutCurrentPageSetup", null) }, null),
                        definition.QueryStatus("ReportDefinitionCurrentReportContext", null), Mivotor.Common.LogicUtil.Commands.ChangeCommandTargetExtensions.QueryStatusBoolean(definition, "ReportDefinitionAllowFormulaCustomization"),
                        Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PageSetupPages.PageSettings, studio.Environment }, null));
                    var export = (Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings.IExportSettings)definition.ExportSettings.Clone();
                    Open("TextResultExportParametersForm", (Form)Activator.CreateInstance(printerLayout.GetType(viewNamespace + "TextResultExportParametersForm"), any, null, new object[] { export.TextResultParameters, injections }, null));
                    Open("TextRawDataExportParametersForm", (Form)Activator.CreateInstance(printerLayout.GetType(viewNamespace + "TextRawDataExportParametersForm"), any, null, new object[] { export.TextRawDataParameters }, null));
                    Open("PDFResultExportParametersForm", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PDFResultExportParametersForm(export.PDFResultParameters, injections));
                    Open("RawFormatExportParametersForm", (Form)Activator.CreateInstance(printerLayout.GetType(viewNamespace + "RawFormatExportParametersForm"), any, null, new object[] { export.RawFormatExportParameters }, null));
                    Open("CmbxExportParametersForm", (Form)Activator.CreateInstance(printerLayout.GetType("Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.CmbxExportParametersForm"),
                        any, null, new object[] { export.CmbxExportParameters, injections }, null));
                    // the editor's print settings command and its print command's dialog
                    Open("PrintSettingsForm", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PrintSettingsForm(
                        Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PrintSettingsControl.EditMode.OnlyEdit, definition, injections, injections[0]));
                    Open("PrintSettingsForm (EditAndPrint)", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PrintSettingsForm(
                        Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PrintSettingsControl.EditMode.EditAndPrint, definition, injections, injections[0]));
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);

                    // the console's print of a sequence
                    using (var batch = new Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.BatchReportInjectionCollection(sequence))
                        Open("PrintSettingsFormExtended", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PrintSettingsFormExtended(
                            Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PrintSettingsControl.EditMode.EditAndPrint, batch));
                }
            }
            Open("PrintLogDialog", new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PrintLogDialog(new Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog.PrintLog()));
            // the template list the selection shows for a category of template files (none is installed here)
            // and the drop-down of a sheet condition cell of the sheet setup grids
            foreach (string name in new[] { "PlotSelectionControl", "SheetSelectionControl", "ReportTableSelectionControl", "TemplateFilePickerControl", "SetupConditionDropDownControl" })
                Open(name, Host((Control)Activator.CreateInstance(printerLayout.GetType(viewNamespace + name), true)));

            Application.ThreadException -= thrown;
            string[] unseen = PrinterLayout047.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }

        /// <summary>
        /// 028's forms and controls (with 047's controls its wizard page and logs show, and the layouts of the 047 report
        /// log dialog it derives from).
        /// </summary>
        private static readonly string[] ElectronicReportView028 =
        {
            "ElectronicReportCreationWizardForm", "ElectronicReportCreationWizardPage", "SetupControl", "ReportDefinitionSelectionControl",
            "GeneralPropertiesControl", "FrozenSetupControl", "SignatureStatePropertiesControl", "ElectronicSignatureLogDialog",
            "ElectronicReportCreationLogDialog", "ReportLogDialog", "ElectronicReportNavigationView", "ElectronicReportViewControl",
            "ElectronicReportRibbonTab",
        };

        [Fact]
        public void EveryVisibleControlOf028HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            // the wizard on a sequence of the vault with a report template, as the shell opens it; the property pages and the
            // logs as their callers make them; the view (its preview), navigation and ribbon tab as the presentation object
            // makes them, in the environment of the Studio opened on the sequence
            Assembly view = typeof(Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.ElectronicReportPresentationObject).Assembly;
            const string ns = "Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.";
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            {
                vault.AddService<Mivotor.Chromeleon.Common.LicenseManagement.ILicenseClient>(Mivotor.Chromeleon.Common.LicenseManagement.Stubs.LicenseClientStub.NoFeatures);
                using (vault.OpenCache())
                using (new Mivotor.Common.Controls.SpreadsheetControl.FormulaOneSideBySideActivationContextScope())
                {
                    Uri url;
                    using (var scope = new Mivotor.Chromeleon.Data.CacheTransactionScope())
                    {
                        var created = new Mivotor.Chromeleon.Data.Sequence("Run 1", Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.IDataSource>(vault.Url));
                        new Mivotor.Chromeleon.Data.Injection("Sample", created);
                        new Mivotor.Chromeleon.Data.ReportDefinition("Report", new System.Xml.XmlDocument(), created);
                        scope.Complete();
                        url = created.Url;
                    }
                    var sequence = Mivotor.Chromeleon.Data.ItemCache.GetItem<Mivotor.Chromeleon.Data.ISequence>(url);
                    Open("ElectronicReportCreationWizardForm", new Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard.ElectronicReportCreationWizardForm(sequence, null));
                    foreach (string name in new[] { "GeneralPropertiesControl", "FrozenSetupControl", "SignatureStatePropertiesControl" })
                        Open(name, Host((Control)Activator.CreateInstance(view.GetType(ns + name), true)));
                    Open("ElectronicSignatureLogDialog", new Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.LogControl.ElectronicSignatureLogDialog(
                        "Log", new Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.ElectronicSignatureLog()));
                    Open("ElectronicReportCreationLogDialog", (Form)Activator.CreateInstance(view.GetType(ns + "LogControl.ElectronicReportCreationLogDialog"), any, null,
                        new object[] { new Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog.PrintLog() }, null));

                    var studio = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.OpenFrame(sequence);
                    studio.Window.StartPosition = FormStartPosition.Manual;
                    studio.ActivateFrame();
                    Application.DoEvents();
                    var control = (Control)Activator.CreateInstance(view.GetType(ns + "ElectronicReportControl"), any, null, new object[] { studio.Environment }, null);
                    var ribbon = (Control)control.GetType().GetField("m_RibbonTab", any).GetValue(control);
                    Open("ElectronicReportRibbonTab", Host(ribbon));
                    Open("ElectronicReportViewControl", Host(control));
                    Open("ElectronicReportNavigationView", Host((Control)Activator.CreateInstance(view.GetType(ns + "ElectronicReportNavigationView"), any, null, new object[] { studio.Environment }, null)));
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                }
            }

            string[] unseen = ElectronicReportView028.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }

        /// <summary>023's data navigator tree and its filter bar, on the tests' vault with the administrator logged on.</summary>
        private static readonly string[] DataViews023 = { "DataTreeView", "FilterBar" };

        [Fact]
        public void EveryVisibleControlOf023HasASizeLiesInsideItsParentAndOverlapsNoSibling()
        {
            using (var vault = new Mivotor.Chromeleon.Data.DataItems.Tests.DataVault())
            using (vault.OpenCache())
                Open("DataTreeView", Host(new Mivotor.Chromeleon.DataViews.DataTreeView()));

            string[] unseen = DataViews023.Where(c => !m_Seen.Contains(c)).ToArray();
            Assert.True(unseen.Length == 0, "not shown: " + string.Join(", ", unseen));
            Assert.True(m_Faults.Count == 0, m_Faults.Count + " faults:\n" + string.Join("\n", m_Faults));
        }
    }
}
