/*
 * Hosts a third-party configuration editor (SoftConfigUI) inside a panel control and links it to
 * the configuration driver device found in the instrument's symbol table. Each symbol-table change
 * runs CollectData: it locates the device, starts a worker thread to build the editor when the
 * device's configuration XML changes, and subscribes to polled configuration updates and to the
 * device's Connected value. The editor talks to the driver through RequestExternalDriverData and
 * ExecuteExternalDriverCommand, which wrap each request in a small XML envelope and unwrap the
 * reply's Success element. Apply sends the edited configuration to the driver and Dismiss restores
 * the configuration last received. The enabled state of both buttons comes from three shared
 * flags: the Connected value, whether the user holds control of the instrument, and whether the
 * editor has reported edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Xml;
using Agilent.ICF.Common;
using Agilent.InstrumentControl.Framework;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using log4net;
using Microsoft.Win32;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    ///     Represents an Agilent Chemstation SoftConfig to be setup graphically providing services
    ///     for config and ICF control
    /// </summary>
    [GlobalizedType(ResourceAssemblyName = @"Mivotor.PanelControls.dll",
         BaseName = @"Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.PanelControlResources",
         DisplayNameId = @"ICFSoftConfigControlName")]
    [CmDataContractAttribute(KnownTypes = @"GetKnownTypes")]
    [ToolboxBitmap(typeof(ResFinder),
         @"Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Resources.SoftConfigControlICF.bmp")]
    [TypeConverter(typeof (PropertiesDeluxeHideTypeConverter))]
    [Designer(typeof (PanelControlDesigner))]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
        Justification = "There are not so many coupled types.")]
    public partial class ICFSoftConfigControl :   UserControl,
        IControlCmSerializable,
        IHostableControl,
        ICmSerializable,
        IPanelControl,
        IControlVisible,
        IControlEnabled,
        ICmExtensibleDataObject,
        INeedsPanelInfo,
        ISymbolMacros
    {
        /// <summary>
        /// Polling request text; it is wrapped once by FormatDriverRequest into
        /// GetConfigurationCommand.
        /// </summary>
        private const string StrPollingForConfiguration = "PollingForConfiguration";
        /// <summary>
        /// Prefix for the apply request; the editor's configuration text is appended directly after
        /// the colon.
        /// </summary>
        private const string StrSendingNewConfiguration = "SendingNewConfiguration:";
        /// <summary>
        /// Configuration XML the editor was last built from; CollectData compares each new value
        /// against it to decide whether to rebuild. Empty means no editor has been built for a
        /// device.
        /// </summary>
        private string m_InitialConfigurationXML = String.Empty;
        private PanelControlConditionalExpression m_EnableIf;
        private PanelControlConditionalExpression m_ShowIf;
        private FontSerializationAdapter m_NonParentFont;
        private Panel panelOuter;
        private Panel panelInner;
        private Button btnApply;
        private Button btnDismiss;
        private Button btnHelp;
        private readonly DesignerHostWrapper m_DesignerHost;
        private IControlPanel m_OwnerPanel;
        private CmExtensionDataObject m_ExtensionData;
        private Boolean m_Disposed;
        private ISymbol m_ICFDevice;
        private INumericValue m_ConnectedValue;
        /// <summary>
        /// Guards m_AgilentSoftConfigUI, which the worker thread writes and the UI thread reads and
        /// disposes.
        /// </summary>
        private readonly object m_AgilentSoftConfigUILock = new object();
        /// <summary>
        /// Set by the editor's dirty event and cleared by Apply or Dismiss; UpdateButtonState
        /// enables Dismiss only while it is set.
        /// </summary>
        private Boolean m_ChangesArePending;
        /// <summary>
        /// True when this client holds control of the instrument or nobody holds it; computed by
        /// UpdateUserHasControl.
        /// </summary>
        private Boolean m_UserHasControl;
        private UserControl m_AgilentSoftConfigUI;
        private IInstrument m_MyInstrument;
        private readonly object m_MyInstrumentLock = new object();
        /// <summary>
        /// Wrapped polling request, built once in the constructor so that subscribe and unsubscribe
        /// pass the same string.
        /// </summary>
        private readonly String GetConfigurationCommand;
        private Label m_ErrorLabel;
        /// <summary>
        /// Configuration most recently shown or received, unwrapped; Dismiss restores it and
        /// incoming polls are compared with it.
        /// </summary>
        private String m_currentConfiguration;

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof (ICFSoftConfigControl));

        /// <summary>
        /// Named by the PropertyAttributesProvider attributes below; it marks every such property
        /// as browsable.
        /// </summary>
        public static void CustomPropertyAttributesProvider(Mivotor.Common.Globalization.PropertyAttributes attributes)
        {
            attributes.IsBrowsable = true;
        }

        /// <summary>
        /// This property and the layout and appearance properties below only forward to the base
        /// control; they add localized property-grid attributes and the browsable provider to the
        /// inherited members.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "TabStopDisplayName", DescriptionId = "TabStopDescription", CategoryId = "BehaviorCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DefaultValue(true)]
        public virtual new Boolean TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }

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

        [GlobalizedProperty(DisplayNameId = "AnchorDisplayName", DescriptionId = "AnchorDescription", CategoryId = "LayoutCategory")]
        [DefaultValue(AnchorStyles.Top | AnchorStyles.Left)]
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
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "BackColorDisplayName", DescriptionId = "BackColorDescription", CategoryId = "AppearanceCategory")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [GlobalizedProperty(DisplayNameId = "DockDisplayName", DescriptionId = "DockDescription", CategoryId = "LayoutCategory")]
        [DefaultValue(DockStyle.None)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId="TabIndexDisplayName", DescriptionId="TabIndexDescription", CategoryId = "BehaviorCategory")]
        public virtual new Int32 TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }

        /// <summary>
        /// The font for the control when the parent's font is not used.
        /// </summary>
        [CmDataMember(MemberName = @"NonParentFont")]
        private FontSerializationAdapter FontAdapter
        {
            get
            {
                // Created on first read from the default panel font, so the serializer always
                // finds a value for NonParentFont.
                if (m_NonParentFont == null)
                {
                    m_NonParentFont = new FontSerializationAdapter(PanelControlHelper.DefaultFont);
                }
                return m_NonParentFont;
            }

            // Assignment goes through the helper rather than replacing the field directly, so the
            // helper decides what happens to the adapter held before.
            set { PanelControlHelper.AssignFontAdapter(ref m_NonParentFont, value); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "EnableIfDisplayName",
             DescriptionId = "EnableIfDescription", CategoryId = "BehaviorCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual PanelControlConditionalExpression EnableIf
        {
            get
            {
                // Lazily created through the setter rather than the field, so a new expression is
                // attached to this control just as an assigned one is.
                if (m_EnableIf == null)
                {
                    EnableIf = new PanelControlConditionalExpression();
                }
                return m_EnableIf;
            }

            set
            {
                // Reassigning the same instance does nothing, so an expression is never detached
                // and reattached to the control it already drives.
                if (!ReferenceEquals(value, m_EnableIf))
                {
                    if (m_EnableIf != null)
                    {
                        // The old expression stops driving this control's Enabled state before it
                        // is replaced.
                        m_EnableIf.ControlEnabled = null;
                    }

                    m_EnableIf = value;

                    // In design mode the expression is stored but not attached, so conditions
                    // cannot disable the control in the designer.
                    if (!DesignMode && m_EnableIf != null)
                    {
                        m_EnableIf.ControlEnabled = this;
                    }
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "ShowIfDisplayName",
             DescriptionId = "ShowIfDescription", CategoryId = "BehaviorCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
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
                // Same attach and detach rules as EnableIf, applied to visibility through
                // IControlVisible.
                if (!ReferenceEquals(value, m_ShowIf))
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
        /// Written by the worker thread in BackgroundICFInitialization and read on the UI thread by
        /// the button handlers and the poll callback.
        /// </summary>
        private UserControl AgilentSoftConfigUI
        {
            get
            {
                lock( m_AgilentSoftConfigUILock )
                {
                    return m_AgilentSoftConfigUI;
                }
            }

            set
            {
                lock( m_AgilentSoftConfigUILock )
                {
                    m_AgilentSoftConfigUI = value;
                }
            }
        }

        private IInstrument MyInstrument
        {
            get
            {
                lock( m_MyInstrumentLock )
                {
                    return m_MyInstrument;
                }
            }

            set
            {
                lock (m_MyInstrumentLock)
                {
                    m_MyInstrument = value;
                    // Recomputes the control flag for the new instrument; the MyInstrument getter
                    // inside takes the same lock again, which a Monitor allows on the owning
                    // thread. Assigning null leaves the last flag in place, because
                    // UpdateUserHasControl skips a null instrument.
                    UpdateUserHasControl();
                }
            }
        }

        /// <summary>
        /// Runs once per AppDomain when the type is first used, so the resolver is registered
        /// before any SoftConfigUI type has to be loaded.
        /// </summary>
        static ICFSoftConfigControl()
        {
            AppDomain CurrentDomain = AppDomain.CurrentDomain;
            CurrentDomain.AssemblyResolve += ICFResolveEventHandler;
        }

        /// <summary>
        ///     Initializes a new instance of the ICFSoftConfigControl class.
        /// </summary>
        public ICFSoftConfigControl()
        {
            // Created before any property setter runs, because SerializableControls and
            // DesignerHost read it.
            m_DesignerHost = new DesignerHostWrapper(this);

            this.AutoSize = false;
            this.DoubleBuffered = true;
            // Starts hidden; SetVisible, called through IControlVisible, controls visibility at
            // runtime.
            this.Visible = false;

            //The default settings
            this.BackColor = System.Drawing.Color.FromKnownColor(KnownColor.Control);
            this.Size = new System.Drawing.Size(750, 300);
            // The editor panels and buttons are not created here; they appear only when
            // AddSoftConfigUIControl calls InitializeComponent, so btnApply and btnDismiss stay
            // null until then.
            GetConfigurationCommand = FormatDriverRequest(StrPollingForConfiguration);
        }

        void IPanelControl.OnSymbolTableChanged(object sender, SymbolTableChangedEventArgs args)
        {
            if( !IsDisposed )
            {
                try
                {
                    // Runs CollectData first, then hands the new table to both conditional
                    // expressions; an exception is reported and does not escape the event.
                    CollectDataWrapper(args.SymbolTable);
                    ShowIf.SymbolTable = args.SymbolTable;
                    EnableIf.SymbolTable = args.SymbolTable;
                }
                catch( Exception ex )
                {
                    ChromeleonExceptionHandler.ReportError( ex );
                }
            }
        }

        void IPanelControl.OnMacrosChanged(object sender,
            DataEventArgs<PanelMacrosDictionary> args)
        {
            // A null dictionary keeps the macros the expressions already hold.
            if (args.Data != null)
            {
                ShowIf.SymbolMacros = args.Data;
                EnableIf.SymbolMacros = args.Data;
            }
        }

        void IPanelControl.OnParentLinkChanged(object sender, ParentLinkChangedEventArgs args)
        {
        }

        void IPanelControl.OnParentFontChanged(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// This member overrides Control.Dispose/>.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            // Guards against a second call, which would otherwise detach handlers and dispose
            // fonts again.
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

                    // Detached first so a late Connected change cannot reach UpdateButtonState on
                    // a disposing control.
                    if (m_ConnectedValue != null)
                    {
                        m_ConnectedValue.PropertyChanged -= OnConnectedValueChanged;
                        m_ConnectedValue = null;
                    }

                    if (MyInstrument != null)
                    {
                        // Must run while MyInstrument and m_ICFDevice are still set, because the
                        // unsubscribe call needs both to name the subscription.
                        UnsubscribeFromExternalDriverDataUpdates();
                        MyInstrument.PropertyChanged -= Instrument_PropertyChanged;
                        MyInstrument = null;
                    }

                    // Disposes the hosted editor under its lock and clears the reference, so a
                    // later read returns null.
                    DisposeAgilent();
                }

                base.Dispose(disposing);

                // The font adapter is released after the base dispose, once no child control can
                // still be drawn with it.
                if (m_NonParentFont != null)
                {
                    PanelControlHelper.DisposeFont(m_NonParentFont);
                }

                m_Disposed = true;
            }
        }

        private void DisposeAgilent()
        {
            // Disposal and the null reset happen under the lock so the worker thread never sees a
            // disposed editor that is still referenced.
            lock( m_AgilentSoftConfigUILock )
            {
                if( m_AgilentSoftConfigUI != null )
                {
                    m_AgilentSoftConfigUI.Dispose();
                }

                m_AgilentSoftConfigUI = null;
            }
        }

        IControlPanel INeedsPanelInfo.OwnerPanel
        {
            get { return m_OwnerPanel; }
            set
            {
                m_OwnerPanel = value;
                // At runtime nothing happens here beyond storing the panel; data arrives through
                // OnSymbolTableChanged.
                if (m_OwnerPanel != null && m_OwnerPanel.Instrument != null )
                {
                    //Simulate some online data in the designer mode.
                    if (DesignMode)
                    {
                        // In the designer the owner instrument's symbol table is read directly, so
                        // the control shows device state while a panel is being edited.
                        CollectDataWrapper(m_OwnerPanel.Instrument.SymbolTable);
                    }
                }
            }
        }

        #region ICmSerializable implementation

        /// <summary>
        /// This member supports the chromeleon infrastructure and is not intended to be used directly.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            // Lists only this type for the serializer's known-type lookup.
            return new List<Type>
            {
                typeof(ICFSoftConfigControl),
            };
        }

        /// <summary>
        /// The controls contained in this Control, if any.
        /// </summary>
        [CmDataMember(MemberName = @"Controls",
             SerializeUnknownTypeAs = typeof (UnknownControl))]
        [SuppressMessage("Microsoft.Maintainability",
            "CA1506:AvoidExcessiveClassCoupling",
            Justification = "The function is related to typed controls.")]
        private List<IControlCmSerializable> SerializableControls
        {
            // Child controls are gathered and restored by the helper; the setter needs the
            // designer host to recreate children in design mode.
            get { return ControlSerializationHelper.GetSerializableControls(this); }
            set
            {
                ControlSerializationHelper.SetSerializableControls(
                    this,
                    value,
                    m_DesignerHost.Host);
            }
        }

        /// <summary>
        /// This member supports the chromeleon infrastructure and is not intended to be used directly.
        /// </summary>
        protected virtual String SerializationId
        {
            // Fixed identifier written with serialized panels; a derived class can override it.
            get { return "ICFSoftConfig"; }
        }

        /// <summary>
        /// This member supports the chromeleon infrastructure and is not intended to be used directly.
        /// </summary>
        String IControlCmSerializable.SerializationId
        {
            get { return SerializationId; }
        }

        /// <summary>
        /// A non-visual component that provides access to the host environment.
        /// </summary>
        protected virtual IDesignerHost DesignerHost
        {
            get { return m_DesignerHost.Host; }
            set { m_DesignerHost.Host = value; }
        }

        /// <summary>
        /// This member supports the chromeleon infrastructure and is not intended to be used directly.
        /// </summary>
        IDesignerHost IHostableControl.DesignerHost
        {
            get { return DesignerHost; }
            set { DesignerHost = value; }
        }

        /// <summary>
        ///     This member supports the chromeleon infrastructure and is not intended to be used directly.
        /// </summary>
        protected virtual void ReadFrom(ICmSerializationSource source)
        {
            // Only the standard control properties are read and written; the CmDataMember
            // properties are handled by the attribute-based serializer.
            ControlSerializationHelper.ReadStandardControlProperties(this, source);
        }

        void  ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            ReadFrom(source);
        }

        /// <summary>
        ///     This member supports the chromeleon infrastructure and is not intended to be used directly.
        /// </summary>
        protected virtual void WriteTo(ICmSerializationTarget target)
        {
            ControlSerializationHelper.WriteStandardControlProperties(this, target);
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            WriteTo(target);
        }

        #endregion

        #region ICmExtensibleDataObject Implementation

        /// <summary>
        ///     This member supports the chromeleon infrastructure and is not intended to be used directly.
        /// </summary>
        protected virtual CmExtensionDataObject ExtensionData
        {
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }

        /// <summary>
        ///     This member supports the chromeleon infrastructure and is not intended to be used directly.
        /// </summary> 
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get { return ExtensionData; }
            set { ExtensionData = value; }
        }
        #endregion

        #region IControlVisible Members

        ///<summary>
        ///     This member supports the chromeleon infrastructure and is not intended to be used directly.
        ///</summary>
        /// <param name="condition"></param>
        public void SetVisible( Boolean condition )
        {
            // In the designer the control always stays visible so it can be placed; the condition
            // applies only at runtime.
            if( DesignMode )
            {
                Visible = true; //To make it visible at design time regardless of its runtime visible property
            }
            else
            {
                Visible = condition;
            }
        }

        ///<summary>
        ///     This member supports the chromeleon infrastructure and is not intended to be used directly.
        ///</summary>
        /// <param name="condition"></param>
        public void SetEnabled( Boolean condition )
        {
            // Same design-mode rule as SetVisible, applied to Enabled.
            if( DesignMode )
            {
                Enabled = true;
            }
            else
            {
                Enabled = condition;
            }
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Not called by the constructor; AddSoftConfigUIControl calls it each time an editor is
        /// attached, creating new panels and buttons after the old children are cleared.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ICFSoftConfigControl));
            this.panelOuter = new System.Windows.Forms.Panel();
            this.btnHelp = new System.Windows.Forms.Button();
            this.panelInner = new System.Windows.Forms.Panel();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnDismiss = new System.Windows.Forms.Button();
            this.panelOuter.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelOuter
            // 
            this.panelOuter.Controls.Add(this.btnHelp);
            this.panelOuter.Controls.Add(this.panelInner);
            this.panelOuter.Controls.Add(this.btnApply);
            this.panelOuter.Controls.Add(this.btnDismiss);
            resources.ApplyResources(this.panelOuter, "panelOuter");
            this.panelOuter.Name = "panelOuter";
            this.panelOuter.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.panelOuter_HelpRequested);
            // 
            // btnHelp
            // 
            resources.ApplyResources(this.btnHelp, "btnHelp");
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // panelInner
            // 
            resources.ApplyResources(this.panelInner, "panelInner");
            this.panelInner.Name = "panelInner";
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // btnDismiss
            // 
            resources.ApplyResources(this.btnDismiss, "btnDismiss");
            this.btnDismiss.Name = "btnDismiss";
            this.btnDismiss.UseVisualStyleBackColor = true;
            this.btnDismiss.Click += new System.EventHandler(this.btnDismiss_Click);
            // 
            // ICFSoftConfigControl
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panelOuter);
            this.Name = "ICFSoftConfigControl";
            resources.ApplyResources(this, "$this");
            this.panelOuter.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        protected override void OnControlAdded(ControlEventArgs e)
        {
            // The helper checks the added control before the base handler runs, which can stop one
            // panel control being nested in another.
            PanelControlHelper.PreventAddingPanelControlAsChild(this, e);
            base.OnControlAdded(e);
        }

        #region ISymbolMacros Implementation

        /// <summary>
        /// The TryGetValue method is used to resolve source symbol expressions within the context of the panel control.
        /// <br/>
        /// This member overrides ISymbolMacros/>.
        /// </summary>
        /// <param name="macro">The source symbol expression.</param>
        /// <param name="expression">When the method returns, contains the resolved expression.</param>
        /// <returns>
        /// True if the source expression was resolved, false if not.
        /// </returns>
        public Boolean TryGetValue(String macro, out String expression)
        {
            // Resolution is delegated to the panel helper using this control as context, for
            // example against the owner panel's macros.
            return PanelControlHelper.TryGetMacroExpression(this, macro,
                out expression);
        }

        #endregion

        /// <summary>
        /// Any failure during lookup or subscription is logged and turned into a label in place of
        /// the editor, so a symbol-table change never throws out of here.
        /// </summary>
        private void CollectDataWrapper( ISymbolTable symbolTable )
        {
            try
            {
                CollectData( symbolTable );
            }
            catch( Exception ex )
            {
                s_Logger.Fatal( ICFSoftConfigResources.Err_LoadingICFAssemblies );
                s_Logger.Fatal( ex );
                SetErrorLabel( ICFSoftConfigResources.Err_LoadingICFAssemblies );
            }
        }

        private void CollectData( ISymbolTable symbolTable )
        {
            // The previous Connected value is detached before any lookup, so a table without the
            // device leaves no stale listener.
            if (m_ConnectedValue != null)
            {
                m_ConnectedValue.PropertyChanged -= this.OnConnectedValueChanged;
                m_ConnectedValue = null;
            }

            // Must run before m_ICFDevice is reassigned below, because it unsubscribes using the
            // old device name and instrument.
            UnsubscribeFromExternalDriverDataUpdates();
            if (symbolTable != null)
            {
                // The primary driver ID is tried first and the second ID only when the first finds
                // no device.
                this.m_ICFDevice = SymbolHelper.GetDriverIDDevice(symbolTable, "Mivotor.Agilent.ICF.System");
                // Fallback to ICFGC - Agilent GC-IC
                if (m_ICFDevice == null)
                {
                    m_ICFDevice = SymbolHelper.GetDriverIDDevice(symbolTable, "Mivotor.Agilent.ICFGC.System");
                }

                // No device in the table: the stored XML is cleared so a later table with the
                // device rebuilds the editor, and an error label replaces the UI.
                if (m_ICFDevice == null)
                {
                    this.m_InitialConfigurationXML = String.Empty;
                    SetErrorLabel(ICFSoftConfigResources.Err_EmptyDevice);
                    this.DisposeAgilent();
                }
                else
                {
                    String configurationXML = SymbolHelper.GetThirdPartyData(m_ICFDevice);
                    // Ordinal-style invariant comparison; identical XML arriving again, for
                    // example on every symbol-table refresh, skips the costly rebuild.
                    Boolean HasChanged = !m_InitialConfigurationXML.Equals(configurationXML, System.StringComparison.InvariantCulture);

                    // Only initialize the Agilent components if the XML actually changed.
                    if( HasChanged && m_OwnerPanel != null )
                    {
                        // Stored only when a rebuild actually starts, so with no owner panel the
                        // next call compares against the old value and tries again.
                        m_InitialConfigurationXML = configurationXML;
                        SetErrorLabel( ICFSoftConfigResources.Info_PleaseWait );

                        //We want the AgilentSoftConfigUIinitilization to happen in a background thread because it takes a some time
                        Thread BackgroundInitThread = new Thread( BackgroundICFInitializationWrapper );
                        // The worker builds the editor and then marshals to the UI thread; until
                        // then the please-wait label is shown.
                        BackgroundInitThread.Start();
                    }

                    // Button state follows this child's online numeric value; when the child is
                    // missing or not numeric, m_ConnectedValue stays null and UpdateButtonState
                    // leaves the buttons as they are.
                    ISymbol Connected = this.m_ICFDevice.Child("Connected");
                    INumericProperty online = Connected as INumericProperty;
                    if (online != null)
                    {
                        this.m_ConnectedValue = online.OnlineSymbolValue as INumericValue;
                        if (this.m_ConnectedValue != null)
                        {
                            m_ConnectedValue.PropertyChanged += this.OnConnectedValueChanged;
                        }
                    }

                    // Both updates run on every call with a device, even without a rebuild, so the
                    // buttons reflect the current instrument state.
                    UpdateUserHasControl();
                    UpdateButtonState();
                }
            }
            else
            {
                this.m_ICFDevice = null;
                this.m_InitialConfigurationXML =  String.Empty;
                this.DisposeAgilent();
            }
            // Runs for a null table as well, so the instrument reference follows the owner panel
            // whether or not the device exists.
            if (this.m_OwnerPanel != null)
            {
                MyInstrument = this.m_OwnerPanel.Instrument;
                if (MyInstrument != null)
                {
                    // Removing before adding keeps a single handler when CollectData runs many
                    // times against the same instrument.
                    MyInstrument.PropertyChanged -= Instrument_PropertyChanged;
                    MyInstrument.PropertyChanged += Instrument_PropertyChanged;
                    if (m_ICFDevice != null)
                    {
                        // Polled configuration replies are delivered to
                        // OnReceivedNewConfiguration; this pairs with the unsubscribe at the start
                        // of CollectData.
                        MyInstrument.SubscribeToExternalDriverDataUpdates(m_ICFDevice.Name, GetConfigurationCommand, OnReceivedNewConfiguration);
                    }
                }
            }
        }

        private void UnsubscribeFromExternalDriverDataUpdates()
        {
            // Does nothing before the first subscription or after the device has gone, because
            // both names are needed to identify the subscription.
            if (MyInstrument != null && m_ICFDevice != null)
            {
                MyInstrument.UnsubscribeFromExternalDriverDataUpdates(m_ICFDevice.Name, GetConfigurationCommand, OnReceivedNewConfiguration);
            }
        }
        
        /// <summary>
        /// Runs on the worker thread, so no exception may escape it; both failure kinds end in a
        /// logged error and an error label.
        /// </summary>
        private void BackgroundICFInitializationWrapper()
        {
            try
            {
                BackgroundICFInitialization();
            }
            catch( FileNotFoundException ex )
            {
                // A missing editor assembly shows up as a file-not-found exception and gets its
                // own message.
                s_Logger.Fatal( ICFSoftConfigResources.Err_LoadingICFAssemblies );
                s_Logger.Fatal( ex );
                SetErrorLabel( ICFSoftConfigResources.Err_LoadingICFAssemblies );
            }
            catch( Exception ex )
            {
                s_Logger.Fatal( ICFSoftConfigResources.Err_InitializingICFSoftConfigUI );
                s_Logger.Fatal( ex );
                SetErrorLabel( ICFSoftConfigResources.Err_InitializingICFSoftConfigUI );
            }
        }
        private void BackgroundICFInitialization()
        {
            // Created on the worker thread and published through the locked property before
            // initialization, so Dispose can reach it even if a later step fails.
            SoftConfigUI ti = new SoftConfigUI();
            AgilentSoftConfigUI = ti;
            InitializeICFSoftConfigUI(ti, RequestExternalDriverData, ExecuteExternalDriverCommand);
            // Both steps touch the editor's UI and run through Invoke on the control's thread; the
            // configuration passed is the field's value at the time of the call.
            this.Invoke(new Action<String>(SetInitialConfiguration), m_InitialConfigurationXML);
            this.Invoke(new Action<UserControl>(AddSoftConfigUIControl), ti);
        }

        private void Instrument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two properties that affect who holds control trigger a recompute; other
            // instrument changes are ignored.
            if( e.PropertyName == InstrumentPropertyNames.Controlled || e.PropertyName == InstrumentPropertyNames.UserWithControl )
            {
                UpdateUserHasControl();
            }
        }

        private void UpdateUserHasControl()
        {
            IInstrument instrument = MyInstrument;

            if( instrument != null )
            {
                // Example: another user holds control, so Controlled is false and UserWithControl
                // is non-empty, giving false and disabling Apply. When nobody holds control, the
                // empty name gives true.
                m_UserHasControl = instrument.Controlled || String.IsNullOrEmpty( instrument.UserWithControl );
                UpdateButtonState();
            }
        }

        /// <summary>
        /// A change of the Connected value only affects button state, which UpdateButtonState reads
        /// again from the value.
        /// </summary>
        void OnConnectedValueChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateButtonState();
        }

        private void SetErrorLabel(String message)
        {
            try
            {
                // Called from the worker thread as well as the UI thread; off-thread calls wait
                // for a window handle because Invoke needs one.
                if (this.InvokeRequired)
                {
                    int retry = 0;
                    // Waits up to 51 rounds of 100 ms, about five seconds; when time runs out
                    // retry ends at 51, so the check below fails and the message is only logged.
                    while (this.IsHandleCreated == false &&
                            retry <= 50)// put the wait a bit time.
                    {
                        retry++;
                        Thread.Sleep(100);
                    }
                    if (retry <= 50)
                    {
                        this.Invoke(new Action<String>(SetErrorLabelWorker), message);
                    }
                    else
                    {
                        s_Logger.Error("No Handle has been created to post error message");
                        s_Logger.Error(message);
                    }
                }
                else
                {
                    SetErrorLabelWorker(message);
                }
            }
            catch (Exception ex)
            {
                // Errors while showing a message are logged and swallowed so that error reporting
                // cannot fail its caller.
                s_Logger.Fatal(ex);
            }
        }

        private void SetErrorLabelWorker(String message)
        {
            // Removes the editor panels and any earlier label, so the control shows only this
            // message; btnApply and btnDismiss keep pointing at the removed buttons.
            this.Controls.Clear();
            m_ErrorLabel = new System.Windows.Forms.Label();
            this.m_ErrorLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_ErrorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.m_ErrorLabel.Text = message;
            this.Controls.Add(m_ErrorLabel);
        }

        /// <summary>
        /// Data service callback for the editor: wraps the request, sends it to the driver device,
        /// and returns the Success text. Any failure returns an empty string.
        /// </summary>
        private String RequestExternalDriverData( String request )
        {
            String result = String.Empty;

            // Without an instrument nothing is sent and the result is empty.
            if( MyInstrument == null )
            {
                return result;
            }

            try
            {
                String formattedRequest = FormatDriverRequest( request );
                // Blocking call to the instrument using the device name found by CollectData.
                String formattedResponse = MyInstrument.RequestExternalDriverData( m_ICFDevice.Name, formattedRequest );
                result = UnFormatDriverResponse( formattedResponse );
            }
            catch( EmptyResponseException )
            {
            }
            catch( MissingPrivilegeException exc )
            {
                // Privilege and instrument errors are shown to the user; any other exception is
                // reported in the default mode.
                ChromeleonExceptionHandler.ReportError( exc, ErrorReportMode.Display );
            }
            catch( InstrumentException exc )
            {
                ChromeleonExceptionHandler.ReportError( exc, ErrorReportMode.Display );
            }
            catch( Exception exc )
            {
                ChromeleonExceptionHandler.ReportError( exc );
            }

            return result;
        }

        /// <summary>
        /// Same wrapping, unwrapping and error handling as RequestExternalDriverData, but sent as a
        /// direct command for the editor's direct control service.
        /// </summary>
        private String ExecuteExternalDriverCommand(String request)
        {
            String result = String.Empty;

            if (MyInstrument == null)
            {
                return result;
            }

            try
            {
                String formattedRequest = FormatDriverRequest(request);
                String formattedResponse = MyInstrument.ExecuteExternalDriverCommand(m_ICFDevice.Name, formattedRequest);
                result = UnFormatDriverResponse(formattedResponse);
            }
            catch (EmptyResponseException)
            {
            }
            catch (MissingPrivilegeException exc)
            {
                ChromeleonExceptionHandler.ReportError(exc, ErrorReportMode.Display);
            }
            catch (InstrumentException exc)
            {
                ChromeleonExceptionHandler.ReportError(exc, ErrorReportMode.Display);
            }
            catch (Exception exc)
            {
                ChromeleonExceptionHandler.ReportError(exc);
            }

            return result;
        }

        /// <summary>
        /// Example: "PollingForConfiguration" becomes
        /// &lt;Root&gt;&lt;CustomXML&gt;PollingForConfiguration&lt;/CustomXML&gt;&lt;/Root&gt;.
        /// </summary>
        private static String FormatDriverRequest( String request )
        {
            XmlDocument xmldoc = new XmlDocument();
            var root = xmldoc.CreateElement( "Root" );
            var customXml = xmldoc.CreateElement( "CustomXML" );
            
            // Set as InnerText, so characters such as < in configuration XML are escaped and the
            // whole request stays a single text node.
            customXml.InnerText = request;
            root.AppendChild(customXml);
            xmldoc.AppendChild(root);

            return xmldoc.OuterXml;
        }

        /// <summary>
        /// Example: &lt;Root&gt;&lt;Success&gt;abc&lt;/Success&gt;&lt;/Root&gt; gives "abc". A null
        /// or empty reply, or one with no Success element, throws EmptyResponseException.
        /// </summary>
        private static String UnFormatDriverResponse(String response)
        {
            if (!String.IsNullOrEmpty(response))
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(response);

                // The // path finds the first Success element anywhere in the document, not only
                // directly under the root.
                XmlNode successTagNode = xmldoc.SelectSingleNode(@"//Success");

                if (successTagNode != null)
                {
                    return successTagNode.InnerText;
                }
            }

            // Reached for an empty reply or a missing Success element; callers catch this
            // exception to mean there is no result.
            throw new EmptyResponseException();
        }

        /// <summary>
        /// Callback for the polling subscription; it does nothing until the editor has been built.
        /// </summary>
        public void OnReceivedNewConfiguration(object sender, DataEventArgs<String> param)
        {
            // Read through the locked property, since the editor may still be being built on the
            // worker thread.
            IICConfigHandling ConfigHandling = this.AgilentSoftConfigUI as IICConfigHandling;
            if (ConfigHandling == null)
            {
                return;
            }
            try
            {
                String unformattedConfig = UnFormatDriverResponse(param.Data);
                // The editor is updated only when the polled configuration differs from the one
                // last shown, so repeated identical polls leave the user's unapplied edits alone.
                if (unformattedConfig != m_currentConfiguration)
                {
                    m_currentConfiguration = unformattedConfig;
                    ConfigHandling.Configuration = unformattedConfig;
                }
            }
            catch (EmptyResponseException)
            {
            }
            catch (Exception ex)
            {
                s_Logger.Fatal(ex); 
            }
        }

        /// <summary>
        /// Derives both buttons from the Connected value, m_UserHasControl and m_ChangesArePending.
        /// </summary>
        private void UpdateButtonState()
        {
            // The buttons exist only after AddSoftConfigUIControl has run InitializeComponent;
            // before then state changes are ignored.
            if( btnApply == null || btnDismiss == null )
            {
                return;
            }

            // When the Connected value is missing or has no number, the buttons keep their current
            // state.
            if( m_ConnectedValue != null && m_ConnectedValue.Value != null && m_ConnectedValue.Value.HasValue )
            {
                // Disconnected (0): Apply is off whatever the other flags are, while Dismiss can
                // still drop pending edits.
                if( m_ConnectedValue.Value.Value == 0.0 )
                {
                    btnApply.Enabled = false;
                    btnDismiss.Enabled = m_ChangesArePending;
                }
                else
                {
                    // Connected: Apply needs both control of the instrument and pending edits; for
                    // example, edits while another user holds control enable Dismiss only.
                    btnApply.Enabled = m_UserHasControl && m_ChangesArePending;
                    btnDismiss.Enabled = m_ChangesArePending;                    
                }
            }
        }

        /// <summary>
        /// Resolver for assemblies the runtime cannot find: it looks for the requested name as a
        /// DLL in the directory stored in a registry value. Returning null lets resolution fail
        /// normally.
        /// </summary>
        static Assembly ICFResolveEventHandler( object sender, ResolveEventArgs args )
        {
            try
            {
                String filename = args.Name.Split( new [] { ',' } )[ 0 ] + ".dll";
                // Registry.GetValue returns the given default when the value is missing and null
                // when the key is missing; the as-cast yields null for a non-string value.
                String Location = Registry.GetValue(
                    @"HKEY_LOCAL_MACHINE\SOFTWARE\Agilent Technologies\InstrumentControlFramework\Inst1\",
                    "INSTALLATIONDIRECTORY", "" ) as String;

                // No installation directory recorded: this handler leaves resolution to other
                // handlers or the runtime.
                if( String.IsNullOrEmpty( Location ) )
                {
                    return null;
                }

                String path = Path.Combine( Location, filename ).TrimEnd( Path.DirectorySeparatorChar );
                // LoadFrom loads from the full path; a missing file or bad image throws, and the
                // catch below turns that into null.
                Assembly assembly = Assembly.LoadFrom( path );
                return assembly;
            }
            catch
            {
                // Any failure, including a malformed name or registry access error, returns null
                // so resolution never throws from this handler.
                return null;
            }
        }

        /// <summary>
        /// Initialize the Agilent Chemstation SoftConfigUI component
        /// </summary>
        /// <param name="SoftConfigUI">Agilent Chemstation SoftConfigUI component</param>
        /// <param name="sendReceive">Method that pass request and response between 
        /// Chromeleon and an external driver.
        /// </param>
        /// <param name="executeDirectCommand">Method to execute direct commands on an external driver</param>
        public void InitializeICFSoftConfigUI(SoftConfigUI SoftConfigUI,
            Func<String, String> sendReceive, Func<String, String> executeDirectCommand)
        {
            //Initialize SoftConfigUI with DataService
            var dataProvider = new DriverData(new SendReceiveProvider(sendReceive));
            ((IICDataServiceConsumer)SoftConfigUI).SetDataService(dataProvider);
     
            //Initialize SoftConfigUI with DirectControlService
            var directControlProvider = new DirectControlServiceProvider(executeDirectCommand);
            ((IICDirectControlServiceConsumer)SoftConfigUI).SetDirectControlService(directControlProvider);

            //Complete the SoftConfigUI Initialization process
            ((IICInit)SoftConfigUI).EndInit();

            //Register to the Dirty even of the SoftConfigUI
            ((IICUIDataHandling)SoftConfigUI).DirtyEvent += new DirtyEventHandler(SoftConfigUIDirtyEventHandler);
        }

        /// <summary>
        /// Raised by the editor when the user edits; it marks edits as pending so Apply and Dismiss
        /// can enable.
        /// </summary>
        private void SoftConfigUIDirtyEventHandler(Object sender, EventArgs eventArgs)
        {
            // Stays set until Apply or Dismiss clears it; a poll that replaces the configuration
            // does not clear it.
            m_ChangesArePending = true;
            UpdateButtonState();
        }

        /// <summary>
        /// Shows the configuration the device names; it also counts as the one last received, so
        /// a poll returning the same configuration keeps the user's edits.
        /// </summary>
        private void SetInitialConfiguration(String configuration)
        {
            // Called on the UI thread through Invoke; the cast assumes the editor published by the
            // worker implements IICConfigHandling.
            m_currentConfiguration = configuration;
            ((IICConfigHandling)AgilentSoftConfigUI).Configuration = configuration;
        }

        /// <summary>Sends the edited configuration to the driver, which makes it the instrument's.</summary>
        private void btnApply_Click(Object sender, EventArgs e)
        {
            // No editor yet (still building, or disposed): the click is ignored.
            IICConfigHandling configHandling = AgilentSoftConfigUI as IICConfigHandling;
            if (configHandling == null)
            {
                return;
            }
            // The configuration is sent as a data request with the apply prefix; errors are
            // reported inside RequestExternalDriverData, and the reply text is not used.
            RequestExternalDriverData(StrSendingNewConfiguration + configHandling.Configuration);
            // Cleared whether or not the request succeeded, since RequestExternalDriverData does
            // not pass failures back.
            m_ChangesArePending = false;
            UpdateButtonState();
        }

        /// <summary>Drops the edits: the editor shows the configuration last received again.</summary>
        private void btnDismiss_Click(Object sender, EventArgs e)
        {
            // Restores m_currentConfiguration, which holds the initial configuration or the latest
            // differing poll.
            IICConfigHandling configHandling = AgilentSoftConfigUI as IICConfigHandling;
            if (configHandling != null)
            {
                configHandling.Configuration = m_currentConfiguration;
            }
            // Cleared even without an editor, so the buttons go back to their no-edits state.
            m_ChangesArePending = false;
            UpdateButtonState();
        }

        private void btnHelp_Click(Object sender, EventArgs e)
        {
            // Opens a fixed help topic with this control as the owner window.
            new Mivotor.Chromeleon.Help.HelpManager().DisplayTopicId(this, Mivotor.Chromeleon.Help.HelpTopicId.Console_Instruments_ePanel);
        }

        private void panelOuter_HelpRequested(Object sender, HelpEventArgs hlpevent)
        {
            btnHelp_Click(sender, hlpevent);
            // Marks F1 help on the outer panel as handled so it does not also bubble up to parent
            // controls.
            hlpevent.Handled = true;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke from the worker; it replaces the please-wait or
        /// error label with new panels and buttons.
        /// </summary>
        private void AddSoftConfigUIControl(UserControl SoftConfigUI)
        {
            // Removes the label before InitializeComponent adds a new outer panel, so only one set
            // of children is shown.
            this.Controls.Clear();
            // Creates new buttons each time, so btnApply and btnDismiss refer to these;
            // UpdateButtonState has not yet run for them.
            InitializeComponent();
            panelOuter.Dock = DockStyle.Fill;
            // The editor may have been disposed by DisposeAgilent while the worker was running; in
            // that case only the empty panels are shown.
            try
            {
                SoftConfigUI.Dock = DockStyle.Fill;
                SoftConfigUI.Location = new System.Drawing.Point(0, 0);
                SoftConfigUI.Name = "SoftConfigUI";
                SoftConfigUI.TabIndex = 0;
                panelInner.Controls.Add(SoftConfigUI);
            }
            catch (ObjectDisposedException)
            {
                // The SoftConfigUI control was disposed of.
            }
            
            //The code transaction has been suspended on InitializeComponent(),
            //we need to call PerformLayout() here to proper size and position on all of its children controls
            this.PerformLayout();
        }
    }
}
