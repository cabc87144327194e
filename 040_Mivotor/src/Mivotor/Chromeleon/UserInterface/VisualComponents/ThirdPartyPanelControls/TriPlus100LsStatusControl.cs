/*
 * Hosts an instrument status monitor view inside a panel control and keeps it in step with the
 * panel's symbol table. When the symbol table changes, CollectDataWrapper looks up the driver
 * device and reads its connected, instrument-ID and server-address symbols. It then creates, keeps
 * or rebuilds the StatusMonitorView, and CreateStatusUI configures the view's router address and
 * docks it in place of any message label. The device's Connected value drives
 * SetUpdateStatusSettings, which initializes or shuts down the view, while changes in who controls
 * the instrument toggle the view's Enabled state. ShowIf and EnableIf expressions take this
 * control as their visibility and enablement target, and the remaining members serve designer
 * hosting and serialization.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Xml;
using System.Linq;

using Agilent.InstrumentControl;

using log4net;

using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Views;

using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// Panel control showing the status view; the attributes register it with the designer, the
    /// toolbox and data-contract serialization, with GetKnownTypes named as the known-types hook.
    /// </summary>
    [TypeConverter(typeof(PropertiesDeluxeHideTypeConverter))]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [Designer(typeof(PanelControlDesigner))]
    [GlobalizedType(ResourceAssemblyName = "Mivotor.PanelControls.dll", BaseName = "Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.PanelControlResources", DisplayNameId = "TriPlus100LstatusControlName")]
    [ToolboxBitmap(typeof(ResFinder), "Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Resources.PanelControlTriPlus100LS.bmp")]
    public class TriPlus100LsStatusControl : UserControl, IControlCmSerializable, IHostableControl, ICmSerializable, IPanelControl, IControlVisible, IControlEnabled, ICmExtensibleDataObject, INeedsPanelInfo, ISymbolMacros
    {
        #region private fields
        /// <summary>
        /// Provider named by each wrapped base property below; it marks every one of them browsable
        /// so they appear in the property grid.
        /// </summary>
        public static void CustomPropertyAttributesProvider(PropertyAttributes attributes)
        { attributes.IsBrowsable = true; }

        /// <summary>
        /// This and the following base-class wrappers only attach globalized names, categories and
        /// the browsable provider; each getter and setter passes straight through to the base
        /// control.
        /// </summary>
        [DefaultValue(true)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "TabStopDisplayName", DescriptionId = "TabStopDescription", CategoryId = "BehaviorCategory")]
        public virtual new bool TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }


        /// <summary>
        /// MinimumSize is the only one of these wrappers marked CmDataMember.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "MinimumSizeDisplayName", DescriptionId = "MinimumSizeDescription", CategoryId = "LayoutCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        public override Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = value; }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "SizeDisplayName", DescriptionId = "SizeDescription", CategoryId = "LayoutCategory")]
        public virtual new Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "ForeColorDisplayName", DescriptionId = "ForeColorDescription", CategoryId = "AppearanceCategory")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        [DefaultValue(AnchorStyles.Top | AnchorStyles.Left)]
        [GlobalizedProperty(DisplayNameId = "AnchorDisplayName", DescriptionId = "AnchorDescription", CategoryId = "LayoutCategory")]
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

        [GlobalizedProperty(DisplayNameId = "BackColorDisplayName", DescriptionId = "BackColorDescription", CategoryId = "AppearanceCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [GlobalizedProperty(DisplayNameId = "DockDisplayName", DescriptionId = "DockDescription", CategoryId = "LayoutCategory")]
        [DefaultValue(typeof(DockStyle), "None")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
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
        /// Panel font kept as a serialization adapter; it is created on first read and freed in
        /// Dispose.
        /// </summary>
        private FontSerializationAdapter m_NonParentFont;

        [CmDataMember(MemberName = "NonParentFont")]
        private FontSerializationAdapter FontAdapter
        {
            get
            {
                // The first read, including one made while serializing, creates an adapter around
                // the helper's default font, so the getter never returns null.
                if (m_NonParentFont == null)
                {
                    m_NonParentFont = new FontSerializationAdapter(PanelControlHelper.DefaultFont);
                }
                return m_NonParentFont;
            }
            set
            {
                // The field is passed by reference, so the helper itself replaces the stored
                // adapter.
                PanelControlHelper.AssignFontAdapter(ref m_NonParentFont, value);
            }
        }

        /// <summary>
        /// Enablement expression; this control is registered as its ControlEnabled target only
        /// outside design mode.
        /// </summary>
        PanelControlConditionalExpression m_EnableIf;

        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "EnableIfDisplayName", DescriptionId = "EnableIfDescription", CategoryId = "BehaviorCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual PanelControlConditionalExpression EnableIf
        {
            get
            {
                // A missing expression is created through the setter rather than the field, so the
                // new instance is wired to this control as well.
                if (m_EnableIf == null)
                {
                    EnableIf = new PanelControlConditionalExpression();
                }
                return m_EnableIf;
            }
            set
            {
                // Assigning the same instance again does nothing; a different one first detaches
                // the old expression so it no longer targets this control.
                if (value != m_EnableIf)
                {
                    if (m_EnableIf != null)
                    {
                        m_EnableIf.ControlEnabled = null;
                    }

                    m_EnableIf = value;

                    // In the designer the expression is stored for saving but not attached, so it
                    // cannot change this control there.
                    if (!DesignMode && m_EnableIf != null)
                    {
                        m_EnableIf.ControlEnabled = this;
                    }
                }
            }
        }

        /// <summary>
        /// Visibility expression; it follows the same lazy-create and attach/detach rules as
        /// EnableIf, with this control as its ControlVisible target.
        /// </summary>
        PanelControlConditionalExpression m_ShowIf;
        [GlobalizedProperty(DisplayNameId = "ShowIfDisplayName", DescriptionId = "ShowIfDescription", CategoryId = "BehaviorCategory")]
        [CmDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual PanelControlConditionalExpression ShowIf
        {
            get
            {
                if (m_ShowIf == null)
                {
                    ShowIf = new PanelControlConditionalExpression();
                }
                return m_ShowIf;
            }
            set
            {
                if (value != m_ShowIf)
                {
                    if (m_ShowIf != null)
                    {
                        m_ShowIf.ControlVisible = null;
                    }

                    m_ShowIf = value;

                    if (!DesignMode && m_ShowIf != null)
                    {
                        m_ShowIf.ControlVisible = this;
                    }
                }
            }
        }

        /// <summary>
        /// Designer host wrapper, owner panel set through INeedsPanelInfo, extension data exposed
        /// through ICmExtensibleDataObject, and a flag that lets Dispose run its cleanup once.
        /// </summary>
        DesignerHostWrapper m_DesignerHost;
        IControlPanel m_OwnerPanel;
        CmExtensionDataObject m_ExtensionData;
        bool m_Disposed;

        // Monitor
        private const string StrGetOfflineStatus = "GetOfflineStatus";
        /// <summary>
        /// The polling keyword is wrapped by FormatDriverRequest in the constructor to fill
        /// GetStatusCommand.
        /// </summary>
        private const string StrPollingUpdateStatus = "PollingUpdateStatus";

        /// <summary>
        /// Readonly, so it can be set only here or in a constructor.
        /// </summary>
        private readonly string GetStatusCommand = null;

        /// <summary>
        /// Driver device found by CollectData, and the online Connected value whose changes re-run
        /// SetUpdateStatusSettings.
        /// </summary>
        ISymbol m_Device;
        INumericValue m_ConnectedValue;
        /// <summary>
        /// Hosted status view; read and written through StatusUI under m_StatusUILock.
        /// </summary>
        private StatusMonitorView m_StatusUI = null;
        private object m_StatusUILock = new object();
        private Label m_ErrorLabel;
        private IInstrument m_MyInstrument = null;
        private object m_MyInstrumentLock = new object();
        /// <summary>
        /// ResetStatusUI sets this back to true, so a rebuilt view is initialized again on the next
        /// nonzero Connected reading.
        /// </summary>
        private bool m_SetOfflineStatus = true;
        /// <summary>
        /// Server address and instrument ID the current view was built with; CollectData compares
        /// new readings against them to decide whether to rebuild.
        /// </summary>
        private string m_ServerName = "localhost";
        private int m_InstID;
        /// <summary>
        /// View ID drawn once per control in the constructor and passed into the view's
        /// environment.
        /// </summary>
        private int m_ViewID;

        /// <summary>
        /// The lock covers only reading or replacing the reference; it is not held while callers
        /// use the view.
        /// </summary>
        private StatusMonitorView StatusUI
        {
            get
            {
                lock (m_StatusUILock)
                {
                    return m_StatusUI;
                }
            }
            set
            {
                lock (m_StatusUILock)
                {
                    m_StatusUI = value;
                }
            }
        }

        /// <summary>
        /// Setting the instrument re-evaluates the view's Enabled state while the lock is held;
        /// UpdateStatusUIEnabled reads MyInstrument again, which works because a C# lock can be
        /// re-entered by the same thread.
        /// </summary>
        private IInstrument MyInstrument { get { lock (m_MyInstrumentLock) { return m_MyInstrument; } } set { lock (m_MyInstrumentLock) { m_MyInstrument = value; UpdateStatusUIEnabled(); } } }

        private static readonly ILog logger = LogManager.GetLogger(typeof(TriPlus100LsStatusControl));
        #endregion

        #region construction / initialization

        /// <summary>
        /// Sets up a hidden, double-buffered 750 by 300 control that stays hidden until SetVisible
        /// is called.
        /// </summary>
        public TriPlus100LsStatusControl()
        {
            // create host wrapper
            m_DesignerHost = new DesignerHostWrapper(this);

            // initialize fields that come from base classes

            // size
            AutoSize = false;
            DoubleBuffered = true;

            // enable
            Visible = false;

            // colors
            BackColor = Color.FromKnownColor(KnownColor.Control);

            Size = new Size(750,300);


            // Built here because the readonly field can only be assigned in a constructor.
            GetStatusCommand = FormatDriverRequest(StrPollingUpdateStatus);

            // Seeded from the low 32 bits of the tick count; Next(1, 1000) returns 1 to 999, so
            // two panels can still draw the same ID.
            Random rnd = new Random((int)DateTime.Now.Ticks);
            m_ViewID = rnd.Next(1,1000);

            this.SizeChanged += new EventHandler(TriPlus100LStatusControl_SizeChanged);
        }

        /// <summary>
        /// Hides and reshows the hosted view after each resize so it is drawn again at the new
        /// size.
        /// </summary>
        void TriPlus100LStatusControl_SizeChanged(object sender, EventArgs e)
        {
            if (StatusUI != null)
            {
                StatusUI.Visible = false;
                StatusUI.Visible = true;
            }
        }

        #region PanelControl interface

        /// <summary>
        /// CollectDataWrapper rebuilds or keeps the view before the expressions get the new table;
        /// any exception is reported here instead of reaching the caller.
        /// </summary>
        void IPanelControl.OnSymbolTableChanged(object sender, SymbolTableChangedEventArgs args)
        {
            // Events after disposal are ignored so no view is built on a disposed control.
            if (IsDisposed)
            {
                return;
            }

            try
            {
                // refresh ShowIf, EnableIf expression proxies (symbol table only)
                CollectDataWrapper(args.SymbolTable);
                ShowIf.SymbolTable = args.SymbolTable;
                EnableIf.SymbolTable = args.SymbolTable;
            }
            catch (Exception e)
            {
                ChromeleonExceptionHandler.ReportError(e);
            }
        }

        void IPanelControl.OnMacrosChanged(object sender, DataEventArgs<PanelMacrosDictionary> args)
        {
            // A null macro dictionary leaves the expressions' current macros in place.
            if (args.Data != null)
            {
                ShowIf.SymbolMacros = args.Data;
                EnableIf.SymbolMacros = args.Data;
            }
        }

        /// <summary>
        /// Parent link and parent font changes need no action here.
        /// </summary>
        void IPanelControl.OnParentLinkChanged(object sender, ParentLinkChangedEventArgs args)
        {
        }

        void IPanelControl.OnParentFontChanged(object sender, EventArgs args)
        {
        }

        #endregion PanelControl interface

        #region IDisposable + properties

        /// <summary>
        /// Cleanup runs once; managed teardown detaches both expressions, unhooks the Connected and
        /// instrument handlers and shuts the view down before the base disposes child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (m_Disposed == false)
            {
                if (disposing == true)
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

                    // Monitor
                    if (m_ConnectedValue != null)
                    {
                        m_ConnectedValue.PropertyChanged -= new PropertyChangedEventHandler(OnConnectedValueChanged);
                        m_ConnectedValue = null;
                    }

                    if (MyInstrument != null)
                    {
                        MyInstrument.PropertyChanged -= new PropertyChangedEventHandler(Instrument_PropertyChanged);
                        // Goes through the setter, which also runs UpdateStatusUIEnabled; with a
                        // null instrument that changes nothing.
                        MyInstrument = null;
                    }

                    ResetStatusUI();
                }

                base.Dispose(disposing);

                // Runs whether or not disposing is true.
                if (m_NonParentFont != null)
                {
                    PanelControlHelper.DisposeFont(m_NonParentFont);
                }

                m_Disposed = true;
            }
        }

        #endregion IDisposable + properties

        #region INeedsPanelInfo

        /// <summary>
        /// IOwnerPanel object for IPanelControl objects. Needed for serialization.
        /// </summary>
        [CmDataMember]
        IControlPanel INeedsPanelInfo.OwnerPanel
        {
            get { return m_OwnerPanel; }
            // In design mode, an owner with a known instrument makes CollectDataWrapper run on its
            // symbol table right away; outside design mode this setter only stores the panel.
            set
            {
                m_OwnerPanel = value;

                if (m_OwnerPanel != null && m_OwnerPanel.Instrument != null && DesignMode)
                {
                    CollectDataWrapper(m_OwnerPanel.Instrument.SymbolTable);
                }

            }
        }

        #endregion INeedsPanelInfo

        #region serialization

        /// <summary>
        /// Known-types hook named in the CmDataContract attribute; it lists this control's own type
        /// only.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type> { typeof(TriPlus100LsStatusControl) };
        }

        /// <summary>
        /// Child controls are saved and restored through the helper; entries of unknown type come
        /// back as UnknownControl, and the setter passes the current designer host.
        /// </summary>
        [CmDataMember(MemberName = "Controls", SerializeUnknownTypeAs = typeof(UnknownControl))]
        private List<IControlCmSerializable> SerializableControls
        {
            get
            {
                return ControlSerializationHelper.GetSerializableControls(this);
            }
            set
            {
                ControlSerializationHelper.SetSerializableControls(this, value, m_DesignerHost.Host);
            }
        }

        /// <summary>
        /// Identifier written for this control type; derived classes can override it.
        /// </summary>
        protected virtual string SerializationId
        {
            get { return "TriPlus100LsPanel"; }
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
        /// Reading and writing cover the helper's standard control properties; the explicit
        /// interface members forward to these virtual ones so derived classes can extend them.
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

        #endregion serialization

        #region ISetVisibleEnabled

        /// <summary>
        /// In design mode the control always shows, whatever the condition.
        /// </summary>
        public void SetVisible(bool condition)
        {
            if (this.DesignMode)
            {
                this.Visible = true;
            }
            else
            {
                this.Visible = condition;
            }
        }

        /// <summary>
        /// In design mode the control always stays enabled, whatever the condition.
        /// </summary>
        public void SetEnabled(bool condition)
        {
            if (this.DesignMode)
            {
                this.Enabled = true;
            }
            else
            {
                this.Enabled = condition;
            }
        }


        /// <summary>
        /// Designer-style setup that applies this type's resources to the control itself.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TriPlus100LsStatusControl));
            this.SuspendLayout();
            // 
            // TriPlus100LSStatusControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "TriPlus100LSStatusControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }


        #endregion ISetVisibleEnabled

        #region UI View Handling

        /// <summary>
        /// The message label and status view added by this class also pass through this override.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            // PanelControl is not supposed to hold any elements
            PanelControlHelper.PreventAddingPanelControlAsChild(this, e);
            base.OnControlAdded(e);
        }

        /// <summary>
        /// Macro lookup for ISymbolMacros is delegated to the helper with this control as context.
        /// </summary>
        public bool TryGetValue(string macro, out string expression)
        {
            return PanelControlHelper.TryGetMacroExpression(this, macro, out expression);
        }


        private void CollectDataWrapper(ISymbolTable symbolTable)
        {
            try
            {
                // this can fail, so just catch the exception to insure
                // panel visibility is always the last thing attempted.
                CollectData(symbolTable);
            }
            catch (Exception ex)
            {
                // The error text replaces whatever the control showed, including a status view
                // that was already docked.
                LogUtility.LogError(ex);
                SetErrorLabel(TriPlus100LsResources.Err_LoadingTriPlus100Ls);
            }
        }

        /// <summary>
        /// Any earlier Connected value is unhooked first, so repeated symbol table changes leave at
        /// most one handler from this method.
        /// </summary>
        private void CollectData(ISymbolTable symbolTable)
        {
            if (m_ConnectedValue != null)
            {
                m_ConnectedValue.PropertyChanged -= new PropertyChangedEventHandler(OnConnectedValueChanged);
                m_ConnectedValue = null;
            }

            if ( symbolTable != null )
            {
                // get the driver ID device 
                m_Device = SymbolHelper.GetDriverIDDevice(symbolTable, "Brimerel.TriPlus100LS");

                // Without a driver device the control shows an error and drops any existing view.
                if ( m_Device == null )
                {
                    SetErrorLabel(TriPlus100LsResources.Err_EmptyDevice);
                    ResetStatusUI();
                }
                else
                {
                    // get the connected status
                    INumericProperty symConnected = m_Device.Child("Connected") as INumericProperty;

                    if (symConnected != null)
                    {
                        // Only the online value is watched; if the symbol or its value is missing,
                        // m_ConnectedValue stays null and SetUpdateStatusSettings does nothing.
                        m_ConnectedValue = symConnected.OnlineSymbolValue as INumericValue;

                        if (m_ConnectedValue != null)
                        {
                            m_ConnectedValue.PropertyChanged += new PropertyChangedEventHandler(OnConnectedValueChanged);
                        }
                    }

                    // The instrument ID defaults to 0 when the symbol or its value is missing; the
                    // numeric value is cast to int, dropping any fractional part.
                    INumericProperty symInstID = m_Device.Child("InstID") as INumericProperty;
                    int instID = 0;
                    if (symInstID != null && symInstID.OnlineSymbolValue is INumericValue && (symInstID.OnlineSymbolValue as INumericValue).Value != null)
                    {
                        instID = (int)((symInstID.OnlineSymbolValue as INumericValue).Value.Value);
                    }

                    IStringProperty symServerName = m_Device.Child("ServerAddress") as IStringProperty;

                    // The server address defaults to an empty string when the symbol or its online
                    // value is missing.
                    string serverName = "";
                    if (symServerName != null && symServerName.OnlineSymbolValue != null)
                    {
                        serverName = symServerName.OnlineSymbolValue.BindingValue;
                    }

                    LogUtility.LogMessage("TriPlus100LsStatusControl::CollectData - InstID:" + instID + " ViewID:" + m_ViewID);
                    // First build: record the readings, then create the view with them.
                    if (StatusUI == null)
                    {
                        m_InstID = instID;
                        m_ServerName = serverName;

                        CreateStatusUI();
                    }
                    else
                    {
                        // Example: a view built for InstID 2 on server A is kept while readings
                        // stay 2 and A; a reading of 3 shuts down and disposes it and builds a new
                        // view for 3.
                        if(instID != m_InstID || serverName != m_ServerName)
                        {
                            LogUtility.LogMessage("TriPlus100LsStatusControl::CollectData - InstID:" + instID + " ViewID:" + m_ViewID + " - InstID changed or ServerName changed");
                            ResetStatusUI();

                            m_InstID = instID;
                            m_ServerName = serverName;

                            CreateStatusUI();
                        }
                        else
                        {
                            LogUtility.LogMessage("TriPlus100LsStatusControl::CollectData - InstID:" + m_InstID + " ViewID:" + m_ViewID + " - Same StatusUI created");
                        }
                    }

                    // Both run on every pass that finds a device, so the enabled and online states
                    // are reapplied even when the view was kept.
                    UpdateStatusUIEnabled();
                    SetUpdateStatusSettings();
                }
            }
            else
            {
                // A null symbol table clears the device and drops the view without showing an
                // error.
                m_Device = null;

                ResetStatusUI();
            }

            // Runs on every path, including a null symbol table, so the instrument reference is
            // refreshed whenever data is collected.
            if (m_OwnerPanel != null)
            {
                MyInstrument = m_OwnerPanel.Instrument;

                if (MyInstrument != null)
                {
                    // Removing before adding keeps the handler from being attached twice to the
                    // same instrument when CollectData runs again.
                    MyInstrument.PropertyChanged -= Instrument_PropertyChanged;
                    MyInstrument.PropertyChanged += Instrument_PropertyChanged;
                }

            }
        }

        /// <summary>
        /// Builds a view for the 100 model type, stores it, then configures and docks it;
        /// Initialize is not called here but by SetUpdateStatusSettings once Connected reads
        /// nonzero.
        /// </summary>
        private void CreateStatusUI()
        {
            LogUtility.LogMessage("TriPlus100LsStatusControl::CollectData - InstID:" + m_InstID + " ViewID:" + m_ViewID + " - Create StatusUI()");

            StatusMonitorView statusUI = new StatusMonitorView();
            statusUI.TriPlusType = (int)Brimerel.TriPlusII.DataObjects.eTriPlusType.TriPlus100;
            StatusUI = statusUI;

            BackgroundTriPlus100LSInitializationWrapper();
        }


        /// <summary>
        /// Does nothing when no view exists; otherwise the view is shut down, disposed and dropped,
        /// and the offline flag returns to true so the next view starts offline.
        /// </summary>
        private void ResetStatusUI()
        {
            if (StatusUI != null)
            {
                StatusUI.Shutdown();
                StatusUI.Dispose();
                StatusUI = null;
                m_SetOfflineStatus = true;
            }
        }

        /// <summary>
        /// The wait message replaces the current content first; AddStatusUIControl then clears it
        /// and docks the view, and on an error the loading-error text replaces it instead.
        /// </summary>
        private void BackgroundTriPlus100LSInitializationWrapper()
        {
            try
            {
                SetErrorLabel(TriPlus100LsResources.Info_PleaseWait);

                BackgroundTriPlus100LSInitialization();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                SetErrorLabel(TriPlus100LsResources.Err_LoadingTriPlus100Ls);
            }
        }

        private void BackgroundTriPlus100LSInitialization()
        {
            // The router port is 63000 plus the instrument ID; for example InstID 5 on server host
            // gives RouterAddress host:63005.
            int port = 63000 + m_InstID;

            // Make sure we're processing the calls on the UI thread.
            if (InvokeRequired)
            {
                // Off the UI thread each setting is marshalled by its own synchronous Invoke, in
                // the same order as the direct branch, and the view is docked last.
                Invoke(new Action<int>((arg) => {
                    StatusUI.AppEnvironment.InstID = arg;
                }), m_InstID);
                Invoke(new Action<int>((arg) => {
                    StatusUI.AppEnvironment.ViewID = arg;
                }), m_ViewID);
                Invoke(new Action<bool>((arg) => {
                    StatusUI.IsSingleton = arg;
                }), false);
                Invoke(new Action<string>((arg) => {
                    StatusUI.RouterAddress = arg;
                }), m_ServerName + ":" + port.ToString());

                Invoke(new Action<UserControl>(AddStatusUIControl), StatusUI);
            }
            else
            {
                // On the UI thread the same four settings are applied directly before docking.
                StatusUI.AppEnvironment.InstID = m_InstID;
                StatusUI.AppEnvironment.ViewID = m_ViewID;
                StatusUI.IsSingleton = false;
                StatusUI.RouterAddress = m_ServerName + ":" + port.ToString();

                AddStatusUIControl(StatusUI);
            }
        }

        /// <summary>
        /// Only changes in who controls the instrument matter; other property changes are ignored.
        /// </summary>
        private void Instrument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ( e.PropertyName == InstrumentPropertyNames.Controlled || e.PropertyName == InstrumentPropertyNames.UserWithControl )
            {
                UpdateStatusUIEnabled();
            }
        }

        /// <summary>
        /// Each reference is read once under its own lock. Example: with UserWithControl empty the
        /// view is enabled; when another user holds control and this client does not, it is
        /// disabled; in design mode it is always disabled.
        /// </summary>
        private void UpdateStatusUIEnabled()
        {
            UserControl statusUI = StatusUI;
            IInstrument myInstrument = MyInstrument;
            if( statusUI != null && myInstrument != null )
            {
                statusUI.Enabled = !DesignMode && (myInstrument.Controlled || string.IsNullOrEmpty(myInstrument.UserWithControl));
            }
        }

        /// <summary>
        /// Each change of the Connected value re-runs the online/offline switch.
        /// </summary>
        void OnConnectedValueChanged(object sender, PropertyChangedEventArgs e)
        {
            SetUpdateStatusSettings();
        }

        /// <summary>
        /// Off the UI thread it waits up to 51 sleeps of 100 ms, about 5.1 seconds, for a window
        /// handle because Invoke needs one; after the 51st sleep the message is only logged, even
        /// if the handle appeared during that last sleep.
        /// </summary>
        private void SetErrorLabel(string message)
        {
            try
            {
                if (InvokeRequired)
                {
                    int retryCount = 0;
                    while (!IsHandleCreated && retryCount <= 50)
                    {
                        retryCount++;
                        System.Threading.Thread.Sleep(100);
                    }
                    if (retryCount <= 50)
                    {
                        Invoke(new Action<string>(SetErrorLabelWorker), message);
                    }
                    else
                    {
                        logger.Error("No Handle has been created to post error message");
                        logger.Error(message);
                    }
                }
                else
                {
                    SetErrorLabelWorker(message);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from Invoke, is logged rather than passed to the
                // caller.
                logger.Fatal(ex);
            }
        }

        /// <summary>
        /// Replaces all child controls, including a docked status view, with a centered fill label;
        /// the view stays referenced by StatusUI, so ResetStatusUI can still shut it down.
        /// </summary>
        private void SetErrorLabelWorker(string message)
        {
            Controls.Clear();
            m_ErrorLabel = new Label();
            m_ErrorLabel.Dock = DockStyle.Fill;
            m_ErrorLabel.TextAlign = ContentAlignment.MiddleCenter;
            m_ErrorLabel.Text = message;
            Controls.Add(m_ErrorLabel);
        }


        /// <summary>
        /// Overload that sends the request through the current instrument.
        /// </summary>
        private string RequestExternalDriverData(string request)
        {
          return RequestExternalDriverData(MyInstrument, request);
        }

        /// <summary>
        /// The request is wrapped as CustomXML, sent under the device name, and only the Success
        /// text of the reply is returned; an empty reply or one without Success throws
        /// EmptyResponseException.
        /// </summary>
        private string RequestExternalDriverData(IInstrument instrument, string request)
        {

          string requestValue = FormatDriverRequest(request);

          string response = instrument.RequestExternalDriverData(m_Device.Name, requestValue);

          return UnFormatDriverResponse(response);
        }


        /// <summary>
        /// Produces a Root element holding one CustomXML element whose text is the request; setting
        /// InnerText escapes any markup characters in the request.
        /// </summary>
        private static string FormatDriverRequest(string request)
        {
          XmlDocument xmlDoc = new XmlDocument();
          XmlElement rootNode = xmlDoc.CreateElement("Root");
          XmlElement customXmlNode = xmlDoc.CreateElement("CustomXML");
          customXmlNode.InnerText = request;

          rootNode.AppendChild(customXmlNode);
          xmlDoc.AppendChild(rootNode);

          return xmlDoc.OuterXml;
        }

        /// <summary>
        /// With XmlResolver null no external resources are fetched while parsing; the first Success
        /// element anywhere supplies the text, a null, empty or Success-less reply throws
        /// EmptyResponseException, and malformed XML lets the XmlException from LoadXml escape.
        /// </summary>
        private static string UnFormatDriverResponse(string response)
        {
          if (!string.IsNullOrEmpty(response))
          {
            XmlDocument xmlResponseDoc = new XmlDocument();
            xmlResponseDoc.XmlResolver = null;
            xmlResponseDoc.LoadXml(response);
            XmlNode responseNode = xmlResponseDoc.SelectSingleNode("//Success");

            if (responseNode != null)
            {
              return responseNode.InnerText;
            }
          }

          throw new EmptyResponseException();
        }


        /// <summary>
        /// Status messages are parsed only while online; replies without a Success element are
        /// skipped silently and any other error is logged.
        /// </summary>
        public void OnNewStatus(object sender, DataEventArgs<string> param)
        {
            try
            {
                if (!m_SetOfflineStatus)
                {
                    UnFormatDriverResponse(param.Data);
                }
            }
            catch (EmptyResponseException)
            { }
            catch(Exception ex)
            {
                logger.Fatal(ex);
            }
        }

        private void SetUpdateStatusSettings()
        {
            // Nothing happens without a connected value or its reading. Only a change between zero
            // and nonzero acts: zero shuts the status view down once, and nonzero initializes it
            // once. m_SetOfflineStatus starts true, so the first nonzero reading initializes.
            if (m_ConnectedValue != null && m_ConnectedValue.Value.HasValue)
            {
                if (m_ConnectedValue.Value.Value == 0)
                {
                    if (!m_SetOfflineStatus)
                    {
                        m_SetOfflineStatus = true;

                        if (m_StatusUI != null)
                        {
                            m_StatusUI.Shutdown();
                        }
                    }
                }
                else if (m_SetOfflineStatus)
                {
                    m_SetOfflineStatus = false;

                    if (m_StatusUI != null)
                    {
                        m_StatusUI.Initialize();
                    }
                }
            }
        }


        /// <summary>
        /// Layout is suspended while the old content is cleared and the view is docked to fill the
        /// control, so both changes are laid out together on ResumeLayout.
        /// </summary>
        private void AddStatusUIControl(UserControl statusUI)
        {
            SuspendLayout();

            Controls.Clear();

            // 
            // StatusUI
            // 
            statusUI.Dock = System.Windows.Forms.DockStyle.Fill;
            statusUI.Location = new System.Drawing.Point(0, 0);
            statusUI.Name = "StatusUI";
            statusUI.TabIndex = 0;

            Controls.Add(statusUI);

            ResumeLayout();
        }

        #endregion UI View Handling
        #endregion
    }
}
