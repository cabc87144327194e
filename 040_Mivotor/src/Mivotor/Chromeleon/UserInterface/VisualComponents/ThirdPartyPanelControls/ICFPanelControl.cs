/*
 * Hosts an external ICF status user interface inside a panel and feeds it through driver requests
 * that the owning instrument routes. When the owner panel or symbol table changes, CollectData
 * finds the ICF device symbol and compares its third-party data with the options last used. If
 * they differ, it starts a worker thread that builds the status UI, wires request and command
 * callbacks, reads an offline status and then adds the UI on the UI thread. CollectData also
 * subscribes to two polling driver updates and tracks the device's Connected value, which decides
 * whether polls show live or offline status. Requests and responses travel in small XML envelopes,
 * and failures replace the content with a centered message label.
 */
using Agilent.ICF.Common;
using Agilent.InstrumentControl.Framework;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.Serialization;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using log4net;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// These attributes register the control with the toolbox, the designer, localization and
    /// serialization; CmDataContract names GetKnownTypes by string, so the method name and the
    /// attribute must stay in step.
    /// </summary>
    [ToolboxBitmap(typeof(ResFinder), "Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Resources.PanelControlICF.bmp")]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [Designer(typeof(PanelControlDesigner))]
    [GlobalizedType(ResourceAssemblyName = "Mivotor.PanelControls.dll",
        BaseName = "Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.PanelControlResources",
        DisplayNameId = "ICFPanelControlName")]
    [TypeConverter(typeof(PropertiesDeluxeHideTypeConverter))]
    public class ICFPanelControl : UserControl, IControlCmSerializable, IHostableControl, ICmSerializable, IPanelControl, IControlVisible, IControlEnabled, ICmExtensibleDataObject, INeedsPanelInfo, ISymbolMacros
    {
        /// <summary>
        /// Third-party data last used to build the status UI; empty means nothing has been built,
        /// and CollectData compares against it to decide whether to start a rebuild.
        /// </summary>
        private string m_InitOptions = string.Empty;      
        /// <summary>
        /// Starts true, so status polls show the cached offline status until the device's Connected
        /// value reports a non-zero value.
        /// </summary>
        private bool m_SetOfflineStatus = true;

        private PanelControlConditionalExpression m_EnableIf;
        private PanelControlConditionalExpression m_ShowIf;
        private FontSerializationAdapter m_NonParentFont;
        private DesignerHostWrapper m_DesignerHost;
        private IControlPanel m_OwnerPanel;
        private CmExtensionDataObject m_ExtensionData;
        private bool m_Disposed;
        /// <summary>
        /// Device symbol found in the current symbol table, or null when neither driver ID matched;
        /// its Name addresses every driver request.
        /// </summary>
        private ISymbol m_ICFDevice;
        /// <summary>
        /// Online value of the device's Connected property; OnConnectedValueChanged stays
        /// subscribed to it only while this field holds it.
        /// </summary>
        private INumericValue m_ConnectedValue;
        /// <summary>
        /// Written by the worker thread and read by polling callbacks, so other code goes through
        /// the locked AgilentStatusUI property.
        /// </summary>
        private UserControl m_AgilentStatusUI;
        private IInstrument m_MyInstrument;

        /// <summary>
        /// The control starts hidden at a fixed 750x300; ShowIf later drives visibility through
        /// SetVisible. Both polling commands are wrapped in the XML envelope once, because
        /// subscribe and unsubscribe must receive identical strings.
        /// </summary>
        public ICFPanelControl()
        {
            m_DesignerHost = new DesignerHostWrapper(this);
            this.AutoSize = false;
            this.DoubleBuffered = true;
            this.Visible = false;
            BackColor = Color.FromKnownColor(KnownColor.Control);
            Size = new Size(750, 300);
            GetStatusCommand = FormatDriverRequest(StrPollingUpdateStatus);
            GetChangedConfigurationCommand = FormatDriverRequest(StrPollingForChangedConfiguration);
        }

        /// <summary>
        /// Runs once per app domain before any instance exists, so assemblies that normal probing
        /// cannot find are also looked up in the ICF installation directory.
        /// </summary>
        static ICFPanelControl()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.AssemblyResolve += new ResolveEventHandler(ICFResolveEventHandler);
        }

        #region --- Symbols / Macros handling ---

        /// <summary>
        /// The PropertyAttributesProvider attributes below name this method by string; it marks
        /// each of those properties as browsable.
        /// </summary>
        public static void CustomPropertyAttributesProvider(Mivotor.Common.Globalization.PropertyAttributes attributes)
        {
            attributes.IsBrowsable = true;
        }

        /// <summary>
        /// This and the following redeclared layout and appearance properties only forward to the
        /// base members; they carry localized names, categories and the browsable provider.
        /// </summary>
        [DefaultValue(true)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "TabStopDisplayName", DescriptionId = "TabStopDescription", CategoryId = "BehaviorCategory")]
        public virtual new bool TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }

        [GlobalizedProperty(DisplayNameId = "MinimumSizeDisplayName",
            DescriptionId = "MinimumSizeDescription", CategoryId = "LayoutCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        public override Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = value; }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "SizeDisplayName",
            DescriptionId = "SizeDescription", CategoryId = "LayoutCategory")]
        public virtual new Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "ForeColorDisplayName",
            DescriptionId = "ForeColorDescription", CategoryId = "AppearanceCategory")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        [GlobalizedProperty(DisplayNameId = "AnchorDisplayName",
            DescriptionId = "AnchorDescription", CategoryId = "LayoutCategory")]
        [DefaultValue(AnchorStyles.Left | AnchorStyles.Top)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override AnchorStyles Anchor
        {
            get { return base.Anchor; }
            set { base.Anchor = value; }
        }

        [GlobalizedProperty(DisplayNameId = "LocationDisplayName", DescriptionId = "LocationDescription", CategoryId = "LayoutCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual new Point Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }


        [GlobalizedProperty(DisplayNameId = "BackColorDisplayName",
            DescriptionId = "BackColorDescription", CategoryId = "AppearanceCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [GlobalizedProperty(DisplayNameId = "DockDisplayName",
            DescriptionId = "DockDescription", CategoryId = "LayoutCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DefaultValue(DockStyle.None)]
        public override DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        [GlobalizedProperty(DisplayNameId = "TabIndexDisplayName", DescriptionId = "TabIndexDescription", CategoryId = "BehaviorCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual new int TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }

        /// <summary>
        /// Serialized under the member name NonParentFont; the getter creates an adapter with the
        /// helper's default font on first use, so serialization never reads null.
        /// </summary>
        [CmDataMember(MemberName = "NonParentFont")]
        private FontSerializationAdapter FontAdapter
        {
            get
            {
                if (m_NonParentFont == null)
                    m_NonParentFont = new FontSerializationAdapter(PanelControlHelper.DefaultFont);
                return m_NonParentFont;
            }
            set
            {
                PanelControlHelper.AssignFontAdapter(ref m_NonParentFont, value);
            }
        }

        /// <summary>
        /// The getter creates a default expression through the setter, so the binding to this
        /// control still happens. The setter detaches the old expression before attaching the new
        /// one, so only one expression toggles Enabled; in design mode nothing is attached.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "EnableIfDisplayName", DescriptionId = "EnableIfDescription", CategoryId = "BehaviorCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        public virtual PanelControlConditionalExpression EnableIf
        {
            get
            {
                if (m_EnableIf == null)
                    EnableIf = new PanelControlConditionalExpression();
                return m_EnableIf;
            }
            set
            {
                if (value != m_EnableIf)
                {
                    if (m_EnableIf != null)
                        m_EnableIf.ControlEnabled = null;
                    m_EnableIf = value;
                    if (!DesignMode && m_EnableIf != null)
                        m_EnableIf.ControlEnabled = this;
                }
            }
        }

        /// <summary>
        /// Works like EnableIf but binds visibility: the old expression loses its ControlVisible
        /// link, and the new one gets it only outside design mode.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "ShowIfDisplayName", DescriptionId = "ShowIfDescription", CategoryId = "BehaviorCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        public virtual PanelControlConditionalExpression ShowIf
        {
            get
            {
                if (m_ShowIf == null)
                    ShowIf = new PanelControlConditionalExpression();
                return m_ShowIf;
            }
            set
            {
                if (value != m_ShowIf)
                {
                    if (m_ShowIf != null)
                        m_ShowIf.ControlVisible = null;
                    m_ShowIf = value;
                    if (!DesignMode && m_ShowIf != null)
                        m_ShowIf.ControlVisible = this;
                }
            }
        }

        private UserControl AgilentStatusUI
        {
            get { lock(m_AgilentStatusUILock) { return m_AgilentStatusUI; } }
            set { lock(m_AgilentStatusUILock) { m_AgilentStatusUI = value; } }
        }

        /// <summary>
        /// The setter re-evaluates the UI's Enabled state while holding the lock;
        /// UpdateStatusUIEnabled re-enters the same lock on the same thread, which Monitor locks
        /// permit.
        /// </summary>
        private IInstrument MyInstrument
        {
            get { lock(m_MyInstrumentLock) { return m_MyInstrument; } }
            set { lock(m_MyInstrumentLock) { m_MyInstrument = value; UpdateStatusUIEnabled(); } }
        }

        /// <summary>
        /// Already formatted requests, built in the constructor and used unchanged for both
        /// subscribing and unsubscribing.
        /// </summary>
        private readonly string GetStatusCommand;
        private readonly string GetChangedConfigurationCommand;
        private object m_AgilentStatusUILock = new object();
        /// <summary>
        /// Offline status fetched once during background initialization; OnReceivedStatus shows it
        /// while disconnected or when a poll response is empty.
        /// </summary>
        private string m_xmlOfflineStatus;
        private object m_MyInstrumentLock = new object();
        private Label m_ErrorLabel;

        /// <summary>
        /// Ignored after disposal. Data is collected before the expressions see the new table, and
        /// errors are reported instead of thrown because this runs as an event handler.
        /// </summary>
        void IPanelControl.OnSymbolTableChanged(object sender, SymbolTableChangedEventArgs args)
        {
            if (IsDisposed)
                return;
            try
            {
                CollectDataWrapper(args.SymbolTable);
                ShowIf.SymbolTable = args.SymbolTable;
                EnableIf.SymbolTable = args.SymbolTable;
            }
            catch (Exception e)
            {
                ChromeleonExceptionHandler.ReportError(e);
            }
        }

        /// <summary>
        /// Null data leaves the previous macros in place on both expressions.
        /// </summary>
        void IPanelControl.OnMacrosChanged(object sender, DataEventArgs<PanelMacrosDictionary> args)
        {
            if (args.Data != null)
            {
                ShowIf.SymbolMacros = args.Data;
                EnableIf.SymbolMacros = args.Data;
            }
        }

        void IPanelControl.OnParentLinkChanged(object sender, ParentLinkChangedEventArgs args)
        {
            //Not used
        }

        void IPanelControl.OnParentFontChanged(object sender, EventArgs args)
        {
            //Not used
        }

        /// <summary>
        /// m_Disposed makes repeated calls do nothing. The driver subscriptions are removed before
        /// MyInstrument is cleared, because unsubscribing needs both the instrument and the device.
        /// The font adapter is released even when disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    if (m_ShowIf != null)
                    {
                        m_ShowIf.SymbolMacros = null;
                        m_ShowIf.SymbolTable = null;
                    }
                    if (m_EnableIf != null)
                    {
                        m_EnableIf.SymbolMacros = null;
                        m_EnableIf.SymbolTable = null;
                    }

                    if (m_ConnectedValue != null)
                    {
                        m_ConnectedValue.PropertyChanged -= OnConnectedValueChanged;
                        m_ConnectedValue = null;
                    }

                    if (MyInstrument != null)
                    {
                        UnsubscribeFromExternalDriverDataUpdates();
                        MyInstrument.PropertyChanged -= Instrument_PropertyChanged;
                        MyInstrument = null;
                    }

                    DisposeAgilent();
                }

                base.Dispose(disposing);

                if (m_NonParentFont != null)
                    PanelControlHelper.DisposeFont(m_NonParentFont);

                m_Disposed = true;
            }
        }
        
        /// <summary>
        /// Disposes and clears the status UI under the same lock the property uses, so later reads
        /// of AgilentStatusUI get null and the polling callbacks return early.
        /// </summary>
        private void DisposeAgilent()
        {
            lock (m_AgilentStatusUILock)
            {
                if (m_AgilentStatusUI != null)
                {
                    m_AgilentStatusUI.Dispose();
                }
                m_AgilentStatusUI = null;
            }
        }

        #endregion

        #region INeedsPanelInfo members

        /// <summary>
        /// In design mode, data is collected at once from the owner's instrument. At run time,
        /// collection waits for OnSymbolTableChanged, and CollectData only starts building the UI
        /// when this owner is already set.
        /// </summary>
        IControlPanel INeedsPanelInfo.OwnerPanel
        {
            get { return m_OwnerPanel; }
            set
            {
                m_OwnerPanel = value;
                if (m_OwnerPanel != null && m_OwnerPanel.Instrument != null)
                {
                    if (DesignMode)
                    {
                        CollectDataWrapper(m_OwnerPanel.Instrument.SymbolTable);
                    }
                }
            }
        }

        #endregion

        #region CmSerialization

        /// <summary>
        /// Lists only this control's own type for the serializer.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type> { typeof(ICFPanelControl) };
        }

        /// <summary>
        /// Child controls are serialized under the name Controls, and unknown types are read back
        /// as UnknownControl; the setter needs the designer host to recreate the children.
        /// </summary>
        [CmDataMember(MemberName = "Controls", SerializeUnknownTypeAs = typeof(UnknownControl))]
        private List<IControlCmSerializable> SerializableControls
        {
            get { return ControlSerializationHelper.GetSerializableControls(this); }
            set { ControlSerializationHelper.SetSerializableControls(this, value, m_DesignerHost.Host); }
        }

        /// <summary>
        /// Identifier written for this control type in serialized panel data; derived types may
        /// override it.
        /// </summary>
        protected virtual string SerializationId
        {
            get { return "ICFPanel"; }
        }

        string IControlCmSerializable.SerializationId
        {
            get { return SerializationId; }
        }

        protected virtual IDesignerHost DesignerHost
        {
            get { return m_DesignerHost.Host; }
            set { m_DesignerHost.Host = value; }
        }

        IDesignerHost IHostableControl.DesignerHost
        {
            get { return DesignerHost; }
            set { DesignerHost = value; }
        }

        /// <summary>
        /// The protected virtual read and write methods let derived types extend serialization, and
        /// the explicit interface members only forward to them.
        /// </summary>
        protected virtual void ReadFrom(ICmSerializationSource source)
        {
            ControlSerializationHelper.ReadStandardControlProperties(this, source);
        }

        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            ReadFrom(source);
        }

        protected virtual void WriteTo(ICmSerializationTarget target)
        {
            ControlSerializationHelper.WriteStandardControlProperties(this, target);
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            WriteTo(target);
        }

        #endregion

        #region ICmExtensibleDataObject

        protected virtual CmExtensionDataObject ExtensionData
        {
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get { return ExtensionData; }
            set { ExtensionData = value; }
        }

        #endregion

        #region IControlVisible / IControlEnabled members

        /// <summary>
        /// In design mode the control always stays visible, so ShowIf cannot hide it from the
        /// editor.
        /// </summary>
        public void SetVisible(bool condition)
        {
            if (DesignMode)
                Visible = true;
            else
                Visible = condition;
        }

        /// <summary>
        /// In design mode the control always stays enabled, whatever EnableIf evaluates to.
        /// </summary>
        public void SetEnabled(bool condition)
        {
            if (DesignMode)
                Enabled = true;
            else
                Enabled = condition;
        }

        #endregion

        private void InitializeComponent() 
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ICFPanelControl));
            this.SuspendLayout();
            // 
            // ICFPanelControl
            // 
            this.BackColor = SystemColors.Control;
            this.Name = "ICFPanelControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The helper checks the added control before the base handler raises ControlAdded.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            PanelControlHelper.PreventAddingPanelControlAsChild(this, e);
            base.OnControlAdded(e);
        }

        /// <summary>
        /// Macro lookup for ISymbolMacros is delegated to the shared panel helper.
        /// </summary>
        public bool TryGetValue(string macro, out string expression)
        {
            return PanelControlHelper.TryGetMacroExpression(this, macro, out expression);
        }

        private static readonly ILog logger = LogManager.GetLogger(typeof(ICFPanelControl));

        /// <summary>
        /// Any failure while collecting is logged as fatal and shown as the assembly-loading error
        /// label in place of the UI.
        /// </summary>
        private void CollectDataWrapper(ISymbolTable symbolTable)
        {
            try
            {
                this.CollectData(symbolTable);
            }
            catch (Exception ex)
            {
                logger.Fatal(ICFPanelResources.Err_LoadingICFAssemblies);
                logger.Fatal(ex);
                SetErrorLabel(ICFPanelResources.Err_LoadingICFAssemblies);
            }
        }

        /// <summary>
        /// Previous Connected and driver subscriptions are removed first, so repeated calls never
        /// leave duplicate handlers behind.
        /// </summary>
        private void CollectData(ISymbolTable symbolTable)
        {
            if (m_ConnectedValue != null)
            {
                m_ConnectedValue.PropertyChanged -= OnConnectedValueChanged;
                m_ConnectedValue = null;
            }

            UnsubscribeFromExternalDriverDataUpdates();

            if (symbolTable != null)
            {
                // Two driver IDs are tried in order, and the second is used only when the first
                // finds no device.
                m_ICFDevice = SymbolHelper.GetDriverIDDevice(symbolTable, "Mivotor.Agilent.ICF.System");

                if(m_ICFDevice == null)
                {
                    m_ICFDevice = SymbolHelper.GetDriverIDDevice(symbolTable, "Mivotor.Agilent.ICFGC.System");
                }

                // With no device, the options are reset so that a device appearing later counts as
                // changed and triggers a fresh build.
                if (m_ICFDevice == null)
                {
                    m_InitOptions = string.Empty;
                    SetErrorLabel(ICFPanelResources.Err_EmptyDevice);
                    DisposeAgilent();
                }
                else
                {
                    // Example: m_InitOptions is "" and the device data is "abc", so a build starts
                    // and "abc" is stored; a later call that again sees "abc" keeps the existing
                    // UI. Without an owner panel nothing is stored, so the next call with an owner
                    // still builds.
                    string thirdPartyData = SymbolHelper.GetThirdPartyData(m_ICFDevice);
                    bool thirdPartyDataChanged = !m_InitOptions.Equals(thirdPartyData, StringComparison.InvariantCulture);

                    if (thirdPartyDataChanged && m_OwnerPanel != null)
                    {
                        m_InitOptions = thirdPartyData;
                        SetErrorLabel(ICFPanelResources.Info_PleaseWait);

                        // Initialization runs off the UI thread; the please-wait label stays until
                        // AddStatusUIControl or an error label replaces it.
                        Thread worker = new Thread(BackgroundICFInitializationWrapper);
                        worker.Start();
                    }

                    // Subscribes to the device's Connected online value when the child exists and
                    // is numeric, so connection changes switch between live and offline status.
                    INumericProperty propConnected = m_ICFDevice.Child("Connected") as INumericProperty;
                    if (propConnected != null)
                    {
                        m_ConnectedValue = propConnected.OnlineSymbolValue as INumericValue;
                        if (m_ConnectedValue != null)
                        {
                            m_ConnectedValue.PropertyChanged += OnConnectedValueChanged;
                        }
                    }

                    // SetUpdateStatusSettings reads m_ConnectedValue, so it is only called after
                    // that value was found.
                    UpdateStatusUIEnabled();
                    if (m_ConnectedValue != null)
                    {
                        SetUpdateStatusSettings();
                    }
                }
            }
            else
            {
                // A null symbol table clears the device, the options and the status UI.
                m_ICFDevice = null;
                m_InitOptions = string.Empty;
                DisposeAgilent();
            }

            // Removing and then re-adding the handler keeps exactly one Instrument_PropertyChanged
            // subscription across repeated calls.
            if (m_OwnerPanel != null)
            {
                MyInstrument = m_OwnerPanel.Instrument;
                if (MyInstrument != null)
                {
                    MyInstrument.PropertyChanged -= Instrument_PropertyChanged;
                    MyInstrument.PropertyChanged += Instrument_PropertyChanged;
                    // Both polling commands are subscribed for the device name; responses arrive
                    // in OnReceivedStatus and OnReceivedChangedConfiguration.
                    if (m_ICFDevice != null)
                    {
                        MyInstrument.SubscribeToExternalDriverDataUpdates(m_ICFDevice.Name, GetStatusCommand, OnReceivedStatus);
                        MyInstrument.SubscribeToExternalDriverDataUpdates(m_ICFDevice.Name, GetChangedConfigurationCommand, OnReceivedChangedConfiguration);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same device name, command strings and handlers as the subscription; does
        /// nothing while either the instrument or the device is missing.
        /// </summary>
        private void UnsubscribeFromExternalDriverDataUpdates()
        {
            if (MyInstrument != null && m_ICFDevice != null)
            {
                MyInstrument.UnsubscribeFromExternalDriverDataUpdates(m_ICFDevice.Name, GetStatusCommand, OnReceivedStatus);
                MyInstrument.UnsubscribeFromExternalDriverDataUpdates(m_ICFDevice.Name, GetChangedConfigurationCommand, OnReceivedChangedConfiguration);
            }
        }


        /// <summary>
        /// Runs on the worker thread. A FileNotFoundException is reported as an assembly-loading
        /// error and any other exception as an initialization error; both are shown through
        /// SetErrorLabel, which marshals to the UI thread.
        /// </summary>
        private void BackgroundICFInitializationWrapper()
        {
            try
            {
                this.BackgroundICFInitialization();
            }
            catch (FileNotFoundException e)
            {
                logger.Fatal(ICFPanelResources.Err_LoadingICFAssemblies);
                logger.Fatal(e);
                SetErrorLabel(ICFPanelResources.Err_LoadingICFAssemblies);
            }
            catch (Exception ex)
            {
                logger.Fatal(ICFPanelResources.Err_InitializingICFStatusUI);
                logger.Fatal(ex);
                SetErrorLabel(ICFPanelResources.Err_InitializingICFStatusUI);
            }
        }

        /// <summary>
        /// The UI is stored first and then wired to the request and command callbacks. The offline
        /// status is fetched synchronously on this thread. The last two steps run on the UI thread
        /// through Invoke, which blocks until each step finishes.
        /// </summary>
        private void BackgroundICFInitialization()
        {
            StatusUI statusUI = new StatusUI();
            this.AgilentStatusUI = statusUI;
            this.InitializeICFStatusUI(statusUI, RequestExternalDriverData, ExecuteExternalDriverCommand);

            m_xmlOfflineStatus = RequestExternalDriverData(StrGetOfflineStatus);

            // The configuration is the third-party data captured in m_InitOptions when CollectData
            // started this build.
            this.Invoke((Action<string>)((arg) => ((IICConfigHandling)statusUI).Configuration = arg), m_InitOptions);

            this.Invoke(AddStatusUIControl, statusUI);

        }

        /// <summary>
        /// Only changes in who controls the instrument affect whether the UI is enabled.
        /// </summary>
        void Instrument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == InstrumentPropertyNames.Controlled ||
                e.PropertyName == InstrumentPropertyNames.UserWithControl)
            {
                UpdateStatusUIEnabled();
            }
        }

        /// <summary>
        /// Both references are taken under their locks before use. Example: Controlled false and
        /// UserWithControl empty gives enabled; Controlled false with another user's name gives
        /// disabled; design mode always disables.
        /// </summary>
        void UpdateStatusUIEnabled()
        {
            UserControl agilentStatusUI = AgilentStatusUI;
            IInstrument myInstrument = MyInstrument;
            if (agilentStatusUI != null && myInstrument != null)
            {
                agilentStatusUI.Enabled = !DesignMode && (myInstrument.Controlled || string.IsNullOrEmpty(myInstrument.UserWithControl));
            }
        }

        /// <summary>
        /// Each change of the Connected value re-evaluates whether polls show live or offline
        /// status.
        /// </summary>
        private void OnConnectedValueChanged(object sender, PropertyChangedEventArgs e)
        {
            SetUpdateStatusSettings();
        }

        const string StrGetOfflineStatus = "GetOfflineStatus";
        const string StrPollingUpdateStatus = "PollingUpdateStatus";
        const string StrPollingForChangedConfiguration = "PollingForChangedConfiguration";

        /// <summary>
        /// From a non-UI thread it waits for the window handle, checking up to 51 times at 100 ms,
        /// so about five seconds. If the handle is still missing, the message is only logged.
        /// Exceptions are logged, not thrown, because callers are error paths.
        /// </summary>
        private void SetErrorLabel(string message)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    int loops = 0;
                    while (!this.IsHandleCreated && loops <= 50)
                    {
                        loops++;
                        Thread.Sleep(100);
                    }

                    if (loops <= 50)
                    {
                        this.Invoke(this.SetErrorLabelWorker, message);
                    }
                    else
                    {
                        logger.Error("No Handle has been create to post error message");
                        logger.Error(message);
                    }
                }
                else
                {
                    this.SetErrorLabelWorker(message);
                }
            }
            catch (Exception exp)
            {
                logger.Fatal(exp);
            }
        }

        /// <summary>
        /// Replaces all child controls, including any status UI, with one label that fills the
        /// panel.
        /// </summary>
        private void SetErrorLabelWorker(string message)
        {
            this.Controls.Clear();

            m_ErrorLabel = new Label();
            m_ErrorLabel.Dock = DockStyle.Fill;
            m_ErrorLabel.TextAlign = ContentAlignment.MiddleCenter;
            m_ErrorLabel.Text = message;
            this.Controls.Add(m_ErrorLabel);
        }

        /// <summary>
        /// Passed to the status UI as its send-receive channel. It returns "" when there is no
        /// instrument or the call fails. Privilege and instrument errors are reported as warnings,
        /// other errors as errors, and empty responses are ignored.
        /// </summary>
        private string RequestExternalDriverData(string request)
        {
            string unFormattedResponse = string.Empty;
            if (MyInstrument == null)
            {
                return unFormattedResponse;
            }
            try
            {
                var formattedRequest = FormatDriverRequest(request);
                var formattedResponse = MyInstrument.RequestExternalDriverData(m_ICFDevice.Name, formattedRequest);
                unFormattedResponse = UnFormatDriverResponse(formattedResponse);
            }
            catch (EmptyResponseException)
            {
                // When the request command is not supported, we return empty response, 
                // we simply ignore empty response.
            }
            catch (MissingPrivilegeException mpex)
            {
                ChromeleonExceptionHandler.ReportError(mpex, ErrorReportMode.WarningReport);
            }
            catch (InstrumentException ix)
            {
                ChromeleonExceptionHandler.ReportError(ix, ErrorReportMode.WarningReport);
            }
            catch (Exception e)
            {
                ChromeleonExceptionHandler.ReportError(e);
            }
            return unFormattedResponse;
        }

        /// <summary>
        /// Same as RequestExternalDriverData, but goes through the instrument's command path; the
        /// status UI uses it for direct control.
        /// </summary>
        private string ExecuteExternalDriverCommand(string request)
        {
            string unFormattedResponse = string.Empty;
            if (MyInstrument == null)
            {
                return unFormattedResponse;
            }
            try
            {
                var formattedRequest = FormatDriverRequest(request);
                var formattedResponse = MyInstrument.ExecuteExternalDriverCommand(m_ICFDevice.Name, formattedRequest);
                unFormattedResponse = UnFormatDriverResponse(formattedResponse);
            }
            catch (EmptyResponseException)
            {
                // When the request command is not supported, we return empty response, 
                // we simply ignore empty response.
            }
            catch (MissingPrivilegeException mpex)
            {
                ChromeleonExceptionHandler.ReportError(mpex, ErrorReportMode.WarningReport);
            }
            catch (InstrumentException ix)
            {
                ChromeleonExceptionHandler.ReportError(ix, ErrorReportMode.WarningReport);
            }
            catch (Exception e)
            {
                ChromeleonExceptionHandler.ReportError(e);
            }
            return unFormattedResponse;
        }

        /// <summary>
        /// Example: "GetOfflineStatus" becomes
        /// &lt;Root&gt;&lt;CustomXML&gt;GetOfflineStatus&lt;/CustomXML&gt;&lt;/Root&gt;; setting
        /// InnerText escapes any markup characters in the request.
        /// </summary>
        private static string FormatDriverRequest(string request)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Root");
            XmlElement node = doc.CreateElement("CustomXML");
            node.InnerText = request;
            root.AppendChild(node);
            doc.AppendChild(root);
            return doc.OuterXml;
        }

        /// <summary>
        /// Returns the inner text of the first Success element anywhere in the response. Null,
        /// empty or Success-less responses throw EmptyResponseException. Malformed XML throws from
        /// LoadXml, and callers catch that in their general handlers.
        /// </summary>
        private static string UnFormatDriverResponse(string response)
        {
            if(!string.IsNullOrEmpty(response))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(response);
                XmlNode node = doc.SelectSingleNode("//Success");
                if (node != null)
                {
                    return node.InnerText;
                }
            }
            throw new EmptyResponseException();
        }

        /// <summary>
        /// Returns early when no UI exists or it does not handle status. While disconnected, the
        /// cached offline status is shown instead of the poll data; an empty live response also
        /// falls back to it.
        /// </summary>
        public void OnReceivedStatus(object sender, DataEventArgs<string> param)
        {
            IICStatusHandling agilentStatusUI = AgilentStatusUI as IICStatusHandling;
            if (agilentStatusUI == null)
            {
                return;
            }
            try
            {
                if (m_SetOfflineStatus)
                {
                    agilentStatusUI.Status = m_xmlOfflineStatus; 
                }
                else
                {
                    var response = UnFormatDriverResponse(param.Data);
                    agilentStatusUI.Status = response;
                }
            }
            catch (EmptyResponseException)
            {
                // When the request command is not supported, we return empty response, 
                // we simply ignore empty response.
                agilentStatusUI.Status = m_xmlOfflineStatus;
            }
            catch (Exception e)
            {
                logger.Fatal(e);
            }
        }

        /// <summary>
        /// Configuration last pushed to the UI; it starts null, so the first non-empty response is
        /// always forwarded, and later identical responses are skipped.
        /// </summary>
        private string m_currentConfiguration;
        public void OnReceivedChangedConfiguration(object sender, DataEventArgs<string> param)
        {
            IICSoftConfigHandling agilentStatusUI = AgilentStatusUI as IICSoftConfigHandling;
            if (agilentStatusUI == null)
            {
                return;
            }
            try
            {
                var response = UnFormatDriverResponse(param.Data);
                if (response != m_currentConfiguration)
                {
                    m_currentConfiguration = response;
                    agilentStatusUI.UpdateConfiguration(response);
                }
            }
            catch (EmptyResponseException)
            {
                // When the request command is not supported, we return empty response, 
                // we simply ignore empty response.
            }
            catch (Exception e)
            {
                logger.Fatal(e);
            }
        }

        /// <summary>
        /// A value without data leaves the flag unchanged. Example: 0 means disconnected and
        /// selects the offline status, while 1 or any other value selects live status.
        /// </summary>
        private void SetUpdateStatusSettings()
        {
            var connected = m_ConnectedValue.Value;
            if (connected.HasValue)
            {
                if (m_ConnectedValue.Value == 0 ) // NOT connected
                {
                    m_SetOfflineStatus = true;
                }
                else
                {
                    m_SetOfflineStatus = false;
                }
            }
        }

        /// <summary>
        /// Example: a requested name "Foo, Version=..., Culture=neutral" becomes "Foo.dll" in the
        /// directory read from the registry. A missing directory or any failure returns null, so
        /// the runtime continues its own failure handling.
        /// </summary>
        static Assembly ICFResolveEventHandler(object sender, ResolveEventArgs args)
        {
            try
            {
                string assemblyName = args.Name.Split(new char[] { ',' })[0] + ".dll";
                string assemblyPath = string.Empty;

                assemblyPath = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Agilent Technologies\InstrumentControlFramework\Inst1\", "INSTALLATIONDIRECTORY", "") as string;
                if (string.IsNullOrEmpty(assemblyPath))
                {
                    return null;
                }
                // Trailing directory separators are trimmed from the combined path before loading.
                string destFileName = Path.Combine(assemblyPath, assemblyName).TrimEnd(new char[] { Path.DirectorySeparatorChar });

                Assembly myAssembly = Assembly.LoadFrom(destFileName);

                return myAssembly;
            }
            catch
            {
                return null;
            }
        } 

        /// <summary>
        /// The data service wraps sendReceive, and the direct-control service wraps
        /// executeDirectCommand; both are attached before EndInit. A status UI lacking one of the
        /// cast interfaces throws InvalidCastException, which the background wrapper catches.
        /// </summary>
        public void InitializeICFStatusUI(StatusUI statusUI, Func<string, string> sendReceive, Func<string, string> executeDirectCommand)
        {
            DriverData driverData = new DriverData(new SendReceiveProvider(sendReceive));
            ((IICDataServiceConsumer)statusUI).SetDataService(driverData);
            ((IICDirectControlServiceConsumer)statusUI).SetDirectControlService(new DirectControlServiceProvider(executeDirectCommand));

            ((IICInit)statusUI).EndInit();
        }

        /// <summary>
        /// Runs on the UI thread through Invoke and removes the please-wait or error label. If the
        /// control was disposed during initialization, adding is skipped, and layout is resumed
        /// either way.
        /// </summary>
        private void AddStatusUIControl(UserControl statusUI)
        {
            this.SuspendLayout();
            this.Controls.Clear();
            try
            {
                statusUI.Dock = DockStyle.Fill;
                statusUI.Location = new System.Drawing.Point(0, 0);
                statusUI.Name = "StatusUI";
                statusUI.TabIndex = 0;

                this.Controls.Add(statusUI);
            }
            catch (ObjectDisposedException)
            {
                // if control already disposed: simply don't add it to the parent
            }
            this.ResumeLayout();
        }
    }
}
