/*
 * Provides a panel button that runs one chosen command against a sampler device through a
 * MethodViewManager, and writes an audit record for some of those commands. Whenever the panel's
 * symbol table changes, CollectData finds the device symbol and records its connection state,
 * handheld flag, instrument ID and server address. It uses the button's tooltip text as a blocking
 * status message. A click runs the command only while that tooltip is empty. The click first takes
 * instrument control if needed, builds the manager once from the collected ID and server,
 * dispatches the selected command, then logs the result. The Caption, EnableIf and ShowIf
 * expressions pass symbol tables to each other and reach back into this control as its caption
 * display, enable target and visibility target, while the CmDataMember members and helper calls
 * carry the saved state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Common.Controls;
using Mivotor.Common.Forms;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Instruments.Client;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Definitions;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.Utilities;
using TriPlusII.CmDDK.Common;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// The button's action is chosen by CommandType; the CmDataContract attribute names
    /// GetKnownTypes as the source of types the serializer may create for it.
    /// </summary>
    [Mivotor.Common.Globalization.GlobalizedTypeAttribute(ResourceAssemblyName = "Mivotor.PanelControls.dll", BaseName = "Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.PanelControlResources", DisplayNameId = "TriPlus100LsButtonControlName")]
    [TypeConverter(typeof(PropertiesDeluxeHideTypeConverter))]
    [ToolboxBitmap(typeof(ResFinder), "Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Resources.PanelControlButton.ico")]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [Designer(typeof(PanelControlDesigner))]
    public class TriPlus100LsButtonControl : Button, IControlCmSerializable, IHostableControl, ICmSerializable, IPanelControl, ICaptionAsText, IControlVisible, IControlEnabled, INeedsPanelInfo, ICmExtensibleDataObject, ISymbolMacros
    {
        /// <summary>
        /// Starts true, so the button follows the parent panel's font until a NonParentFont is
        /// assigned.
        /// </summary>
        private bool m_UseParentFont = true;
        private PanelControlCaption m_Caption;
        private PanelControlConditionalExpression m_EnableIf;
        private PanelControlConditionalExpression m_ShowIf;
        private FontSerializationAdapter m_NonParentFont;
        private CmExtensionDataObject m_ExtensionData;
        private IControlPanel m_OwnerPanel;
        /// <summary>
        /// InitTriPlus100Ls connects to this server when the manager is first built, unless
        /// CollectData has replaced it with the device's ServerAddress value.
        /// </summary>
        private string m_ServerName = "localhost";
        /// <summary>
        /// Lock object used only by the barcode handler, so that its audit writes run one at a
        /// time.
        /// </summary>
        private readonly object m_Sync = new object();

        public TriPlus100LsButtonControl()
        {
            // The button shows the localized control name until SetText replaces it.
            Text = TriPlus100LsResources.TriPlus100LsButtonControlName;

            BackColor = SystemColors.Control;

            // Created in the constructor because the SerializableControls setter and the
            // DesignerHost property read m_DesignerHost.Host, and deserialization may run them
            // early.
            m_DesignerHost = new DesignerHostWrapper(this);
            DoubleBuffered = true;
            // Starts hidden; at runtime SetVisible decides visibility, while in design mode
            // SetVisible forces it to true.
            Visible = false;

            // Besides holding hover text, the tooltip serves as the control's status. Any
            // non-empty text for this button blocks the click and is shown in a message box
            // instead.
            m_ToolTipInfo = new ToolTip();
            m_ToolTipInfo.ShowAlways = true;
        }

        #region overridden Control Properties

        // All overridden properties must be added to the CustomPropertyAttributesProvider

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "TabStopDisplayName", CategoryId = "BehaviorCategory", DescriptionId = "TabStopDescription")]
        [DefaultValue(true)]
        public virtual new bool TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }

        /// <summary>
        /// Every property that names this provider is made browsable in the property grid; an
        /// overridden property that is not wired to it keeps its default attributes.
        /// </summary>
        public static void CustomPropertyAttributesProvider(PropertyAttributes attributes)
        {
            attributes.IsBrowsable = true;
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "MinimumSizeDisplayName", CategoryId = "LayoutCategory", DescriptionId = "MinimumSizeDescription")]
        [CmDataMember]
        public override Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = value; }
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "SizeDisplayName", CategoryId = "LayoutCategory", DescriptionId = "SizeDescription")]
        public virtual new Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "ForeColorDisplayName", CategoryId = "AppearanceCategory", DescriptionId = "ForeColorDescription")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "AnchorDisplayName", CategoryId = "LayoutCategory", DescriptionId = "AnchorDescription")]
        [DefaultValue(AnchorStyles.Left | AnchorStyles.Top)]
        public override AnchorStyles Anchor
        {
            get { return base.Anchor; }
            set { base.Anchor = value; }
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "BackColorDisplayName", CategoryId = "AppearanceCategory", DescriptionId = "BackColorDescription")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "BackgroundImageDisplayName", CategoryId = "AppearanceCategory", DescriptionId = "BackgroundImageDescription")]
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set { base.BackgroundImage = value; }
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "BackgroundImageLayoutDisplayName", CategoryId = "AppearanceCategory", DescriptionId = "BackgroundImageLayoutDescription")]
        [DefaultValue(ImageLayout.Tile)]
        public override ImageLayout BackgroundImageLayout
        {
            get { return base.BackgroundImageLayout; }
            set { base.BackgroundImageLayout = value; }
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "AutoSizeDisplayName", CategoryId = "LayoutCategory", DescriptionId = "AutoSizeDescription")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [CmDataMember]
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set { base.AutoSize = value; }
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "LocationDisplayName", CategoryId = "LayoutCategory", DescriptionId = "LocationDescription")]
        public virtual new Point Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "DockDisplayName", CategoryId = "LayoutCategory", DescriptionId = "DockDescription")]
        [DefaultValue(DockStyle.None)]
        public override DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        // only overrode for changing attributes
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "TabIndexDisplayName", CategoryId = "BehaviorCategory", DescriptionId = "TabIndexDescription")]
        public virtual new int TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }
        #endregion

        #region NonParentFont
        /// <summary>
        /// Serialized under the name "NonParentFont". The getter creates the adapter with
        /// PanelControlHelper.DefaultFont on first use, so NonParentFont and UseParentFont always
        /// receive an adapter.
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
            set
            {
                // The field is passed by ref so the helper can replace or release the previous
                // adapter itself.
                PanelControlHelper.AssignFontAdapter(ref m_NonParentFont, value);
            }
        }
        #endregion

        #region Panel Control Properties
        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "CaptionDisplayName", CategoryId = "DataCategory", DescriptionId = "CaptionDescription")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual PanelControlCaption Caption
        {
            get
            {
                // Assigning through the setter, not the field, makes the new caption wire itself
                // to this control exactly as an assigned one would.
                if (m_Caption == null)
                {
                    this.Caption = new PanelControlCaption();
                }
                return m_Caption;
            }
            set
            {
                // Assigning the same reference again does nothing. Otherwise the old caption is
                // detached before the new one is linked.
                if (value != m_Caption)
                {
                    // release the reference to this because the Firmware will no longer use it
                    if (m_Caption != null)
                    {
                        m_Caption.CaptionDisplay = null;
                    }
                    // hookup the next link
                    m_Caption = value;
                    // PanelControlCaption_Read doesn't provide the reference of ICaptionAsText to this
                    if (m_Caption != null)
                    {
                        m_Caption.CaptionDisplay = this;
                        // A caption without a symbol table borrows the one from EnableIf. Reading
                        // EnableIf here creates it if it is still missing.
                        if (m_Caption.SymbolTable == null && EnableIf != null)
                        {
                            // set up the symboltable to look for references
                            m_Caption.SymbolTable = EnableIf.SymbolTable;
                        }
                        // Macros inside the caption are resolved through this control's
                        // TryGetValue.
                        m_Caption.ExpressionManager.SymbolMacros = this;
                    }
                }
            }
        }

        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "EnableIfDisplayName", CategoryId = "BehaviorCategory", DescriptionId = "EnableIfDescription")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual PanelControlConditionalExpression EnableIf
        {
            get
            {
                if (m_EnableIf == null)
                {
                    // Lazy creation through the setter, as with Caption, so the new expression
                    // also receives a symbol table and a control link.
                    EnableIf = new PanelControlConditionalExpression();
                }

                return m_EnableIf;
            }
            set
            {
                if (value != m_EnableIf)
                {
                    // release the reference to this because the Chromeleon UI will no longer use it
                    if (m_EnableIf != null)
                    {
                        m_EnableIf.ControlEnabled = null;
                    }
                    m_EnableIf = value;
                    // EnableIf borrows the caption's symbol table when it has none of its own.
                    if (m_EnableIf.SymbolTable == null && m_Caption != null)
                    {
                        m_EnableIf.SymbolTable = m_Caption.SymbolTable;
                    }
                    // The expression is linked only outside design mode, so in the designer it
                    // never drives Enabled.
                    if (!DesignMode && m_EnableIf != null)
                    {
                        m_EnableIf.ControlEnabled = this;
                    }
                }
            }
        }

        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "ShowIfDisplayName", CategoryId = "BehaviorCategory", DescriptionId = "ShowIfDescription")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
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
                    // release the reference to this because the Chromeleon UI will no longer use it
                    if (m_ShowIf != null)
                    {
                        m_ShowIf.ControlVisible = null;
                    }
                    m_ShowIf = value;
                    // ShowIf borrows EnableIf's symbol table, making a chain of tables from
                    // caption to EnableIf to ShowIf.
                    if (m_ShowIf.SymbolTable == null && m_EnableIf != null)
                    {
                        m_ShowIf.SymbolTable = m_EnableIf.SymbolTable;
                    }
                    // As with EnableIf, ShowIf is linked only outside design mode, so it cannot
                    // hide the control in the designer.
                    if (!DesignMode && m_ShowIf != null)
                    {
                        m_ShowIf.ControlVisible = this;
                    }
                }
            }
        }

        /// <summary>
        /// The command selection is persisted through this adapter under the name
        /// "TriPlus100LsCommandType". The CommandType property is only the designer-facing view of
        /// this field, and the field starts at ShowStatus.
        /// </summary>
        [CmDataMember(MemberName = "TriPlus100LsCommandType")]
        private EnumSerializationAdapter<TriPlus100LsCommandType> m_CommandType = new EnumSerializationAdapter<TriPlus100LsCommandType>(TriPlus100LsCommandType.ShowStatus);

        /// <summary>
        /// UseParentFont property is required by the IPanelControl interface
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "UseParentFontDisplayName", CategoryId = "AppearanceCategory", DescriptionId = "UseParentFontDescription")]
        [System.ComponentModel.DefaultValue(true)]
        [CmDataMember]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual bool UseParentFont
        {
            get
            {
                return this.m_UseParentFont;
            }
            set
            {
                // The flag is passed by ref together with the stored font, so the helper can
                // update the field and apply the matching font in one step.
                PanelControlHelper.SetUseParentFont(this, ref m_UseParentFont, value, FontAdapter.Font);
            }
        }

        /// <summary>
        /// The NonParentFont property is actually for display of controls in a Panel
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "FontDisplayName", CategoryId = "AppearanceCategory", DescriptionId = "FontDescription")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual Font NonParentFont
        {
            get
            {
                return FontAdapter.Font;
            }
            set
            {
                // The flag is cleared before the helper runs, so the helper always receives false
                // and applies the assigned font.
                m_UseParentFont = false;
                PanelControlHelper.SetNonParentFont(this, this.FontAdapter, value, m_UseParentFont);
            }
        }
        #endregion // Panel Control Properties

        #region Control Overrides

        /// <summary>
        /// Not itself a CmDataMember; its value is saved and loaded through m_CommandType.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "CommandDisplayName", CategoryId = "DataCategory", DescriptionId = "CommandDescription")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [TypeConverter(typeof(EnumDescriptionConverter))]
        [DefaultValue(TriPlus100LsCommandType.UnknownEnumValue)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TriPlus100LsCommandType CommandType
        {
            get
            {
                return m_CommandType.Value;
            }
            set
            {
                m_CommandType.Value = value;
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Font is re-applied on reparenting because a new parent may supply a different font
            // when UseParentFont is true.
            PanelControlHelper.UpdateFont(this, UseParentFont, NonParentFont);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            try
            {
                // An empty tooltip means no status message is pending, so the command may run;
                // otherwise the pending message, such as "not connected" or "no device", is shown
                // instead.
                if (String.IsNullOrEmpty(m_ToolTipInfo.GetToolTip(this)))
                {
                    // Control of the instrument is checked and then taken before a command is
                    // sent. A privilege or instrument failure here is reported in a message box
                    // and LaunchCommand is not reached.
                    if (!m_OwnerPanel.Instrument.Controlled)
                    {
                        m_OwnerPanel.Instrument.CheckControl();
                        m_OwnerPanel.Instrument.TakeControl();
                    }

                    // LaunchCommand catches and logs its own exceptions, so the catch blocks below
                    // only see failures from reading the tooltip or taking control.
                    LaunchCommand();
                }
                else
                {
                    MessageBox.Show(m_ToolTipInfo.GetToolTip(this), TriPlus100LsResources.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            catch (MissingPrivilegeException adminException)
            {
                ChromeleonExceptionHandler.ReportError(adminException, ErrorReportMode.MessageBox);
            }
            catch (InstrumentException exp)
            {
                ChromeleonExceptionHandler.ReportError(exp, ErrorReportMode.MessageBox);
            }
            catch (Exception error)
            {
                ChromeleonExceptionHandler.ReportError(error, TriPlus100LsResources.Err_LoadingTriPlus100Ls);
            }
        }        

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // Existing tooltip text is set again on hover; when the text is empty, nothing is set,
            // so no empty tooltip pops up.
            String strInfo = m_ToolTipInfo.GetToolTip(this);
            if (!String.IsNullOrEmpty(strInfo))
            {
                m_ToolTipInfo.SetToolTip(this, strInfo);
            }           
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            // PanelControlHelper sees the added child before the base handler raises the event.
            PanelControlHelper.PreventAddingPanelControlAsChild(this, e);
            base.OnControlAdded(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposal unhooks the expressions from the shared symbol table and macros, and
                // detaches from the connected-value notification, so online updates no longer call
                // into a disposed control.
                if (m_Caption != null)
                {
                    m_Caption.Link = null;
                    m_Caption.SymbolTable = null;
                }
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
            }
            base.Dispose(disposing);

            // The separate font is released after base disposal, whatever the value of disposing.
            if (m_NonParentFont != null)
            {
                PanelControlHelper.DisposeFont(m_NonParentFont);
            }
        }
        #endregion // Control Overrides

        #region IPanelControl Properties
        /// <summary>
        /// Appearance is required by the IPanelControl interface
        /// </summary>
        public object Appearance
        {
            get
            {
                // The control serves as its own appearance object.
                return this;
            }
        }

        void IPanelControl.OnSymbolTableChanged(object sender, SymbolTableChangedEventArgs args)
        {
            // Notifications that arrive after disposal are ignored. CollectData runs first to
            // rebind the device, then each expression receives the new table. The getters create
            // any missing expression, so all three are always set.
            if (!IsDisposed)
            {
                CollectData(args.SymbolTable);

                if (this.Caption != null) Caption.SymbolTable = args.SymbolTable;
                if (this.ShowIf != null) ShowIf.SymbolTable = args.SymbolTable;
                if (this.EnableIf != null) EnableIf.SymbolTable = args.SymbolTable;
            }
        }

        /// <summary>
        /// Macro changes are ignored because this control does not use panel macros.
        /// </summary>
        void IPanelControl.OnMacrosChanged(object sender, DataEventArgs<PanelMacrosDictionary> args)
        {
            // We do not need macros for this control
        }

        /// <summary>
        /// Parent link changes are ignored because this control does not support parent links.
        /// </summary>
        void IPanelControl.OnParentLinkChanged(object sender, ParentLinkChangedEventArgs args)
        {
            // We do not support ParentLinks for this control
        }

        /// <summary>
        /// OnParentFontChanged is required by the IPanelControl interface
        /// </summary>
        void IPanelControl.OnParentFontChanged(object sender, EventArgs args)
        {
            // Re-applies the font when the parent font changes, following the same rule as
            // OnParentChanged.
            PanelControlHelper.UpdateFont(this, UseParentFont, NonParentFont);
        }
        #endregion // IPanelCotrol Properties

        #region IPanelControl methods
        /// <summary>
        /// Refresh repaints at once, so the new caption is visible without waiting for a later
        /// paint.
        /// </summary>
        public void SetText(string text)
        {
            this.Text = text;
            this.Refresh();
        }
        #endregion // IPanelCotrol methods

        #region INeedsPanelInfo properties
        /// <summary>
        /// OnClick, LaunchCommand and ExecuteExternalDriverCommand all reach the instrument through
        /// this panel, so it must be set before the button is clicked.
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
            }
        }
        #endregion // INeedsPanelInfo properties

        #region Deserialization
        /// <summary>
        /// Referenced by name in the CmDataContract attribute; it lists only this control's own
        /// type.
        /// </summary>
        public static IEnumerable<Type> GetKnownTypes()
        {
            return new List<Type>
            {
                typeof (TriPlus100LsButtonControl)
            };
        }
        #endregion // Deserialization

        #region IControlCmSerializable
        /// <summary>
        /// Child controls are persisted under "Controls". Types the reader cannot resolve are kept
        /// as UnknownControl, and loaded children are added through the current designer host.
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
        /// Can be used to control which ICmSerializable instance type gets instantiated on deserialization.
        /// Useful for supporting different versions of a type that would otherwise have the same full type name.
        /// </summary>
        protected virtual String SerializationId
        {
            // A fixed identifier chooses which type is instantiated on load; subclasses can
            // override it to give a different one.
            get { return "TriPlus100LsButton"; }
        }
        string IControlCmSerializable.SerializationId
        {
            get
            {
                return SerializationId;
            }
        }
        #endregion // IControlCmSerializable

        #region IHostableControl
        private DesignerHostWrapper m_DesignerHost;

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
                return DesignerHost;
            }
            set
            {
                DesignerHost = value;
            }
        }
        #endregion

        #region ICmSerializable
        /// <summary>
        /// The explicit interface members forward to these protected virtual methods, so a subclass
        /// can add its own properties by overriding them and calling the base method.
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
        /// <summary>
        /// Plain storage: whatever the serializer places here is returned unchanged.
        /// </summary>
        protected virtual CmExtensionDataObject ExtensionData
        {
            get
            {
                return m_ExtensionData;
            }
            set
            {
                m_ExtensionData = value;
            }
        }
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get
            {
                return ExtensionData;
            }
            set
            {
                ExtensionData = value;
            }
        }
        #endregion // ICmExtensibleDataObject

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // TriPlus100LsButtonControl
            this.ResumeLayout(false);
        }

        // This is used in runtime, do not remove it.
        public void SetVisible(bool condition)
        {
            // The designer always shows the control; at runtime the given condition decides
            // visibility.
            if (DesignMode)
            {
                //Make control visible in the designer
                Visible = true;
            }
            else
            {
                Visible = condition;
            }
        }

        // This is used in runtime, do not remove it.
        public void SetEnabled(bool condition)
        {
            // The designer always keeps the control enabled; at runtime the given condition
            // decides whether it is enabled.
            if (DesignMode)
            {
                //Make control enabled in the designer
                Enabled = true;
            }
            else
            {
                Enabled = condition;
            }
        }

        public bool TryGetValue(string macro, out string expression)
        {
            // Called when the caption resolves a macro; PanelControlHelper performs the lookup for
            // this control.
            return PanelControlHelper.TryGetMacroExpression(this, macro, out expression);
        }

        /// <summary>
        /// Builds the manager if needed, then runs the command that matches m_CommandType. Only the
        /// syringe clean, syringe exchange, stop, barcode and sampler-view branches set a message,
        /// and only when ExecuteCommand returns true, so the three view commands never produce an
        /// audit record. Every exception, including a failed first initialization, is logged rather
        /// than shown.
        /// </summary>
        private void LaunchCommand()
        {
            try
            {
                InitTriPlus100Ls();

                string message = string.Empty;
                byte[] dataByte = null;

                if (m_CommandType.Value == TriPlus100LsCommandType.ShowStatus)
                {
                    m_MethodViewManager.ExecutionManager.ExecuteCommand(eMenuCommandID.ShowStatusView);
                }
                else if (m_CommandType.Value == TriPlus100LsCommandType.ShowVirtualTerminal)
                {
                    // When the handheld flag has no known value, nothing runs. A value of 1 shows
                    // an information box instead of opening the virtual terminal.
                    if (m_IsDisableHandheld.Value != null)
                    {
                        if (m_IsDisableHandheld.Value.Value == 1)
                        {
                            System.Windows.Forms.MessageBox.Show(this, TriPlus100LsResources.Err_VirtualTerminalControlDisable, ResourceUtility.GetString("General_DeviceName"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            m_MethodViewManager.ExecutionManager.ExecuteCommand(eMenuCommandID.ShowVirtualTerminal);
                        }
                    }
                }
                else if (m_CommandType.Value == TriPlus100LsCommandType.ShowTrayConfiguration)
                {
                    m_MethodViewManager.ExecutionManager.ExecuteCommand(eMenuCommandID.ShowTrayConfiguration);
                }
                else if (m_CommandType.Value == TriPlus100LsCommandType.CleanSyringe)
                {
                    // After a successful clean cycle, the execution manager's command parameters
                    // are serialized into bytes and attached to the audit record.
                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand(eMenuCommandID.StartSyringeOfflineCleanCycle))
                    {
                        message = EnumToStringUtility.EnumToString(eMenuCommandID.StartSyringeOfflineCleanCycle);
                        CommandParameters cmParams = m_MethodViewManager.ExecutionManager.CommandParameters;

                        dataByte = MethodUtility.Serialize<CommandParameters>(cmParams);
                    }
                }
                else if (m_CommandType.Value == TriPlus100LsCommandType.SyringeExchangeWizard)
                {
                    // The user who holds instrument control is given to the method editor before
                    // the syringe configuration command runs.
                    m_MethodViewManager.MethodEditorManager.UserName = this.m_OwnerPanel.Instrument.UserWithControl;

                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand(eMenuCommandID.ShowSyringeConfigurationLS))
                    {
                        message = EnumToStringUtility.EnumToString(eMenuCommandID.ShowSyringeConfigurationLS);
                        CommandParameters cmParams = m_MethodViewManager.ExecutionManager.CommandParameters;
                        dataByte = MethodUtility.Serialize<CommandParameters>(cmParams);
                    }
                }
                else if (m_CommandType.Value == TriPlus100LsCommandType.StopSamplerOperation)
                {
                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand(eMenuCommandID.StopASOperation))
                    {
                        message = EnumToStringUtility.EnumToString(eMenuCommandID.StopASOperation);
                    }
                }
                else if (m_CommandType.Value == TriPlus100LsCommandType.ReadBarcode)
                {
                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand(eMenuCommandID.ReadBarCode))
                    {
                        message = EnumToStringUtility.EnumToString(eMenuCommandID.ReadBarCode);
                    }
                }
                else if (m_CommandType.Value == TriPlus100LsCommandType.ShowSamplerView)
                {
                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand(eMenuCommandID.ShowSamplerView))
                    { 
                        message = EnumToStringUtility.EnumToString(eMenuCommandID.ShowSamplerView);
                    }
                }

                // Clears all tooltip text before logging, so a message left from an earlier state
                // does not block the next click.
                m_ToolTipInfo.RemoveAll();

                // The audit record always carries an empty data string; any payload travels in
                // dataByte.
                LogAuditMessageForCommand(message, dataByte, "");
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        private void LogAuditMessageForCommand(string command, byte[] dataByte, string data)
        {
            // An empty command text means nothing is audited. For example, the ShowStatus branch
            // leaves message empty and returns here.
            if (string.IsNullOrEmpty(command))
            {
                return;
            }

            // The audit record uses the LogCommand type, and its command text has the form "Sampler -
            // " followed by the command name.
            SendReceiveCmdValue cmdObj = new SendReceiveCmdValue();
            try
            {
                // Audit Trail dont mind what it is
                cmdObj.Type = (int)Cmd_Type.LogCommand;
                // For a barcode read, command holds the event data's text, so the record reads
                // "Sampler - " followed by that text.
                cmdObj.Command = "Sampler - " +command;

                // command data
                cmdObj.DataByte = dataByte;
                cmdObj.Data = data;

                // Audit
                ExecuteExternalDriverCommand(cmdObj.ToString());
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        #region TriPlus100 Control private members

        // Please make sure all the  global member variable is thread safe
        private ToolTip m_ToolTipInfo;
        /// <summary>
        /// Online Connected value of the device; while this field is set, the control is subscribed
        /// to its PropertyChanged event.
        /// </summary>
        private INumericValue m_ConnectedValue;
        /// <summary>
        /// Online IsDisableHandheld value, read by the virtual terminal branch of LaunchCommand.
        /// </summary>
        private INumericValue m_IsDisableHandheld;
        /// <summary>
        /// Instrument ID used only when the manager is first built; it stays 0 unless the device
        /// exposes an InstID value.
        /// </summary>
        private int m_InstID = 0;
        /// <summary>
        /// Device symbol found by CollectData. Its Name addresses the external driver commands, and
        /// it is cleared when the symbol table is null.
        /// </summary>
        private ISymbol m_Device;
        /// <summary>
        /// Created once by InitTriPlus100Ls and kept for the life of the control.
        /// </summary>
        private MethodViewManager m_MethodViewManager;

        /// <summary>
        /// The manager is built once, from the m_InstID and m_ServerName values at that moment.
        /// Values that CollectData reads later do not reach an existing manager.
        /// </summary>
        private void InitTriPlus100Ls()
        {
            if (m_MethodViewManager == null)
            {
                AppEnvironment appEnv = new AppEnvironment();
                appEnv.InstID = m_InstID;

                m_MethodViewManager = new MethodViewManager();
                m_MethodViewManager.AppEnvironment = appEnv;
                m_MethodViewManager.IsDirectAccessServer = true;
                m_MethodViewManager.IsUseNetService = false;
                m_MethodViewManager.ServerName = m_ServerName;

                try
                {
                    // On failure the field is reset and the exception rethrown, so LaunchCommand
                    // logs it and the next click starts over.
                    m_MethodViewManager.Initialize();
                }
                catch
                {
                    // A manager that failed to initialize is not kept, so the next click
                    // builds it again.
                    m_MethodViewManager = null;
                    throw;
                }

                // Configuration data is replaced after Initialize. The TriPlus100 type is set only
                // when a device symbol was found.
                m_MethodViewManager.MethodEditorManager.ConfigurationData = new TriPlusIIConfigurationData();

                if(m_Device != null)
                    m_MethodViewManager.MethodEditorManager.ConfigurationData.TriPlusType= eTriPlusType.TriPlus100 ;
 
                // Subscribed inside the once-only block, so the handler is attached a single time
                // however often commands run.
                m_MethodViewManager.ExecutionManager.BarcodeReadFinished += new DataEventHandler(ExecutionManager_BarcodeReadFinished);
            }
        }

        void ExecutionManager_BarcodeReadFinished(object sender, DataEventArgs args)
        {
            // Each finished barcode read becomes an audit record whose command text is the event
            // data converted with ToString.
            lock (m_Sync)
            {
                LogAuditMessageForCommand(args.Data.ToString(), null, "");
            }
        }

        /// <summary>
        /// First detaches from any previous connected value. A null table clears m_Device and
        /// nothing else. Otherwise the tooltip is cleared and the device is looked up by driver ID.
        /// When no device is found, the empty-device message is set and the other fields keep their
        /// earlier values. When a device is found, its connection state, handheld flag, instrument
        /// ID and server address are read.
        /// </summary>
        private void CollectData(Mivotor.Chromeleon.Common.Symbols.Interfaces.ISymbolTable symbolTable)
        {          
            //Unregister from the connected value change notification
            //-------------------------------------------------------
            if (m_ConnectedValue != null)
            {
                m_ConnectedValue.PropertyChanged -= this.OnConnectedValueChanged;

                //Set reference to null (will be set again later if appropriate)
                m_ConnectedValue = null;
            }

            if (symbolTable != null)
            {
                m_ToolTipInfo.RemoveAll();

                //Get the device for the UI
                m_Device = SymbolHelper.GetDriverIDDevice(symbolTable, "Brimerel.TriPlus100LS");
                if (m_Device == null)
                {
                    SetToolTip(TriPlus100LsResources.Err_EmptyDevice);
                    return;
                }

                //Also get the device-connected status and register for a value-change notification
                //--------------------------------------------------------------------------------
                INumericProperty connectedProperty = m_Device.Child("Connected") as INumericProperty;
                // Each child property is optional; a missing property or value leaves the matching
                // field unchanged.
                if (connectedProperty != null)
                {
                    m_ConnectedValue = connectedProperty.OnlineSymbolValue as INumericValue;

                    if (m_ConnectedValue != null)
                    {
                        m_ConnectedValue.PropertyChanged += this.OnConnectedValueChanged;
                        // Called right after subscribing, so the tooltip reflects the current
                        // state without waiting for a change.
                        UpdateConnectedToolTip();
                    }
                }

                INumericProperty isdisableHandheldValue = m_Device.Child("IsDisableHandheld") as INumericProperty;
                if (isdisableHandheldValue != null)
                {
                    m_IsDisableHandheld = isdisableHandheldValue.OnlineSymbolValue as INumericValue;
                }


                INumericProperty instIDValue = m_Device.Child("InstID") as INumericProperty;
                if (instIDValue != null && instIDValue.OnlineSymbolValue is INumericValue && (instIDValue.OnlineSymbolValue as INumericValue).Value != null)
                {
                    // The numeric value is truncated to an int; for example 3.0 becomes 3. The
                    // field is written only when a non-null value is present.
                    m_InstID = (int)(instIDValue.OnlineSymbolValue as INumericValue).Value.Value;
                }

                 IStringProperty serverAddressValue = m_Device.Child("ServerAddress") as IStringProperty;
                if (serverAddressValue != null && serverAddressValue.OnlineSymbolValue != null)
                {                    
                    // The binding value of the ServerAddress symbol is used as the server name for
                    // the next manager build.
                    m_ServerName = serverAddressValue.OnlineSymbolValue.BindingValue; 
                }
         
                return;
            }

            // Reached only when the table is null; the device is forgotten, while the tooltip and
            // other fields are left as they are.
            m_Device = null;
        }

        private void OnConnectedValueChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateConnectedToolTip();
        }

        private void UpdateConnectedToolTip()
        {
            // A value of 1 means connected and removes the not-connected message. Any other known
            // value, such as 0, sets that message, and a null value changes nothing.
            if (m_ConnectedValue.Value != null)
            {
                if (m_ConnectedValue.Value.Value != 1)
                {
                    SetToolTip(TriPlus100LsResources.Info_NotConnected);
                }
                else
                {
                    RemoveOwnedToolTip(TriPlus100LsResources.Info_NotConnected);
                }
            }
        }

        private void RemoveOwnedToolTip(string message)
        {
            // Only a tooltip holding exactly this message is cleared, so a different status, such
            // as the empty-device message, is left in place.
            if (m_ToolTipInfo.GetToolTip(this) == message)
            {
                m_ToolTipInfo.RemoveAll();
            }
        }

        private void SetToolTip(string message)
        {
            // Text is written only into an empty tooltip, so the first status message stays until
            // it is cleared.
            if (string.IsNullOrEmpty(m_ToolTipInfo.GetToolTip(this)))
            {
                m_ToolTipInfo.SetToolTip(this, message);
            }
        }

        private string ExecuteExternalDriverCommand(string request)
        {
            string verificationResult = string.Empty;

            try
            {                
                // The request is sent to the external driver under the device's symbol name; any
                // reply is not kept.
                m_OwnerPanel.Instrument.ExecuteExternalDriverCommand(m_Device.Name, request); 
            }
            catch (MissingPrivilegeException adminException)
            {
                ChromeleonExceptionHandler.ReportError(adminException, ErrorReportMode.MessageBox);
            }
            catch (InstrumentException exp)
            {
                ChromeleonExceptionHandler.ReportError(exp, ErrorReportMode.MessageBox);
            }
            catch (Exception error)
            {
                ChromeleonExceptionHandler.ReportError(error);
            }

            return verificationResult;
        }

        #endregion


    }
}
