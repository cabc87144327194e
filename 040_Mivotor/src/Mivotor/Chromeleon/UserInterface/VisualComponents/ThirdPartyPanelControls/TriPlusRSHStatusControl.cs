using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Serialization;

using log4net;

using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Views;

using Mivotor.Common.Globalization;
using System.Xml;
using Mivotor.Chromeleon.UserInterface.VisualComponents;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// This is the main control used on the Panel for the TriPlusRSH.
    /// This control hosts the TriPlusRSH status monitor view.
    /// </summary>
    [Designer(typeof(PanelControlDesigner))]
    [GlobalizedType(ResourceAssemblyName = "Mivotor.PanelControls.dll", BaseName = "Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.PanelControlResources", DisplayNameId = "TriPlusRSHStatusControlName")]
    [TypeConverter(typeof(PropertiesDeluxeHideTypeConverter))]
    [ToolboxBitmap(typeof(ResFinder), "Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Resources.PanelControlRSH.bmp")]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class TriPlusRSHStatusControl : UserControl, IControlCmSerializable, IHostableControl, ICmSerializable, IPanelControl, IControlVisible, IControlEnabled, ICmExtensibleDataObject, INeedsPanelInfo, ISymbolMacros
    {
        /// <summary>
        /// list of TriPlusRSH driver command
        /// </summary>
        private const string StrGetOfflineStatus    = "GetOfflineStatus";
        private const string StrPollingUpdateStatus = "PollingUpdateStatus";

        private object m_StatusUILock = new object();
        private object m_MyInstrumentLock = new object();
        private bool   m_SetOfflineStatus = true;
        private string m_ServerName = "localhost";
        private readonly string GetStatusCommand;

        private PanelControlConditionalExpression m_EnableIf;
        private PanelControlConditionalExpression m_ShowIf;

        private FontSerializationAdapter m_NonParentFont;
        private DesignerHostWrapper      m_DesignerHost;

        private IControlPanel m_OwnerPanel;

        private CmExtensionDataObject m_ExtensionData;
        private bool                  m_Disposed;

        private ISymbol                                     m_Device;
        private INumericValue                               m_ConnectedValue;
        private StatusMonitorView                           m_StatusUI;
        private IInstrument                                 m_MyInstrument;
        private Label                                       m_ErrorLabel;
        private int                                         m_InstID;
        private int                                         m_ViewID;

        private static readonly ILog logger = LogManager.GetLogger(typeof(TriPlusRSHStatusControl));

        /// <summary>
        /// Attribute Control's TabStop Property
        /// </summary>
        /// <param name="attributes"></param>
        public static void CustomPropertyAttributesProvider(Mivotor.Common.Globalization.PropertyAttributes attributes)
        {
            attributes.IsBrowsable = true;
        }

        /// <summary>
        /// Control's TabStop Property.
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "TabStopDisplayName", DescriptionId = "TabStopDescription", CategoryId = "BehaviorCategory")]
        [DefaultValue(true)]
        public virtual new bool TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }
                
        /// <summary>
        /// Control's MinimumSize Property. 
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "MinimumSizeDisplayName", DescriptionId = "MinimumSizeDescription", CategoryId = "LayoutCategory")]
        public override Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = value; }
        }

        /// <summary>
        /// Control's Size Property. 
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "SizeDisplayName", DescriptionId = "SizeDescription", CategoryId = "LayoutCategory")]
        public virtual new Size Size
        {
            get { return base.Size; }
            set
            {
                base.Size = value;
            }
        }

        /// <summary>
        /// Control's ForeColor Property
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "ForeColorDisplayName", DescriptionId = "ForeColorDescription", CategoryId = "AppearanceCategory")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        /// <summary>
        ///  Control's Anchor Property
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "AnchorDisplayName", DescriptionId = "AnchorDescription", CategoryId = "LayoutCategory")]
        [DefaultValue(AnchorStyles.Top | AnchorStyles.Left)] 
        public override AnchorStyles Anchor
        {
            get { return base.Anchor; }
            set { base.Anchor = value; }
        }

        /// <summary>
        /// Control's Location Property
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "LocationDisplayName", DescriptionId = "LocationDescription", CategoryId = "LayoutCategory")]
        public virtual new Point Location
        {
            get { return base.Location; }
            set 
            {
                base.Location = value; 
            }
        }

        /// <summary>
        /// Control's BackColor Property
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "BackColorDisplayName", DescriptionId = "BackColorDescription", CategoryId = "AppearanceCategory")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        /// <summary>
        /// Control's Dock property
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "DockDisplayName", DescriptionId = "DockDescription", CategoryId = "LayoutCategory")]
        [DefaultValue(DockStyle.None)]
        public override DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        /// <summary>
        /// Control's TabIndex property
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "TabIndexDisplayName", DescriptionId = "TabIndexDescription", CategoryId = "BehaviorCategory")]
        public virtual new int TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }

        /// <summary>
        /// Preserved font for non-parent controls
        /// </summary>
        [CmDataMember(MemberName = "NonParentFont")]
        private FontSerializationAdapter FontAdapter
        {
            get
            {
                if (m_NonParentFont == null)
                {
                    m_NonParentFont = new FontSerializationAdapter(PanelControlHelper.DefaultFont);
                }
                return m_NonParentFont;
            }
            set { PanelControlHelper.AssignFontAdapter(ref m_NonParentFont, value); }
        }

        /// <summary>
        /// Control should be enabled only if all specified conditions are satisfied
        /// </summary>
        [CmDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "EnableIfDisplayName", DescriptionId = "EnableIfDescription", CategoryId = "BehaviorCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual PanelControlConditionalExpression EnableIf
        {
            get
            {
                if (m_EnableIf == null)
                {
                    // Note: Property getters are called for every single property
                    // of the control whenever the panel save occurs. Therefore,
                    // the setter may be called for disposed controls (and
                    // initialize its children).
                    EnableIf = new PanelControlConditionalExpression();
                }
                return m_EnableIf;
            }
            set
            {
                if (value != m_EnableIf)
                {
                    // The old expression is detached so that it no longer drives this control.
                    if (m_EnableIf != null) m_EnableIf.ControlEnabled = null;

                    m_EnableIf = value;

                    // In design mode the expressions are not wired to the control, so conditions
                    // never hide or disable it in the designer.
                    if (!DesignMode && m_EnableIf != null)
                    {
                        m_EnableIf.ControlEnabled = this;
                    }
                }
            }
        }

        /// <summary>
        /// Control should be visible only if all specified conditions are satisfied
        /// </summary>
        [CmDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "ShowIfDisplayName", DescriptionId = "ShowIfDescription", CategoryId = "BehaviorCategory")]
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
                if (value != m_ShowIf )
                {
                    // The old expression is detached so that it no longer drives this control's
                    // visibility.
                    if (m_ShowIf != null) m_ShowIf.ControlVisible = null;

                    m_ShowIf = value;

                    if (!DesignMode && m_ShowIf != null)
                    {
                        m_ShowIf.ControlVisible = this;
                    }
                }
            }
        }

        /// <summary>
        /// This is the statusUI object thread safe property
        /// </summary>
        private StatusMonitorView StatusUI
        {
            get
            {
                StatusMonitorView ret;
                lock (m_StatusUILock)
                {
                    ret = m_StatusUI;
                }
                return ret;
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
        /// This is the Chromeleon IInstrument object thread safe property
        /// </summary>
        private IInstrument MyInstrument
        {
            get
            {
                IInstrument ret;
                lock (m_MyInstrumentLock)
                {
                    ret = m_MyInstrument;
                }
                return ret;
            }
            set
            {
                lock (m_MyInstrumentLock)
                {
                    m_MyInstrument = value;
                    // The enabled state is refreshed while the instrument lock is held.
                    // UpdateStatusUIEnabled then takes the StatusUI lock, so the locks are taken
                    // in the order instrument, then view.
                    UpdateStatusUIEnabled();
                }
            }
        }

        /// <summary>
        /// TriPlusRSHStatusControl constructor
        /// </summary>
        public TriPlusRSHStatusControl()
        {
            // Designer related code for serialization support
            m_DesignerHost = new DesignerHostWrapper(this);

            // TriPlusIStatusControl Control related code
            this.AutoSize = false;
            this.DoubleBuffered = true;
            this.Visible = false;
            this.BackColor = Color.FromKnownColor(KnownColor.Control);
            this.Size = new Size(750, 300);

            // The formatted polling command is built once. The same string is the key for
            // unsubscribing from the driver updates.
            this.GetStatusCommand = FormatDriverRequest(TriPlusRSHStatusControl.StrPollingUpdateStatus);

            // Generate a new ViewID for each control. This is an identifier of the TriPlusI Panels
            Random rnd = new Random((int)DateTime.Now.Ticks);
            // ViewID is in the range 1 to 999 and is seeded from the clock ticks. Two controls
            // created within the same tick get the same seed.
            m_ViewID = rnd.Next(1, 1000);

            // Update the control when the Size is changed.
            this.SizeChanged += new EventHandler(TriPlusRSHStatusControl_SizeChanged);
        }

        /// <summary>
        /// And update on the size.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TriPlusRSHStatusControl_SizeChanged(object sender, EventArgs e)
        {
            if (this.StatusUI != null)
            {
                // Hiding and then showing the hosted view on every resize makes it lay out again
                // at the new size.
                this.StatusUI.Visible = false;
                this.StatusUI.Visible = true;
            }
        }

        /// <summary>
        /// Handle symbol table changed event
        /// </summary>
        void IPanelControl.OnSymbolTableChanged(object sender, SymbolTableChangedEventArgs args)
        {
            if (!IsDisposed)
            {
                try
                {
                    // The device is looked up before the expressions get the new table. A failure
                    // here is reported, and the expressions then keep their old table.
                    CollectDataWrapper(args.SymbolTable);
                    ShowIf.SymbolTable = args.SymbolTable;
                    EnableIf.SymbolTable = args.SymbolTable;
                }
                catch (Exception ex)
                {
                    ChromeleonExceptionHandler.ReportError(ex);
                }
            }
        }

        /// <summary>
        /// Handle macros changed event
        /// </summary>
        void IPanelControl.OnMacrosChanged(object sender, DataEventArgs<PanelMacrosDictionary> args)
        {
            // A null macro set is ignored, and the previous macros stay in effect.
            if (args.Data != null)
            {
                ShowIf.SymbolMacros = args.Data;
                EnableIf.SymbolMacros = args.Data;
            }
        }

        /// <summary>
        /// Handle parent change event
        /// </summary>
        void IPanelControl.OnParentLinkChanged(object sender, ParentLinkChangedEventArgs args)
        {
        }

        /// <summary>
        /// Handle parent font changed event
        /// </summary>
        void IPanelControl.OnParentFontChanged(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Dispose this object. Handle the complex graph.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls harmless.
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

                    // Remove the events.
                    if (m_ConnectedValue != null)
                    {
                        // Unhook from the Connected value and the instrument before the view is
                        // torn down, so no late event reaches a disposed control.
                        m_ConnectedValue.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnConnectedValueChanged);
                        m_ConnectedValue = null;
                    }

                    if (this.MyInstrument != null)
                    {
                        this.MyInstrument.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.Instrument_PropertyChanged);
                        this.MyInstrument = null;
                    }

                    this.ResetStatusUI();
                }

                // The font adapter is released after the base dispose, on both the disposing and
                // the finalizer path.
                base.Dispose(disposing);

                // Dispose of the UI resources.
                if (this.m_NonParentFont != null)
                {
                    PanelControlHelper.DisposeFont(this.m_NonParentFont);
                }

                m_Disposed = true;
            }
        }

        /// <summary>
        /// Get/Set the owner panel of this control. This is used by the designer code.
        /// The OwnerPanel provides a handle to the IInstrument instance.
        /// </summary>
        IControlPanel INeedsPanelInfo.OwnerPanel
        {
            get
            {
                return m_OwnerPanel;
            }
            set
            {
                m_OwnerPanel = value;

                // In the designer mode collect the symbol (metadata) information
                // Needed to set the symbol path during design time.
                if ((m_OwnerPanel != null) && (m_OwnerPanel.Instrument != null) && DesignMode)
                {
                    CollectDataWrapper(m_OwnerPanel.Instrument.SymbolTable);
                }
            }
        }

        /// <summary>
        /// Get list of the types that are to be registered with the Cm serializer.
        /// The control is serialized when saving a panel.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            var types = new List<Type> { typeof(TriPlusRSHStatusControl) };
            return types;
        }

        /// <summary>
        /// Returns the serializable representation of child controls.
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
        /// Control name under which it will be serialized.
        /// </summary>
        protected virtual string SerializationId
        {
            get
            {
                return "TriPlusRSHPanel";
            }
        }

        string IControlCmSerializable.SerializationId
        {
            get
            {
                return this.SerializationId;
            }
        }

        /// <summary>
        /// Property for designer's host 
        /// </summary>
        protected virtual IDesignerHost DesignerHost
        {
            get
            {
                return m_DesignerHost.Host;
            }
            set
            {
                m_DesignerHost.Host = value;
            }
        }

        IDesignerHost IHostableControl.DesignerHost
        {
            get
            {
                return this.DesignerHost;
            }
            set
            {
                this.DesignerHost = value;
            }
        }

        /// <summary>
        /// Implementation of ICmSerializable.ReadFrom().
        /// </summary>
        /// <param name="source">Source of the serialization.</param>
        protected virtual void ReadFrom(ICmSerializationSource source)
        {
            // Read the base class properties.
            ControlSerializationHelper.ReadStandardControlProperties(this, source);
        }

        /// <summary>
        /// Implementation of ICmSerializable.ReadFrom().
        /// </summary>
        /// <param name="source">Source of the serialization.</param>
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            this.ReadFrom(source);
        }

        /// <summary>
        /// Implementation of ICmSerializable.WriteTo().
        /// </summary>
        /// <param name="target">Target of the serialization.</param>
        protected virtual void WriteTo(ICmSerializationTarget target)
        {
            // Write the base class properties.
            ControlSerializationHelper.WriteStandardControlProperties(this, target);
        }
        /// <summary>
        /// Implementation of ICmSerializable.WriteTo().
        /// </summary>
        /// <param name="target">Target of the serialization.</param>
        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            this.WriteTo(target);
        }

        /// <summary>
        /// Implementation of the ExtensionData property.
        /// </summary>
        protected virtual CmExtensionDataObject ExtensionData
        {
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }

        /// <summary>
        /// Implementation of ICmExtensibleDataObject.ExtensionData.
        /// </summary>
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get { return ExtensionData; }
            set { ExtensionData = value; }
        }

        /// <summary>
        /// Called by the ControlVisible Expression
        /// </summary>
        /// <param name="condition">True if the control should be visible</param>
        public void SetVisible(bool condition)
        {
            // The designer always shows and enables the control, whatever the condition says.
            if (this.DesignMode == true)
            {
                this.Visible = true;
            }
            else
            {
                this.Visible = condition;
            }
        }

        /// <summary>
        /// Called by the EnabledControl property.
        /// </summary>
        /// <param name="condition">True if the control should be enabled</param>
        public void SetEnabled(bool condition)
        {
            if (this.DesignMode == true)
            {
                this.Enabled = true;
            }
            else
            {
                this.Enabled = condition;
            }
        }

        /// <summary>
        /// Designer initialization of the control's own properties.
        /// 
        /// As we don't have any child controls, we don't have to add anything here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TriPlusRSHStatusControl));
            this.SuspendLayout();
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "TriPlusRSHStatusControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
         }

        /// <summary>
        /// Prevent adding the PanelControl as a child.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            PanelControlHelper.PreventAddingPanelControlAsChild(this, e);
            base.OnControlAdded(e);
        }

        /// <summary>
        /// Implementing the ISymbolMacros interface for EnableIf/ShowIf Expression Editor
        /// </summary>
        /// <param name="macro"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        public bool TryGetValue(string macro, out string expression)
        {
            return PanelControlHelper.TryGetMacroExpression(this, macro, out expression);
        }

        /// <summary>
        /// Handle exceptions during data collecting.
        /// </summary>
        /// <param name="symbolTable"></param>
        private void CollectDataWrapper(ISymbolTable symbolTable)
        {
            try
            {
                this.CollectData(symbolTable);
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                // Any failure while collecting data is logged, and the control's content is
                // replaced by the loading error text.
                this.SetErrorLabel(TriPlusRSHResources.Err_LoadingTriPlusRSH);
            }
        }

        /// <summary>
        /// Get the TriPlusRSHDriverDataPoller Symbol, subscribe for property changed connected value and initialize the control
        /// </summary>
        /// <param name="symbolTable"></param>
        private void CollectData(ISymbolTable symbolTable)
        {
            // Detach the previous Connected value first, so that repeated symbol table changes do
            // not stack handlers on an old value.
            if (m_ConnectedValue != null)
            {
                m_ConnectedValue.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnConnectedValueChanged);
                m_ConnectedValue = null;
            }

            if (symbolTable != null)
            {
                // The device is matched by the driver id "Brimerel.TriPlusRSH". When no device
                // matches, an error is shown and any existing view is removed.
                m_Device = SymbolHelper.GetDriverIDDevice(symbolTable, "Brimerel.TriPlusRSH");
                if (m_Device == null)
                {
                    this.SetErrorLabel(TriPlusRSHResources.Err_EmptyDevice);
                    this.ResetStatusUI();
                }
                else
                {
                    INumericProperty isConnected = m_Device.Child("Connected") as INumericProperty;
                    if (isConnected != null)
                    {
                        m_ConnectedValue = isConnected.OnlineSymbolValue as INumericValue;
                        if (m_ConnectedValue != null)
                        {
                            m_ConnectedValue.PropertyChanged += new PropertyChangedEventHandler(this.OnConnectedValueChanged);
                        }
                    }

                    INumericProperty instIDProperty = m_Device.Child("InstID") as INumericProperty;
                    int instID = 0;
                    if (instIDProperty != null && instIDProperty.OnlineSymbolValue is INumericValue && (instIDProperty.OnlineSymbolValue as INumericValue).Value != null)
                    {
                        double? valInstID = (instIDProperty.OnlineSymbolValue as INumericValue).Value;
                        // The numeric InstID is cast to int, which truncates it; 2.9 becomes 2.
                        instID = (int)valInstID.Value;
                    }
                    IStringProperty servAddressProperty = m_Device.Child("ServerAddress") as IStringProperty;
                    string servAdress = "";
                    // Without a ServerAddress property or online value, the address stays empty,
                    // and the router address then starts with ":".
                    if (servAddressProperty != null && servAddressProperty.OnlineSymbolValue != null)
                        servAdress = servAddressProperty.OnlineSymbolValue.BindingValue;

                    LogUtility.LogMessage("TriPlusRSHStatusControl::CollectData - InstID:" + instID + " ViewID:" + m_ViewID);
                    // The view is created on first use. It is rebuilt only when the InstID or the
                    // server address differs from the one it was built with; otherwise the
                    // existing view is kept.
                    if (this.StatusUI == null)
                    {
                        m_InstID = instID;
                        m_ServerName = servAdress;
                        this.CreateStatusUI();
                    }
                    else if (instID != m_InstID || servAdress != m_ServerName)
                    {
                        LogUtility.LogMessage("TriPlusRSHStatusControl::CollectData - InstID:" + instID + " ViewID:" + m_ViewID + " - InstID changed or ServerName changed");

                        // Reset the Control
                        this.ResetStatusUI();

                        // Create new Control with the new InstID
                        m_InstID = instID;
                        m_ServerName = servAdress;
                        this.CreateStatusUI();
                    }
                    else
                    {
                        LogUtility.LogMessage("TriPlusRSHStatusControl::CollectData - InstID:" + m_InstID + " ViewID:" + m_ViewID + " - Same StatusUI created");
                    }
                    // These calls run on every pass, new view or not, so the enabled state and the
                    // connection state reflect the current instrument.
                    this.UpdateStatusUIEnabled();

                    this.SetUpdateStatusSettings();
                }
            }
            else
            {
                // Without a symbol table, no device is known, so the hosted view is torn down.
                m_Device = null;
                this.ResetStatusUI();
            }

            if (m_OwnerPanel != null)
            {
                MyInstrument = m_OwnerPanel.Instrument;

                if (MyInstrument != null)
                {
                    // Removing the handler before adding it keeps exactly one subscription, even
                    // though CollectData runs on every symbol table change.
                    MyInstrument.PropertyChanged -= new PropertyChangedEventHandler(this.Instrument_PropertyChanged);
                    MyInstrument.PropertyChanged += new PropertyChangedEventHandler(this.Instrument_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Create a new TriPlusIStatusUI object. This control is added later to the Control by the AddStatusUIControl.
        /// </summary>
        private void CreateStatusUI()
        {
            LogUtility.LogMessage("TriPlusRSHStatusControl::CollectData - InstID:" + m_InstID + " ViewID:" + m_ViewID + " - Create StatusUI()");
            StatusMonitorView statusUI = new StatusMonitorView();
            this.StatusUI = statusUI;
            this.BackgroundTriPlusRSHInitializationWrapper();
        }

        /// <summary>
        /// Properly shut down and dispose the StatusUI control.
        /// </summary>
        private void ResetStatusUI()
        {
            if (this.StatusUI != null)
            {
                // The view is shut down before it is disposed, and the field is cleared so that
                // later callers see no view.
                this.StatusUI.Shutdown();
                this.StatusUI.Dispose();
                this.StatusUI = null;
                this.m_SetOfflineStatus = true;
            }
        }

        /// <summary>
        /// Stop the listening to the Polling Data from the ExternalDriver
        /// </summary>
        private void UnsubscribeFromExternalDriverDataUpdates()
        {
            if( (this.MyInstrument != null) && (m_Device != null))
                this.MyInstrument.UnsubscribeFromExternalDriverDataUpdates(m_Device.Name, this.GetStatusCommand, OnNewStatus);
        }

        /// <summary>
        /// Show a wait message and initialize the StatusUI. Errors are logged and shown on the error label.
        /// </summary>
        private void BackgroundTriPlusRSHInitializationWrapper()
        {
            try
            {
                // The wait message is shown first. AddStatusUIControl clears it once the view is
                // added, and an error replaces it on failure.
                this.SetErrorLabel(TriPlusRSHResources.Info_PleaseWait);
                this.BackgroundTriPlusRSHInitialization();
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
                this.SetErrorLabel(TriPlusRSHResources.Err_LoadingTriPlusRSH);
            }
        }

        /// <summary>
        /// Configure the StatusUI with the instrument and view ids and the router address,
        /// and add it to the Control on the UI thread
        /// </summary>
        private void BackgroundTriPlusRSHInitialization()
        {
            // The router port is 63000 plus the instrument id, so InstID 3 on server "host" gives
            // RouterAddress "host:63003".
            int port = 63000 + m_InstID;

            if (this.InvokeRequired)
            {
                // Each setting is marshalled to the UI thread in its own Invoke. The view is added
                // only after InstID, ViewID, IsSingleton and RouterAddress are all set, so it is
                // never shown half-configured.
                this.Invoke(new Action<int>((arg) => { this.StatusUI.AppEnvironment.InstID = arg; }), m_InstID);
                this.Invoke(new Action<int>((arg) => { this.StatusUI.AppEnvironment.ViewID = arg; }), m_ViewID);
                this.Invoke(new Action<bool>((arg) => { this.StatusUI.IsSingleton = arg; }), false);
                this.Invoke(new Action<string>((arg) => { this.StatusUI.RouterAddress = arg; }), m_ServerName + ":" + port.ToString());

                this.Invoke(new Action<System.Windows.Forms.UserControl>(this.AddStatusUIControl), this.StatusUI);
            }
            else
            {
                // This is the UI-thread path. It follows the same order as the Invoke branch
                // above.
                this.StatusUI.AppEnvironment.InstID = m_InstID;
                this.StatusUI.AppEnvironment.ViewID = m_ViewID;
                this.StatusUI.IsSingleton = false;
                this.StatusUI.RouterAddress = m_ServerName + ":" + port.ToString();

                this.AddStatusUIControl(this.StatusUI);
            }
        }

        /// <summary>
        /// On Instrument property setting changing update the StatusUI 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Instrument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == InstrumentPropertyNames.Controlled ||
                e.PropertyName == InstrumentPropertyNames.UserWithControl)
            {
                this.UpdateStatusUIEnabled();
            }
        }

        /// <summary>
        /// Set the StatusUI enabled depending on the user rights and the controlled flag
        /// </summary>
        private void UpdateStatusUIEnabled()
        {
            UserControl statusUI = this.StatusUI;
            IInstrument instrument = this.MyInstrument;
            if (statusUI != null && instrument != null)
            {
                // The view is usable when this client holds control, or when no user holds
                // control. In the designer it is always disabled.
                statusUI.Enabled = !this.DesignMode && (instrument.Controlled || string.IsNullOrEmpty(instrument.UserWithControl));
            }
        }

        /// <summary>
        /// Set the TriPlusRSHDriverDataPolled value and subscribe or unsubscribe to the updating of the triplus status
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnConnectedValueChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SetUpdateStatusSettings();
        }

        /// <summary>
        /// Shows the given error on the error label
        /// </summary>
        /// <param name="message"></param>
        private void SetErrorLabel(string message)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    int count = 0;
                    // Off the UI thread, this waits for the window handle in 100 ms steps, for at
                    // most 51 tries (about 5.1 s). A count of 51 means the wait gave up, and the
                    // message is only logged.
                    while (!(this.IsHandleCreated) && (count <= 50))
                    {
                        count++;
                        Thread.Sleep(100);
                    }

                    if (count <= 50)
                    {
                        this.Invoke(new Action<string>(this.SetErrorLabelWorker), message);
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
            catch(Exception ex)
            {
                logger.Fatal(ex);
            }
        }

        /// <summary>
        /// This method actually sets the error text
        /// </summary>
        /// <param name="message"></param>
        private void SetErrorLabelWorker(string message)
        {
            // Clearing removes the hosted view from Controls but does not dispose it.
            // ResetStatusUI owns its shutdown and disposal.
            this.Controls.Clear();

            this.m_ErrorLabel = new System.Windows.Forms.Label();
            this.m_ErrorLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ErrorLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.m_ErrorLabel.Text = message;

            this.Controls.Add(this.m_ErrorLabel);
        }

        /// <summary>
        /// Request Data on the polling TriPlusRSHDriver of the Chromeleon server using RequestExternalDriverData.
        /// This should be used only in background tasks as this makes a remote call to the Chromeleon server.
        /// </summary>
        /// <param name="request">This is the data request. The Driver replies with the corresponding data</param>
        /// <returns>The response xml contained in the success element</returns>
        private string RequestExternalDriverData(string request)
        {
            return this.RequestExternalDriverData(this.MyInstrument, request);
        }

        /// <summary>
        /// Request Data on the polling TriPlusRSHDriver of the Chromeleon server using RequestExternalDriverData.
        /// This should be used only in background tasks as this makes a remote call to the Chromeleon server.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="request">This is the data request. The Driver replies with the corresponding data</param>
        /// <returns></returns>
        private string RequestExternalDriverData(IInstrument instrument, string request)
        {
            string formattedRequest = FormatDriverRequest(request);
            string response = instrument.RequestExternalDriverData(m_Device.Name, formattedRequest);
            return UnFormatDriverResponse(response);
        }

        /// <summary>
        /// Call the TriPlusI Name driver command.
        /// This is used to send commands to the PollingTriPlusIDriver of the Chromeleon Server.
        /// </summary>
        /// <param name="request">The TriPlusIDriver command send as XML string.</param>
        /// <returns>Response or String.Empty if there is no reply.</returns>
        private string ExecuteExternalDriverCommand(string request)
        {
            string response = String.Empty;

            try
            {
                string formattedRequest = FormatDriverRequest(request);
                string rawResponse = MyInstrument.ExecuteExternalDriverCommand(m_Device.Name, formattedRequest);
                response = UnFormatDriverResponse(rawResponse);
            }
            catch (Mivotor.Chromeleon.Common.UserManagement.Core.MissingPrivilegeException missingPrivilegesException)
            {
                // Missing privileges and instrument errors are reported without interrupting. Any
                // such failure leaves the response empty.
                ChromeleonExceptionHandler.ReportError(missingPrivilegesException, ErrorReportMode.SuppressAndContinue);
            }
            catch (InstrumentException instrumentException)
            {
                ChromeleonExceptionHandler.ReportError(instrumentException, ErrorReportMode.SuppressAndContinue);
            }
            catch (Exception ex)          
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
           
            return response;
        }

        /// <summary>
        /// Formats a databuffer request for the TriPlusIDriver. The request is wrapped into a CustomXML element within
        /// a Root element.
        /// </summary>
        /// <param name="request">The Chromeleon Databuffer request</param>
        /// <returns></returns>
        private static string FormatDriverRequest(string request)
        {
            XmlDocument xmldoc = new XmlDocument();
            XmlElement rootElem = xmldoc.CreateElement("Root");
            XmlElement customXMLElem = xmldoc.CreateElement("CustomXML");
            // InnerText escapes any markup characters in the request, so the request is sent as
            // text inside CustomXML.
            customXMLElem.InnerText = request;
            rootElem.AppendChild(customXMLElem);
            xmldoc.AppendChild(rootElem);
            // For example, "GetOfflineStatus" becomes
            // <Root><CustomXML>GetOfflineStatus</CustomXML></Root>.
            return xmldoc.OuterXml;
        }

        /// <summary>
        /// Parse the xml response from the triplus driver.
        /// </summary>
        /// <param name="response">Response string obtained from the triplus driver</param>
        /// <returns>Status of the triplus in the InnerText of the Success Node. Throws EmptyResponseException on Failure.</returns>
        private static string UnFormatDriverResponse(string response)
        {
            if (!String.IsNullOrEmpty(response))
            {
                XmlDocument xmldoc = new XmlDocument();
                // With a null resolver, the driver response cannot pull in external entities or
                // DTDs while it is parsed.
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(response);
                // This takes the first Success element anywhere in the document; its inner text is
                // the payload.
                XmlNode statusXML = xmldoc.SelectSingleNode("//Success");

                if (statusXML != null) return statusXML.InnerText;
            }

            // A null or empty response, or one without a Success element, ends here as an
            // EmptyResponseException.
            throw new EmptyResponseException();
        }

        /// <summary>
        /// This method is called when the TriPlusIDriver Polling updates. The response is only
        /// parsed while the triplus is connected.
        /// </summary>
        /// <param name="sender">Source of the update</param>
        /// <param name="param">The status data response</param>
        public void OnNewStatus(object sender, DataEventArgs<string> param)
        {
            try
            {
                // Only update the ui if we have data.
                if (!m_SetOfflineStatus)
                {
                    UnFormatDriverResponse(param.Data);
                }

            }
            catch (EmptyResponseException)
            {
                // Occurs when remote background poller has not finished polling. There could be a remote exception.
                // Suppress.
            }
            catch (Exception ex)          
            {
                logger.Fatal(ex);
            }
        }

        /// <summary>
        /// Update the m_SetOfflineStatus depending on the connected state of the triplus.
        /// The StatusUI is shut down when the triplus disconnects and initialized when it connects.
        /// </summary>
        private void SetUpdateStatusSettings()
        {
            // A Connected value without a number changes nothing. Only a transition acts: 0 shuts
            // the view down once, and any nonzero value initializes it once.
            if (m_ConnectedValue != null && m_ConnectedValue.Value.HasValue == true)
            {
                if (m_ConnectedValue.Value == 0)
                {
                    // The flag starts as true, so the first nonzero Connected reading initializes
                    // the view.
                    if (!this.m_SetOfflineStatus)
                    {
                        // set the flag to true
                        this.m_SetOfflineStatus = true;
                        // The view may be null here, for example before it is created or after a
                        // reset.
                        if (this.m_StatusUI != null)
                        {
                            this.m_StatusUI.Shutdown();
                        }
                    }
                }
                else
                {
                    if (this.m_SetOfflineStatus)
                    {
                        this.m_SetOfflineStatus = false;
                        if (this.m_StatusUI != null)
                        {
                            this.m_StatusUI.Initialize();
                        }
                    }
                }
            }
        }
       

        /// <summary>
        /// Adds the StatusUI (Control) to this Panel Control in which it will be overlayed. To this end the other controls
        /// are removed.
        /// </summary>
        private void AddStatusUIControl(System.Windows.Forms.UserControl statusUI )
        {
            // Layout is suspended so that clearing and adding the child cause a single layout
            // pass.
            this.SuspendLayout();

            // Remove controls
            this.Controls.Clear();

            // Add the TriPlusI Status UI as child 
            statusUI.Dock = System.Windows.Forms.DockStyle.Fill;
            statusUI.Location = new System.Drawing.Point(0, 0);
            statusUI.Name = "StatusUI";
            statusUI.TabIndex = 0;

            this.Controls.Add(statusUI);

            this.ResumeLayout();
        }

    }
}
