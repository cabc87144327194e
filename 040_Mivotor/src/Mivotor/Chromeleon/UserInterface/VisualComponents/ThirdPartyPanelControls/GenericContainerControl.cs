/*
 * Hosts a control type loaded at run time from a plug-in assembly inside an instrument panel, and
 * passes string requests between that control and the instrument's external driver. When the panel
 * supplies a symbol table, CollectData finds the device named by DriverID. It reloads the hosted
 * control only when the device's third-party data string changes, and rebinds the instrument, the
 * Connected value and the driver data subscription. HostedControlInitialization finds the assembly
 * under a DDK\V2 folder next to the executing assembly, creates the named type, gives it request
 * and command callbacks plus the setup data, and shows it inside two nested panels on the UI
 * thread. Requests pass through FormatDriverRequest and UnFormatDriverResponse, and failures
 * replace the view with a centered message label. Two locks guard the shared state, and every
 * method that takes both takes the hosted-control lock first.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common;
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
using Mivotor.Chromeleon.DDK.V2.Panels;
using System.Linq.Expressions;
using System.Xml;
using IControlPanel = Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.IControlPanel;
using IPanelControl = Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.IPanelControl;
using System.Reflection;
using System.IO;
using log4net;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// Data being passed between instruments and hosting applications are in meta data based string format.
    /// </summary>
    [GlobalizedType(
        ResourceAssemblyName = "Mivotor.PanelControls.dll",
        BaseName = "Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.PanelControlResources",
        DisplayNameId = "GenericContainerControlName"
        )]
    [ToolboxBitmap(typeof(ResFinder), "Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Resources.SoftConfigControlICF.bmp")]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [TypeConverter(typeof(PropertiesDeluxeHideTypeConverter))]
    [DefaultProperty("FullTypeName")]
    [Designer(typeof(PanelControlDesigner))]
    public class GenericContainerControl : UserControl, IControlCmSerializable, IHostableControl, ICmSerializable, IPanelControl, IControlVisible, IControlEnabled, ICmExtensibleDataObject, INeedsPanelInfo, ISymbolMacros
    {
        /// <summary>
        /// Shared by all instances; failures while loading or initializing the hosted control are
        /// written here at Fatal level as well as shown in the label.
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(GenericContainerControl));
        /// <summary>
        /// Request text used for the driver data subscription. The constructor wraps it once
        /// through FormatDriverRequest, giving
        /// &lt;Root&gt;&lt;CustomXML&gt;PollingForConfiguration&lt;/CustomXML&gt;&lt;/Root&gt;, and
        /// that one stored string is passed to both the subscribe and the unsubscribe calls.
        /// </summary>
        private const string StrPollingForConfiguration = "PollingForConfiguration";

        /// <summary>
        /// Named by string in every PropertyAttributesProvider attribute of this class, so renaming
        /// it breaks those lookups. It marks each decorated property browsable so the property
        /// shows in the designer's property grid.
        /// </summary>
        public static void CustomPropertyAttributesProvider(Mivotor.Common.Globalization.PropertyAttributes attributes)
        {
            attributes.IsBrowsable = true;
        }

        #region Properties

        /// <summary>
        /// TabStop and the layout and appearance properties below re-declare the base members only
        /// to attach globalized display names, categories and the browsable provider; each accessor
        /// passes straight through to the base control.
        /// </summary>
        [DefaultValue(true)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(
                 DisplayNameId = "TabStopDisplayName",
                 DescriptionId = "TabStopDescription",
                 CategoryId = "BehaviorCategory")]
        public virtual new bool TabStop
        {
            get
            {
                return base.TabStop;
            }
            set
            {
                base.TabStop = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum size of the <see cref="GenericContainerControl"/>.
        /// </summary>
        /// <value>
        /// A <see cref="Size"/> that represents the minimum size of the control.
        /// </value>
        [CmDataMember]
        [GlobalizedProperty(
                 DisplayNameId = "MinimumSizeDisplayName",
                 DescriptionId = "MinimumSizeDescription",
                 CategoryId = "LayoutCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override Size MinimumSize
        {
            // Among the overrides in this region, MinimumSize is the only one marked CmDataMember,
            // so it is the only one written by the plug-in serialization.
            get
            {
                return base.MinimumSize;
            }
            set
            {
                base.MinimumSize = value;
            }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(
                 DisplayNameId = "SizeDisplayName",
                 DescriptionId = "SizeDescription",
                 CategoryId = "LayoutCategory")]
        public virtual new Size Size
        {
            get
            {
                return base.Size;
            }
            set
            {
                base.Size = value;
            }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(
                 DisplayNameId = "ForeColorDisplayName",
                 DescriptionId = "ForeColorDescription",
                 CategoryId = "AppearanceCategory")]
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the anchor.
        /// </summary>
        /// <value>
        /// The anchor.
        /// </value>
        [DefaultValue(AnchorStyles.Top | AnchorStyles.Left)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(
                 DisplayNameId = "AnchorDisplayName",
                 DescriptionId = "AnchorDescription",
                 CategoryId = "LayoutCategory")]
        public override AnchorStyles Anchor
        {
            get
            {
                return base.Anchor;
            }
            set
            {
                base.Anchor = value;
            }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(
                 DisplayNameId = "LocationDisplayName",
                 DescriptionId = "LocationDescription",
                 CategoryId = "LayoutCategory")]
        public virtual new Point Location
        {
            get
            {
                return base.Location;
            }
            set
            {
                base.Location = value;
            }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(
                 DisplayNameId = "BackColorDisplayName",
                 DescriptionId = "BackColorDescription",
                 CategoryId = "AppearanceCategory")]
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
            }
        }

        [DefaultValue(DockStyle.None)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(
                 DisplayNameId = "DockDisplayName",
                 DescriptionId = "DockDescription",
                 CategoryId = "LayoutCategory")]
        public override DockStyle Dock
        {
            get
            {
                return base.Dock;
            }
            set
            {
                base.Dock = value;
            }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(
                 DisplayNameId = "TabIndexDisplayName",
                 DescriptionId = "TabIndexDescription",
                 CategoryId = "BehaviorCategory")]
        public virtual new int TabIndex
        {
            get
            {
                return base.TabIndex;
            }
            set
            {
                base.TabIndex = value;
            }
        }

        #endregion

        /// <summary>
        /// Caches the last third-party data string read from the device. CollectData compares the
        /// device's current string with it and rebuilds the hosted control only when they differ.
        /// It is reset to empty whenever the device or the symbol table goes away, so the next
        /// appearance of the device counts as a change.
        /// </summary>
        private string m_InitialThirdPartyData = string.Empty;

        /// <summary>
        /// The designer host wrapper is created first because restoring serialized child controls
        /// goes through m_DesignerHost.Host. The control starts hidden at a fixed 750 by 300 size
        /// until SetVisible is called. InitializeComponent is not called here, so the inner panels
        /// exist only after a hosted control has been added.
        /// </summary>
        public GenericContainerControl()
        {
            m_DesignerHost = new DesignerHostWrapper(this);

            AutoSize = false;
            DoubleBuffered = true;
            Visible = false;

            BackColor = Color.FromKnownColor(KnownColor.Control);
            Size = new Size(750, 300);

            // init here for easy lookup
            GetConfigurationCommand = FormatDriverRequest(StrPollingForConfiguration);
        }

        #region IPanelControl Members

        /// <summary>
        /// Runs CollectDataWrapper before giving the table to the conditions, so the hosted control
        /// and subscriptions are rebuilt first. CollectDataWrapper handles its own exceptions, so
        /// this catch reports failures from the condition assignments. Nothing happens once the
        /// control is disposed.
        /// </summary>
        void IPanelControl.OnSymbolTableChanged(object sender, SymbolTableChangedEventArgs args)
        {
            if (!IsDisposed)
            {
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
        }

        void IPanelControl.OnMacrosChanged(object sender,
                                           DataEventArgs<PanelMacrosDictionary> args)
        {
            // A null dictionary is ignored, and both conditions keep the macros they already had.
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
        /// These conditions drive Enabled and Visible. Each one is created on first read and is
        /// detached from this control when it is replaced or when the control is disposed.
        /// </summary>
        private PanelControlConditionalExpression m_EnableIf;

        private PanelControlConditionalExpression m_ShowIf;

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(
                 DisplayNameId = "ShowIfDisplayName",
                 DescriptionId = "ShowIfDescription",
                 CategoryId = "BehaviorCategory")]
        public virtual PanelControlConditionalExpression ShowIf
        {
            get
            {
                // Created through the setter and not the field, so a lazily made expression is
                // hooked to this control the same way as an assigned one.
                if (m_ShowIf == null)
                    ShowIf = new PanelControlConditionalExpression();
                return m_ShowIf;
            }
            set
            {
                // The old expression is unhooked before the swap so it stops driving this
                // control's visibility. In design mode the new expression is never hooked.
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

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(
                 DisplayNameId = "EnableIfDisplayName",
                 DescriptionId = "EnableIfDescription",
                 CategoryId = "BehaviorCategory")]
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
                // Same swap rule as ShowIf, applied to ControlEnabled: the old expression is
                // unhooked first and the new one is hooked only outside design mode.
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

        #endregion

        #region Disposing

        /// <summary>
        /// Both locks are re-entrant monitors, so nested calls such as CollectData calling
        /// DisposeHostedUserControl take them again without blocking. Every method that takes both
        /// takes this one first, and that order must be kept to avoid lock-order deadlocks.
        /// </summary>
        private readonly object m_HostedUserControlLock = new object();

        private readonly object m_MyInstrumentLock = new object();

        private UserControl m_HostedUserControl;

        /// <summary>
        /// Instrument of the owner panel; it is read and replaced under m_MyInstrumentLock.
        /// </summary>
        IInstrument m_MyInstrument;
        /// <summary>
        /// Device symbol found by DriverID. Its Name addresses every driver request, command and
        /// subscription.
        /// </summary>
        private ISymbol m_MainDevice;

        /// <summary>
        /// Online value of the device's Connected child; a positive value is reported to the hosted
        /// control as connected.
        /// </summary>
        private INumericValue m_ConnectedValue;

        private IInstrument MyInstrument
        {
            get { return m_MyInstrument; }
            // Setting the instrument immediately passes the new instrument name to the hosted
            // control and recomputes control ownership. Because of this, when Dispose sets it to
            // null the hosted control receives OnInstrumentChanged(null) before it is disposed.
            set
            {
                m_MyInstrument = value;
                UpdateInstrument();
                UpdateUserHasControl();
            }
        }

        // this must be an isomorphism to FormatDriverRequest
        readonly string GetConfigurationCommand;
        /// <summary>
        /// Label that replaces all content while an error or wait message is shown.
        /// </summary>
        private Label m_ErrorLabel;

        // IHostableControl.DesignerHost implementation expects this property to settable
        // in order to let the generic container provide a different designer host, in case
        // the control is placed inside of a container.
        protected virtual IDesignerHost DesignerHost
        {
            get { return m_DesignerHost.Host; }
            set
            {
                m_DesignerHost.Host = value;
            }
        }

        /// <summary>
        /// Guarded by m_Disposed, so later calls do nothing. Driver subscriptions are cancelled
        /// while MyInstrument and m_MainDevice are still set, because unsubscribing needs both. The
        /// hosted control is disposed last, after it has been told the instrument is gone. The font
        /// adapter is released whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // Detaches both conditions from the symbol table and the macros, so they no
                    // longer refer to panel data.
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
                    // Taken in the shared order so that CollectData and the driver callbacks,
                    // which take the same locks, cannot run against a half-released instrument.
                    lock (m_HostedUserControlLock)
                    {
                        lock (m_MyInstrumentLock)
                        {
                            if (MyInstrument != null)
                            {
                                // cancel command polling
                                UnsubscribeFromExternalDriverDataUpdates();

                                MyInstrument.PropertyChanged -= Instrument_PropertyChanged;
                                MyInstrument = null;
                            }
                        }

                        DisposeHostedUserControl();
                    }
                }
                base.Dispose(disposing);
                if (m_NonParentFont != null)
                {
                    PanelControlHelper.DisposeFont(m_NonParentFont);
                }
                m_Disposed = true;
            }
        }
        #endregion

        #region Symbol/Instrument connectivity

        /// <summary>
        /// At design time the panel instrument's symbol table is read at once, so hosting starts as
        /// soon as the panel is attached. At run time the data arrives through OnSymbolTableChanged
        /// instead.
        /// </summary>
        IControlPanel INeedsPanelInfo.OwnerPanel
        {
            get { return m_OwnerPanel; }
            set
            {
                m_OwnerPanel = value;
                if (m_OwnerPanel != null && m_OwnerPanel.Instrument != null && DesignMode)
                {
                    CollectDataWrapper(m_OwnerPanel.Instrument.SymbolTable);
                }
            }
        }

        /// <summary>
        /// During serialization, the type resolver helps to identify the types required by the SerializableTypesSource
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            // Named by the KnownTypes setting of the CmDataContract attribute on the class, so the
            // serializer finds it by this name.
            return new List<Type> { typeof(GenericContainerControl)};
        }

        #endregion
        #region CM plugin Serialization

        /// <summary>
        /// Child controls are serialized under the member name Controls, and types the reader does
        /// not know are kept as UnknownControl. Restoring them uses the current designer host.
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
        /// Provides the serialization id for controls which are part of a partial serialization process.
        /// </summary>
        protected virtual string SerializationId
        {
            // Fixed id used in partial serialization; subclasses can override it.
            get { return "GenericContainer"; }
        }

        string IControlCmSerializable.SerializationId
        {
            get { return SerializationId; }
        }

        private readonly DesignerHostWrapper m_DesignerHost;
        IDesignerHost IHostableControl.DesignerHost
        {
            get
            {
                return DesignerHost;
            }
            set
            {
                DesignerHost = value;
            }
        }

        /// <summary>
        /// Provides an implementation hook for the actual serialization process.
        /// </summary>
        protected virtual void ReadFrom(ICmSerializationSource source)
        {
            ControlSerializationHelper.ReadStandardControlProperties(this, source);
        }

        /// <summary>
        /// The explicit interface members forward to the protected virtual hooks, so subclasses can
        /// extend reading and writing.
        /// </summary>
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            ReadFrom(source);
        }

        /// <summary>
        /// Provides an implementation hook for the actual serialization process.
        /// </summary>
        protected virtual void WriteTo(ICmSerializationTarget target)
        {
            ControlSerializationHelper.WriteStandardControlProperties(this, target);
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            WriteTo(target);
        }

        CmExtensionDataObject m_ExtensionData;
        /// <summary>
        /// Provides an implementation hook for the actual extensible data wrapper.
        /// </summary>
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

        #endregion CM plugin Serialization
        #region Miscellaneous methods

        /// <summary>
        /// In the designer the control is always shown, whatever the condition says.
        /// </summary>
        public void SetVisible(bool condition)
        {
            if (DesignMode)
            {
                Visible = true;
            }
            else
            {
                Visible = condition;
            }
        }

        /// <summary>
        /// In the designer the control is always enabled, whatever the condition says.
        /// </summary>
        public void SetEnabled(bool condition)
        {
            if (DesignMode)
            {
                Enabled = true;
            }
            else
            {
                Enabled = condition;
            }
        }

        /// <summary>
        /// Builds two nested panels from this type's resource file. AddHostedUserControl calls it
        /// each time a hosted control is shown, after Controls.Clear, so each call creates new
        /// panels and applies this control's resources again.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenericContainerControl));
            panelOuter = new System.Windows.Forms.Panel();
            panelInner = new System.Windows.Forms.Panel();
            panelOuter.SuspendLayout();
            SuspendLayout();
            // 
            // panelOuter
            // 
            panelOuter.Controls.Add(panelInner);
            resources.ApplyResources(panelOuter, "panelOuter");
            panelOuter.Name = "panelOuter";
            // 
            // panelInner
            // 
            resources.ApplyResources(panelInner, "panelInner");
            panelInner.Name = "panelInner";
            // 
            // GenericContainerControl
            // 
            BackColor = System.Drawing.SystemColors.Control;
            Controls.Add(panelOuter);
            Name = "GenericContainerControl";
            resources.ApplyResources(this, "$this");
            panelOuter.ResumeLayout(false);
            ResumeLayout(false);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            // Every child added directly to this control, such as panelOuter or the error label,
            // is passed to PanelControlHelper.PreventAddingPanelControlAsChild before the base
            // handler runs.
            PanelControlHelper.PreventAddingPanelControlAsChild(this, e);
            base.OnControlAdded(e);
        }

        /// <summary>
        /// Resolves a macro name to its replacement string.
        /// </summary>
        /// <param name="macro">The macro in question.</param>
        /// <param name="expression">The replacement string.</param>
        /// <returns>True if the macro was found in this context, false otherwise.</returns>
        public bool TryGetValue(string macro, out string expression)
        {
            // The lookup is done by the helper, with this control as the context.
            return PanelControlHelper.TryGetMacroExpression(this, macro, out expression);
        }
        #endregion

        #region Macros related methods

        /// <summary>
        /// Any exception from CollectData is logged and shown with the assembly loading message
        /// instead of reaching the panel.
        /// </summary>
        private void CollectDataWrapper(ISymbolTable symbolTable)
        {
            try
            {
                CollectData(symbolTable);
            }

            catch (Exception ex)
            {
                s_Logger.Fatal(GenericContainerResources.Err_LoadingAssemblies);
                s_Logger.Fatal(ex);
                SetErrorLabel(GenericContainerResources.Err_LoadingAssemblies);
            }
        }
        #endregion

        #region Private members

        /// <summary>
        /// Identifies the device that CollectData looks up in the symbol table. Setting it starts
        /// no lookup; the new value takes effect on the next CollectData call.
        /// </summary>
        [GlobalizedProperty(
                 DisplayNameId = "DriverIDDisplayName",
                 DescriptionId = "DriverIDDescription",
                 CategoryId = "HostingCategory")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [DefaultValue("MyCompany.BlobDataDriver")]
        public string DriverID
        {
            get { return m_DriverID; }
            set
            {
                m_DriverID = value;
            }
        }
        string m_DriverID = "MyCompany.BlobDataDriver";

        /// <summary>
        /// Must equal exactly the full name of a type in the plug-in assembly. It is read only when
        /// the hosted control is created again.
        /// </summary>
        [GlobalizedProperty(
                 DisplayNameId = "FullTypeNameDisplayName",
                 DescriptionId = "FullTypeNameDescription",
                 CategoryId = "HostingCategory")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [DefaultValue("Mivotor.DDK.V2.BlobDataDriver.PanelPlugIn.ExampleUserControl")]
        public string FullTypeName
        {
            get { return m_FullTypeName; }
            set
            {
                m_FullTypeName = value;
            }
        }
        string m_FullTypeName = "Mivotor.DDK.V2.BlobDataDriver.PanelPlugIn.ExampleUserControl";

        /// <summary>
        /// Resolved below the DDK\V2 folder next to the executing assembly. A value that leads
        /// outside that folder makes initialization fail.
        /// </summary>
        [GlobalizedProperty(
                 DisplayNameId = "RelativeAssemblyPathDisplayName",
                 DescriptionId = "RelativeAssemblyPathDescription",
                 CategoryId = "HostingCategory")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [DefaultValue("Drivers\\MyCompany\\BlobDataDriver")]
        public string RelativeAssemblyPath
        {
            get { return m_RelativeAssemblyPath; }
            set
            {
                m_RelativeAssemblyPath = value;
            }
        }
        string m_RelativeAssemblyPath = "Drivers\\MyCompany\\BlobDataDriver";

        /// <summary>
        /// File name joined to RelativeAssemblyPath. It is read only during
        /// HostedControlInitialization.
        /// </summary>
        [GlobalizedProperty(
                 DisplayNameId = "AssemblyNameDisplayName",
                 DescriptionId = "AssemblyNameDescription",
                 CategoryId = "HostingCategory")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [DefaultValue("Mivotor.DDK.V2.BlobDataDriver.PanelPlugIn.dll")]
        public string AssemblyName
        {
            get { return m_AssemblyName; }
            set
            {
                m_AssemblyName = value;
            }
        }
        string m_AssemblyName = "Mivotor.DDK.V2.BlobDataDriver.PanelPlugIn.dll";

        /// <summary>
        /// Rebinds everything to a new symbol table. The old Connected and driver subscriptions are
        /// dropped first, while m_MainDevice still names the old device, because unsubscribing uses
        /// that name. With no table, the state is cleared and the hosted control is disposed. With
        /// a table but no matching device, an error label is shown instead.
        /// </summary>
        void CollectData(ISymbolTable symbolTable)
        {
            string thirdPartyData;
            bool hasChanged;
            INumericProperty connectedProperty;
            lock (m_HostedUserControlLock)
            {
                lock (m_MyInstrumentLock)
                {
                    if (m_ConnectedValue != null)
                    {
                        m_ConnectedValue.PropertyChanged -= OnConnectedValueChanged;
                        m_ConnectedValue = null;
                    }
                    UnsubscribeFromExternalDriverDataUpdates();

                    if (symbolTable != null)
                    {
                        m_MainDevice = SymbolHelper.GetDriverIDDevice(symbolTable, DriverID);
                        if (m_MainDevice == null)
                        {
                            m_InitialThirdPartyData = string.Empty;
                            SetErrorLabel(GenericContainerResources.Err_EmptyDevice);
                            DisposeHostedUserControl();
                        }
                        else
                        {
                            thirdPartyData = SymbolHelper.GetThirdPartyData(m_MainDevice);
                            // The comparison uses the invariant culture. If no owner panel is set
                            // yet, the cache is left unchanged, so the next call made with a panel
                            // still sees the difference and loads the control.
                            hasChanged = !m_InitialThirdPartyData.Equals(thirdPartyData, StringComparison.InvariantCulture);
                            if (hasChanged && m_OwnerPanel != null)
                            {
                                m_InitialThirdPartyData = thirdPartyData;
                                SetErrorLabel(GenericContainerResources.Info_PleaseWait);
                                HostedControlInitializationWrapper();
                            }
                            // The Connected child is optional. When it is missing or not numeric,
                            // no connection state is sent to the hosted control.
                            connectedProperty = m_MainDevice.Child("Connected") as INumericProperty;
                            if (connectedProperty != null)
                            {
                                m_ConnectedValue = connectedProperty.OnlineSymbolValue as INumericValue;
                                if (m_ConnectedValue != null)
                                {
                                    m_ConnectedValue.PropertyChanged += OnConnectedValueChanged;
                                }
                            }
                            // Uses whatever instrument is bound at this point. Assigning
                            // MyInstrument below runs this again for the new instrument.
                            UpdateUserHasControl();
                        }
                    }
                    else
                    {
                        m_MainDevice = null;
                        m_InitialThirdPartyData = string.Empty;
                        DisposeHostedUserControl();
                    }

                    // Set the owner panel instrument
                    if (m_OwnerPanel != null)
                    {
                        // The handler is removed from the old instrument before MyInstrument is
                        // replaced, so it is not left attached there. Assigning MyInstrument also
                        // sends the instrument name and control state to any hosted control
                        // created above.
                        if (MyInstrument != null)
                        {
                            MyInstrument.PropertyChanged -= Instrument_PropertyChanged;
                        }
                        MyInstrument = m_OwnerPanel.Instrument;
                        if (MyInstrument != null)
                        {
                            MyInstrument.PropertyChanged += Instrument_PropertyChanged;
                            // Receive control drivers to be able to send command strings.
                            if (m_MainDevice != null)
                            {
                                // Subscribes only when a device was found, with the same command
                                // string and handler that UnsubscribeFromExternalDriverDataUpdates
                                // passes.
                                MyInstrument.SubscribeToExternalDriverDataUpdates(
                                    m_MainDevice.Name, GetConfigurationCommand, OnReceivedNewConfiguration);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless both an instrument and a main device are set. The locks are entered
        /// again when this is called from CollectData or Dispose.
        /// </summary>
        private void UnsubscribeFromExternalDriverDataUpdates()
        {
            lock (m_HostedUserControlLock)
            {
                lock (m_MyInstrumentLock)
                {
                    if (MyInstrument != null && m_MainDevice != null)
                    {
                        MyInstrument.UnsubscribeFromExternalDriverDataUpdates(
                            m_MainDevice.Name, GetConfigurationCommand, OnReceivedNewConfiguration);
                    }
                }
            }
        }



        /// <summary>
        /// Does HostedControlInitialization with a level of indirection to deal with the need for running on the main thread and some exception handling.
        /// </summary>
        void HostedControlInitializationWrapper()
        {
            // A missing file from Assembly.LoadFrom gets the assembly loading message. Any other
            // failure, such as a rejected path, an unknown type name or a type that is not a
            // UserControl, gets the initialization message. Neither one propagates.
            try
            {
                HostedControlInitialization();
            }
            catch (FileNotFoundException e)
            {
                s_Logger.Fatal(GenericContainerResources.Err_LoadingAssemblies);
                s_Logger.Fatal(e);
                SetErrorLabel(GenericContainerResources.Err_LoadingAssemblies);
            }
            catch (Exception e)
            {
                s_Logger.Fatal(GenericContainerResources.Err_InitializingGenericContainerUI);
                s_Logger.Fatal(e);
                SetErrorLabel(GenericContainerResources.Err_InitializingGenericContainerUI);
            }
        }

        /// <summary>
        /// Reflectively locate, load and initialize the third party language binary.
        /// </summary>
        void HostedControlInitialization()
        {
            lock (m_HostedUserControlLock)
            {
                // Example: with the executing assembly in C:\App\bin, baseFolder is
                // C:\App\bin\DDK\V2. RelativeAssemblyPath Drivers\X with AssemblyName P.dll then
                // gives C:\App\bin\DDK\V2\Drivers\X\P.dll.
                var location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (string.IsNullOrEmpty(location))
                {
                    throw new ArgumentNullException("assemblyPath");
                }
                var baseFolder = Path.GetFullPath(Path.Combine(location, @"DDK\V2"));
                location = Path.Combine(baseFolder, RelativeAssemblyPath);

                var assemblyFile = Path.GetFullPath(Path.Combine(location, AssemblyName));
                // GetFullPath resolves .. segments first, so RelativeAssemblyPath ..\..\Other
                // gives C:\App\bin\Other\P.dll, which fails the check and throws. Path.Combine
                // returns a rooted AssemblyName on its own, so an absolute name is checked as
                // given.
                if (!IsInsideFolder(assemblyFile, baseFolder))
                {
                    throw new ArgumentException(AssemblyName);
                }
                var assembly = Assembly.LoadFrom(assemblyFile);
                Type[] types = assembly.GetTypes().ToArray();

                // Takes the first type whose full name matches with an ordinal comparison.
                var type = types.Where(t => t.FullName == FullTypeName).FirstOrDefault();
                if (type == null)
                {
                    throw new ArgumentException(FullTypeName);
                }
                // A failure before this point leaves the previous hosted control object in place.
                DisposeHostedUserControl();

                // Activator.CreateInstance needs a public parameterless constructor. The callbacks
                // are set before the setup data, so they are already in place when
                // SetAdditionalInformation runs.
                HostedUserControl = (UserControl)Activator.CreateInstance(type);
                InitializeGenericContainerUI(RequestExternalDriverData, ExecuteExternalDriverCommand);
                // The setup data is passed on this thread, which already holds
                // m_HostedUserControlLock, so SetInitialThirdPartyData can re-enter it; only adding
                // the view is run on the UI thread through Invoke.
                SetInitialThirdPartyData(m_InitialThirdPartyData);
                Invoke(new Action<UserControl>(AddHostedUserControl), HostedUserControl);                
            }
        }

        /// <summary>
        /// Appending a separator stops prefix matches on sibling folders: with folder C:\A\V2,
        /// C:\A\V2Other\x.dll fails and C:\A\V2\x.dll passes. Case is ignored, and fullPath is
        /// expected to be resolved already.
        /// </summary>
        private static bool IsInsideFolder(string fullPath, string folder)
        {
            var root = folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Only changes to control ownership are acted on; other property changes are ignored.
        /// </summary>
        void Instrument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == InstrumentPropertyNames.Controlled || e.PropertyName == InstrumentPropertyNames.UserWithControl)
            {
                UpdateUserHasControl();
            }
        }

        /// <summary>
        /// Sends the instrument name, or null when no instrument is bound. Only hosted controls
        /// that implement the DDK panel interface receive it.
        /// </summary>
        void UpdateInstrument()
        {
            lock (m_HostedUserControlLock)
            {
                lock (m_MyInstrumentLock)
                {
                    var hostedPanelControl = HostedUserControl as Chromeleon.DDK.V2.Panels.IPanelControl;
                    if (hostedPanelControl != null)
                    {
                        hostedPanelControl.OnInstrumentChanged(MyInstrument == null ? null : MyInstrument.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Last computed control state. It keeps its value while no instrument is bound.
        /// </summary>
        bool m_UserHasControl;
        /// <summary>
        /// Communicates the control status for instrument configuration purposes.
        /// Static, i.e. non-Expression based configuration is only enabled
        /// during the configuration, which can only happen for a single user 
        /// at a time.
        /// </summary>
        void UpdateUserHasControl()
        {
            lock (m_HostedUserControlLock)
            {
                lock (m_MyInstrumentLock)
                {
                    if (MyInstrument != null)
                    {
                        // True when this client controls the instrument or no user holds control.
                        // For example, Controlled false with an empty UserWithControl gives true,
                        // and Controlled false with a named user gives false. With no instrument
                        // the previous value is sent again.
                        m_UserHasControl = MyInstrument.Controlled || string.IsNullOrEmpty(MyInstrument.UserWithControl);
                    }
                    var hostedPanelControl = HostedUserControl as Chromeleon.DDK.V2.Panels.IPanelControl;
                    if (hostedPanelControl != null)
                    {
                        hostedPanelControl.OnUserHasControlChanged(m_UserHasControl);
                    }
                }
            }
        }

        /// <summary>
        /// A value of 1 is reported as connected and 0 as not connected; a null value sends
        /// nothing. Only m_HostedUserControlLock is taken here.
        /// </summary>
        void OnConnectedValueChanged(object sender, PropertyChangedEventArgs e)
        {
            lock (m_HostedUserControlLock)
            {
                var hostedPanelControl = HostedUserControl as Chromeleon.DDK.V2.Panels.IPanelControl;
                if (hostedPanelControl != null && m_ConnectedValue.Value.HasValue)
                {
                    hostedPanelControl.OnConnectedValueChanged(m_ConnectedValue.Value.Value > 0);
                }
            }
        }

        /// <summary>
        /// From another thread it waits for the window handle, because Invoke needs one: at most 51
        /// sleeps of 100 ms, about 5.1 seconds. If the counter reaches 51, the message is only
        /// logged, even when the handle appeared during the last sleep. Any exception, including
        /// one from Invoke, is logged and not rethrown.
        /// </summary>
        void SetErrorLabel(string message)
        {
            try
            {
                if (InvokeRequired)
                {
                    var times = 0;

                    // For devices not in the panel (ie: cannot be opened), this sequence may be
                    // executed before the Panel sets ExternalDriversDataRequester so IsHandleCreated.
                    while (!IsHandleCreated && times <= 50)
                    {
                        times++;
                        Thread.Sleep(100);
                    }
                    if (times <= 50)
                    {
                        Invoke(new Action<string>(SetErrorLabelWorker), message);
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
            catch (Exception e)
            {
                s_Logger.Fatal(e);
            }
        }

        /// <summary>
        /// Replaces all child controls, including the panels of a hosted control, with one centered
        /// label that fills the control. This method does not dispose the hosted control object.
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
        /// Callback given to the hosted control. The plug-in text is wrapped, sent to the main
        /// device, and the Success text of the reply is returned. The result is empty when no
        /// instrument is bound or a failure was reported, and null when the reply is empty or has
        /// no Success element. Privilege and instrument errors are shown as messages; other
        /// exceptions get the full error report.
        /// </summary>
        string RequestExternalDriverData(string request)
        {
            lock (m_HostedUserControlLock)
            {
                lock (m_MyInstrumentLock)
                {
                    var response = string.Empty;
                    if (MyInstrument == null) return response;
                    try
                    {
                        var formattedResponse = MyInstrument.RequestExternalDriverData(m_MainDevice.Name, FormatDriverRequest(request));
                        response = UnFormatDriverResponse(formattedResponse);
                    }
                    catch (MissingPrivilegeException ex)
                    {
                        ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Message);
                    }
                    catch (InstrumentException ex)
                    {
                        ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Message);
                    }
                    catch (Exception ex)
                    {
                        ChromeleonExceptionHandler.ReportError(ex);
                    }
                    return response;
                }
            }
        }

        /// <summary>
        /// Same wrapping, unwrapping and error reporting as RequestExternalDriverData, but runs the
        /// text as a direct command on the main device.
        /// </summary>
        string ExecuteExternalDriverCommand(string request)
        {
            lock (m_HostedUserControlLock)
            {
                lock (m_MyInstrumentLock)
                {
                    var response = string.Empty;
                    if (MyInstrument == null) return response;
                    try
                    {
                        var formattedResponse = MyInstrument.ExecuteExternalDriverCommand(m_MainDevice.Name,
                                                                                             FormatDriverRequest(request));
                        response = UnFormatDriverResponse(formattedResponse);
                    }
                    catch (MissingPrivilegeException ex)
                    {
                        ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Message);
                    }
                    catch (InstrumentException ex)
                    {
                        ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.Message);
                    }
                    catch (Exception ex)
                    {
                        ChromeleonExceptionHandler.ReportError(ex);
                    }
                    return response;
                }
            }
        }

        #region private Members

        /// <summary>
        /// Wraps the requests with CustomXML.
        /// </summary>
        static string FormatDriverRequest(string request)
        {
            var requestDoc = new XmlDocument();
            var xmlRootElt = requestDoc.CreateElement("Root");
            var customXmlElt = requestDoc.CreateElement("CustomXML");
            // InnerText escapes XML characters, so plug-in text containing < or & is sent as text,
            // not markup. For example "a<b" becomes <Root><CustomXML>a&lt;b</CustomXML></Root>.
            customXmlElt.InnerText = request;
            xmlRootElt.AppendChild(customXmlElt);
            requestDoc.AppendChild(xmlRootElt);
            return requestDoc.OuterXml;
        }

        /// <summary>
        /// Searches the whole reply for the first Success element at any depth; for
        /// &lt;R&gt;&lt;Success&gt;ok&lt;/Success&gt;&lt;/R&gt; it returns ok. Malformed XML throws
        /// from LoadXml, and the calling methods catch that.
        /// </summary>
        static string UnFormatDriverResponse(string response)
        {
            if (!string.IsNullOrEmpty(response))
            {
                var responseDoc = new XmlDocument();
                responseDoc.LoadXml(response);
                var successNode = responseDoc.SelectSingleNode("//Success");
                if (successNode != null)
                {
                    return successNode.InnerText;
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Passed as the handler to both the subscribe and the unsubscribe calls, which must name
        /// the same method.
        /// </summary>
        public void OnReceivedNewConfiguration(Object sender, DataEventArgs<string> param)
        {
        }

        /// <summary>
        /// This operation will be called once after the Generic Container creates the
        /// the Hosted 3rd Party UserInterface Object.
        /// This will allow the Hosted Object to communicate with the hosting application to retrieve data.
        /// </summary>
        /// <param name="sendReceive">Function used to Request data from the control driver.</param>
        /// <param name="executeDirectCommand">Function used to Execute a direct command from the panel control.</param>
        public void InitializeGenericContainerUI(Func<string, string> sendReceive, Func<string, string> executeDirectCommand)
        {
            // Hosted controls that do not implement the DDK panel interface receive no callbacks.
            lock (m_HostedUserControlLock)
            {
                var panelControl = HostedUserControl as Chromeleon.DDK.V2.Panels.IPanelControl;
                if (panelControl != null)
                {
                    panelControl.SetRequestDataProvider(sendReceive);
                    panelControl.SetDirectControlProvider(executeDirectCommand);
                }
            }
        }

        /// <summary>
        /// Updates the cache and passes the string on. During initialization it is called with the
        /// cached value itself.
        /// </summary>
        private void SetInitialThirdPartyData(string initialThirdPartyData)
        {
            lock (m_HostedUserControlLock)
            {
                m_InitialThirdPartyData = initialThirdPartyData;
                var panelControl = HostedUserControl as Chromeleon.DDK.V2.Panels.IPanelControl;
                if (panelControl != null)
                {
                    panelControl.SetAdditionalInformation(m_InitialThirdPartyData);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread through Invoke. It clears the error label or earlier panels,
        /// builds the panel pair again and fills the inner panel with the hosted control at tab
        /// index 0.
        /// </summary>
        private void AddHostedUserControl(UserControl hostedUserControl)
        {
            Controls.Clear();
            InitializeComponent();
            panelOuter.Dock = DockStyle.Fill;
            hostedUserControl.Dock = DockStyle.Fill;
            hostedUserControl.Location = new Point(0, 0);
            hostedUserControl.Name = "HostedUserControl";
            hostedUserControl.TabIndex = 0;
            panelInner.Controls.Add(hostedUserControl);
            PerformLayout();
        }

        /// <summary>
        /// Does nothing when no control is hosted. Otherwise it disposes the control and clears the
        /// reference, so later calls skip it.
        /// </summary>
        private void DisposeHostedUserControl()
        {
            lock (m_HostedUserControlLock)
            {
                if (HostedUserControl != null)
                {
                    ((IDisposable)HostedUserControl)?.Dispose();
                    HostedUserControl = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// A plain accessor; every method in this class that reads it takes m_HostedUserControlLock
        /// itself.
        /// </summary>
        private UserControl HostedUserControl
        {
            get
            {
                return m_HostedUserControl;
            }
            set
            {
                m_HostedUserControl = value;
            }
        }

        private FontSerializationAdapter m_NonParentFont;

        /// <summary>
        /// Created on first read with the default panel font, so serialization always has a value.
        /// Assignments go through PanelControlHelper.AssignFontAdapter, and Dispose releases it.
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
        /// Created by InitializeComponent and replaced each time a hosted control is added.
        /// </summary>
        private Panel panelOuter;

        private Panel panelInner;
        /// <summary>
        /// Set through INeedsPanelInfo. CollectData takes the instrument from it and loads a hosted
        /// control only while it is set.
        /// </summary>
        private IControlPanel m_OwnerPanel;
        /// <summary>
        /// Makes the body of Dispose run only once.
        /// </summary>
        private bool m_Disposed;
    }
}
