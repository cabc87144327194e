/*
 * Hosts the method editor view inside an instrument method editor page and moves method data
 * between the stored method blob and the editor. Initialize builds the view manager from
 * symbol-table configuration and connects the view. ReadMethod deserializes the stored blob into
 * the manager, and SaveMethod takes the edited data back, writes it only when it differs from what
 * is stored, and adds a printout entry. While the page is shown, a timer polls the manager to mark
 * the method modified and to enable toolbar buttons by working mode; each button runs the same
 * command ID the timer checks for it. Help topics follow the active tab through a lookup table.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Extensions;
using Brimerel.TriPlusII.CmDDK.Common;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.Properties;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Views;

namespace Brimerel.TriPlusII.CmDDKV2
{
    public partial class TriPlusIIPage : UserControl, IInitPage
    {        
        /// <summary>
        /// Created in Initialize; the handlers below use it without a null check, so they expect
        /// Initialize to have run first.
        /// </summary>
        private MethodViewManager m_MethodViewManager;
        /// <summary>
        /// Current method data; it starts as a default object and is replaced by ReadMethod and
        /// SaveMethod.
        /// </summary>
        private TriPlusIIMethodData m_MethodData = new TriPlusIIMethodData();
        Services.TriPlusIIStatusData        m_StatusData  = new Services.TriPlusIIStatusData();
        private TriPlusIIConfigurationData m_Configuration;
        /// <summary>
        /// Shared with the view manager and the editor view; its InstID and ViewID also go into
        /// every log message here.
        /// </summary>
        private AppEnvironment m_AppEnvironment = new AppEnvironment();        
        private IEditMethod m_EditMethod;
        private IEditorPlugIn m_PlugIn;
        private IPage m_Page;
        /// <summary>
        /// Maps tab control IDs to help topics; CreateHelpTopicIDDic fills it once.
        /// </summary>
        private IDictionary<string, Mivotor.Chromeleon.Help.HelpTopicId> m_HelpIDDic = new Dictionary<string, Mivotor.Chromeleon.Help.HelpTopicId>();

        public TriPlusIIPage(IEditorPlugIn plugIn)
        {
            InitializeComponent();
            timer.Tick += new EventHandler(timer_Tick);
            // The timer stays off until the page is entered, so no status polling happens before
            // the page is shown.
            timer.Enabled = false;
            tableLayoutPanel1.AutoScroll = true;
            // Using the designed size as the minimum scroll size makes scroll bars appear once the
            // panel becomes smaller than its layout.
            tableLayoutPanel1.AutoScrollMinSize = tableLayoutPanel1.Size;
            m_PlugIn = plugIn;
        }

        ~TriPlusIIPage()
        {
            // Stops the editor view and the timer when the page is finalized.
            Shutdown();
        }

        internal void ReadMethod()
        {
            if (m_EditMethod != null)
            {
                IBlobDataId id = m_EditMethod.MethodData.CreateBlobDataId("Brimerel.TriPlus100LS.MethodData");
                byte[] dataBytes = m_EditMethod.MethodData.GetBlobData(id);
                if (dataBytes != null)
                {
                    // If deserialization returns null, the data already held is kept instead of
                    // clearing the editor.
                    m_MethodData = MethodUtility.Deserialize<TriPlusIIMethodData>(dataBytes) ?? m_MethodData;
                }

                // The manager is given data even when no blob is stored, so a method without
                // stored data opens with whatever data the page currently holds.
                m_MethodViewManager.MethodEditorManager.MethodData = m_MethodData;
                (m_Page as IPageHelpSupport).TopicId = GetHelpTopicID(methodEditorView.GetCurrentTabControlID());
            }            
        }

        internal void SaveMethod()
        {
            if (m_EditMethod != null)
            {
                // SaveUI runs before MethodData is read back, so whatever it writes to the manager
                // is included in the comparison and in the stored blob.
                m_MethodViewManager.MethodEditorManager.SaveUI(false);
                m_MethodData = m_MethodViewManager.MethodEditorManager.MethodData;

                IBlobDataId id = m_EditMethod.MethodData.CreateBlobDataId("Brimerel.TriPlus100LS.MethodData");

                // Nothing is written when the stored blob already deserializes to equal data, so
                // an unchanged method keeps its existing blob and printout.
                if (MethodHasChanged(id))
                {
                    byte[] dataBytes = MethodUtility.Serialize<TriPlusIIMethodData>(m_MethodData);
                    if (dataBytes != null)
                    {
                        m_EditMethod.MethodData.AddBlobData(id, dataBytes);
                    }
                    // The printout entry carries the audit data converted to formatted text and is
                    // added only when the working mode is known.
                    if (m_MethodData.WorkingMode != eWorkingMode.Unknown)
                    {
                        string auditInfo = CmDDKUtilities.ConvertToCmFormattedDataValue(m_MethodData.GetAuditDataInfos()).ToString();

                        // Create method data action for the printout
                        IFormattedMethodDataId formattedMethodDataId = m_EditMethod.MethodData.CreateFormattedDataId("Brimerel.TriPlus100LS.MethodDataPrintout", null);
                        IFormattedMethodData methodPrintout = m_EditMethod.MethodData.CreateFormattedMethodData(formattedMethodDataId, "TriPlus 100 LS Method", "TriPlus 100 LS Method", auditInfo);
                        m_EditMethod.MethodData.AddFormattedMethodData(methodPrintout);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when no blob is stored, when the stored blob deserializes to null, or when
        /// Compare reports a difference; only an equal stored copy gives false.
        /// </summary>
        private bool MethodHasChanged(IBlobDataId id)
        {
            byte[] dataBytes = m_EditMethod.MethodData.GetBlobData(id);
            if (dataBytes != null)
            {
                TriPlusIIMethodData driverMethodData = MethodUtility.Deserialize<TriPlusIIMethodData>(dataBytes);
                if (driverMethodData == null || driverMethodData.Compare(m_MethodData) != 0)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Used by page validation; errMsg is passed by reference so the manager can report why
        /// saving is refused.
        /// </summary>
        internal bool CanbeSaved(ref string errMsg)
        {
            return m_MethodViewManager.MethodEditorManager.CanBeSaved(ref errMsg);
        }

        /// <summary>
        /// Failures are logged and swallowed because this also runs from the finalizer.
        /// </summary>
        internal void Shutdown()
        {
            try
            {
                LogUtility.LogMessage("InstID:" + m_AppEnvironment.InstID + " ViewID:" + m_AppEnvironment.ViewID + " - TriPlusIIPage::Shutdown()");

                methodEditorView.Shutdown();
                timer.Enabled = false;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        public void Initialize(IPage page, IEditMethod editMethod)
        {
            try
            {
                m_Page = page;
                m_EditMethod = editMethod;
                // Enter and leave switch status polling and event subscriptions on and off, and
                // validation fails the page with the manager's message.
                page.Component.PageEnterEvent += Component_PageEnterEvent;
                page.Component.PageLeaveEvent += Component_PageLeaveEvent;
                page.Component.PageValidationEvent += Component_PageValidationEvent;

                // A missing InstID value falls back to 0.
                m_AppEnvironment.InstID = SymbolTable.GetIntProperty(m_PlugIn.Symbol, "InstID") ?? 0;
                // Next(1, 1000) returns a value from 1 to 999; it appears in log lines next to
                // InstID.
                m_AppEnvironment.ViewID = new Random((int)DateTime.Now.Ticks).Next(1, 1000);
                LogUtility.LogMessage("InstID:" + m_AppEnvironment.InstID + " ViewID:" + m_AppEnvironment.ViewID + " - TriPlusIIPage::Initialize()");

                m_Configuration = new TriPlusIIConfigurationData();
                String configStr = SymbolTable.ReadThirdpartyAttributeValueFromSymbolTable(m_PlugIn.Symbol, "ConfigurationData");
                // An empty or missing attribute leaves the default configuration object in place
                // rather than null.
                if (!String.IsNullOrEmpty(configStr))
                {
                    m_Configuration = (TriPlusIIConfigurationData)DataObjects.ValueObjectBase.Deserialize(typeof(TriPlusIIConfigurationData), configStr);
                }

                m_MethodViewManager = new MethodViewManager();
                m_MethodViewManager.ConfigurationData = m_Configuration;
                m_MethodViewManager.AppEnvironment = m_AppEnvironment;
                // These flags and ServerName are all set before the manager's Initialize call.
                m_MethodViewManager.IsDirectAccessServer = true;
                m_MethodViewManager.IsUseNetService = false;
                m_MethodViewManager.ServerName = SymbolTable.GetStringProperty(m_PlugIn.Symbol, "ServerAddress");
                m_MethodViewManager.Initialize();

                methodEditorView.IsProcessOnHelpRequested = false;
                methodEditorView.AppEnvironment = m_AppEnvironment;
                // Auto update stays off here; the page enter handler turns it on.
                methodEditorView.IsAutoUpdate = false;
                methodEditorView.SetLabelTopvisible(false);
                methodEditorView.ShowBottomPanel(false);
                methodEditorView.Initialize();
                // The view is attached to the editor manager only after the view's own Initialize
                // has run.
                m_MethodViewManager.MethodEditorManager.MethodEditorView = methodEditorView;
                methodEditorView.TabControlChanged += new Definitions.DataEventHandler(methodEditorView_TabControlChanged);
                CreateHelpTopicIDDic();

                (page as IPageHelpSupport).TopicId = GetHelpTopicID(methodEditorView.GetCurrentTabControlID());

                // The first tick comes one second after the page is entered; each later tick
                // resets the interval to two seconds.
                timer.Interval = 1000;
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so a failure here can leave the page partly set
                // up.
                LogUtility.LogError(ex);
            }
        }

        private void Component_PageValidationEvent(object sender, PageValidationArgs e)
        {
            string errMsg = "";
            if (!CanbeSaved(ref errMsg))
            {
                // Fails the page with whatever message CanbeSaved returned; when saving is
                // possible the args are left untouched.
                e.Fail(errMsg, this);
            }
        }

        private void Component_PageLeaveEvent(object sender, PageLeaveArgs e)
        {
            methodEditorView.IsAutoUpdate = false;
            timer.Enabled = false;
            // Leave undoes exactly what enter sets up, so the two handlers must be kept in step.
            m_MethodViewManager.UnsubscribeEvent();
            methodEditorView.UnsubscribeEvent();
        }

        private void Component_PageEnterEvent(object sender, PageEnterArgs e)
        {
            methodEditorView.IsAutoUpdate = true;
            timer.Enabled = true;
            m_MethodViewManager.SubscribeEvent();
            methodEditorView.SubscribeEvent();            
        }

        void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                lock (this)
                {
                    // Stopping the timer before UpdateStatus and restarting it afterwards makes
                    // the two-second interval count from the end of each update.
                    timer.Enabled = false;

                    UpdateStatus();

                    timer.Interval = 2000;
                    timer.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                // If UpdateStatus throws, the error is logged and the timer stays disabled until
                // the page is entered again.
                LogUtility.LogError(ex);
            }
        }

        void methodEditorView_TabControlChanged(object sender, Definitions.DataEventArgs args)
        {
            (m_Page as IPageHelpSupport).TopicId = GetHelpTopicID((string)args.Data);
        }

        private void UpdateStatus()
        {
            // This only sets the modified flag and never clears it.
            if (m_MethodViewManager.MethodEditorManager.IsModified())
            {
                m_EditMethod.SetModified();
            }
            eWorkingMode wokingMode = m_MethodViewManager.MethodEditorManager.MethodEditorView.GetCurrentWorkingMode();
            // A button is enabled when GetMenuFlags returns 0 for its command in the current
            // working mode; each ID matches the one that button's click handler executes.
            toolStripButtonNew.Enabled = (m_MethodViewManager.ExecutionManager.GetMenuFlags(15018, wokingMode, false) == 0);
            toolStripButtonLoadTemplate.Enabled = (m_MethodViewManager.ExecutionManager.GetMenuFlags(15002, wokingMode, false) == 0);
            toolStripButtonSaveTemplate.Enabled = (m_MethodViewManager.ExecutionManager.GetMenuFlags(15003, wokingMode, false) == 0);
            toolStripButtonLoadCustom.Enabled = (m_MethodViewManager.ExecutionManager.GetMenuFlags(15015, wokingMode, false) == 0);
            toolStripButtonEditModules.Enabled = (m_MethodViewManager.ExecutionManager.GetMenuFlags(15009, wokingMode, false) == 0);
        }

        private Mivotor.Chromeleon.Help.HelpTopicId GetHelpTopicID(string ControlID)
        {
            // Unknown control IDs fall back to the general topic, which InstrumentMethodSetup also
            // maps to.
            if (m_HelpIDDic.Keys.Contains(ControlID))
            {
                return m_HelpIDDic[ControlID];
            }
            else
            {
                return Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LS;
            }
        }

        private void CreateHelpTopicIDDic()
        {
            // Add throws on a duplicate key, so this must run only once per page; Initialize is
            // its only caller here.
            m_HelpIDDic.Add("InstrumentMethodSetup", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LS);
            m_HelpIDDic.Add("SelectModules", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSMethodSelectModules);
            m_HelpIDDic.Add("General", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSMethodGeneral);
            m_HelpIDDic.Add("Washes", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSMethodWash);
            m_HelpIDDic.Add("Sync", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSMethodSync);
            m_HelpIDDic.Add("SecondInjectorPort", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSMethodInjPort);
            m_HelpIDDic.Add("Enrichment", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSMethodEnrichement);
            m_HelpIDDic.Add("Advanced", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSMethodAdvanced);
            m_HelpIDDic.Add("CoolTray", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSMethodCoolTray);
            m_HelpIDDic.Add("HSMethodGeneral", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSHSMethodGeneral);
            m_HelpIDDic.Add("HSSyringe", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSHSMethodSyringe);
            m_HelpIDDic.Add("HSWashes", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSHSMethodWashes);
            m_HelpIDDic.Add("HSSync", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSHSMethodSync);
            m_HelpIDDic.Add("HSAdvanced", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSHSMethodAdvanced);
            m_HelpIDDic.Add("SPMEMethodGeneral", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSSPMEMethodGeneral);
            m_HelpIDDic.Add("SPMEFiberConditioning", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSSPMEMethodFiberConditioning);
            m_HelpIDDic.Add("SPMEWashes", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSSPMEMethodWashes);
            m_HelpIDDic.Add("ITEXMethodGeneral", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSITEXMethodGeneral);
            m_HelpIDDic.Add("ITEXSyringe", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSITEXMethodSyringe);
            m_HelpIDDic.Add("ITEXSync", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSITEXMethodSync);
            m_HelpIDDic.Add("CustomMethod", Mivotor.Chromeleon.Help.HelpTopicId.Brimerel_TriPlus100LSCustomMethod);
        }
        
        private void toolStripButtonNew_Click(object sender, EventArgs e)
        {
            // Runs the same command ID that UpdateStatus checks when enabling this button.
            m_MethodViewManager.ExecutionManager.ExecuteCommand(15018);
        }

        private void toolStripButtonLoadTemplate_Click(object sender, EventArgs e)
        {
            m_MethodViewManager.ExecutionManager.ExecuteCommand(15002);
        }

        private void toolStripButtonSaveTemplate_Click(object sender, EventArgs e)
        {
            m_MethodViewManager.ExecutionManager.ExecuteCommand(15003);
        }

        private void toolStripButtonLoadCustom_Click(object sender, EventArgs e)
        {
            m_MethodViewManager.ExecutionManager.ExecuteCommand(15015);
        }

        private void toolStripButtonEditModules_Click(object sender, EventArgs e)
        {
            m_MethodViewManager.ExecutionManager.ExecuteCommand(15009);
        }
    }
}
