/*
 * Hosts a tabbed editor for one autosampler method, built from an embedded XML definition that
 * lists, per working mode, which plug-in controls to load as tab pages. Initialize() loads the
 * definition, subscribes to bus events and starts the status timer; Initialize(dataInfo, isInitUI)
 * then keeps the caller's object as the saved baseline, edits the object that Clone returns, and
 * pushes it into every control. Each control reads and writes the shared method object through
 * GetData and SetData, and IsModified, validation and auditing are checked against the baseline.
 * Bus events and the timer refresh single pages or the whole set, and the m_Init flag stops both
 * from reacting while the UI is being rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Brimerel.GCMS.Xcalibur;
using Brimerel.TriPlusII.Controls;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Interfaces;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.Services;

namespace Brimerel.TriPlusII.Views
{
    public partial class MethodEditorView : UserControl
    {
        /// <summary>
        /// Each ID is a page's item ID from the XML definition, used as the key into m_Controls and
        /// as the Name of the page's control; prefixed with ControlID_TabPage it gives the page
        /// name, so "Sync" becomes "tabPageSync".
        /// </summary>
        public const string ControlID_InstrumentMethodSetup = "InstrumentMethodSetup";
        public const string ControlID_SelectModules = "SelectModules";
        public const string ControlID_General = "General";
        public const string ControlID_Washes = "Washes";
        public const string ControlID_Sync = "Sync";
        public const string ControlID_SecondInjectorPort = "SecondInjectorPort";
        public const string ControlID_Enrichment = "Enrichment";
        public const string ControlID_Advanced = "Advanced";
        public const string ControlID_CoolTray = "CoolTray";
        public const string ControlID_HSMethodGeneral = "HSMethodGeneral";
        public const string ControlID_HSSyringe = "HSSyringe";
        public const string ControlID_HSWashes = "HSWashes";
        public const string ControlID_HSSync = "HSSync";
        public const string ControlID_HSAdvanced = "HSAdvanced";
        public const string ControlID_SPMEMethodGeneral = "SPMEMethodGeneral";
        public const string ControlID_SPMEFiberConditioning = "SPMEFiberConditioning";
        public const string ControlID_SPMEWashes = "SPMEWashes";
        public const string ControlID_SPMEArrowMethodGeneral = "SPMEArrowMethodGeneral";
        public const string ControlID_SPMEArrowFiberConditioning = "SPMEArrowFiberConditioning";
        public const string ControlID_SPMEArrowWashes = "SPMEArrowWashes";
        public const string ControlID_ITEXMethodGeneral = "ITEXMethodGeneral";
        public const string ControlID_ITEXSyringe = "ITEXSyringe";
        public const string ControlID_ITEXSync = "ITEXSync";
        public const string ControlID_CustomMethod = "CustomMethod";
        public const string ControlID_TabPage = "tabPage";

        /// <summary>
        /// Baseline against which IsModified and GetAuditTotLines compare; it is the object passed
        /// to Initialize(dataInfo, isInitUI) or the one SaveOriginalMethod sets.
        /// </summary>
        private TriPlusIIMethodData m_savedDataInfo = new TriPlusIIMethodData();
        /// <summary>
        /// Working copy that GetData fills from the controls and SetData pushes back into them.
        /// </summary>
        private TriPlusIIMethodData m_dataInfo = new TriPlusIIMethodData();
        private ItemsValue m_MethodUIdef;
        /// <summary>
        /// Controls of the current working mode keyed by item ID, plus "ConfigurationMatch" and
        /// "LVInjectionSpeed" for the dialog controls; the foreach loops cast every value to
        /// MethodBaseCtrl, so each entry must be one.
        /// </summary>
        private Hashtable m_Controls;
        /// <summary>
        /// Tab pages keyed by page name; a page removed from tabControl stays here so it can be
        /// added back later.
        /// </summary>
        private Hashtable m_TabPageControls;
        /// <summary>
        /// Pages in definition order, used to rebuild tabControl and to pick the first page.
        /// </summary>
        private List<TabPage> m_TabPageControlList;
        private int tableLayoutPanelWidth;
        private Size tabPageSize = new Size();
        /// <summary>
        /// True while Initialize(dataInfo, isInitUI) runs, so OnDataChanged and timer_Tick ignore
        /// events that controls raise while SetData fills them.
        /// </summary>
        private bool m_Init;

        private string DeviceName = "Autosampler";

        public event DataEventHandler TabControlChanged;
        private bool isSubscribed;
        public AppEnvironment AppEnvironment = new AppEnvironment();

        public VirtualInstrumentManager VirtualInstrumentManager;
        /// <summary>
        /// Connection state seen at the last instrument refresh; UpdateStatus refreshes again when
        /// the reported state differs from this.
        /// </summary>
        private bool m_IsAlive;
        /// <summary>
        /// False until UpdateStatus has pushed instrument data once after pages were built; ResetUI
        /// clears it whenever the pages are rebuilt.
        /// </summary>
        private bool m_InitRefresh;

        private bool m_IsAutoUpdate = true;
        /// <summary>
        /// Turning this on restarts the status timer at its current interval; turning it off stops
        /// the polling, although UpdateStatus can still be called directly.
        /// </summary>
        public bool IsAutoUpdate
        {
            get
            {
                return m_IsAutoUpdate;
            }
            set
            {
                m_IsAutoUpdate = value;
                this.timer.Enabled = m_IsAutoUpdate;
            }
        }
        /// <summary>
        /// Built UI per working mode, keyed by the mode's name, so switching back to a mode reuses
        /// its controls and pages instead of loading the plug-ins again.
        /// </summary>
        private Dictionary<string, UISetupInfo> UISetupMap = new Dictionary<string, UISetupInfo>();

        /// <summary>
        /// Bundles the three collections that InitControls assigns to m_Controls, m_TabPageControls
        /// and m_TabPageControlList.
        /// </summary>
        private class UISetupInfo
        {
            public Hashtable Controls = new Hashtable();
            public Hashtable TabPageControls = new Hashtable();
            public List<TabPage> TabPageControlList = new List<TabPage>();

            public UISetupInfo()
            {

            }
        }

        private EditSamplerModuleDialog m_EditSamplerModuleDialog;
        private LVInjectionSpeedDialog m_LVInjectionSpeedDialog;

        /// <summary>
        /// Path of the help file; ShowHelp does nothing while it names no existing file.
        /// </summary>
        public string HelpFileName = "";
        /// <summary>
        /// Maps a page's control ID, as returned by GetCurrentTabControlID, to a help topic ID.
        /// </summary>
        public IDictionary<string, string> HelpTopicIDDic = new Dictionary<string, string>();
        /// <summary>
        /// Only when true does F1 on this control open help and mark the request handled.
        /// </summary>
        public bool IsProcessOnHelpRequested = false;

        public MethodEditorView()
        {
            try
            {
                // The designer sizes are read right after InitializeComponent, before any plug-in
                // pages exist, so the designer's tabPage1 gives the size used for every new page.
                InitializeComponent();
                this.ResizeRedraw = true;
                this.Resize += new System.EventHandler(this.MethodEditorView_Resize);
                // This is the designer width, restored whenever the working mode is GC_Liquids.
                this.tableLayoutPanelWidth = this.tableLayoutPanel.Width;
                this.tabPageSize = this.tabControl.TabPages[0].Size;

                // The timer stays off here; Initialize() sets its first interval and enables it.
                this.timer.Tick += new System.EventHandler(this.timer_Tick);
                this.timer.Enabled = false;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Refreshes the resized control; ResizeRedraw already invalidates it, and Refresh also
        /// paints at once.
        /// </summary>
        private void MethodEditorView_Resize(object sender, EventArgs e)
        {
            ((Control)sender).Refresh();
        }

        /// <summary>
        /// Stops the timer and drops the bus subscriptions if Shutdown was not called before the
        /// object was collected.
        /// </summary>
        ~MethodEditorView()
        {
            LogUtility.LogMessage("InstID:" + this.AppEnvironment.InstID + " ViewID:" + this.AppEnvironment.ViewID + " - ~MethodEditorView()");

            this.Shutdown();
        }

        /// <summary>
        /// Must run before the data overload: without the UI definition InitControls returns early
        /// and no pages are built.
        /// </summary>
        public void Initialize()
        {
            try
            {
                LogUtility.LogMessage("InstID:" + this.AppEnvironment.InstID + " ViewID:" + this.AppEnvironment.ViewID + " - MethodEditorView::Initialize()");

                string path = "Brimerel.TriPlusII.MethodUIDef.xml";
                // A resource that is not found gives null and only a log entry, leaving
                // m_MethodUIdef null.
                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(path);
                if (stream == null)
                {
                    LogUtility.LogMessage("Wrong path: " + path);
                }
                else
                {
                    StreamReader sr = new StreamReader(stream);
                    string m_MethodUIXML = sr.ReadToEnd();
                    m_MethodUIdef = (ItemsValue)ValueObjectBase.Deserialize(typeof(ItemsValue), m_MethodUIXML);
                }
                               
                this.SubscribeEvent();

                // The first tick comes after 100 ms so the status shows soon; timer_Tick then
                // moves to 2000 ms and UpdateStatus to 2000 or 10000.
                this.timer.Interval = 100;
                this.timer.Enabled = m_IsAutoUpdate;
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        public void Shutdown()
        {
            try
            {
                LogUtility.LogMessage("InstID:" + this.AppEnvironment.InstID + " ViewID:" + this.AppEnvironment.ViewID + " - MethodEditorView::Shutdown()");

                this.timer.Enabled = false;

                UnsubscribeEvent();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// A null dataInfo returns without changing anything, and m_Init is always cleared in the
        /// finally, even when ResetUI throws.
        /// </summary>
        public void Initialize(TriPlusIIMethodData dataInfo, bool isInitUI)
        {
            try
            {
                if (dataInfo == null)
                {
                    return;
                }
                m_Init = true;

                // The baseline is the caller's object itself; the editor works on the object that
                // Clone returns.
                m_savedDataInfo = dataInfo;
                m_dataInfo = (TriPlusIIMethodData)m_savedDataInfo.Clone();

                try
                {
                    this.ResetUI(m_dataInfo, isInitUI);
                }
                finally
                {
                    m_Init = false;
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Copies only connection state, instrument objects and description into both the baseline
        /// and the working copy, so other unsaved edits in the working copy remain.
        /// </summary>
        public void UpdateMethodData(TriPlusIIMethodData dataInfo)
        {
            m_savedDataInfo.IsConnected = dataInfo.IsConnected;
            m_savedDataInfo.InstrumentObjects = dataInfo.InstrumentObjects;
            m_savedDataInfo.MethodDescription = dataInfo.MethodDescription;

            m_dataInfo.IsConnected = dataInfo.IsConnected;
            m_dataInfo.InstrumentObjects = dataInfo.InstrumentObjects;
            m_dataInfo.MethodDescription = dataInfo.MethodDescription;            
        }

        /// <summary>
        /// The isSubscribed guard makes repeated calls harmless; each event name is suffixed with
        /// InstID and ViewID so that each view hears only events addressed to it.
        /// </summary>
        public void SubscribeEvent()
        {
            if (!isSubscribed)
            {
                LogUtility.LogMessage("MethodEditorView::SubscribeEvent - InstID:" + this.AppEnvironment.InstID + " ViewID:" + this.AppEnvironment.ViewID);

                EventUtility.SubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_NewMethod" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.SubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_InjectionMode" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.SubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_InjectionType" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.SubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_Syringe" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.SubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_InjectionSpeed" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.SubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_PreWashStation" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));           
                EventUtility.SubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_HSSyringeVolume" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                // This one is a Custom event and goes to its own handler, which opens the
                // large-volume injection speed dialog.
                EventUtility.SubscribeEvent(eEventType.Custom, "EVENT_METHOD_EDITOR_ShowDialog_LVInjectionSpeed" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnShowLVInjectionSpeedDialog));
                
                isSubscribed = true;
            }
        }

        /// <summary>
        /// Uses the same names and handler methods as SubscribeEvent, and does nothing unless a
        /// subscription is active.
        /// </summary>
        public void UnsubscribeEvent()
        {
            if (isSubscribed)
            {
                LogUtility.LogMessage("MethodEditorView::UnsubscribeEvent - InstID:" + this.AppEnvironment.InstID + " ViewID:" + this.AppEnvironment.ViewID);

                EventUtility.UnsubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_NewMethod" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.UnsubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_InjectionMode" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.UnsubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_InjectionType" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.UnsubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_Syringe" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.UnsubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_InjectionSpeed" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.UnsubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_PreWashStation" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));
                EventUtility.UnsubscribeEvent(eEventType.DataChanged, "EVENT_METHOD_EDITOR_HSSyringeVolume" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnDataChanged));                
                EventUtility.UnsubscribeEvent(eEventType.Custom, "EVENT_METHOD_EDITOR_ShowDialog_LVInjectionSpeed" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID, new DataEventHandler(this.OnShowLVInjectionSpeedDialog));

                isSubscribed = false;
            }
        }

        /// <summary>
        /// Returns the baseline only; it does not read the controls.
        /// </summary>
        public TriPlusIIMethodData DataInfo
        {
            get
            {
                return m_savedDataInfo;
            }
        }

        /// <summary>
        /// Reads every control into m_dataInfo first, so the result shows what the UI shows; if
        /// reading fails, the error is logged and the copy is returned as it stands.
        /// </summary>
        public TriPlusIIMethodData UIDataInfo
        {
            get
            {
                try
                {
                    this.GetData(ref m_dataInfo);
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }

                return m_dataInfo;
            }
        }
        
        /// <summary>
        /// Asks each control whether its part differs from the baseline and returns true at the
        /// first one that does; with no baseline, no controls or an exception, the answer is false.
        /// </summary>
        public bool IsModified()
        {
            try
            {
                if (m_savedDataInfo == null)
                {
                    return false;
                }
                if (m_Controls != null)
                {
                    foreach (MethodBaseCtrl ctrl in m_Controls.Values)
                    {
                        if (ctrl.IsModified(m_savedDataInfo)) return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return false;
        }

        /// <summary>
        /// Validates with isOverride false; errMsg carries the first failing control's message.
        /// </summary>
        public bool CanBeSaved(ref string errMsg)
        {
            return this.ValidateData(false, ref errMsg);
        }

        /// <summary>
        /// UI validation of each control runs with false whatever isOverride is; only the data pass
        /// after it receives isOverride. With no controls built, the result is true.
        /// </summary>
        public bool ValidateData(bool isOverride, ref string errMsg)
        {
            if (m_Controls != null)
            {
                foreach (MethodBaseCtrl ctrl in m_Controls.Values)
                {
                    if (!ctrl.ValidateUI(false, ref errMsg))
                    {
                        return false;
                    }
                }

                // The controls are read into m_dataInfo between the two passes, so the data checks
                // see the current UI values.
                m_dataInfo = this.UIDataInfo;
                foreach (MethodBaseCtrl ctrl in m_Controls.Values)
                {
                    if (!ctrl.ValidateData(isOverride, ref errMsg))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the UI into the baseline, then reinitialises without rebuilding pages, so the
        /// working copy is taken again from the newly saved data.
        /// </summary>
        public void SaveData()
        {            
            try
            {
                this.GetData(ref m_savedDataInfo);
                Initialize(m_savedDataInfo, false);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }        

        /// <summary>
        /// Reads the working copy as it stands, without asking the controls first.
        /// </summary>
        public eWorkingMode GetCurrentWorkingMode()
        {
            return m_dataInfo.WorkingMode;
        }

        /// <summary>
        /// Read the UI first so that pushing m_dataInfo back does not discard other unsaved edits.
        /// Setting a volume and speed here always switches depth mode to Custom.
        /// </summary>
        public void SetLVIDataInfo(int volume, int speed)
        {
            // Reading first keeps the user's other edits in m_dataInfo; SetData then pushes the
            // new values to all controls.
            this.GetData(ref m_dataInfo);
            m_dataInfo.FirstInjectorData.SampleVolume = volume;
            m_dataInfo.FirstInjectorData.InjectionSpeed = speed;
            m_dataInfo.FirstInjectorData.InjectionDepthMode = eInjectionDepthMode.Custom;
            this.SetData(m_dataInfo);
        }

        /// <summary>
        /// Reads the UI first so the result is the volume now in the controls.
        /// </summary>
        public double GetSampleVolume()
        {
            this.GetData(ref m_dataInfo);
            return m_dataInfo.FirstInjectorData.SampleVolume;
        }

        public void EditSamplerModule()
        {
            LogUtility.LogMessage("MethodEditorComponent - InstID = " + this.AppEnvironment.InstID + " " + "MethodEditorView.EditSamplerModuleDialog");

            // The dialog exists only for the GC_Liquids, GC_HeadSpace, SPME,
            // SPMEArrow and CustomMethod modes.
            if (m_EditSamplerModuleDialog == null)
            {
                return;
            }

            // The dialog's control is filled from current UI data; on OK its edits are read back,
            // the cool tray page is shown or hidden to match, and all controls are refreshed.
            this.GetData(ref m_dataInfo);
            m_EditSamplerModuleDialog.MainControl.SetData2(m_dataInfo);
            m_EditSamplerModuleDialog.ShowDialog();
            if (m_EditSamplerModuleDialog.DialogResult == DialogResult.OK)
            {
                m_EditSamplerModuleDialog.MainControl.GetData(ref m_dataInfo);
                SetupUIOnInstrumentObjects(m_dataInfo);
                this.SetData(m_dataInfo);
            }            
            else
            {
                // On cancel the dialog's control is reset to the current data, so its discarded
                // edits do not reach m_dataInfo at the next GetData.
                m_EditSamplerModuleDialog.MainControl.SetData(m_dataInfo);
            }
        }

        /// <summary>
        /// 31 matches the designer's absolute height for the top row; 0 hides the row while the
        /// panel stays in the layout.
        /// </summary>
        public void SetLabelTopvisible(bool visible)
        {
            if (visible)
            {
                this.tableLayoutPanel.RowStyles[0].Height = 31;
            }
            else
            {
                this.tableLayoutPanel.RowStyles[0].Height = 0;
            }
        }

        /// <summary>
        /// Makes the current working copy the new baseline, so IsModified and the audit compare
        /// against it from now on.
        /// </summary>
        public void SaveOriginalMethod()
        {
            try
            {
                if (m_dataInfo == null) return;
                m_savedDataInfo = (TriPlusIIMethodData)m_dataInfo.Clone();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Compares current UI data with the baseline, using parameter definitions that
        /// VirtualInstrumentManager gives for the method's script; any exception is logged and
        /// gives 0 lines.
        /// </summary>
        public int GetAuditTotLines(ref List<AuditDataInfo> AuditDataInfoList)
        {
            try
            {
                this.GetData(ref m_dataInfo);
                var paraDefList = this.VirtualInstrumentManager.GetParameterDefinitions(m_dataInfo.GetScripName(), m_dataInfo.MethodScript);
                return m_dataInfo.GetAuditTotLines(m_savedDataInfo, paraDefList, ref AuditDataInfoList);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }

            return 0;
        }

        /// <summary>
        /// 33 matches the designer's absolute height for the status row; 0 hides the status strip.
        /// </summary>
        public void ShowBottomPanel(bool value)
        {
            if (value)
            {
                this.tableLayoutPanel.RowStyles[2].Height = 33;
            }
            else
            {
                this.tableLayoutPanel.RowStyles[2].Height = 0;
            }
        }

        /// <summary>
        /// The first child of each built page is the plug-in control, named after its item ID, so
        /// the result matches a ControlID_ constant such as "Washes"; "" means no page with a
        /// control is selected.
        /// </summary>
        public string GetCurrentTabControlID()
        {
            if (this.tabControl.SelectedTab != null && this.tabControl.SelectedTab.Controls != null && this.tabControl.SelectedTab.Controls.Count > 0)
            {
                return this.tabControl.SelectedTab.Controls[0].Name;
            }

            return "";
        }

        #region private
        /// <summary>
        /// Needs the page caches from InitControls. With InstanceID 2 and a device name N, the
        /// caption for the status box becomes "N (2)"; below 2 it is N alone.
        /// </summary>
        private void SetupUI(TriPlusIIMethodData dataInfo)
        {
            if (this.AppEnvironment.InstanceID >= 2)
            {
                this.DeviceName = Utilities.GenericUtilities.GetDeviceName(dataInfo.Configuration.TriPlusType) + " (" + this.AppEnvironment.InstanceID + ")";
            }
            else
            {
                this.DeviceName = Utilities.GenericUtilities.GetDeviceName(dataInfo.Configuration.TriPlusType);
            }
            
            if (dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
            {
                this.tableLayoutPanel.Width = this.tableLayoutPanelWidth;
                this.groupBoxInjectionMode.Visible = true;
            }
            else
            {                                
                // Only GC_Liquids shows the injection mode picture, so the other modes narrow the
                // layout to the tab control plus 10 pixels.
                this.tableLayoutPanel.Width = this.tabControl.Width + 10;
                this.groupBoxInjectionMode.Visible = false;
            }

            SetupUIOnInjectorType(dataInfo);
            SetupUIOnInjectorMode(dataInfo);
            SetupUIOnInstrumentObjects(dataInfo);
        }

        /// <summary>
        /// Also called after the sampler module dialog closes with OK, since the modules chosen
        /// there decide whether the page is shown.
        /// </summary>
        private void SetupUIOnInstrumentObjects(TriPlusIIMethodData dataInfo)
        {
            // if cooled tray available, show the cooled tray tap page, otherwise hide it.
            TabPage tabpagecCooltray = this.GetMethodTabPageControl("tabPageCoolTray");
            if (tabpagecCooltray != null)
            {
                // A tray counts as present when its module ID differs from the localized
                // "General_None" text; either the primary or the secondary tray is enough.
                if (dataInfo.MethodObjects.PrimaryCooledTray_Module.ID != ResourceUtility.GetString("General_None") || dataInfo.MethodObjects.SecondaryCooledTray_Module.ID != ResourceUtility.GetString("General_None"))
                {
                    if (!this.tabControl.Controls.Contains(tabpagecCooltray))
                    {
                        // Add appends, so a page that comes back appears after the pages already
                        // shown.
                        this.tabControl.Controls.Add(tabpagecCooltray);
                    }
                }
                else
                {
                    if (this.tabControl.Controls.Contains(tabpagecCooltray))
                    {
                        this.tabControl.Controls.Remove(tabpagecCooltray);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no controls are built or the ID is not in the current mode, so callers
        /// can name IDs of pages that a mode lacks.
        /// </summary>
        private MethodBaseCtrl GetMethodControl(string ID)
        {
            MethodBaseCtrl ctrl = null;

            if (this.m_Controls != null && this.m_Controls.ContainsKey(ID))
            {
                ctrl = this.m_Controls[ID] as MethodBaseCtrl;
            }

            return ctrl;
        }

        /// <summary>
        /// Expects InitControls to have set m_TabPageControls; the key is the page name, such as
        /// "tabPageSync".
        /// </summary>
        private TabPage GetMethodTabPageControl(string ID)
        {
            TabPage tabpage = null;

            if (this.m_TabPageControls.ContainsKey(ID))
            {
                tabpage = this.m_TabPageControls[ID] as TabPage;
            }

            return tabpage;
        }

        private void SetupUIOnInjectorMode(TriPlusIIMethodData dataInfo)
        {
            // The picture is looked up by mode name plus "_Image", so mode
            // "InjectionMode_Enrichment" uses the resource "InjectionMode_Enrichment_Image".
            this.groupBoxInjectionMode.Text = DataValueMappingUtility.DataToString(dataInfo.InjectionMode);
            this.pictureBoxInjectionMode.Image = ImageUtility.GetImageFromResource(dataInfo.InjectionMode + "_Image", Color.Olive);

            //show sync tab page only valid for the selected injector mode
            TabPage tabPageSync = this.GetMethodTabPageControl("tabPageSync");
            if (tabPageSync != null)
            {
                // The title is first reset to the default, so a mode that needs no special title
                // takes back the plain one after another mode changed it.
                tabPageSync.Text = ResourceUtility.GetString("PageName_Sync");
                // InjectionMode is a string, so it is compared with the enum member's name.
                if (dataInfo.InjectionMode == eInjectionMode.InjectionMode_Solvent_Flush_Double.ToString() || dataInfo.InjectionMode == eInjectionMode.InjectionMode_Solvent_Flush_Post.ToString() || dataInfo.InjectionMode == eInjectionMode.InjectionMode_Needle_Solvent_Wash.ToString() || dataInfo.InjectionMode == eInjectionMode.InjectionMode_Enrichment_Needle_Solvent_Wash.ToString())
                {
                    tabPageSync.Text = ResourceUtility.GetString("PageName_SyncSolventFlush");
                }

                if (dataInfo.InjectionMode == eInjectionMode.InjectionMode_Internal_Standard_Double.ToString() || dataInfo.InjectionMode == eInjectionMode.InjectionMode_Internal_Standard_Post.ToString())
                {
                    tabPageSync.Text = ResourceUtility.GetString("PageName_SyncIntStd");
                }
            }

            // Show Enrichment tabPage only valid for the enrichment injector mode
            TabPage tabPageEnrichment = this.GetMethodTabPageControl("tabPageEnrichment");
            if (tabPageEnrichment != null)
            {
                if (dataInfo.InjectionMode == eInjectionMode.InjectionMode_Enrichment.ToString() || dataInfo.InjectionMode == eInjectionMode.InjectionMode_Enrichment_Needle_Solvent_Wash.ToString())
                {
                    if (!this.tabControl.Controls.Contains(tabPageEnrichment))
                    {
                        this.tabControl.Controls.Add(tabPageEnrichment);
                    }
                }
                else
                {
                    if (this.tabControl.Controls.Contains(tabPageEnrichment))
                    {
                        this.tabControl.Controls.Remove(tabPageEnrichment);
                    }
                }
            }
        }

        /// <summary>
        /// Also called on injection mode changes, since the mode event refreshes both page sets.
        /// </summary>
        private void SetupUIOnInjectorType(TriPlusIIMethodData dataInfo)
        {
            //show second injector port tabPage only valid for the Double injection type
            TabPage tabpage = this.GetMethodTabPageControl("tabPageSecondInjectorPort");
            if (tabpage != null)
            {
                if (dataInfo.InjectorType == eInjectionType.Double)
                {
                    if (!this.tabControl.Controls.Contains(tabpage))
                    {
                        this.tabControl.Controls.Add(tabpage);
                    }
                }
                else
                {
                    if (this.tabControl.Controls.Contains(tabpage))
                    {
                        this.tabControl.Controls.Remove(tabpage);
                    }
                }
            }
        }

        /// <summary>
        /// Each control writes its part into the same object, in Hashtable order, which is not
        /// fixed; SetDefaultValue then runs on the result. With no controls, dataInfo is left as it
        /// was.
        /// </summary>
        private void GetData(ref TriPlusIIMethodData dataInfo)
        {
            if (m_Controls != null)
            {
                foreach (MethodBaseCtrl ctrl in m_Controls.Values)
                {
                    ctrl.GetData(ref dataInfo);
                }
                TriPlusIIMethodData.SetDefaultValue(dataInfo);
            }
        }

        /// <summary>
        /// Every control, the dialog controls included, is filled from the same object; with no
        /// controls nothing happens.
        /// </summary>
        private void SetData(TriPlusIIMethodData dataInfo)
        {
            if (m_Controls != null)
            {
                foreach (MethodBaseCtrl ctrl in m_Controls.Values)
                {
                    ctrl.SetData(dataInfo);
                }
            }
        }

        /// <summary>
        /// Returns without change when the data, its configuration or the UI definition is missing,
        /// leaving the pages of the previous mode in place.
        /// </summary>
        private void InitControls(TriPlusIIMethodData dataInfo)
        {
            if (dataInfo == null || dataInfo.Configuration == null || m_MethodUIdef == null)
            {
                return;
            }

            UISetupInfo uiSetup = null;
            if (UISetupMap.ContainsKey(dataInfo.WorkingMode.ToString()))
            {
                uiSetup = UISetupMap[dataInfo.WorkingMode.ToString()];
            }

            if (uiSetup != null)//use cached UI control
            {
                // The cached collections are the same objects this view then edits, so entries
                // that InitDialogs adds stay in the cache for the next visit.
                m_Controls = uiSetup.Controls;
                m_TabPageControls = uiSetup.TabPageControls;
                m_TabPageControlList = uiSetup.TabPageControlList;

                // Clearing removes the pages from the control without disposing them; they live on
                // in the cache and are added back in definition order, including pages that
                // SetupUI later hides again.
                this.tabControl.Controls.Clear();
                foreach (TabPage tabpage in m_TabPageControlList)
                {
                    this.tabControl.Controls.Add(tabpage);
                }
            }
            else
            {
                m_Controls = new Hashtable();
                m_TabPageControls = new Hashtable();
                m_TabPageControlList = new List<TabPage>();
                tabControl.Controls.Clear();
                // The definition item is found by the working mode's name; a mode without an item
                // or without children gives an empty tab control that is still cached.
                ItemValue item = DataDefinitionUtility.GetItem(m_MethodUIdef, dataInfo.WorkingMode.ToString());
                if (item != null && item.Children != null)
                {
                    MethodBaseCtrl ctrlTemp = null;
                    foreach (ItemValue child in item.Children.Items)
                    {
                        ctrlTemp = this.AddTabPage(child);
                        // Only pages whose plug-in loaded are recorded, under the child's ID; a
                        // failed page leaves no entry.
                        if (ctrlTemp != null) m_Controls.Add(child.ID, ctrlTemp);
                    }
                }

                uiSetup = new UISetupInfo();
                uiSetup.Controls = m_Controls;
                uiSetup.TabPageControls = m_TabPageControls;
                uiSetup.TabPageControlList = m_TabPageControlList;
                // The map is checked above, so each mode is added only once.
                UISetupMap.Add(dataInfo.WorkingMode.ToString(), uiSetup);
            }

            // Runs on both paths so the dialog controls join m_Controls for the modes that use
            // them.
            this.InitDialogs(dataInfo);

            if(m_TabPageControlList.Count > 0)
            {
                this.tabControl.SelectedTab = m_TabPageControlList[0];
            }
            // Listeners learn the selected page even when SelectedTab did not change and no
            // SelectedIndexChanged fired.
            this.RaisedTabControlChanged();
        }

        /// <summary>
        /// The dialogs are made once and kept across mode switches; their controls join m_Controls
        /// so GetData, SetData, IsModified and validation include them, and the ContainsKey checks
        /// stop a duplicate key when a cached mode comes back.
        /// </summary>
        private void InitDialogs(TriPlusIIMethodData dataInfo)
        {
            //EditSamlerModuleDialog
            if (dataInfo.WorkingMode == eWorkingMode.GC_Liquids
                || dataInfo.WorkingMode == eWorkingMode.GC_HeadSpace
                || dataInfo.WorkingMode == eWorkingMode.SPME
                || dataInfo.WorkingMode == eWorkingMode.SPMEArrow || dataInfo.WorkingMode == eWorkingMode.CustomMethod)
            {
                if (m_EditSamplerModuleDialog == null)
                {
                    m_EditSamplerModuleDialog = new EditSamplerModuleDialog();
                    m_EditSamplerModuleDialog.StartPosition = FormStartPosition.CenterScreen;
                }

                if (m_Controls != null && !m_Controls.ContainsKey("ConfigurationMatch"))
                {
                    m_Controls.Add("ConfigurationMatch", m_EditSamplerModuleDialog.MainControl);
                }
            }            

            if (dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
            {
                if (m_LVInjectionSpeedDialog == null)
                {
                    m_LVInjectionSpeedDialog = new LVInjectionSpeedDialog();
                    m_LVInjectionSpeedDialog.StartPosition = FormStartPosition.CenterScreen;
                }

                if (m_Controls != null && !m_Controls.ContainsKey("LVInjectionSpeed"))
                {
                    m_Controls.Add("LVInjectionSpeed", m_LVInjectionSpeedDialog.MainControl);
                }

            }        
        }

        /// <summary>
        /// Pushes the working copy into one control; an ID not built for the current mode is
        /// ignored, so the event handlers can name pages of any mode.
        /// </summary>
        private void SetData(string ID)
        {
            MethodBaseCtrl ctrl = GetMethodControl(ID);
            if (ctrl != null)
            {
                ctrl.SetData(m_dataInfo);
            }
        }

        /// <summary>
        /// Loads the plug-in assembly from the folder of this assembly, creates the control type
        /// named by the item, and wraps it in a new tab page. A failed load, an unknown type or any
        /// other error is logged and gives null.
        /// </summary>
        private MethodBaseCtrl AddTabPage(ItemValue item)
        {
            MethodBaseCtrl ctrl = null;

            try
            {
                //get plug-in methodcontrol assembly location
                string session_dll = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string session_name = System.IO.Path.Combine(session_dll, item.AssemblyName);
                Assembly assembly = null;
                try
                {
                    assembly = Assembly.LoadFrom(session_name);
                }
                catch(Exception ex)
                {
                    LogUtility.LogError(ex);
                    // Returning here leaves the page out, and InitControls records no control for
                    // the item.
                    return ctrl;
                }                

                // load plug-in type
                Type type = assembly.GetType(item.Type);
                if (type != null)
                {   //Tabpage
                    // A type that is not a MethodBaseCtrl gives null here and ends in the outer
                    // catch, so no page is added.
                    ctrl = Activator.CreateInstance(type) as MethodBaseCtrl;
                    ctrl.BackColor = System.Drawing.SystemColors.Control;
                    ctrl.Dock = System.Windows.Forms.DockStyle.Fill;
                    ctrl.Location = new System.Drawing.Point(3, 3);
                    ctrl.Name = item.ID;
                    // Page padding is 3 on each side, so the control is 6 pixels smaller in each
                    // direction than the page.
                    ctrl.Size = tabPageSize - new Size(6, 6);

                    TabPage tabPageNew = new TabPage();
                    tabPageNew.BackColor = System.Drawing.SystemColors.Control;
                    tabPageNew.Controls.Add(ctrl);
                    tabPageNew.Location = new System.Drawing.Point(4, 22);
                    // The name is ControlID_TabPage plus the ID, which is the key used by
                    // GetMethodTabPageControl and the m_TabPageControls cache.
                    tabPageNew.Name = ControlID_TabPage + item.ID;
                    tabPageNew.Padding = new System.Windows.Forms.Padding(3);
                    tabPageNew.Size = tabPageSize;
                    tabPageNew.TabIndex = 0;
                    // The page title comes from the resources under the item's Name, not its ID.
                    tabPageNew.Text = ResourceUtility.GetString(item.Name);
                    tabPageNew.UseVisualStyleBackColor = true;

                    this.tabControl.Controls.Add(tabPageNew);

                    //cache tabpage
                    m_TabPageControls.Add(tabPageNew.Name, tabPageNew);
                    m_TabPageControlList.Add(tabPageNew);
                }
                else
                {
                    LogUtility.LogMessage("MethodEditorView::AddTabPage - InstID:" + this.AppEnvironment.InstID + " ViewID:" + this.AppEnvironment.ViewID + " - Invalid Type = " + type);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }           

            return ctrl;
        }

        /// <summary>
        /// Ignores events while m_Init is set; otherwise the event name, including this view's
        /// suffix, picks which pages are refreshed from m_dataInfo.
        /// </summary>
        private void OnDataChanged(object sender, DataEventArgs args)
        {
            if (m_Init) return;

            if (args != null && args.Name != null)
            {
                if (args.Name == "EVENT_METHOD_EDITOR_NewMethod" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID)
                {
                    LogUtility.LogMessage("OnDataChanged - InstID:" + this.AppEnvironment.InstID + " ViewID:" + this.AppEnvironment.ViewID);

                    // The UI is saved into the baseline first, so values common to both modes
                    // carry over; the event's data must be the name of an eWorkingMode member.
                    GetData(ref m_savedDataInfo);
                    m_savedDataInfo.WorkingMode = (eWorkingMode)Enum.Parse(typeof(eWorkingMode), args.Data.ToString());

                    LogUtility.LogMessage("OnDataChanged - InstID:" + this.AppEnvironment.InstID + " ViewID:" + this.AppEnvironment.ViewID + " NewMethod - WorkingMode:" + m_savedDataInfo.WorkingMode);
                    // Passing true rebuilds the pages for the new mode, from the cache when the
                    // mode was shown before.
                    this.Initialize(m_savedDataInfo, true);
                }
                else if (args.Name == "EVENT_METHOD_EDITOR_InjectionMode" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID)
                {
                    // Both page sets are updated here, and the pages whose content depends on the
                    // mode are refreshed.
                    SetupUIOnInjectorMode(m_dataInfo);
                    SetupUIOnInjectorType(m_dataInfo);

                    SetData(ControlID_Sync);
                    SetData(ControlID_Washes);
                    SetData(ControlID_SecondInjectorPort);
                }
                else if (args.Name == "EVENT_METHOD_EDITOR_InjectionType" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID)
                {
                    SetupUIOnInjectorType(m_dataInfo);
                }
                else if (args.Name == "EVENT_METHOD_EDITOR_Syringe" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID)
                {                    
                    // A syringe change refreshes the four pages that depend on the syringe.
                    SetData(ControlID_Washes);
                    SetData(ControlID_Sync);
                    SetData(ControlID_SecondInjectorPort);
                    SetData(ControlID_Advanced);
                }
                else if (args.Name == "EVENT_METHOD_EDITOR_HSSyringeVolume" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID)                
                {                    
                    this.SetData(ControlID_HSSyringe);
                    this.SetData(ControlID_HSWashes);
                }
                else if (args.Name == "EVENT_METHOD_EDITOR_PreWashStation" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID)
                {
                    SetData(ControlID_Advanced);
                    SetData(ControlID_Sync);
                }
                else if (args.Name == "EVENT_METHOD_EDITOR_InjectionSpeed" + this.AppEnvironment.InstID + this.AppEnvironment.ViewID)
                {
                    SetData(ControlID_Sync);
                }
            }
        }

        private void OnShowLVInjectionSpeedDialog(object sender, DataEventArgs args)
        {
            // The UI is read first so the dialog opens on current values; on OK the dialog's
            // values go into m_dataInfo, and on cancel its control is reset to them.
            this.GetData(ref m_dataInfo);
            // m_LVInjectionSpeedDialog exists only after InitDialogs has run for the GC_Liquids working
            // mode.
            m_LVInjectionSpeedDialog.MainControl.SetData(m_dataInfo);
            m_LVInjectionSpeedDialog.ShowDialog();
            if (m_LVInjectionSpeedDialog.DialogResult == DialogResult.OK)
            {
                m_LVInjectionSpeedDialog.MainControl.GetData(ref m_dataInfo);
            }
            else
            {
                m_LVInjectionSpeedDialog.MainControl.SetData(m_dataInfo);
            }
        }

        /// <summary>
        /// InitControls runs first because SetupUI finds pages through the caches it builds;
        /// SetData comes after SetupUI so pages hidden or shown have their data pushed too.
        /// </summary>
        private void ResetUI(TriPlusIIMethodData dataInfo, bool isInitUI)
        {
            if (isInitUI)
            {
                this.InitControls(dataInfo);
                // The pages were just rebuilt, so the next UpdateStatus must push instrument data
                // into them once.
                m_InitRefresh = false;
            }

            this.SetupUI(dataInfo);
            this.SetData(dataInfo);

            UpdateStatus();
        }

        /// <summary>
        /// Skipped while initialising. Stopping and starting the timer restarts the countdown, so
        /// the interval that UpdateStatus sets applies to the next tick.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            lock (this)
            {
                if (m_Init) return;
                this.timer.Enabled = false;
                this.timer.Interval = 2000;
                this.UpdateStatus();
                this.timer.Enabled = m_IsAutoUpdate;
            }
        }

        /// <summary>
        /// Runs on every tick and after each reset; without a VirtualInstrumentManager it does
        /// nothing. It builds the status text, then picks the next poll interval, then refreshes
        /// instrument data when needed.
        /// </summary>
        public void UpdateStatus()
        {
            lock (this)
            {
                try
                {
                    if (VirtualInstrumentManager == null) return;

                    TriPlusIIStatusData status = this.GetStatus();
                    string statusMessage = status.StatusMessage;
                    if (!string.IsNullOrEmpty(status.LastError))
                    {
                        // With status message "S" and last error "E", the tooltip becomes "S - "
                        // plus the localized label, ": " and "E".
                        statusMessage = statusMessage + " - " + ResourceUtility.GetString("General_LastError") + ": " + status.LastError;
                    }
                    this.toolStripStatusLabel.ToolTipText = statusMessage;

                    if (m_dataInfo.WorkingMode == eWorkingMode.GC_Liquids)
                    {
                        // The GC_Liquids layout is wider, so it keeps 150 characters instead of 120. A
                        // 200-character message becomes 150 characters plus "...", that is 153.
                        // The full text stays in the tooltip and the double-click box.
                        if (statusMessage.Length > 150)
                        {
                            statusMessage = statusMessage.Substring(0, 150) + "...";
                        }
                    }
                    else
                    {
                        if (statusMessage.Length > 120)
                        {
                            statusMessage = statusMessage.Substring(0, 120) + "...";
                        }
                    }                    
                    this.toolStripStatusLabel.Text = statusMessage;

                    // An instrument in error or not alive is polled every 10 seconds, otherwise
                    // every 2 seconds.
                    if (status.VirInstStatus == VirInstStatus.Error || status.IsAlive == false)
                    {
                        this.timer.Interval = 10000;
                    }
                    else
                    {
                        this.timer.Interval = 2000;
                    }

                    // After a rebuild, or when the alive state changes, instrument data is copied
                    // into both the working copy and the baseline and pushed to all controls; for
                    // other working modes nothing is pushed and the flags stay as they are.
                    if (!m_InitRefresh || m_IsAlive != status.IsAlive)
                    {
                        if ((this.m_savedDataInfo.WorkingMode == eWorkingMode.GC_Liquids || this.m_savedDataInfo.WorkingMode == eWorkingMode.CustomMethod))
                        {
                            LogUtility.LogMessage("InstID:" + this.AppEnvironment.InstID + " ViewID:" + this.AppEnvironment.ViewID + " MethodEditorView::UpdateStatus() - Refresh instrument data - status.IsAlive = " + status.IsAlive + " m_savedDataInfo.WorkingMode = " + m_savedDataInfo.WorkingMode);
                            m_dataInfo.IsConnected = status.IsAlive;
                            m_dataInfo.InstrumentObjects = VirtualInstrumentManager.TriPlusIIInstrumentData;

                            m_savedDataInfo.IsConnected = m_dataInfo.IsConnected;
                            m_savedDataInfo.InstrumentObjects = m_dataInfo.InstrumentObjects;
                            // The baseline object is pushed, so the controls show the baseline's
                            // values, not unsaved edits in the working copy.
                            this.SetData(m_savedDataInfo);

                            m_IsAlive = status.IsAlive;
                            m_InitRefresh = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogUtility.LogError(ex);
                }
            }
        }

        private TriPlusIIStatusData GetStatus()
        {
            return VirtualInstrumentManager.TriPlusIIStatusData;
        }

        private void MethodEditorView_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shows the full message from the tooltip, which the label text may have cut, titled with
        /// DeviceName.
        /// </summary>
        private void statusStrip1_DoubleClick(object sender, EventArgs e)
        {
            MessageBox.Show(this, this.toolStripStatusLabel.ToolTipText, this.DeviceName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// When IsProcessOnHelpRequested is false the request is left unhandled.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            if (IsProcessOnHelpRequested)
            {
                this.ShowHelp();
                hevent.Handled = true;
            }
        }

        /// <summary>
        /// Opens the topic for the selected page's control ID; when that ID has no topic, it falls
        /// back to the InstrumentMethodSetup topic. Without an existing help file nothing is shown.
        /// </summary>
        public void ShowHelp()
        {
            try
            {
                bool isHelpShowed = false;
                if (System.IO.File.Exists(HelpFileName))
                {
                    if (this.tabControl.SelectedTab != null && this.tabControl.SelectedTab.Controls != null
                        && this.tabControl.SelectedTab.Controls.Count > 0)
                    {
                        string controlID = this.tabControl.SelectedTab.Controls[0].Name;
                        if (HelpTopicIDDic.ContainsKey(controlID))
                        {
                            Help.ShowHelp(this, HelpFileName, HelpNavigator.TopicId, HelpTopicIDDic[controlID]);
                            isHelpShowed = true;
                        }
                    }

                    if (!isHelpShowed)
                    {
                        if (HelpTopicIDDic.ContainsKey(ControlID_InstrumentMethodSetup))
                        {
                            Help.ShowHelp(this, HelpFileName, HelpNavigator.TopicId, HelpTopicIDDic[ControlID_InstrumentMethodSetup]);
                            isHelpShowed = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.RaisedTabControlChanged();
        }

        /// <summary>
        /// Sends the selected page's control ID as the event data; nothing is raised when there is
        /// no listener or no page with a control.
        /// </summary>
        private void RaisedTabControlChanged()
        {
            if (this.TabControlChanged != null)
            {
                if (this.tabControl.SelectedTab != null && this.tabControl.SelectedTab.Controls != null && this.tabControl.SelectedTab.Controls.Count > 0)
                {
                    string controlID = this.tabControl.SelectedTab.Controls[0].Name;

                    DataEventArgs args = new DataEventArgs("", controlID);
                    this.TabControlChanged(this, args);
                }
            }
        }
        #endregion
    }
}
