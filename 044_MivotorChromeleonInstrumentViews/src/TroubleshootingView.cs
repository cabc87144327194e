/*
 * Provides a docked, semi-opaque overlay that shows troubleshooting pages in a web browser beneath
 * a caption bar with a help button and a close button. Each time the browser finishes navigating,
 * the panel set returned by PanelSetProvider is searched for panel items whose Description, used
 * as a regular expression, matches the new URL. The control panels of the matching items are laid
 * out side by side in a single table row, and the table is hidden when nothing matches. StartUrl
 * resolves "./" paths against the installation directory and navigates only when the resolved
 * value changes. Pressing Escape or clicking the OK button hides the view rather than closing it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;
using Mivotor.Common.Utilities;


namespace Mivotor.Chromeleon.InstrumentViews
{
    public class TroubleshootingView : Mivotor.Common.Controls.FauxTranslucentPanel
    {
        public TroubleshootingView ()
        {
            this.InitializeComponent ();
            // The translucency level is set after InitializeComponent, on the FauxTranslucentPanel
            // base, and the view fills its parent.
            base.Opacity = .6;
            this.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Invoked on every completed navigation without a null check, so it must be assigned
        /// before the browser first navigates; it may return null to show no panels.
        /// </summary>
        public Func<IPanelSet> PanelSetProvider { get; set; }

        /// <summary>
        /// Get/set the URL of the document shown in the navigable browser
        /// window.  Note that files prefixed with './' are assumed to be
        /// located off the installation directory.
        /// </summary>
        public string StartUrl {
            get {
                return m_StartUrl;
            }

            set {
                string localUri = value;
                // A value of "./help.htm" with an installation path of C:\Inst becomes
                // C:\Inst\./help.htm, because Path.Combine does not normalize the "./" segment; a
                // null value throws here.
                if (localUri.StartsWith ("./", StringComparison.CurrentCultureIgnoreCase)) {
                    localUri = Path.Combine (AssemblyHelper.InstallationPath, localUri);
                }
                // The comparison uses the resolved path, so setting the same value again does not
                // reload the page, and the getter returns the resolved path rather than the raw
                // value.
                if (localUri != m_StartUrl) {
                    m_StartUrl = localUri;
                    m_WebBrowser.Navigate (m_StartUrl);
                }
            }
        }

        public string Caption {
            get {
                return m_LabelTroubleshooting.Text;
            }
            set {
                m_LabelTroubleshooting.Text = value;
            }
        }

        public Image Image {
            get {
                return m_PictureBoxCaptionIcon.Image;
            }
            set {
                m_PictureBoxCaptionIcon.Image = value;
            }
        }

        protected override void OnLoad (EventArgs e)
        {
            base.OnLoad (e);
            if (!DesignMode) {
                // Navigation is repeated on load outside the designer, and focus goes to the
                // browser so that it receives keyboard input.
                m_WebBrowser.Navigate (this.StartUrl);
                m_WebBrowser.Focus ();
            }
        }

        protected override bool ProcessCmdKey (ref Message msg, Keys keyData)
        {
            // Escape hides the view, but the key is still passed to the base class, so it is not
            // consumed here.
            if (keyData == Keys.Escape) {
                base.Visible = false;
            }

            return base.ProcessCmdKey (ref msg, keyData);
        }

        protected override void OnVisibleChanged (EventArgs e)
        {
            base.OnVisibleChanged (e);
            // Focus returns to the browser each time the view is shown again, not only on first
            // load.
            if (base.Visible == true) {
                m_WebBrowser.Focus ();
            }
        }

        private void OnClose (object sender, EventArgs e)
        {
            this.Visible = false;
        }

        private bool IsMatch (IPanelItem panelItem, Uri uri)
        {
            // An empty Description never matches; a non-empty one is compiled as a
            // case-insensitive, culture-invariant pattern, so "pump" matches a URL containing
            // "Pump_Leak", and an invalid pattern makes the Regex constructor throw
            // ArgumentException.
            if (!String.IsNullOrEmpty (panelItem.Description)) {
                var regex = new Regex (panelItem.Description, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                return regex.IsMatch (uri.ToString ());
            }

            return false;
        }

        private void OnNavigated (object sender, WebBrowserNavigatedEventArgs e)
        {
            // The provider is queried on every navigation, so the panels always reflect the
            // current set.
            var panelSet = this.PanelSetProvider ();
            if (panelSet != null) {
                // ToList evaluates the filter once, so each regex runs once per item before the
                // table is rebuilt.
                var panelItemList = panelSet.PanelItems.Where (item => IsMatch (item, e.Url)).ToList ();
                if (panelItemList.Any ()) {
                    // Auto-scrolling is turned off and layout is suspended while the table is
                    // emptied, so that no intermediate layout or scroll range is computed.
                    m_TableLayoutPods.AutoScroll = false;
                    m_TableLayoutPods.SuspendLayout ();
                    m_TableLayoutPods.Controls.Clear ();
                    m_TableLayoutPods.RowStyles.Clear ();
                    m_TableLayoutPods.ColumnStyles.Clear ();
                    // The table is reset to no columns and one auto-sized row before the panels
                    // are added.
                    m_TableLayoutPods.ColumnCount = 0;
                    m_TableLayoutPods.RowCount = 1;
                    m_TableLayoutPods.RowStyles.Add (new RowStyle (SizeType.AutoSize));
                    // Each matching item supplies its own control panel, parented to the table and
                    // given the panel set.
                    foreach (var panel in panelItemList.Select (item => item.GetControlPanel (m_TableLayoutPods, panelSet))) {
                        m_TableLayoutPods.ColumnStyles.Add (new ColumnStyle (SizeType.AutoSize));
                        // ColumnCount is kept equal to the number of column styles, so each new
                        // panel lands in the last column of row 0; three matches give columns 0, 1
                        // and 2.
                        m_TableLayoutPods.ColumnCount = m_TableLayoutPods.ColumnStyles.Count;
                        m_TableLayoutPods.Controls.Add (panel, m_TableLayoutPods.ColumnCount - 1, 0);
                    }
                    // Layout is resumed without an immediate pass and then performed once, and
                    // auto-scrolling is turned back on so that the scroll range comes from the
                    // final layout.
                    m_TableLayoutPods.ResumeLayout (false);
                    m_TableLayoutPods.PerformLayout ();
                    m_TableLayoutPods.AutoScroll = true;

                    m_TableLayoutPods.Visible = true;
                    // Returning here skips the hide below, which runs only when there is no panel
                    // set or no item matches.
                    return;
                }
            }

            m_TableLayoutPods.Visible = false;
        }

        private void OnShowHelp (object sender, EventArgs e)
        {
            // The help button opens the troubleshooting topic, the same topic associated with the
            // whole view during initialization.
            m_SimpleHelpManagerProvider.Manager.DisplayTopicId (this, HelpTopicId.Console_Instruments_Troubleshooting);
        }

        protected override void Dispose (bool disposing)
        {
            // Disposing the container also disposes the help manager provider, which was
            // constructed with it.
            if (disposing && (components != null)) {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        /// <summary>
        /// Builds the control tree: m_PanelVisible holds the browser, the pod table and the
        /// gradient caption panel, and the caption panel holds the icon, the help and OK buttons
        /// and the label. Most layout values come from the resource manager, while the event wiring
        /// and colors are set in code.
        /// </summary>
        private void InitializeComponent ()
        {
            this.components = new System.ComponentModel.Container ();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (TroubleshootingView));
            this.m_WebBrowser = new System.Windows.Forms.WebBrowser ();
            this.m_PanelVisible = new System.Windows.Forms.Panel ();
            this.m_TableLayoutPods = new System.Windows.Forms.TableLayoutPanel ();
            this.m_GradientPanel = new Syncfusion.Windows.Forms.Tools.GradientPanel ();
            this.m_PictureBoxCaptionIcon = new System.Windows.Forms.PictureBox ();
            this.m_ButtonIconHelp = new Mivotor.Common.Controls.RolloverButton ();
            this.m_ButtonIconOK = new Mivotor.Common.Controls.RolloverButton ();
            this.m_LabelTroubleshooting = new System.Windows.Forms.Label ();
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider (this.components);
            // Each SuspendLayout and BeginInit here is paired with a ResumeLayout or EndInit at
            // the end of the method, so properties applied in between do not trigger layout or
            // initialization early.
            this.m_PanelVisible.SuspendLayout ();
            ((System.ComponentModel.ISupportInitialize)(this.m_GradientPanel)).BeginInit ();
            this.m_GradientPanel.SuspendLayout ();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxCaptionIcon)).BeginInit ();
            this.SuspendLayout ();
            // 
            // m_WebBrowser
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic (this.m_WebBrowser, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources (this.m_WebBrowser, "m_WebBrowser");
            this.m_WebBrowser.Name = "m_WebBrowser";
            // This subscription is what drives OnNavigated, the only place where the pod table is
            // rebuilt.
            this.m_WebBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler (this.OnNavigated);
            // 
            // m_PanelVisible
            // 
            resources.ApplyResources (this.m_PanelVisible, "m_PanelVisible");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic (this.m_PanelVisible, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_PanelVisible.BackColor = System.Drawing.SystemColors.Control;
            this.m_PanelVisible.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_PanelVisible.Controls.Add (this.m_WebBrowser);
            this.m_PanelVisible.Controls.Add (this.m_TableLayoutPods);
            this.m_PanelVisible.Controls.Add (this.m_GradientPanel);
            this.m_PanelVisible.Name = "m_PanelVisible";
            // 
            // m_TableLayoutPods
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic (this.m_TableLayoutPods, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources (this.m_TableLayoutPods, "m_TableLayoutPods");
            this.m_TableLayoutPods.Name = "m_TableLayoutPods";
            // 
            // m_GradientPanel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic (this.m_GradientPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_GradientPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_GradientPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo (Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.LightSalmon, System.Drawing.Color.Snow);
            this.m_GradientPanel.Controls.Add (this.m_PictureBoxCaptionIcon);
            this.m_GradientPanel.Controls.Add (this.m_ButtonIconHelp);
            this.m_GradientPanel.Controls.Add (this.m_ButtonIconOK);
            this.m_GradientPanel.Controls.Add (this.m_LabelTroubleshooting);
            resources.ApplyResources (this.m_GradientPanel, "m_GradientPanel");
            this.m_GradientPanel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.m_GradientPanel.IgnoreThemeBackground = true;
            this.m_GradientPanel.Name = "m_GradientPanel";
            this.m_GradientPanel.ThemesEnabled = true;
            // 
            // m_PictureBoxCaptionIcon
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic (this.m_PictureBoxCaptionIcon, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_PictureBoxCaptionIcon.BackColor = System.Drawing.Color.Transparent;
            this.m_PictureBoxCaptionIcon.Image = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Troubleshooting_16x16;
            resources.ApplyResources (this.m_PictureBoxCaptionIcon, "m_PictureBoxCaptionIcon");
            this.m_PictureBoxCaptionIcon.InitialImage = global::Mivotor.Chromeleon.InstrumentViews.Properties.Resources.Troubleshooting_16x16;
            this.m_PictureBoxCaptionIcon.Name = "m_PictureBoxCaptionIcon";
            this.m_PictureBoxCaptionIcon.TabStop = false;
            // 
            // m_ButtonIconHelp
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic (this.m_ButtonIconHelp, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonIconHelp.BackColor = System.Drawing.Color.Transparent;
            this.m_ButtonIconHelp.BackgroundColorActive = new Syncfusion.Drawing.BrushInfo (System.Drawing.Color.Transparent);
            this.m_ButtonIconHelp.BackgroundColorInactive = new Syncfusion.Drawing.BrushInfo (System.Drawing.Color.Transparent);
            this.m_ButtonIconHelp.BackgroundColorSelected = new Syncfusion.Drawing.BrushInfo (System.Drawing.Color.DarkRed);
            this.m_ButtonIconHelp.BorderOutlineStyle = Mivotor.Common.Controls.RolloverButton.OutlineDrawingStyle.Shadow;
            this.m_ButtonIconHelp.BorderWidth_Active = 0;
            this.m_ButtonIconHelp.BorderWidth_Inactive = 0;
            this.m_ButtonIconHelp.BorderWidth_Selected = 0;
            resources.ApplyResources (this.m_ButtonIconHelp, "m_ButtonIconHelp");
            this.m_ButtonIconHelp.DrawOpacity_Active = ((byte)(100));
            this.m_ButtonIconHelp.DrawOpacity_Inactive = ((byte)(50));
            this.m_ButtonIconHelp.FontRolloverSizeIncrease = 2;
            this.m_ButtonIconHelp.ForeColor_Selected = System.Drawing.Color.SlateGray;
            this.m_ButtonIconHelp.IconMouseOff = ((System.Drawing.Icon)(resources.GetObject ("m_ButtonIconHelp.IconMouseOff")));
            this.m_ButtonIconHelp.IconMouseOver = ((System.Drawing.Icon)(resources.GetObject ("m_ButtonIconHelp.IconMouseOver")));
            this.m_ButtonIconHelp.Name = "m_ButtonIconHelp";
            this.m_ButtonIconHelp.RoundRadius = Mivotor.Common.Controls.RolloverButton.RoundingRadius.Midium;
            this.m_ButtonIconHelp.Selectable = false;
            // The help button is wired to OnShowHelp.
            this.m_ButtonIconHelp.Click += new System.EventHandler (this.OnShowHelp);
            // 
            // m_ButtonIconOK
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic (this.m_ButtonIconOK, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ButtonIconOK.BackColor = System.Drawing.Color.Transparent;
            this.m_ButtonIconOK.BackgroundColorActive = new Syncfusion.Drawing.BrushInfo (System.Drawing.Color.Transparent);
            this.m_ButtonIconOK.BackgroundColorInactive = new Syncfusion.Drawing.BrushInfo (System.Drawing.Color.Transparent);
            this.m_ButtonIconOK.BackgroundColorSelected = new Syncfusion.Drawing.BrushInfo (System.Drawing.Color.DarkRed);
            this.m_ButtonIconOK.BorderOutlineStyle = Mivotor.Common.Controls.RolloverButton.OutlineDrawingStyle.Shadow;
            this.m_ButtonIconOK.BorderWidth_Active = 0;
            this.m_ButtonIconOK.BorderWidth_Inactive = 0;
            this.m_ButtonIconOK.BorderWidth_Selected = 0;
            resources.ApplyResources (this.m_ButtonIconOK, "m_ButtonIconOK");
            this.m_ButtonIconOK.DrawOpacity_Active = ((byte)(100));
            this.m_ButtonIconOK.DrawOpacity_Inactive = ((byte)(80));
            this.m_ButtonIconOK.FontRolloverSizeIncrease = 2;
            this.m_ButtonIconOK.ForeColor_Selected = System.Drawing.Color.SlateGray;
            this.m_ButtonIconOK.IconMouseOff = ((System.Drawing.Icon)(resources.GetObject ("m_ButtonIconOK.IconMouseOff")));
            this.m_ButtonIconOK.IconMouseOver = ((System.Drawing.Icon)(resources.GetObject ("m_ButtonIconOK.IconMouseOver")));
            this.m_ButtonIconOK.Name = "m_ButtonIconOK";
            this.m_ButtonIconOK.RoundRadius = Mivotor.Common.Controls.RolloverButton.RoundingRadius.Midium;
            this.m_ButtonIconOK.Selectable = false;
            // The OK button only hides the view through OnClose; nothing is disposed.
            this.m_ButtonIconOK.Click += new System.EventHandler (this.OnClose);
            // 
            // m_LabelTroubleshooting
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic (this.m_LabelTroubleshooting, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources (this.m_LabelTroubleshooting, "m_LabelTroubleshooting");
            this.m_LabelTroubleshooting.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelTroubleshooting.Name = "m_LabelTroubleshooting";
            // 
            // TroubleshootingView
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic (this, Mivotor.Chromeleon.Help.HelpTopicId.Console_Instruments_Troubleshooting);
            resources.ApplyResources (this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DarkGray;
            this.Controls.Add (this.m_PanelVisible);
            this.Name = "TroubleshootingView";
            this.m_PanelVisible.ResumeLayout (false);
            this.m_PanelVisible.PerformLayout ();
            ((System.ComponentModel.ISupportInitialize)(this.m_GradientPanel)).EndInit ();
            this.m_GradientPanel.ResumeLayout (false);
            this.m_GradientPanel.PerformLayout ();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBoxCaptionIcon)).EndInit ();
            this.ResumeLayout (false);

        }

        /// <summary>
        /// Holds the resolved URL, after any "./" prefix has been combined with the installation
        /// path.
        /// </summary>
        private string m_StartUrl;

        private IContainer components;
        private WebBrowser m_WebBrowser;
        private Panel m_PanelVisible;
        private Syncfusion.Windows.Forms.Tools.GradientPanel m_GradientPanel;
        private Label m_LabelTroubleshooting;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        private Mivotor.Common.Controls.RolloverButton m_ButtonIconHelp;
        private Mivotor.Common.Controls.RolloverButton m_ButtonIconOK;
        private PictureBox m_PictureBoxCaptionIcon;
        /// <summary>
        /// The pod table holds the dynamically created control panels and is rebuilt on each
        /// navigation that finds a match.
        /// </summary>
        private TableLayoutPanel m_TableLayoutPods;
    }
}
