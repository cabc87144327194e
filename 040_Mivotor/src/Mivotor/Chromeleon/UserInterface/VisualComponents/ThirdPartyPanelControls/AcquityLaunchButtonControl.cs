/*
 * A Windows Forms button for an instrument control panel that starts an external ACQUITY console
 * on a worker thread. When the panel supplies a symbol table, CollectData finds the ACQUITY device
 * symbol, reads its connect string, simulation flag and connected state, and records any reason
 * not to launch as the button's tooltip. That tooltip text also serves as the launch gate: OnClick
 * launches only when no tooltip is set, and otherwise shows that text in a warning box. The
 * Caption, EnableIf and ShowIf expressions share the panel's symbol table. Outside the designer
 * they register the button so that evaluated conditions can drive SetEnabled and SetVisible.
 * Layout, font and serialization members are routed through the panel and serialization helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls;
using Mivotor.Common.Forms;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// Panel button that launches the ACQUITY instrument console.
    /// </summary>
    [ToolboxBitmap(typeof(ResFinder), "Mivotor.Chromeleon.UserInterface." +
      "VisualComponents.ThirdPartyPanelControls.Resources.PanelControlButton.ico")]
    [GlobalizedType(ResourceAssemblyName = "Mivotor.PanelControls.dll",
       BaseName = "Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.PanelControlResources",
       DisplayNameId = "AcquityLaunchButtonControlName")]
    [TypeConverter(typeof(PropertiesDeluxeHideTypeConverter))]
    [Designer(typeof(PanelControlDesigner))]
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class AcquityLaunchButtonControl : Button, IControlCmSerializable, IPanelControl, INeedsPanelInfo, ISymbolMacros
    {
        /// <summary>
        /// Created lazily by the Caption getter; while assigned, the caption holds a back reference
        /// to this button through CaptionDisplay.
        /// </summary>
        private PanelControlCaption m_Caption;
        private PanelControlConditionalExpression m_EnableIf;
        private PanelControlConditionalExpression m_ShowIf;
        private FontSerializationAdapter m_NonParentFont;
        private CmExtensionDataObject m_ExtensionData;
        private DesignerHostWrapper m_DesignerHost;
        private IControlPanel m_OwnerPanel;
        /// <summary>
        /// Device symbol found by the last CollectData call; null when there is no symbol table or
        /// the table has no matching device.
        /// </summary>
        private ISymbol m_AcquityDevice;
        /// <summary>
        /// Updated only when the SimulationMode child yields a numeric value, so it keeps its
        /// previous value otherwise.
        /// </summary>
        private bool m_SimulationMode;
        /// <summary>
        /// Besides showing hover text, this tooltip's text is the button's launch state: empty
        /// means a click may launch, and any text is the reason shown instead of launching.
        /// </summary>
        private ToolTip m_ToolTipInfo;
        /// <summary>
        /// Subscribed to in CollectData; it is unsubscribed at the next CollectData call and in
        /// Dispose so the value stops calling back into this control.
        /// </summary>
        private INumericValue m_ConnectedValue;
        private bool m_UseParentFont = true;
        /// <summary>
        /// Connect string passed to the console client's Initialize; it is read when the worker
        /// thread runs, not when the click happens.
        /// </summary>
        private string m_InitOptions = string.Empty;

        /// <summary>
        /// The button starts hidden, so it appears only once SetVisible (driven by ShowIf at
        /// runtime, forced in the designer) makes it visible.
        /// </summary>
        public AcquityLaunchButtonControl()
        {
            Text = AcquityLaunchButtonResources.AcquityLaunchButtonControlName;
            BackColor = SystemColors.Control;
            m_DesignerHost = new DesignerHostWrapper(this);
            DoubleBuffered = true;
            Visible = false;
            m_ToolTipInfo = new ToolTip();
            // ShowAlways lets the tooltip appear even when the hosting form is not the active
            // window.
            m_ToolTipInfo.ShowAlways = true;

        }

        #region Properties

        /// <summary>
        /// Makes the standard properties browsable.
        /// </summary>
        /// <param name="attributes"></param>
        public static void CustomPropertyAttributesProvider(Mivotor.Common.Globalization.PropertyAttributes attributes)
        {
            // Every property tagged with
            // PropertyAttributesProvider("CustomPropertyAttributesProvider") passes through here,
            // which marks it browsable in the property grid.
            attributes.IsBrowsable = true;
        }

        /// <summary>
        /// Declared with new rather than override because the base property is not virtual; code
        /// that holds the button as a Control or Button bypasses this declaration and its
        /// attributes.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "TabStopDisplayName", DescriptionId = "TabStopDescription", CategoryId = "BehaviorCategory")]
        [DefaultValue(true)]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public new virtual bool TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }

        /// <summary>
        /// Marked CmDataMember so the minimum size is written to and read from the panel's
        /// serialized form.
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [GlobalizedProperty(DisplayNameId = "MinimumSizeDisplayName", DescriptionId = "MinimumSizeDescription", CategoryId = "LayoutCategory")]
        public override Size MinimumSize
        {
            get { return base.MinimumSize; }
            set { base.MinimumSize = value; }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "SizeDisplayName", DescriptionId = "SizeDescription", CategoryId = "LayoutCategory")]
        public new virtual Size Size
        {
            get { return base.Size; }
            set { base.Size = value; }
        }

        [GlobalizedProperty(DisplayNameId = "ForeColorDisplayName", DescriptionId = "ForeColorDescription", CategoryId = "AppearanceCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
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

        [GlobalizedProperty(DisplayNameId = "BackColorDisplayName", DescriptionId = "BackColorDescription", CategoryId = "AppearanceCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "BackgroundImageDisplayName", DescriptionId = "BackgroundImageDescription", CategoryId = "AppearanceCategory")]
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set { base.BackgroundImage = value; }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DefaultValue(ImageLayout.Tile)]
        [GlobalizedProperty(DisplayNameId = "BackgroundImageLayoutDisplayName", DescriptionId = "BackgroundImageLayoutDescription", CategoryId = "AppearanceCategory")]
        public override ImageLayout BackgroundImageLayout
        {
            get { return base.BackgroundImageLayout; }
            set { base.BackgroundImageLayout = value; }
        }

        /// <summary>
        /// AutoSize is both serialized by the Cm serializer and kept visible to the designer
        /// serializer.
        /// </summary>
        [CmDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "AutoSizeDisplayName", DescriptionId = "AutoSizeDescription", CategoryId = "LayoutCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set { base.AutoSize = value; }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "LocationDisplayName", DescriptionId = "LocationDescription", CategoryId = "LayoutCategory")]
        public new virtual Point Location
        {
            get { return base.Location; }
            set { base.Location = value; }
        }

        [GlobalizedProperty(DisplayNameId = "DockDisplayName", DescriptionId = "DockDescription", CategoryId = "LayoutCategory")]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [DefaultValue(DockStyle.None)]
        public override DockStyle Dock
        {
            get { return base.Dock; }
            set { base.Dock = value; }
        }

        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "TabIndexDisplayName", DescriptionId = "TabIndexDescription", CategoryId = "BehaviorCategory")]
        public new virtual int TabIndex
        {
            get { return base.TabIndex; }
            set { base.TabIndex = value; }
        }

        /// <summary>
        /// The caption shown on the button.
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "CaptionDisplayName", DescriptionId = "CaptionDescription", CategoryId = "DataCategory")]
        public virtual PanelControlCaption Caption
        {
            // A missing caption is created through the setter, not the field, so the new caption
            // is wired to this button and its macros before it is returned.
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
                // Assigning the same instance again is a no-op, which avoids detaching and
                // reattaching it.
                if (value != m_Caption)
                {
                    if (m_Caption != null)
                    {
                        // Clearing the old caption's display link stops it from writing text into
                        // this button after it is replaced.
                        m_Caption.CaptionDisplay = null;
                    }
                    m_Caption = value;
                    if (m_Caption != null)
                    {
                        m_Caption.CaptionDisplay = this;
                        // Reading EnableIf here creates a default expression if none exists, so
                        // the check always reaches a real object; the new caption borrows its
                        // symbol table when it has none.
                        if (m_Caption.SymbolTable == null && EnableIf != null)
                        {
                            m_Caption.SymbolTable = EnableIf.SymbolTable;
                        }
                        // Macros in caption expressions are then resolved through this button's
                        // TryGetValue.
                        m_Caption.ExpressionManager.SymbolMacros = this;
                    }
                }
            }
        }

        /// <summary>
        /// The condition that enables the button.
        /// </summary>
        [CmDataMember]
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "EnableIfDisplayName", DescriptionId = "EnableIfDescription", CategoryId = "BehaviorCategory")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public virtual PanelControlConditionalExpression EnableIf
        {
            // A missing expression is created through the setter, so it picks up a symbol table
            // and, at runtime, the link back to this button.
            get
            {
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
                    // The symbol table is borrowed from the caption when the new expression has
                    // none; ShowIf in turn borrows from EnableIf, so one table propagates along
                    // the chain.
                    if (m_EnableIf != null && m_EnableIf.SymbolTable == null && m_Caption != null)
                    {
                        m_EnableIf.SymbolTable = m_Caption.SymbolTable;
                    }
                    // The link is made only at runtime, so in the designer the condition cannot
                    // disable the button; SetEnabled also forces true there.
                    if (!DesignMode && m_EnableIf != null)
                    {
                        m_EnableIf.ControlEnabled = this;
                    }
                }
            }
        }

        /// <summary>
        /// The condition that shows the button.
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "ShowIfDisplayName", DescriptionId = "ShowIfDescription", CategoryId = "BehaviorCategory")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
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
                    // The new ShowIf inherits EnableIf's symbol table if it has none of its own.
                    if (m_ShowIf != null && m_ShowIf.SymbolTable == null && m_EnableIf != null)
                    {
                        m_ShowIf.SymbolTable = m_EnableIf.SymbolTable;
                    }
                    // As with EnableIf, the visibility link exists only outside the designer,
                    // where SetVisible keeps the button visible anyway.
                    if (!DesignMode && m_ShowIf != null)
                    {
                        m_ShowIf.ControlVisible = this;
                    }
                }
            }
        }

        /// <summary>
        /// Whether the button uses the font of its parent.
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [CmDataMember]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [GlobalizedProperty(DisplayNameId = "UseParentFontDisplayName", DescriptionId = "UseParentFontDescription", CategoryId = "AppearanceCategory")]
        [DefaultValue(true)]
        public virtual bool UseParentFont
        {
            get { return m_UseParentFont; }
            // FontAdapter.Font is passed so the helper can fall back to the stored non-parent font
            // when the flag is turned off; reading it creates a default adapter if none exists.
            set { PanelControlHelper.SetUseParentFont(this, ref m_UseParentFont, value, FontAdapter.Font); }
        }

        /// <summary>
        /// The font used when the parent font is not used.
        /// </summary>
        [PropertyAttributesProvider("CustomPropertyAttributesProvider")]
        [GlobalizedProperty(DisplayNameId = "FontDisplayName", DescriptionId = "FontDescription", CategoryId = "AppearanceCategory")]
        public virtual Font NonParentFont
        {
            get { return FontAdapter.Font; }
            set
            {
                // Setting an explicit font turns off parent-font mode first, so the helper applies
                // the given font rather than the parent's.
                m_UseParentFont = false;
                PanelControlHelper.SetNonParentFont(this, FontAdapter, value, m_UseParentFont);
            }
        }

        #endregion

        #region BaseClassOverrides

        /// <summary>
        /// handles the parent change
        /// </summary>
        /// <param name="e"></param>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // A new parent can bring a different font, so the font choice is reapplied whenever
            // the button is reparented.
            PanelControlHelper.UpdateFont(this, UseParentFont, NonParentFont);
        }

        /// <summary>
        /// handles the button click
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            try
            {
                // Launch proceeds only when no tooltip text is set; any text, such as the
                // empty-device, simulation or not-connected message, blocks the launch and is
                // shown instead.
                if (string.IsNullOrEmpty(m_ToolTipInfo.GetToolTip(this)))
                {
                    // Control of the instrument is taken before launching when this client does
                    // not already hold it; CheckControl runs first, and an InstrumentException or
                    // MissingPrivilegeException from either call aborts the launch and is caught
                    // below.
                    if (!m_OwnerPanel.Instrument.Controlled)
                    {
                        m_OwnerPanel.Instrument.CheckControl();
                        m_OwnerPanel.Instrument.TakeControl();
                    }
                    LaunchAquityConsole();
                }
                else
                {
                    MessageBox.Show(m_ToolTipInfo.GetToolTip(this), AcquityLaunchButtonResources.MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (MissingPrivilegeException licenseException)
            {
                // Privilege and instrument errors are reported modally; a FileNotFoundException
                // maps to the not-installed message, and any other failure maps to the
                // unknown-reason message.
                ChromeleonExceptionHandler.ReportError(licenseException, ErrorReportMode.Modal);
            }
            catch (InstrumentException operatingException)
            {
                ChromeleonExceptionHandler.ReportError(operatingException, ErrorReportMode.Modal);
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                ChromeleonExceptionHandler.ReportError(fileNotFoundException, AcquityLaunchButtonResources.Err_FailedToLaunchConsoleNotInstalled);
            }
            catch (Exception eexc)
            {
                ChromeleonExceptionHandler.ReportError(eexc, AcquityLaunchButtonResources.Err_FailedToLaunchConsoleReasonUnknown);
            }
        }

        /// <summary>
        /// handles mouse enter event
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            // The current text is reassigned to the same control on hover; nothing changes when no
            // text is set.
            string toolTip = m_ToolTipInfo.GetToolTip(this);
            if (!string.IsNullOrEmpty(toolTip))
            {
                m_ToolTipInfo.SetToolTip(this, toolTip);
            }
        }

        /// <summary>
        /// handles the OnControlAdded event.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            // The helper sees the added control before the base handler runs.
            PanelControlHelper.PreventAddingPanelControlAsChild(this, e);
            base.OnControlAdded(e);
        }

        /// <summary>
        /// Releases the symbol links and the font.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed links are released only on explicit disposal; this detaches the expressions
            // from their symbol tables and macros and stops the connected value from raising
            // events into a disposed control.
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


                if (m_ConnectedValue != null)
                {
                    m_ConnectedValue.PropertyChanged -= OnConnectedValueChanged;
                    m_ConnectedValue = null;
                }
            }
            base.Dispose(disposing);

            // The font adapter is released after the base disposal, whether or not disposing is
            // true.
            if (m_NonParentFont != null)
            {
                PanelControlHelper.DisposeFont(m_NonParentFont);
            }
        }

        /// <summary>
        /// Returns the control itself.
        /// </summary>
        public object Appearance
        {
            // Exposes the button itself as its appearance object.
            get { return this; }
        }
        #endregion



        #region IPanelControl Members

        void IPanelControl.OnSymbolTableChanged(object sender, SymbolTableChangedEventArgs args)
        {
            // Symbol table changes arriving after disposal are ignored.
            if (!IsDisposed)
            {
                // Device data and tooltip state are refreshed first; then the same table is handed
                // to all three expressions, and their getters create default expressions where
                // none exist.
                CollectData(args.SymbolTable);

                Caption.SymbolTable = args.SymbolTable;
                ShowIf.SymbolTable = args.SymbolTable;
                EnableIf.SymbolTable = args.SymbolTable;
            }
        }

        /// <summary>
        /// Macro changes need no handling here because this control keeps no macro state of its
        /// own.
        /// </summary>
        void IPanelControl.OnMacrosChanged(object sender, DataEventArgs<PanelMacrosDictionary> args)
        {
        }

        void IPanelControl.OnParentLinkChanged(object sender, ParentLinkChangedEventArgs args)
        {
        }

        /// <summary>
        /// When the parent font changes, the helper is called again with the current parent-font
        /// flag and non-parent font.
        /// </summary>
        void IPanelControl.OnParentFontChanged(object sender, EventArgs args)
        {
            PanelControlHelper.UpdateFont(this, UseParentFont, NonParentFont);
        }

        #endregion

        #region IPanelControl Members

        /// <summary>
        /// Updates the caption on a PanelControl
        /// </summary>
        /// <param name="text">
        /// The new caption
        /// </param>
        public void SetText(string text)
        {
            // Refresh repaints at once, so the new caption shows without waiting for the next
            // paint cycle.
            Text = text;
            Refresh();
        }

        #endregion

        #region INeedsPanelInfo Members
        /// <summary>
        /// The owner panel that is hosting the control.
        /// </summary>
        IControlPanel INeedsPanelInfo.OwnerPanel
        {
            // Set by the hosting panel; OnClick uses it to reach the instrument, so it must be
            // assigned before the button is clicked.
            get { return m_OwnerPanel; }
            set { m_OwnerPanel = value; }
        }

        public static IEnumerable<Type> GetKnownTypes()
        {
            // Named by the CmDataContract attribute on the class as the source of types the
            // serializer may meet for this contract.
            return new List<Type> { typeof(AcquityLaunchButtonControl) };
        }

        /// <summary>
        /// The child controls to be serialized.
        /// </summary>
        [CmDataMember(MemberName = "Controls", SerializeUnknownTypeAs = typeof(UnknownControl))]
        private List<IControlCmSerializable> SerializableControls
        {
            // Serialized under the member name "Controls"; child types the serializer does not
            // recognize are read as UnknownControl, and the setter uses the designer host to
            // recreate children.
            get { return ControlSerializationHelper.GetSerializableControls(this); }
            set { ControlSerializationHelper.SetSerializableControls(this, value, m_DesignerHost.Host); }
        }

        /// <summary>
        /// The identifier used for serialization.
        /// </summary>
        protected virtual string SerializationId
        {
            // Fixed identifier returned through IControlCmSerializable; derived classes can supply
            // their own.
            get { return "AcquityLaunchButton"; }
        }

        /// <summary>
        /// The identifier used for serialization.
        /// </summary>
        string IControlCmSerializable.SerializationId
        {
            get { return SerializationId; }
        }

        /// <summary>
        /// Gets or sets the designer host.
        /// </summary>
        /// <value>The designer host.</value>
        /// <remarks>
        /// The derived class must override this property to
        /// provide access to the designer host.
        /// </remarks>
        [Browsable(false)]
        protected virtual IDesignerHost DesignerHost
        {
            // Stored in the wrapper created in the constructor, which is also where
            // SerializableControls takes its host from when restoring children.
            get { return m_DesignerHost.Host; }
            set { m_DesignerHost.Host = value; }
        }

        /// <summary>
        /// Gets or sets the designer host.
        /// </summary>
        /// <value>The designer host.</value>
        IDesignerHost IHostableControl.DesignerHost
        {
            get { return DesignerHost; }
            set { DesignerHost = value; }
        }

        /// <summary>
        /// Deserializes properties and child controls from a CmSerialization
        /// source.
        /// </summary>
        /// <param name="source"></param>
        protected virtual void ReadFrom(ICmSerializationSource source)
        {
            // Only the standard control properties are read here; derived classes can override
            // this to read more.
            ControlSerializationHelper.ReadStandardControlProperties(this, source);
        }

        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            ReadFrom(source);
        }

        /// <summary>
        /// Serializes properties and child controls to a CmSerialization
        /// target.
        /// </summary>
        /// <param name="target"></param>
        protected virtual void WriteTo(ICmSerializationTarget target)
        {
            // Only the standard control properties are written here; derived classes can override
            // this to write more.
            ControlSerializationHelper.WriteStandardControlProperties(this, target);
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            WriteTo(target);
        }

        #region ICmExtensibleDataObject Members

        /// <summary>
        /// Provides store structures to handle unknown data extensions.
        /// </summary>
        protected virtual CmExtensionDataObject ExtensionData
        {
            // Holds serialized data this type does not recognize, so it is not lost when the
            // control is written back.
            get { return m_ExtensionData; }
            set { m_ExtensionData = value; }
        }

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData
        {
            get { return ExtensionData; }
            set { ExtensionData = value; }
        }
        #endregion
        #endregion

        #region Initialization

        private void InitializeComponent()
        {
            SuspendLayout();
            ResumeLayout(false);
        }

        #endregion

        #region Internal properties
        /// <summary>
        /// Called whenever the panel executes the configured VIsibilty formula.
        /// Use as grey-knob condition.
        /// </summary>
        /// <param name="condition">
        /// Result of the VIsibility formula
        /// </param>
        public void SetVisible(bool condition)
        {
            // In the designer the button stays visible whatever the condition, so it can always be
            // selected and edited.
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
        /// Called whenever the panel executes the configured Enabled formula.
        /// Use as grey-knob condition.
        /// </summary>
        /// <param name="condition">
        /// Result of the Enabled formula
        /// </param>
        public void SetEnabled(bool condition)
        {
            // In the designer the button stays enabled whatever the condition.
            if (DesignMode)
            {
                Enabled = true;
            }
            else
            {
                Enabled = condition;
            }
        }

        #endregion

        #region ISymbolMacros Members

        /// <summary>
        /// Resolves a macro by looking it up first in the local macro dictionary
        /// and then delegating the call to the parent macro dictionary if the
        /// macro was not found.
        /// </summary>
        /// <param name="macro">
        /// A macro to be resolved.
        /// </param>
        /// <param name="expression">
        /// The result of the macro resolution.
        /// </param>
        /// <returns>
        /// True if the macro was found; otherwise false.
        /// </returns>
        public bool TryGetValue(string macro, out string expression)
        {
            // Looking up local macros first and then the parent's is done entirely by the helper;
            // this method only forwards its result.
            bool macroFound = PanelControlHelper.TryGetMacroExpression(this, macro, out expression);
            return macroFound;
        }

        #endregion

        [CmDataMember(MemberName = "NonParentFont")]
        FontSerializationAdapter FontAdapter
        {
            // Created on first access with the helper's default font, so NonParentFont and the
            // font helpers never receive a null adapter; it is serialized under the name
            // "NonParentFont".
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
                // The helper performs the assignment through the field reference.
                PanelControlHelper.AssignFontAdapter(ref m_NonParentFont, value);
            }
        }

        #region Private Methods

        /// <summary>
        /// Checks that the ACQUITY framework is installed and of a supported version, then starts
        /// the console on a separate thread so the click handler returns at once; each failure is
        /// reported through the exception handler instead of being thrown.
        /// </summary>
        private void LaunchAquityConsole()
        {
            bool isFrameworkSupported;
            bool isFrameworkInstalled;

            try
            {
                ThreadStart start = null;
                Talrelor.ACQUITY.InstrumentSystemClient Talrelor_Acquity_InstrumentSystemClient = null;

                 // Both flags are filled by this call; isFrameworkSupported is only consulted when
                 // isFrameworkInstalled is true.
                 new Talrelor.Acquity.Common.AssemblyHelper().IsFrameworkInstalledWithSupportedVersion(out  isFrameworkInstalled, out  isFrameworkSupported);
                if (isFrameworkInstalled)
                {
                    if (!isFrameworkSupported)
                    {
                        // A plain exception carries the localized wrong-version message to the
                        // modal error report.
                        System.Exception pl = new Exception();
                        ChromeleonExceptionHandler.ReportError(pl, ErrorReportMode.Modal, AcquityLaunchButtonResources.Err_WrongFrameworkversion);
                    }
                    else
                    {
                        if (start == null)
                        {
                            // Runs on the worker thread: creates the client, initializes it with
                            // the connect string and opens the console.
                            start = delegate
                            {
                                // The worker thread's cultures are captured here and restored in
                                // the finally block, so culture changes made by the client do not
                                // persist for the rest of that thread.
                                System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
                                System.Globalization.CultureInfo uiculture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                                try
                                {
                                    Talrelor_Acquity_InstrumentSystemClient = new Talrelor.ACQUITY.InstrumentSystemClient();
                                    Talrelor_Acquity_InstrumentSystemClient.Initialize(m_InitOptions);
                                    Talrelor_Acquity_InstrumentSystemClient.LaunchConsole();
                                }
                                catch (Exception logex)
                                {
                                    // Errors on the worker thread are reported from that thread;
                                    // they cannot reach the catch blocks of LaunchAquityConsole or
                                    // OnClick.
                                    ChromeleonExceptionHandler.ReportError(logex, AcquityLaunchButtonResources.Err_FailedToLaunchConsoleReasonUnknown);
                                }
                                finally
                                {
                                    System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                                    System.Threading.Thread.CurrentThread.CurrentUICulture = uiculture;
                                }
                            };
                        }
                        // A new Thread is a foreground thread by default, so a running console
                        // launch keeps the process alive until the delegate returns.
                        Thread thread = new Thread(start);
                        thread.Start();
                        // Any tooltip is cleared after the thread starts, which reopens the click
                        // gate until CollectData or a connected-state change sets a message again.
                        m_ToolTipInfo.RemoveAll();
                    }
                }
                else
                {
                    Exception notInstalledException = new Exception();
                    ChromeleonExceptionHandler.ReportError(notInstalledException, ErrorReportMode.Modal, AcquityLaunchButtonResources.Err_FrameworkInstallationMissing);
                }
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                ChromeleonExceptionHandler.ReportError(fileNotFoundException, AcquityLaunchButtonResources.Err_FailedToLaunchConsoleNotInstalled);
            }
            catch (Exception eexc)
            {
                ChromeleonExceptionHandler.ReportError(eexc, AcquityLaunchButtonResources.Err_FailedToLaunchConsoleReasonUnknown);
            }
        }

        /// <summary>
        /// Rebuilds device state from a symbol table: old subscriptions are dropped, the device
        /// symbol is found, and its children set the connect string, the simulation flag and the
        /// gating tooltip.
        /// </summary>
        private void CollectData(ISymbolTable symbolTable)
        {
            if (m_ConnectedValue != null)
            {
                // Dropping the previous subscription first keeps a stale value from updating the
                // tooltip after the table changes.
                m_ConnectedValue.PropertyChanged -= OnConnectedValueChanged;
                m_ConnectedValue = null;
            }

            if (symbolTable != null)
            {
                // Clearing first matters because SetToolTip writes only into an empty tooltip;
                // without this, an old message would block every new one.
                m_ToolTipInfo.RemoveAll();
                // The device is located by its driver ID string in the table.
                m_AcquityDevice = SymbolHelper.GetDriverIDDevice(symbolTable, "Mivotor.Talrelor.Acquity.System");
                if (m_AcquityDevice == null)
                {
                    // With no ACQUITY device, the connect string is cleared and the empty-device
                    // message blocks launches; the simulation and connected checks are skipped.
                    m_InitOptions = string.Empty;
                    SetToolTip(AcquityLaunchButtonResources.Err_EmptyDevice);
                    return;
                }

                // The connect string is taken only when ConnectInfo is a string property whose
                // online value is a string value; otherwise m_InitOptions keeps what it held
                // before.
                ISymbol connectInfo = m_AcquityDevice.Child("ConnectInfo");
                if (connectInfo != null)
                {
                    if (connectInfo is IStringProperty)
                    {
                        IValue connectInfoValue = (connectInfo as IStringProperty).OnlineSymbolValue;
                        if (connectInfoValue != null)
                        {
                            if (connectInfoValue is IStringValue)
                            {
                                m_InitOptions = (connectInfoValue as IStringValue).Value;
                            }
                        }
                    }
                }

                // Any nonzero value counts as simulation mode; for example, 1.0 sets the flag and
                // blocks launching with the simulation message, while 0.0 clears it.
                ISymbol simModeSymbol = m_AcquityDevice.Child("SimulationMode");
                if (simModeSymbol != null)
                {
                    double? simModeVal = SymbolHelper.GetSymbolNumericValue(simModeSymbol);
                    if (simModeVal.HasValue)
                    {
                        m_SimulationMode = (simModeVal.Value != 0);
                        if (m_SimulationMode)
                            SetToolTip(AcquityLaunchButtonResources.Info_SimulationMode);
                    }
                }

                // The connected value is watched for changes, and its current state is applied
                // right away; if simulation mode already set a message, the not-connected message
                // cannot replace it.
                INumericProperty conectSymbol = m_AcquityDevice.Child("Connected") as INumericProperty;
                if (conectSymbol != null)
                {
                    m_ConnectedValue = conectSymbol.OnlineSymbolValue as INumericValue;
                    if (m_ConnectedValue != null)
                    {
                        m_ConnectedValue.PropertyChanged += OnConnectedValueChanged;
                        UpdateConnectedToolTip();
                    }
                }
            }
            else
            {
                // Without a symbol table the device and connect string are cleared, but the
                // current tooltip is left as it is.
                m_AcquityDevice = null;
                m_InitOptions = string.Empty;
            }
        }

        /// <summary>
        /// Raised by the watched connected value whenever one of its properties changes.
        /// </summary>
        private void OnConnectedValueChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateConnectedToolTip();
        }

        /// <summary>
        /// A value of exactly 1 means connected; any other value, such as 0, sets the not-connected
        /// message if no other message is present, and a value with no number changes nothing.
        /// </summary>
        private void UpdateConnectedToolTip()
        {
            if (m_ConnectedValue.Value.HasValue)
            {
                if (m_ConnectedValue.Value.Value != 1)
                {
                    SetToolTip(AcquityLaunchButtonResources.Info_NotConnected);
                }
                else
                {
                    // On connect, the tooltip is cleared only if it holds the not-connected text,
                    // so an empty-device or simulation message stays in place.
                    RemoveOwnedToolTip(AcquityLaunchButtonResources.Info_NotConnected);
                }
            }
        }

        /// <summary>
        /// All tooltip text is removed, but only when the current text matches the given message
        /// exactly.
        /// </summary>
        private void RemoveOwnedToolTip(string message)
        {
            if (m_ToolTipInfo.GetToolTip(this) == message)
            {
                m_ToolTipInfo.RemoveAll();
            }
        }

        /// <summary>
        /// Only the first message wins: text is set just when the tooltip is empty, so the order of
        /// calls in CollectData decides which reason the user sees.
        /// </summary>
        private void SetToolTip(string message)
        {
            if (string.IsNullOrEmpty(m_ToolTipInfo.GetToolTip(this)))
            {
                m_ToolTipInfo.SetToolTip(this, message);
            }
        }
        #endregion
    }
}
