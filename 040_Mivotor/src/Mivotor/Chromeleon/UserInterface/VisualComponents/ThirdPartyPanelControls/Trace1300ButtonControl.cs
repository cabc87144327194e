/*
 * A WinForms button on an instrument panel that runs one of several dialog commands against a
 * device symbol, which it finds by driver ID. CommandType selects the command. When the panel
 * supplies a symbol table, CollectData finds the device, subscribes to its online Connected value
 * and keeps the button's tooltip in step with it. The tooltip text doubles as a gate: while it is
 * non-empty, a click shows that text as a warning instead of running the command. The Caption,
 * EnableIf and ShowIf expression objects share the symbol table, and this control is handed to
 * them as their display, enable and visibility target. Most other members forward base properties
 * under localized designer attributes, or hand serialization and font handling to shared helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Common.Forms;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Trace1300.TaskHandlers;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using PropertyAttributes = Mivotor.Common.Globalization.PropertyAttributes;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// Button to start custom 1300 functionality
    /// </summary>
    [GlobalizedType(ResourceAssemblyName = "Mivotor.PanelControls.dll",
        BaseName = "Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.PanelControlResources",
        DisplayNameId = "Trace1300ButtonControlName"),
    ToolboxBitmap(typeof(ResFinder),
        "Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls.Resources.PanelControlButton.ico"),
    Designer(typeof(PanelControlDesigner)), TypeConverter(typeof(PropertiesDeluxeHideTypeConverter)),
    CmDataContract(KnownTypes = "GetKnownTypes")]
    public class Trace1300ButtonControl : Button, IPanelControl,
        ICaptionAsText, IControlVisible, IControlCmSerializable, IHostableControl, IControlEnabled, INeedsPanelInfo, ISymbolMacros
    {
        /// <summary>
        /// ID of the brimerel driver
        /// </summary>
        private const string Trace1300DriverID = "Brimerel.TraceII";

        /// <summary>
        /// Device Panel Info
        /// </summary>
        private IControlPanel m_OwnerPanel;
        /// <summary>
        /// Caption of the panel.
        /// </summary>
        private PanelControlCaption m_Caption;

        /// <summary>
        /// Conditional expression to enable the control.
        /// </summary>
        private PanelControlConditionalExpression m_EnableIf;

        /// <summary>
        /// Conditional expression to show the control.
        /// </summary>
        private PanelControlConditionalExpression m_ShowIf;

        /// <summary>
        /// Font, which can be used if background color is not inherited.
        /// </summary>
        private FontSerializationAdapter m_NonParentFont;

        // SymbolTable of the device
        private ISymbolTable m_symbolTable;
        // Instrumnet of the device
        private IInstrument m_instrument;
        // Corresponds to this device's symbol
        private ISymbol m_Trace1300Node;

        // Tooltip for the button
        private ToolTip m_ToolTipInfo;

        // Online value of the device's Connected property
        private INumericValue m_ConnectedValue;

        /// <summary>
        /// True means the control follows the parent's font. Setting NonParentFont clears this
        /// flag.
        /// </summary>
        private bool m_UseParentFont = true;
        /// <summary>
        /// Holds the selected command under an explicit serialized member name and starts as
        /// ShowDiagnosticsDialog. CommandType reads and writes through this adapter, and
        /// ExecuteTrace1300CustomCommand switches on its Value.
        /// </summary>
        [CmDataMember(MemberName = "Trace1300CommandType")]
        private EnumSerializationAdapter<Trace1300CommandType> m_CommandType =
            new EnumSerializationAdapter<Trace1300CommandType>(Trace1300CommandType.ShowDiagnosticsDialog);

        /// <summary>
        /// Every PropertyAttributesProvider attribute in this class names this method, so each
        /// decorated property is marked browsable in the property grid.
        /// </summary>
        public static void CustomPropertyAttributesProvider(PropertyAttributes attributes)
        {
            attributes.IsBrowsable = true;
        }

        /// <summary>
        /// Re-declared with new only to attach localized designer attributes. The getter and setter
        /// forward to the base property unchanged.
        /// </summary>
        [GlobalizedProperty(
             DisplayNameId = "TabStopDisplayName",
             DescriptionId = "TabStopDescription",
             CategoryId = "BehaviorCategory"),
       DefaultValue(true),
       PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual new bool TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }

        /// <summary>
        /// Unlike Size, MinimumSize carries CmDataMember, so the Cm serializer persists it with the
        /// control.
        /// </summary>
        [GlobalizedProperty(
             DisplayNameId = "MinimumSizeDisplayName",
             DescriptionId = "MinimumSizeDescription",
             CategoryId = "LayoutCategory"),
       CmDataMember,
       PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = value; }
        }

        [GlobalizedProperty(
             DisplayNameId = "SizeDisplayName",
             DescriptionId = "SizeDescription",
             CategoryId = "LayoutCategory"),
       PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual new Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        [GlobalizedProperty(
            DisplayNameId = "ForeColorDisplayName",
            DescriptionId = "ForeColorDescription",
            CategoryId = "AppearanceCategory"),
       PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        [GlobalizedProperty(
             DisplayNameId = "AnchorDisplayName",
             DescriptionId = "AnchorDescription",
             CategoryId = "LayoutCategory"),
       PropertyAttributesProvider("CustomPropertyAttributesProvider"),
        DefaultValue(AnchorStyles.Top | AnchorStyles.Left)]
        public override AnchorStyles Anchor
        {
            get { return base.Anchor; }
            set { base.Anchor = value; }
        }

        [GlobalizedProperty(
            DisplayNameId = "BackColorDisplayName",
            DescriptionId = "BackColorDescription",
            CategoryId = "AppearanceCategory"),
      PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [GlobalizedProperty(
             DisplayNameId = "BackgroundImageDisplayName",
             DescriptionId = "BackgroundImageDescription",
             CategoryId = "AppearanceCategory"),
        PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set { base.BackgroundImage = value; }
        }

        [GlobalizedProperty(
             DisplayNameId = "BackgroundImageLayoutDisplayName",
             DescriptionId = "BackgroundImageLayoutDescription",
             CategoryId = "AppearanceCategory"),
      PropertyAttributesProvider("CustomPropertyAttributesProvider"),
      DefaultValue(ImageLayout.Tile)]
        public override ImageLayout BackgroundImageLayout
        {
            get { return base.BackgroundImageLayout; }
            set { base.BackgroundImageLayout = value; }
        }

        /// <summary>
        /// AutoSize is both Cm-serialized and forced visible to designer serialization, so it
        /// survives both save paths.
        /// </summary>
        [GlobalizedProperty(
            DisplayNameId = "AutoSizeDisplayName",
            DescriptionId = "AutoSizeDescription",
            CategoryId = "LayoutCategory"),
        CmDataMember, DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set { base.AutoSize = value; }
        }

        [GlobalizedProperty(
             DisplayNameId = "LocationDisplayName",
             DescriptionId = "LocationDescription",
             CategoryId = "LayoutCategory"),
        PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual new Point Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }


        [GlobalizedProperty(
             DisplayNameId = "DockDisplayName",
             DescriptionId = "DockDescription",
             CategoryId = "LayoutCategory"),
       DefaultValue(DockStyle.None),
       PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        [GlobalizedProperty(
             DisplayNameId = "TabIndexDisplayName",
             DescriptionId = "TabIndexDescription",
             CategoryId = "BehaviorCategory"),
        PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual new int TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }

        /// <summary>
        /// Serialized under the name NonParentFont. The getter creates the adapter from the
        /// helper's default font on first use, so NonParentFont and UseParentFont always have a
        /// font to read. The setter passes the field by ref so the helper can replace it.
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
                PanelControlHelper.AssignFontAdapter(ref m_NonParentFont, value);
            }
        }

        [GlobalizedProperty(
             DisplayNameId = "CaptionDisplayName",
             DescriptionId = "CaptionDescription",
             CategoryId = "DataCategory"),
         CmDataMember, DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual PanelControlCaption Caption
        {
            get
            {
                // The missing caption is created through the setter rather than the field, so it
                // gets the same wiring (display target, symbol table, macros) as an assigned one.
                if (m_Caption == null)
                {
                    Caption = new PanelControlCaption();
                }

                return m_Caption;
            }
            set
            {
                // This is a reference comparison. Assigning the same instance again changes
                // nothing and skips the re-wiring.
                if (value != m_Caption)
                {
                    if (m_Caption != null)
                    {
                        // The old caption is detached so it no longer pushes text into this
                        // control.
                        m_Caption.CaptionDisplay = null;
                    }

                    m_Caption = value;

                    if (m_Caption != null)
                    {
                        m_Caption.CaptionDisplay = this;

                        // Reading EnableIf here creates it if it is missing. The EnableIf setter
                        // then checks m_Caption, which is already the new value, so neither side
                        // recurses.
                        if (m_Caption.SymbolTable == null && EnableIf != null)
                        {
                            m_Caption.SymbolTable = EnableIf.SymbolTable;
                        }

                        // Macros in the caption's expressions are resolved by this control through
                        // TryGetValue.
                        m_Caption.ExpressionManager.SymbolMacros = this;
                    }
                }
            }
        }

        [GlobalizedProperty(
             DisplayNameId = "EnableIfDisplayName",
             DescriptionId = "EnableIfDescription",
             CategoryId = "BehaviorCategory"),
         CmDataMember, DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual PanelControlConditionalExpression EnableIf
        {
            get
            {
                if (m_EnableIf == null)
                {
                    // Lazy creation goes through the setter, so the new expression is attached to
                    // this control outside design mode.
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

                    // This works on the fields, not the properties, so no expression is created
                    // here. The symbol table is copied from the caption only when the new
                    // expression has none.
                    if (m_EnableIf != null && m_EnableIf.SymbolTable == null && m_Caption != null)
                    {
                        m_EnableIf.SymbolTable = m_Caption.SymbolTable;
                    }

                    // In design mode the expression is not given this control, so it never drives
                    // SetEnabled while editing.
                    if (!DesignMode && m_EnableIf != null)
                    {
                        m_EnableIf.ControlEnabled = this;
                    }
                }
            }
        }

        [GlobalizedProperty(
             DisplayNameId = "ShowIfDisplayName",
             DescriptionId = "ShowIfDescription",
             CategoryId = "BehaviorCategory"),
         CmDataMember, DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         PropertyAttributesProvider("CustomPropertyAttributesProvider")]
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

                    // ShowIf borrows its symbol table from EnableIf in the same way EnableIf
                    // borrows from Caption.
                    if (m_ShowIf != null && m_ShowIf.SymbolTable == null && m_EnableIf != null)
                    {
                        m_ShowIf.SymbolTable = m_EnableIf.SymbolTable;
                    }

                    // As with EnableIf, the visibility target is only attached at run time.
                    if (!DesignMode && m_ShowIf != null)
                    {
                        m_ShowIf.ControlVisible = this;
                    }
                }
            }
        }

        /// <summary>
        /// The different command types.
        /// </summary>
        [GlobalizedProperty(
             DisplayNameId = "CommandDisplayName",
             DescriptionId = "CommandDescription",
             CategoryId = "DataCategory"),
         TypeConverter(typeof(EnumDescriptionConverter)),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         PropertyAttributesProvider("CustomPropertyAttributesProvider"),
         DefaultValue(Trace1300CommandType.UnknownEnumValue)]
        public Trace1300CommandType CommandType
        {
            get { return m_CommandType.Value; }
            set { m_CommandType.Value = value; }
        }

        [GlobalizedProperty(
             DisplayNameId = "UseParentFontDisplayName",
             DescriptionId = "UseParentFontDescription",
             CategoryId = "AppearanceCategory"),
         DefaultValue(true), CmDataMember,
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual bool UseParentFont
        {
            get { return m_UseParentFont; }
            // The helper updates the flag by ref and applies either the parent's font or the
            // stored font. Reading FontAdapter here may create the adapter.
            set { PanelControlHelper.SetUseParentFont(this, ref m_UseParentFont, value, FontAdapter.Font); }
        }

        [GlobalizedProperty(
             DisplayNameId = "FontDisplayName",
             DescriptionId = "FontDescription",
             CategoryId = "AppearanceCategory"),
        PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public virtual Font NonParentFont
        {
            get { return FontAdapter.Font; }
            set
            {
                // Assigning a specific font turns off parent-font mode before the helper applies
                // the font.
                m_UseParentFont = false;
                PanelControlHelper.SetNonParentFont(this, FontAdapter, value, m_UseParentFont);
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Re-applies the font after reparenting, since the inherited font comes from the new
            // parent.
            PanelControlHelper.UpdateFont(this, UseParentFont, NonParentFont);
        }

        /// <summary>
        /// for editing purpose in the desinger only
        /// </summary>
        private DesignerHostWrapper m_DesignerHost;

        /// <summary>
        /// Method that instantiates this class.
        /// </summary>
        public Trace1300ButtonControl()
        {
            Text = Trace1300Resources.Trace1300ButtonControlName;
            BackColor = SystemColors.Control;

            // The wrapper holds the designer host that the DesignerHost property and the
            // SerializableControls setter use.
            m_DesignerHost = new DesignerHostWrapper(this);

            DoubleBuffered = true;

            // default position is invisible so that when new button added
            // to panel it will not show up until the driver symbol is found.
            // After that, the symboltable event handler will turn it on as needed.
            Visible = false;
            // Besides showing hover text, the tooltip text for this control is the state that
            // OnClick checks to decide whether the command may run.
            m_ToolTipInfo = new ToolTip();
            // ShowAlways displays the tip even when the owning form is not active.
            m_ToolTipInfo.ShowAlways = true;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            try
            {
                // An empty tip means no blocking condition was recorded, so the command runs. For
                // example, once Connected reports 0 the tip holds Info_NotConnected, and a click
                // shows that text in a warning box instead.
                if (String.IsNullOrEmpty(m_ToolTipInfo.GetToolTip(this)))
                {
                    ExecuteTrace1300CustomCommand();
                }
                else
                {
                    MessageBox.Show(m_ToolTipInfo.GetToolTip(this),
                                    Trace1300Resources.MessageBoxCaption,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (MissingPrivilegeException ex)
            {
                // Privilege and instrument errors are shown as plain message boxes. Any other
                // exception is reported with the loading-error text.
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox);
            }
            catch (InstrumentException ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, Trace1300Resources.Err_LoadingTrace1300);
            }
        }


        /// <summary>
        /// Will display the connected tooltip again if there is no other tooltip associated
        /// to the control.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // The current tip is set again with the same text. An empty tip is left alone, so
            // entering the control never creates one.
            string tip = m_ToolTipInfo.GetToolTip(this);
            if (!String.IsNullOrEmpty(tip))
            {
                m_ToolTipInfo.SetToolTip(this, tip);
            }
            
        }
        

        protected override void OnControlAdded(ControlEventArgs e)
        {
            // The helper stops panel controls from being added as children of this button.
            PanelControlHelper.PreventAddingPanelControlAsChild(this, e);
            base.OnControlAdded(e);
        }
     
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The expression objects are cut off from the symbol table and macros so they stop
                // calling into a disposed control.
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
                    // Unsubscribing stops Connected changes from updating the tooltip after
                    // disposal.
                    m_ConnectedValue.PropertyChanged -= OnConnectedValueChanged;
                    m_ConnectedValue = null;
                }
                
            }

            base.Dispose(disposing);

            // The stored font is released after base disposal, whether or not disposing is true.
            if (m_NonParentFont != null)
            {
                PanelControlHelper.DisposeFont(m_NonParentFont);
            }
        }


        /// <summary>
        /// Return the visual symbol.
        /// </summary>
        public object Appearance
        {
            // The control itself serves as the visual symbol.
            get { return this; }
        }

        #region IPanelControl Members
        void IPanelControl.OnSymbolTableChanged(object sender, SymbolTableChangedEventArgs args)
        {
            // Nothing is done once disposed. CollectData runs first so the device lookup and
            // tooltip state are set before the three expressions receive the new table. Reading
            // each property creates any missing expression.
            if (!IsDisposed)
            {
                CollectData(args.SymbolTable);
                Caption.SymbolTable = args.SymbolTable;
                ShowIf.SymbolTable = args.SymbolTable;
                EnableIf.SymbolTable = args.SymbolTable;
            }
        }

        /// <summary>
        /// Macro changes are ignored here. Macros are looked up through TryGetValue when an
        /// expression asks.
        /// </summary>
        void IPanelControl.OnMacrosChanged(object sender, DataEventArgs<PanelMacrosDictionary> args)
        {
        }

        /// <summary>
        /// Parent-link changes are ignored by this control.
        /// </summary>
        void IPanelControl.OnParentLinkChanged(object sender, ParentLinkChangedEventArgs args)
        {

        }

        void IPanelControl.OnParentFontChanged(object sender, EventArgs args)
        {
            // Re-applies the font rule when the panel's font changes.
            PanelControlHelper.UpdateFont(this, UseParentFont, NonParentFont);
        }
        #endregion IPanelControl Members

        /// <summary>
        /// Sets text as control text.
        /// </summary>
        /// <param name="text">Text of the control.</param>
        public void SetText(string text)
        {
            // Refresh repaints immediately instead of waiting for the next paint message.
            Text = text;
            Refresh();
        }

        /// <summary>
        /// Returns or sets a value indicating the DevicePanelInfo
        /// </summary>
        IControlPanel INeedsPanelInfo.OwnerPanel
        {
            get { return m_OwnerPanel; }
            set
            {
                // The panel must not be null, because its Instrument is read at once and cached.
                m_OwnerPanel = value;
                m_instrument = m_OwnerPanel.Instrument;
            }
        }

        /// <summary>
        /// Retrieve this type so it can be saved.
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<Type> GetKnownTypes()
        {
            // This method is named by the CmDataContract KnownTypes setting on the class.
            return new List<Type>() { typeof(Trace1300ButtonControl) };
        }

        /// <summary>
        /// Child controls are saved under the name Controls. Children whose type is not known are
        /// read back as UnknownControl.
        /// </summary>
        [CmDataMember(MemberName = "Controls", SerializeUnknownTypeAs = typeof(UnknownControl))]
        private List<IControlCmSerializable> SerializableControls
        {
            get { return ControlSerializationHelper.GetSerializableControls(this); }
            // Restoring children uses the designer host held by the wrapper.
            set { ControlSerializationHelper.SetSerializableControls(this, value, m_DesignerHost.Host); }
        }
        #region IControlCmSerializable Members

        protected virtual string SerializationId
        {
            // The id written for this control type. It is virtual, so subclasses can return their
            // own.
            get { return "Trace1300Button"; }
        }

        string IControlCmSerializable.SerializationId
        {
            // Each explicit interface member forwards to a protected virtual one, so subclasses
            // can override the behaviour.
            get { return SerializationId; }
        }

        // IHostableControl Members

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
            // Only the standard control properties are read here. Members marked CmDataMember are
            // handled by the Cm serializer.
            ControlSerializationHelper.ReadStandardControlProperties(this, source);
        }

        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            ReadFrom(source);
        }

        protected virtual void WriteTo(ICmSerializationTarget target)
        {
            // Writes the same standard property set that ReadFrom reads.
            ControlSerializationHelper.WriteStandardControlProperties(this, target);
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            WriteTo(target);
        }

        protected virtual CmExtensionDataObject ExtensionData
        {
            get
            {
                // Keeps whatever extension data the serializer assigns and returns it unchanged.
                return m_ExtensionData;
            }

            set
            {
                m_ExtensionData = value;
            }
        }

        private CmExtensionDataObject m_ExtensionData;
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get { return ExtensionData; }
            set { ExtensionData = value; }
        }

        #endregion IControlCmSerializable Members

        private void InitializeComponent()
        {
            this.SuspendLayout();                       
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Sets the visibility of the control.
        /// </summary>
        /// <param name="condition">The visibility of the control.</param>
        public void SetVisible(bool condition)
        {
            // In design mode the button is always shown. Otherwise it would stay hidden by the
            // constructor while it is being edited.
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
        /// Sets the enabled state of the control.
        /// </summary>
        /// <param name="condition">Enabled state of the control.</param>
        public void SetEnabled(bool condition)
        {
            if (DesignMode)
            {
                // The same design-mode rule applies to the enabled state.
                Enabled = true;
            }
            else
            {
                Enabled = condition;
            }
        }

        /// <summary>
        /// Try to obtain an expression for a macro.
        /// </summary>
        /// <param name="macro">The macro to resolve.</param>
        /// <param name="expression">The expression of the macro.</param>
        /// <returns>True when there is an expression; otherwise false.</returns>
        public bool TryGetValue(string macro, out string expression)
        {
            // The helper resolves macros for this control. It backs the SymbolMacros link given to
            // the caption.
            return PanelControlHelper.TryGetMacroExpression(this, macro, out expression);
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        private void ExecuteTrace1300CustomCommand()
        {
            try
            {
                Trace1300Command command = null;
                // Each command type maps to a command class built with the panel's instrument and
                // the device node. UnknownEnumValue, or any unlisted value, leaves command null,
                // so the click does nothing.
                switch (m_CommandType.Value)
                {
                    case Trace1300CommandType.ShowDiagnosticsDialog:
                        // m_OwnerPanel must be set by now, since Instrument is read from it again
                        // rather than from the cached m_instrument.
                        command = new DiagnosticsCommand(m_OwnerPanel.Instrument, m_Trace1300Node);
                        break;
                    case Trace1300CommandType.ShowLeakCheckDialog:
                        command = new LeakCheckCommand(m_OwnerPanel.Instrument, m_Trace1300Node);
                        break;
                    case Trace1300CommandType.ShowColumnEvalDialog:
                        command = new ColumnEvalCommand(m_OwnerPanel.Instrument, m_Trace1300Node);
                        break;
                    case Trace1300CommandType.ShowMaintenanceDialog:
                        command = new MaintenanceCommand(m_OwnerPanel.Instrument, m_Trace1300Node);
                        break;
                    case Trace1300CommandType.ShowStatusDialog:
                        command = new ShowStatusCommand(m_OwnerPanel.Instrument, m_Trace1300Node);
                        break;
                }

                // set off
                if (command != null)
                {
                    command.Execute();
                    command = null;
                }
            }
            catch (MissingPrivilegeException ex)
            {
                // The same handling as OnClick, so errors raised while building or running the
                // command are reported here.
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox);
            }
            catch (InstrumentException ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox);
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, Trace1300Resources.Err_LoadingTrace1300);
            }
   
        }

        /// <summary>
        /// Saves a reference to the Symbol Table for this device's symbol
        /// </summary>
        /// <param name="symbolTable"></param>
        private void CollectData(ISymbolTable symbolTable)
        {
            
            // The lock is taken on the control itself while the symbol table, node and Connected
            // subscription are replaced together.
            lock (this)
            {
                m_symbolTable = symbolTable;
                // if value exists, unwire event
                if (m_ConnectedValue != null)
                {
                    // The old Connected value is unhooked before rebinding, so at most one
                    // subscription is ever active.
                    m_ConnectedValue.PropertyChanged -= OnConnectedValueChanged;
                    m_ConnectedValue = null;
                }
                    
                if (symbolTable != null)
                {
                    // All tip text is cleared so the gate is rebuilt from the new table. Without
                    // this, a stale warning would keep blocking clicks.
                    m_ToolTipInfo.RemoveAll();
                    // Finds the device by the driver ID constant. A null result means the table
                    // has no such device.
                    m_Trace1300Node = SymbolHelper.GetDriverIDDevice(symbolTable, Trace1300DriverID);
                    if (m_Trace1300Node == null)
                    {
                        // tooltip
                        SetToolTip(Trace1300Resources.Err_EmptyDevice);
                    }
                    else
                    {
                        // If there is no Connected child, or it is not numeric, nothing is
                        // subscribed and the tip stays empty, so clicks are allowed.
                        INumericProperty connectedVal = m_Trace1300Node.Child("Connected") as INumericProperty;
                       
                        if (connectedVal != null)
                        {
                            // Only the online value is watched. If it is not an INumericValue, no
                            // listener is attached.
                            m_ConnectedValue = connectedVal.OnlineSymbolValue as INumericValue;
                            if (m_ConnectedValue != null)
                            {
                                // setup listener
                                m_ConnectedValue.PropertyChanged += OnConnectedValueChanged;
                                // mannually call first time
                                UpdateConnectedToolTip();
                            }
                        }
                    }
                }
                else
                {
                    // With a null table the node is cleared, but the tooltip and its gate are left
                    // as they were.
                    m_Trace1300Node = null;
                }
            }
            
        }
        private void OnConnectedValueChanged(object sender, PropertyChangedEventArgs e)
        {
            // update tooltip
            UpdateConnectedToolTip();
        }

        /// <summary>
        /// Runs on every Connected change and once right after subscribing.
        /// </summary>
        private void UpdateConnectedToolTip()
        {
            // update tooltip for command, if not connected, set it up accordingly
            if (m_ConnectedValue.Value != null)
            {
                // Only exactly 1.0 counts as connected. For example, 0 or 2 sets the not-connected
                // tip, and 1 removes it. A null value leaves the tip unchanged.
                if (m_ConnectedValue.Value.Value != 1.0)
                {
                    // not connected, do not execute command
                    SetToolTip(Trace1300Resources.Info_NotConnected);
                }
                else
                {
                    // connected, allow command, remove tiptool
                    RemoveOwnedToolTip(Trace1300Resources.Info_NotConnected);
                }
            }
        }
        /// <summary>
        /// To remove tool tip if Connected is true
        /// </summary>
        /// <param name="message"></param>
        private void RemoveOwnedToolTip(string message)
        {
            // The tip is removed only if it is exactly the given message. For example, an
            // Err_EmptyDevice tip survives a change of Connected to 1.
            if (m_ToolTipInfo.GetToolTip(this) == message)
            {
                // owns the tiptool, remove
                m_ToolTipInfo.RemoveAll();
            }
        }
        /// <summary>
        /// To set text to tiptool as necessary
        /// </summary>
        /// <param name="message"></param>
        private void SetToolTip(string message)
        {
            // The first message wins. If a tip is already present, a new message is ignored until
            // the tip is removed.
            if (String.IsNullOrEmpty(m_ToolTipInfo.GetToolTip(this)))
            {
                m_ToolTipInfo.SetToolTip(this, message);
            }
        }
    }

    /// <summary>
    /// The different command types.
    /// </summary>
    public enum Trace1300CommandType
    {
        /// <summary>
        /// Do nothings
        /// </summary>
        UnknownEnumValue = 0,
        /// <summary>
        /// Values count up from 1 after UnknownEnumValue. Each has its own case in
        /// ExecuteTrace1300CustomCommand.
        /// </summary>
        ShowDiagnosticsDialog,
        ShowLeakCheckDialog,
        ShowColumnEvalDialog,
        ShowMaintenanceDialog,
        ShowStatusDialog
    }

}
