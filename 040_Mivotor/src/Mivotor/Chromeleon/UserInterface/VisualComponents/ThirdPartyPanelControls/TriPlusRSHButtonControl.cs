/*
 * A Windows Forms button for an instrument control panel that runs one configured sampler command
 * when clicked, taking control of the instrument first if needed. A caption object and two
 * conditional expressions bound to the panel's symbol table drive its text, enabled state and
 * visibility. When the table changes, CollectData finds the device and reads its connection,
 * handheld, instance id and server address symbols. The tooltip acts as a click gate: while it
 * holds a message, a click shows that message and no command runs. LaunchCommand builds a
 * MethodViewManager on first use and reports commands that ran to the instrument driver as audit
 * messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls;
using Mivotor.Common.Utilities;
using Mivotor.Common.Serialization;
using Mivotor.Common.Globalization;
using Mivotor.Common.Forms;
using Mivotor.Common.Controls;

using Brimerel.TriPlusII.DataObjects;
using Brimerel.TriPlusII.Managers;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Definitions;
using TriPlusII.CmDDK.Common;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using DataEventArgs = Brimerel.TriPlusII.Definitions.DataEventArgs;
using DataEventHandler = Brimerel.TriPlusII.Definitions.DataEventHandler;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
	/// <summary>
	/// The interfaces let the panel host, serialize, show or hide, enable and feed symbol tables to
	/// the button. The attributes tie it to the panel designer, localized resources and the
	/// serializer's known-type list.
	/// </summary>
	[TypeConverter(typeof(PropertiesDeluxeHideTypeConverter))]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    [Designer(typeof(PanelControlDesigner))]
    [GlobalizedType(ResourceAssemblyName = "Mivotor.PanelControls.dll",
        BaseName = "Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.PanelControlResources",
        DisplayNameId = "TriPlusRSHButtonControlName")]
    [ToolboxBitmap(typeof(ResFinder), "Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Resources.PanelControlButton.ico")]
    public class TriPlusRSHButtonControl : Button, IControlCmSerializable, IHostableControl, ICmSerializable, IPanelControl, ICaptionAsText, IControlVisible, IControlEnabled, INeedsPanelInfo, ICmExtensibleDataObject, ISymbolMacros
    {
        /// <summary>
        /// Linked back to this control by the Caption setter so the caption can drive the button
        /// text.
        /// </summary>
        private PanelControlCaption m_Caption;
        private PanelControlConditionalExpression m_EnableIf;
        private PanelControlConditionalExpression m_ShowIf;
        /// <summary>
        /// When true the button follows the parent panel's font, and m_NonParentFont is not
        /// applied.
        /// </summary>
        private bool m_UseParentFont = true;
        /// <summary>
        /// Created on demand by FontAdapter from the default panel font, and disposed in Dispose
        /// after the base control.
        /// </summary>
        private FontSerializationAdapter m_NonParentFont;
        private CmExtensionDataObject m_ExtensionData;
        /// <summary>
        /// Wraps the designer host that SerializableControls needs when restoring child controls.
        /// </summary>
        private DesignerHostWrapper m_DesignerHost;
        /// <summary>
        /// Assigned through INeedsPanelInfo. OnClick and ExecuteExternalDriverCommand both go
        /// through its Instrument, so it must be set before the button is clicked.
        /// </summary>
        private IControlPanel m_OwnerPanel;
        /// <summary>
        /// Device symbol found by CollectData in the current symbol table. Its Name addresses audit
        /// commands to the driver, and it is null when the table has no matching device.
        /// </summary>
        private ISymbol m_Device;
        /// <summary>
        /// Its text holds the current blocking message; an empty tooltip means a click runs the
        /// command.
        /// </summary>
        private ToolTip m_ToolTipInfo;
        /// <summary>
        /// Online value of the device's Connected symbol. It is subscribed in CollectData and
        /// unsubscribed on the next table change and in Dispose, so an old table's value stops
        /// calling back into this control.
        /// </summary>
        private INumericValue m_ConnectedValue;
        /// <summary>
        /// Read only by the virtual terminal command, where a value of 1 blocks opening the
        /// terminal.
        /// </summary>
        private INumericValue m_IsDisableHandheld;
        /// <summary>
        /// The instance id and server name below are copied into the manager only when
        /// InitTriPlusRSH first builds it. Values that CollectData reads later do not reach an
        /// existing manager.
        /// </summary>
        private int m_InstID;
        /// <summary>
        /// Serialized under the given member name, and holds ShowStatus until a stored or set value
        /// replaces it.
        /// </summary>
        [CmDataMember(MemberName = "TriPlusRSHCommandType")]
        private EnumSerializationAdapter<TriPlusRSHCommandType> m_CommandType = new EnumSerializationAdapter<TriPlusRSHCommandType>(TriPlusRSHCommandType.ShowStatus);
        /// <summary>
        /// Built by the first command and reused for every later click.
        /// </summary>
        private MethodViewManager m_MethodViewManager;
        private string m_ServerName = "localhost";

        /// <summary>
        /// Every property that names this provider is shown in the property grid.
        /// </summary>
        public static void CustomPropertyAttributesProvider(PropertyAttributes attributes)
        {
            attributes.IsBrowsable = true;
        }

        /// <summary>
        /// TabStop and the pass-through properties below redeclare base Button members only to
        /// attach localized names, categories and the browsable provider. The value itself stays in
        /// the base control.
        /// </summary>
        [DefaultValue(true)]
        [GlobalizedProperty(DisplayNameId = "TabStopDisplayName", DescriptionId = "TabStopDescription", CategoryId = "BehaviorCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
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
        /// Marked CmDataMember, so the minimum size is written with the panel, unlike Size and
        /// Location, which these attributes do not mark.
        /// </summary>
        [CmDataMember]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "MinimumSizeDisplayName", DescriptionId = "MinimumSizeDescription", CategoryId = "LayoutCategory")]
        public override Size MinimumSize
        {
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
        [GlobalizedProperty(DisplayNameId = "SizeDisplayName", DescriptionId = "SizeDescription", CategoryId = "LayoutCategory")]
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

        [GlobalizedProperty(DisplayNameId = "ForeColorDisplayName", DescriptionId = "ForeColorDescription", CategoryId = "AppearanceCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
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

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DefaultValue(AnchorStyles.Top | AnchorStyles.Left)]
        [GlobalizedProperty(DisplayNameId = "AnchorDisplayName", DescriptionId = "AnchorDescription", CategoryId = "LayoutCategory")]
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
        [GlobalizedProperty(DisplayNameId = "BackColorDisplayName", DescriptionId = "BackColorDescription", CategoryId = "AppearanceCategory")]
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

        [GlobalizedProperty(DisplayNameId = "BackgroundImageDisplayName", DescriptionId = "BackgroundImageDescription", CategoryId = "AppearanceCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override Image BackgroundImage
        {
            get
            {
                return base.BackgroundImage;
            }
            set
            {
                base.BackgroundImage = value;
            }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DefaultValue(ImageLayout.Tile)]
        [GlobalizedProperty(DisplayNameId = "BackgroundImageLayoutDisplayName", DescriptionId = "BackgroundImageLayoutDescription", CategoryId = "AppearanceCategory")]
        public override ImageLayout BackgroundImageLayout
        {
            get
            {
                return base.BackgroundImageLayout;
            }
            set
            {
                base.BackgroundImageLayout = value;
            }
        }

        /// <summary>
        /// Serialized both by the panel serializer and by the forms designer.
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "AutoSizeDisplayName", DescriptionId = "AutoSizeDescription", CategoryId = "LayoutCategory")]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "LocationDisplayName", DescriptionId = "LocationDescription", CategoryId = "LayoutCategory")]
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

        [DefaultValue(DockStyle.None)]
        [GlobalizedProperty(DisplayNameId = "DockDisplayName", DescriptionId = "DockDescription", CategoryId = "LayoutCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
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
        [GlobalizedProperty(DisplayNameId = "TabIndexDisplayName", DescriptionId = "TabIndexDescription", CategoryId = "BehaviorCategory")]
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

        /// <summary>
        /// Persisted as "NonParentFont". The getter creates the adapter on first read, so callers
        /// such as NonParentFont and UseParentFont never see null.
        /// </summary>
        [CmDataMember(MemberName = "NonParentFont")]
        private FontSerializationAdapter FontAdapter
        {
            get
            {
                if (m_NonParentFont == null)
                {
                    m_NonParentFont = new FontSerializationAdapter(
                        PanelControlHelper.DefaultFont);
                }

                return m_NonParentFont;
            }
            set
            {
                // The helper takes the field by reference so it can replace the stored adapter.
                PanelControlHelper.AssignFontAdapter(ref m_NonParentFont, value);
            }
        }

        [CmDataMember]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "CaptionDisplayName", DescriptionId = "CaptionDescription", CategoryId = "DataCategory")]
        public virtual PanelControlCaption Caption
        {
            // Created through the setter rather than the field, so a new caption gets the same
            // wiring as one assigned from outside.
            get
            {
                if (m_Caption == null)
                {
                    Caption = new PanelControlCaption();
                }

                return m_Caption;
            }
            set
            {
                // Assigning the same instance again is a no-op, which avoids clearing and rewiring
                // its links.
                if (value != m_Caption)
                {
                    if (m_Caption != null)
                    {
                        // The old caption stops pointing at this control, so it no longer writes
                        // the button text.
                        m_Caption.CaptionDisplay = null;
                    }

                    m_Caption = value;

                    if (m_Caption != null)
                    {
                        m_Caption.CaptionDisplay = this;

                        // A caption without its own symbol table takes EnableIf's. Reading the
                        // EnableIf property here creates that expression if it does not exist yet.
                        if ((m_Caption.SymbolTable == null) &&
                            (EnableIf != null))
                        {
                            m_Caption.SymbolTable = EnableIf.SymbolTable;
                        }
                        // Macro names in caption expressions are resolved through this control's
                        // TryGetValue.
                        m_Caption.ExpressionManager.SymbolMacros = this;
                    }
                }
            }
        }

        [GlobalizedProperty(DisplayNameId = "EnableIfDisplayName", DescriptionId = "EnableIfDescription", CategoryId = "BehaviorCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual PanelControlConditionalExpression EnableIf
        {
            get
            {
                // Created through the setter so that a new expression is wired up in the same way.
                if (m_EnableIf == null)
                {
                    EnableIf = new PanelControlConditionalExpression();
                }

                return m_EnableIf;
            }
            set
            {
                if (value != m_EnableIf)
                {
                    if (m_EnableIf != null)
                    {
                        m_EnableIf.ControlEnabled = null;
                    }

                    m_EnableIf = value;

                    // An expression without a symbol table borrows the caption's table.
                    if ((m_EnableIf.SymbolTable == null) &&
                        (m_Caption != null))
                    {
                        m_EnableIf.SymbolTable = m_Caption.SymbolTable;
                    }

                    // Only outside design mode does the expression control Enabled, so the button
                    // stays usable in the designer.
                    if (!this.DesignMode && (m_EnableIf != null))
                    {
                        m_EnableIf.ControlEnabled = this;
                    }
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "ShowIfDisplayName", DescriptionId = "ShowIfDescription", CategoryId = "BehaviorCategory")]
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
                if (value != m_ShowIf)
                {
                    if (m_ShowIf != null)
                    {
                        m_ShowIf.ControlVisible = null;
                    }

                    m_ShowIf = value;

                    // Reads the m_EnableIf field, not the property, so this never creates an
                    // EnableIf expression.
                    if ((m_ShowIf.SymbolTable == null) &&
                        (m_EnableIf != null))
                    {
                        m_ShowIf.SymbolTable = m_EnableIf.SymbolTable;
                    }

                    // The expression is attached only at run time, so in the designer the button
                    // stays visible through SetVisible's design-mode branch.
                    if (!DesignMode && (m_ShowIf != null))
                    {
                        m_ShowIf.ControlVisible = this;
                    }
                }
            }
        }

        /// <summary>
        /// Selects which branch of LaunchCommand runs. The value is kept in the serializable
        /// adapter m_CommandType.
        /// </summary>
        [TypeConverter(typeof(EnumDescriptionConverter))]
        [DefaultValue(TriPlusRSHCommandType.UnknownEnumValue)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "CommandDisplayName", DescriptionId = "CommandDescription", CategoryId = "DataCategory")]
        public TriPlusRSHCommandType CommandType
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [CmDataMember]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DefaultValue(true)]
        [GlobalizedProperty(DisplayNameId = "UseParentFontDisplayName", DescriptionId = "UseParentFontDescription", CategoryId = "AppearanceCategory")]
        public virtual bool UseParentFont
        {
            get
            {
                return m_UseParentFont;
            }
            set
            {
                // Passes the new flag and the stored non-parent font to the helper, which updates
                // the field and the font the button shows.
                PanelControlHelper.SetUseParentFont(this, ref m_UseParentFont, value, FontAdapter.Font);
            }
        }

        [GlobalizedProperty(DisplayNameId = "FontDisplayName", DescriptionId = "FontDescription", CategoryId = "AppearanceCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual Font NonParentFont
        {
            get
            {
                return FontAdapter.Font;
            }
            set
            {
                // Setting a font turns off parent-font mode first, so the helper receives false
                // and applies the given font.
                m_UseParentFont = false;
                PanelControlHelper.SetNonParentFont(this, FontAdapter, value, m_UseParentFont);
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // A new parent can have a different font, so the font choice is applied again after
            // each reparent.
            PanelControlHelper.UpdateFont(this, UseParentFont, NonParentFont);
        }

        public TriPlusRSHButtonControl()
        {
            // Resource text shows until a caption supplies its own text.
            this.Text = TriPlusRSHResources.TriPlusRSHButtonControlName;
            BackColor = SystemColors.Control;
            m_DesignerHost = new DesignerHostWrapper(this);

            // improve feel of custom control by using double-buffering
            this.DoubleBuffered = true;
            // Starts hidden; at run time SetVisible, driven by ShowIf, decides whether it is
            // shown.
            this.Visible = false;

            // Init ToolTip control
            m_ToolTipInfo = new ToolTip();
            // The tooltip appears even when the owning form is not the active window.
            m_ToolTipInfo.ShowAlways = true;
        }

        /// <summary>
        /// An empty tooltip means no blocking message, so the click runs the command. Otherwise the
        /// message is shown in a warning box instead.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            try
            {
                // If no tooltip info, take control and launch the command, else show info
                if (String.IsNullOrEmpty(m_ToolTipInfo.GetToolTip(this)))
                {
                    // Control is taken only when the instrument is not already controlled, with
                    // CheckControl called before TakeControl. A privilege or instrument failure
                    // here jumps to the catch blocks, so no command is launched.
                    if (!m_OwnerPanel.Instrument.Controlled)
                    {
                        m_OwnerPanel.Instrument.CheckControl();
                        m_OwnerPanel.Instrument.TakeControl();
                    }

                    LaunchCommand();
                }
                else
                {
                    MessageBox.Show(m_ToolTipInfo.GetToolTip(this),
                                    TriPlusRSHResources.MessageBoxCaption,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                }
            }
            catch (MissingPrivilegeException md)
            {
                // Privilege and instrument errors go to the exception dialog. Any other error is
                // reported together with the resource message for a load failure.
                ChromeleonExceptionHandler.ReportError(md, ErrorReportMode.ExceptionDlg);
            }
            catch (InstrumentException ie)
            {
                ChromeleonExceptionHandler.ReportError(ie, ErrorReportMode.ExceptionDlg);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, TriPlusRSHResources.Err_LoadingTriPlusRSH);
            }
        }

        /// <summary>
        /// Sets the existing tooltip text again while the pointer is over the button; an empty text
        /// leaves the tooltip untouched.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // Set owner tooltip when mouse is on the control
            string message = m_ToolTipInfo.GetToolTip(this);
            if (!String.IsNullOrEmpty(message))
            {
                m_ToolTipInfo.SetToolTip(this, message);
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            // The helper runs before the base handler so a panel control added as a child can be
            // rejected.
            PanelControlHelper.PreventAddingPanelControlAsChild(this, e);
            base.OnControlAdded(e);
        }

        protected override void Dispose(bool disposing)
        {
            // Clears the symbol tables, macros and link held by the caption and expressions. It
            // also removes the Connected subscription, so a disposed button gets no more
            // value-change callbacks.
            if (disposing)
            {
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

                if (this.m_ConnectedValue != null)
                {
                    this.m_ConnectedValue.PropertyChanged -= this.OnConnectedValueChanged;
                    this.m_ConnectedValue = null;
                }
            }

            base.Dispose(disposing);

            // The non-parent font is released after the base control, whether disposing is true or
            // false.
            if (m_NonParentFont != null)
            {
                PanelControlHelper.DisposeFont(m_NonParentFont);
            }
        }
        public object Appearance
        {
            // Returns the control itself as its appearance object.
            get { return this; }
        }

        void IPanelControl.OnSymbolTableChanged(object sender, SymbolTableChangedEventArgs args)
        {
            // Ignored after disposal. CollectData runs first so device state and tooltips are
            // current before the caption and expressions see the new table; each property getter
            // creates its object if it is missing.
            if (!IsDisposed)
            {
                this.CollectData(args.SymbolTable);
                Caption.SymbolTable = args.SymbolTable;
                ShowIf.SymbolTable = args.SymbolTable;
                EnableIf.SymbolTable = args.SymbolTable;
            }
        }

        /// <summary>
        /// Macro changes need no handling here, because macros are looked up on demand through
        /// TryGetValue.
        /// </summary>
        void IPanelControl.OnMacrosChanged(object sender, DataEventArgs<PanelMacrosDictionary> args)
        {
        }

        void IPanelControl.OnParentLinkChanged(object sender, ParentLinkChangedEventArgs args)
        {
        }

        void IPanelControl.OnParentFontChanged(object sender, EventArgs args)
        {
            // Applies the parent-font choice again when the panel font changes.
            PanelControlHelper.UpdateFont(this, UseParentFont, NonParentFont);
        }
        public void SetText(string text)
        {
            Text = text;
            // Refresh repaints the button at once instead of waiting for the next paint cycle.
            this.Refresh();
        }

        /// <summary>
        /// Set by the hosting panel; OnClick and ExecuteExternalDriverCommand read it.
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

        public static IEnumerable<System.Type> GetKnownTypes()
        {
            // Named by the class's CmDataContract KnownTypes attribute, so the serializer can
            // resolve this type.
            return new List<System.Type>() { typeof(TriPlusRSHButtonControl) };
        }

        #region IControlCmSerializable Members
        /// <summary>
        /// Child controls are written as "Controls". Children of unknown type are read back as
        /// UnknownControl, and restoring them goes through the designer host.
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
        /// Identifier under which the serializer records this control type; derived classes may
        /// override it.
        /// </summary>
        protected virtual string SerializationId { get { return "TriPlusRSHButton"; } }
        string IControlCmSerializable.SerializationId
        {
            get { return SerializationId; }
        }

        /// <summary>
        /// Stored in the wrapper shared with SerializableControls, so a host set here is used when
        /// child controls are restored.
        /// </summary>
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

        protected virtual void ReadFrom(ICmSerializationSource source)
        {
            // Reading and writing cover only the standard control properties; members marked
            // CmDataMember are handled by the attribute-based serializer.
            ControlSerializationHelper.ReadStandardControlProperties(this, source);
        }
        void ICmSerializable.ReadFrom(ICmSerializationSource source) { ReadFrom(source); }

        protected virtual void WriteTo(ICmSerializationTarget target)
        {
            ControlSerializationHelper.WriteStandardControlProperties(this, target);
        }
        void ICmSerializable.WriteTo(ICmSerializationTarget target) { WriteTo(target); }

        protected virtual CmExtensionDataObject ExtensionData
        {
            // Stores whatever the serializer assigns and returns it unchanged.
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get { return ExtensionData; }
            set { ExtensionData = value; }
        }
        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        public void SetVisible(bool condition)
        {
            // In the designer the button is always visible, whatever the ShowIf condition says.
            if (DesignMode)
            {
                Visible = true;
            }
            else
            {
                Visible = condition;
            }
            return;
        }

        public void SetEnabled(bool condition)
        {
            // In the designer the button is always enabled, whatever the EnableIf condition says.
            if (DesignMode)
            {
                Enabled = true;
            }
            else
            {
                Enabled = condition;
            }
            return;
        }

        public bool TryGetValue(string macro, out string expression)
        {
            // Lets caption and expression macros resolve through the helper in the context of this
            // control.
            return PanelControlHelper.TryGetMacroExpression(this, macro, out expression);
        }

        private void LaunchCommand()
        {
            // InitTriPlusRSH runs first, so every branch has a manager. Only the commands that
            // fill `command` are audited. For example, CleanSyringe whose ExecuteCommand returns
            // true sets command to the enum's string form and dataByte to the serialized
            // CommandParameters, and the audit then sends "Sampler - " plus that string.
            // ShowStatus, ShowTrayConfiguration and ShowVirtualTerminal leave command empty, so
            // nothing is audited for them.
            try
            {
                InitTriPlusRSH();
                byte[] dataByte = null;
                string command = "";
                if (m_CommandType.Value == TriPlusRSHCommandType.ShowStatus)
                {
                    m_MethodViewManager.ExecutionManager.ExecuteCommand((uint)eMenuCommandID.ShowStatusView);
                }
                else if (m_CommandType.Value == TriPlusRSHCommandType.ShowVirtualTerminal)
                {
                    // An unknown handheld value opens nothing. A value of 1 shows an information
                    // box instead of the terminal, and any other value opens the terminal.
                    if (m_IsDisableHandheld.Value != null)
                    {
                        if (m_IsDisableHandheld.Value == 1)
                        {
                            MessageBox.Show(this, TriPlusRSHResources.Err_VirtualTerminalControlDisable, ResourceUtility.GetString("General_DeviceName"),
                                                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        else
                        {
                            m_MethodViewManager.ExecutionManager.ExecuteCommand((uint)eMenuCommandID.ShowVirtualTerminal);
                        }
                    }

                }
                else if (m_CommandType.Value == TriPlusRSHCommandType.ShowTrayConfiguration)
                {
                    m_MethodViewManager.ExecutionManager.ExecuteCommand((uint)eMenuCommandID.ShowTrayConfiguration);
                }
                else if (m_CommandType.Value == TriPlusRSHCommandType.CleanSyringe)
                {
                    // Command name and parameters are recorded only when execution reports
                    // success; a false result leaves command empty and skips the audit.
                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand((uint)eMenuCommandID.StartSyringeOfflineCleanCycle))
                    {
                        command = EnumToStringUtility.EnumToString(eMenuCommandID.StartSyringeOfflineCleanCycle);
                        CommandParameters commandParamers = m_MethodViewManager.ExecutionManager.CommandParameters;
                        dataByte = MethodUtility.Serialize<CommandParameters>(commandParamers);
                    }
                }
                else if (m_CommandType.Value == TriPlusRSHCommandType.FiberConditioning)
                {
                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand((uint)eMenuCommandID.StartFiberConditioningCycleOffline))
                    {
                        command = EnumToStringUtility.EnumToString(eMenuCommandID.StartFiberConditioningCycleOffline);
                        CommandParameters commandParamers = m_MethodViewManager.ExecutionManager.CommandParameters;
                        dataByte = MethodUtility.Serialize<CommandParameters>(commandParamers);
                    }
                }
                else if (m_CommandType.Value == TriPlusRSHCommandType.StopSamplerOperation)
                {
                    // Stop and barcode commands are audited by name only, with no parameter bytes.
                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand((uint)eMenuCommandID.StopASOperation))
                    {
                        command = EnumToStringUtility.EnumToString(eMenuCommandID.StopASOperation);
                    }
                }
                else if (m_CommandType.Value == TriPlusRSHCommandType.ReadBarcode)
                {
                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand((uint)eMenuCommandID.ReadBarCode))
                    {
                        command = EnumToStringUtility.EnumToString(eMenuCommandID.ReadBarCode);
                    }
                }
                else if (m_CommandType.Value == TriPlusRSHCommandType.ShowSamplerView)
                {
                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand((uint)eMenuCommandID.ShowSamplerView))
                    {
                        command = EnumToStringUtility.EnumToString(eMenuCommandID.ShowSamplerView);
                    }
                }
                else if (m_CommandType.Value == TriPlusRSHCommandType.ITEXConditioning)
                {
                    if (m_MethodViewManager.ExecutionManager.ExecuteCommand((uint)eMenuCommandID.StartITEXConditioningCycleOffline))
                    {
                        command = EnumToStringUtility.EnumToString(eMenuCommandID.StartITEXConditioningCycleOffline);
                    }
                }
                // Clears every tooltip, including a blocking message, so the next click runs again
                // until CollectData or a Connected change sets a new message.
                m_ToolTipInfo.RemoveAll();

                LogAuditMessageForCommand(command, dataByte, "");
            }
            catch (Exception ex)
            {
                // Errors from building or running the command are logged, not shown to the user.
                LogUtility.LogError(ex);
            }
        }

        private void LogAuditMessageForCommand(string command, byte[] dataByte, string data)
        {
            // An empty command means nothing was run or nothing needs auditing, so no driver call
            // is made.
            if (string.IsNullOrEmpty(command))
            {
                return;
            }
            SendReceiveCmdValue cmdValue = new SendReceiveCmdValue();
            try
            {
                // The type code, "Sampler - " prefixed name, parameter bytes and extra text are
                // packed into one value. Its string form is the request sent to the driver.
                cmdValue.Type = 7;
                cmdValue.Command = "Sampler - " + command;
                cmdValue.DataByte = dataByte;
                cmdValue.Data = data;
                ExecuteExternalDriverCommand(cmdValue.ToString());
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        private void InitTriPlusRSH()
        {
            // The manager is built only once. Its instance id and server name are the values
            // CollectData had read at that moment.
            if (m_MethodViewManager == null)
            {
                AppEnvironment apEnvi = new AppEnvironment();
                apEnvi.InstID = m_InstID;
                m_MethodViewManager = new MethodViewManager();
                m_MethodViewManager.AppEnvironment = apEnvi;
                m_MethodViewManager.IsDirectAccessServer = true;
                m_MethodViewManager.IsUseNetService = false;
                m_MethodViewManager.ServerName = m_ServerName;
                // Initialize runs before ConfigurationData is set and before the barcode handler
                // is attached, so both go onto the initialized managers. A manager that failed to
                // initialize is not kept, so the next command builds it again.
                try
                {
                    m_MethodViewManager.Initialize();
                }
                catch
                {
                    m_MethodViewManager = null;
                    throw;
                }
                m_MethodViewManager.MethodEditorManager.ConfigurationData = new TriPlusIIConfigurationData();
                // Subscribed once, together with building the manager, so the barcode handler is
                // never attached twice.
                m_MethodViewManager.ExecutionManager.BarcodeReadFinished += new DataEventHandler(ExecutionManager_BarcodeReadFinished);
            }
        }

        //Callback function for a finished barcode read
        private void ExecutionManager_BarcodeReadFinished(object sender, DataEventArgs args)
        {
            // The string form of the barcode result becomes the audit command name, with no
            // parameter bytes.
            LogAuditMessageForCommand(args.Data.ToString(), null, "");
        }


        #region Get device data

        private void CollectData(ISymbolTable symbolTable)
        {
            // The previous Connected subscription is dropped first, so repeated table changes
            // never stack handlers.
            if (this.m_ConnectedValue != null)
            {
                this.m_ConnectedValue.PropertyChanged -= this.OnConnectedValueChanged;
                this.m_ConnectedValue = null;
            }
            if (symbolTable != null)
            {
                // Earlier messages are cleared so the new table's state decides the gate.
                m_ToolTipInfo.RemoveAll();

                // Get device
                m_Device = SymbolHelper.GetDriverIDDevice(symbolTable, "Brimerel.TriPlusRSH");
                // Without a device the empty-device message blocks clicks, and none of the device
                // values below are read.
                if (m_Device == null)
                {
                    SetToolTip(TriPlusRSHResources.Err_EmptyDevice);
                    return;
                }

                if (m_Device.Child("Connected") is INumericProperty numberConnected)
                {
                    this.m_ConnectedValue =
                        numberConnected.OnlineSymbolValue as INumericValue;
                    if (this.m_ConnectedValue != null)
                    {
                        this.m_ConnectedValue.PropertyChanged +=
                            this.OnConnectedValueChanged;
                        // The tooltip is evaluated at once, so a device that is already
                        // disconnected blocks clicks right away.
                        UpdateConnectedToolTip();
                    }
                }
                if (m_Device.Child("IsDisableHandheld") is INumericProperty isDisableHandheld)
                {
                    m_IsDisableHandheld = isDisableHandheld.OnlineSymbolValue as INumericValue;
                }
                // The instance id is updated only when a value is present; otherwise the previous
                // id, zero by default, stays.
                if (m_Device.Child("InstID") is INumericProperty instId && instId.OnlineSymbolValue is INumericValue && (instId.OnlineSymbolValue as INumericValue).Value != null)
                {
                    m_InstID = (int)(instId.OnlineSymbolValue as INumericValue).Value.Value;
                }
                // The server name changes only when an online value exists, so otherwise
                // "localhost" or the last read name stays.
                if (m_Device.Child("ServerAddress") is IStringProperty serverAddress && serverAddress.OnlineSymbolValue != null)
                {
                    m_ServerName = serverAddress.OnlineSymbolValue.BindingValue;
                }
                // Touches only a manager that already exists; before the first command there is
                // none to update.
                if (m_MethodViewManager != null && m_MethodViewManager.MethodEditorManager != null &&
                    m_MethodViewManager.MethodEditorManager.ConfigurationData != null)
                {
                    m_MethodViewManager.MethodEditorManager.ConfigurationData.TriPlusType = 0;
                }
            }
            else
            {
                // A null table clears the device but leaves the tooltip and the values read
                // earlier as they were.
                this.m_Device = null;
            }
        }

        private void OnConnectedValueChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateConnectedToolTip();
        }

        private void UpdateConnectedToolTip()
        {
            // A null value changes nothing. Any value other than 1 sets the not-connected message,
            // unless another message already holds the tooltip. A value of 1 removes that message:
            // with value 0 a click shows the warning, and after the value changes to 1 the next
            // click runs the command.
            if (this.m_ConnectedValue.Value != null)
            {
                if ((double)this.m_ConnectedValue.Value.Value != 1)
                {
                    SetToolTip(TriPlusRSHResources.Info_NotConnected);
                }
                else
                {
                    RemoveOwnedToolTip(TriPlusRSHResources.Info_NotConnected);
                }
            }
        }

        private void RemoveOwnedToolTip(string message)
        {
            // Clears the tooltip only when it holds this exact message, so a different blocking
            // message stays.
            if (m_ToolTipInfo.GetToolTip(this) == message)
            {
                m_ToolTipInfo.RemoveAll();
            }
        }
        private void SetToolTip(string message)
        {
            // Just add the tooltip, when it is new not to have problems if multiple messages will be shown
            if (string.IsNullOrEmpty(m_ToolTipInfo.GetToolTip(this)))
            {
                m_ToolTipInfo.SetToolTip(this, message);
            }
        }

        //Executes commands on the instrument driver
        private string ExecuteExternalDriverCommand(string request)
        {
            // Driver errors are reported here and not rethrown, so LogAuditMessageForCommand's own
            // catch sees only errors raised while building the request.
            string commandResult = string.Empty;
            try
            {
                // The device symbol's name selects the driver that receives the request.
                m_OwnerPanel.Instrument.ExecuteExternalDriverCommand(m_Device.Name, request);
            }
            catch (MissingPrivilegeException md)
            {
                ChromeleonExceptionHandler.ReportError(md, ErrorReportMode.ExceptionDlg);
            }
            catch (InstrumentException ie)
            {
                ChromeleonExceptionHandler.ReportError(ie, ErrorReportMode.ExceptionDlg);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }

            return commandResult;
        }
        #endregion
    }
}
