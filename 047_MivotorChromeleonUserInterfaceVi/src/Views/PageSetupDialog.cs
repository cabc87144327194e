/*
 * Shows a modal dialog with four tabs (page, margins, header/footer, sheet) that all edit one
 * shared IPageSetup object. The constructor hands that object to every setup control placed
 * directly on a tab page. It also gives the header/footer control its report context, formula flag
 * and environment, and opens the tab the caller asked for. OK runs a recursive validation over the
 * whole control tree and closes only when every control passes. Otherwise it switches to the tab
 * that holds a failing control. Help, from the title-bar button or F1, opens a topic chosen by the
 * selected tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal class PageSetupDialog : Office2007Form
    {
        /// <summary>
        /// The instance passed to the constructor, handed to each tab control and returned
        /// unchanged by PageSetup.
        /// </summary>
        private IPageSetup m_PageSetup;

        private IContainer components;
        private TabControlAdv m_TabControl;
        private ButtonAdv m_BtOkay;
        private ButtonAdv m_BtCancel;
        private TabPageAdv m_PageTab;
        private PageSettingsControl m_PageSettingsControl;
        private TabPageAdv m_MarginsTab;
        private MarginSettingsControl m_MarginSettingsControl;
        private TabPageAdv m_HeaderFooterTab;
        private HeaderFooterControl m_HeaderFooterControl;
        private TabPageAdv m_SheetTab;
        private SheetSettingsControl m_SheetSettingsControl;
        private SimpleHelpManagerProvider simpleHelpManagerProvider;
        private FormBackgroundPanel formBackgroundPanel;

        /// <summary>
        /// InitializeComponent must run before the loop, because the tab pages and their controls
        /// do not exist until it has run. A selectedPage value that matches no tab leaves the
        /// designer's default tab selected.
        /// </summary>
        public PageSetupDialog(IPageSetup pageSetup, IReportObject reportContext, bool allowFormulaCustomization, PageSetupPages selectedPage,
            IDataPresentationEnvironment environment)
        {
            m_PageSetup = pageSetup;
            InitializeComponent();
            foreach (TabPageAdv page in m_TabControl.TabPages)
            {
                // Only controls placed directly on a tab page are looked at here, so a setup
                // control nested inside a panel would not receive the page setup.
                foreach(Control control in page.Controls)
                {
                    var pageControl = control as IPageSetupControl;
                    if (pageControl != null)
                    {
                        pageControl.PageSetup = pageSetup;

                        // Each tab type is paired with one PageSetupPages value. For example,
                        // PageSetupPages.MarginsSettings selects the page holding the
                        // MarginSettingsControl.
                        if (pageControl is PageSettingsControl && selectedPage == PageSetupPages.PageSettings)
                            m_TabControl.SelectedTab = page;
                        else if (pageControl is MarginSettingsControl && selectedPage == PageSetupPages.MarginsSettings)
                            m_TabControl.SelectedTab = page;
                        else if (pageControl is SheetSettingsControl && selectedPage == PageSetupPages.SheetSettings)
                            m_TabControl.SelectedTab = page;

                        // The header/footer control gets extra context and focus hooks. The
                        // handlers subscribed here are removed again in Dispose.
                        var s = pageControl as HeaderFooterControl;
                        if (s != null)
                        {
                            s.ReportContext = reportContext;
                            s.AllowFormulaCustomization = allowFormulaCustomization;
                            s.Environment = environment;
                            if (selectedPage == PageSetupPages.HeaderFooterSettings)
                                m_TabControl.SelectedTab = page;
                            s.TextBoxEnter += OnHeaderFooterControlTextBoxEnter;
                            s.TextBoxLeave += OnHeaderFooterControlTextBoxLeave;
                        }
                    }
                }
            }
        }

        public IPageSetup PageSetup
        {
            get { return m_PageSetup; }
        }

        /// <summary>
        /// Chooses the help topic by comparing the selected tab with each known tab field. Any
        /// other tab shows no help.
        /// </summary>
        private void ShowHelp()
        {
            if (m_TabControl.SelectedTab == m_PageTab)
                simpleHelpManagerProvider.Manager.DisplayTopicId(
                    m_PageSettingsControl,
                    HelpTopicId.RepDes_PageSetup_Page);
            else if (m_TabControl.SelectedTab == m_MarginsTab)
                simpleHelpManagerProvider.Manager.DisplayTopicId(
                    m_MarginSettingsControl,
                    HelpTopicId.RepDes_PageSetup_Margins);
            else if (m_TabControl.SelectedTab == m_HeaderFooterTab)
                simpleHelpManagerProvider.Manager.DisplayTopicId(
                    m_HeaderFooterControl,
                    HelpTopicId.RepDes_PageSetup_HeaderFooter);
            else if (m_TabControl.SelectedTab == m_SheetTab)
                simpleHelpManagerProvider.Manager.DisplayTopicId(
                    m_SheetSettingsControl,
                    HelpTopicId.RepDes_PageSetup_Sheet);
        }

        /// <summary>
        /// Walks the control tree depth-first, starting from the control passed in. Every failing
        /// IPageSetupControl is collected, not just the first, and nested controls are validated as
        /// well.
        /// </summary>
        private void ValidateControl(Control c, IList<Control> invalidControls)
        {
            var p = c as IPageSetupControl;
            if (p != null && !p.ValidateControl())
                invalidControls.Add(c);

            foreach (Control ch in c.Controls)
                ValidateControl(ch, invalidControls);
        }

        /// <summary>
        /// Climbs the Parent chain until it reaches a TabPageAdv. Returns null for a control that
        /// is not inside any tab page, such as the form itself.
        /// </summary>
        private TabPageAdv GetTabPage(Control c)
        {
            var result = c as TabPageAdv;
            if (result != null)
                return result;
            if (c.Parent != null)
                return GetTabPage(c.Parent);
            return null;
        }

        private void m_BtOkay_Click(object sender, EventArgs e)
        {
            var invalidControls = new List<Control>();
            ValidateControl(this, invalidControls);
            // Each invalid control's tab is selected in turn, so the tab of the last failure in
            // depth-first order stays visible. For example, with failures on the Margins and Sheet
            // tabs, the Sheet tab ends up selected. The dialog stays open in this case.
            if (invalidControls.Any())
            {
                foreach (Control c in invalidControls)
                {
                    var tp = GetTabPage(c);
                    if (tp != null)
                    {
                        var tc = tp.Parent as TabControlAdv;
                        if (tc != null)
                            tc.SelectedTab = tp;
                    }
                }
            }
            else
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        /// <summary>
        /// The designer also sets this button's DialogResult to Cancel, and the form uses it as
        /// CancelButton, so Escape comes here too.
        /// </summary>
        private void m_BtCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnHelpButtonClicked(object sender, CancelEventArgs e)
        {
            // Cancelling stops the form from entering the standard question-mark context-help
            // mode, so the topic is shown at once instead.
            e.Cancel = true;
            ShowHelp();
        }

        private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ShowHelp();
        }

        /// <summary>
        /// Clearing AcceptButton keeps Enter inside the header/footer text box instead of pressing
        /// OK and closing the dialog.
        /// </summary>
        private void OnHeaderFooterControlTextBoxEnter(object sender, EventArgs eventArgs)
        {
            AcceptButton = null;
        }

        private void OnHeaderFooterControlTextBoxLeave(object sender, EventArgs eventArgs)
        {
            // Restores the OK button as the default button, matching the designer setting.
            AcceptButton = m_BtOkay;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaches the text-box handlers from the first HeaderFooterControl found. Both loops
            // stop after that match.
            if (disposing)
                if (m_TabControl != null)
                {
                    var found = false;

                    foreach (TabPageAdv tabPage in m_TabControl.TabPages)
                    {
                        foreach (var control in tabPage.Controls)
                        {
                            var s = control as HeaderFooterControl;
                            if (s != null)
                            {
                                s.TextBoxEnter -= OnHeaderFooterControlTextBoxEnter;
                                s.TextBoxLeave -= OnHeaderFooterControlTextBoxLeave;
                                found = true;
                                break;
                            }
                        }
                        
                        if (found)
                            break;
                    }
                }

            if (disposing)
            {
                if (components != null)
                {
                    // Disposes the designer container, which owns the help provider and background
                    // panel, before the base form is disposed.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PageSetupDialog));
            this.m_TabControl = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
            this.m_PageTab = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_PageSettingsControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.PageSettingsControl();
            this.m_MarginsTab = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_MarginSettingsControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.MarginSettingsControl();
            this.m_HeaderFooterTab = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_HeaderFooterControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.HeaderFooterControl();
            this.m_SheetTab = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_SheetSettingsControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.SheetSettingsControl();
            this.m_BtOkay = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_BtCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.formBackgroundPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_TabControl)).BeginInit();
            this.m_TabControl.SuspendLayout();
            this.m_PageTab.SuspendLayout();
            this.m_MarginsTab.SuspendLayout();
            this.m_HeaderFooterTab.SuspendLayout();
            this.m_SheetTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).BeginInit();
            this.formBackgroundPanel.SuspendLayout();
            this.SuspendLayout();
            resources.ApplyResources(this.m_TabControl, "m_TabControl");
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TabControl, default(Mivotor.Chromeleon.Help.HelpTopicId));
            this.m_TabControl.Controls.Add(this.m_PageTab);
            this.m_TabControl.Controls.Add(this.m_MarginsTab);
            this.m_TabControl.Controls.Add(this.m_HeaderFooterTab);
            this.m_TabControl.Controls.Add(this.m_SheetTab);
            this.m_TabControl.InactiveTabColor = System.Drawing.Color.Transparent;
            this.m_TabControl.Name = "m_TabControl";
            this.m_TabControl.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_TabControl.TabPanelBackColor = System.Drawing.Color.WhiteSmoke;
            this.m_TabControl.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererOffice2007);
            this.m_TabControl.ThemesEnabled = true;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PageTab, default(Mivotor.Chromeleon.Help.HelpTopicId));
            this.m_PageTab.Controls.Add(this.m_PageSettingsControl);
            this.m_PageTab.Image = null;
            this.m_PageTab.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_PageTab, "m_PageTab");
            this.m_PageTab.Name = "m_PageTab";
            this.m_PageTab.ShowCloseButton = true;
            this.m_PageTab.ThemesEnabled = true;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PageSettingsControl, HelpTopicId.RepDes_PageSetup_Page);
            this.m_PageSettingsControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_PageSettingsControl, "m_PageSettingsControl");
            this.m_PageSettingsControl.Name = "m_PageSettingsControl";
            this.m_PageSettingsControl.PageSetup = null;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_MarginsTab, default(Mivotor.Chromeleon.Help.HelpTopicId));
            this.m_MarginsTab.Controls.Add(this.m_MarginSettingsControl);
            this.m_MarginsTab.Image = null;
            this.m_MarginsTab.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_MarginsTab, "m_MarginsTab");
            this.m_MarginsTab.Name = "m_MarginsTab";
            this.m_MarginsTab.ShowCloseButton = true;
            this.m_MarginsTab.ThemesEnabled = true;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_MarginSettingsControl, HelpTopicId.RepDes_PageSetup_Margins);
            this.m_MarginSettingsControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_MarginSettingsControl, "m_MarginSettingsControl");
            this.m_MarginSettingsControl.Name = "m_MarginSettingsControl";
            this.m_MarginSettingsControl.PageSetup = null;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_HeaderFooterTab, HelpTopicId.RepDes_PageSetup_HeaderFooter);
            this.m_HeaderFooterTab.Controls.Add(this.m_HeaderFooterControl);
            this.m_HeaderFooterTab.Image = null;
            this.m_HeaderFooterTab.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_HeaderFooterTab, "m_HeaderFooterTab");
            this.m_HeaderFooterTab.Name = "m_HeaderFooterTab";
            this.m_HeaderFooterTab.ShowCloseButton = true;
            this.m_HeaderFooterTab.ThemesEnabled = true;
            this.m_HeaderFooterControl.AllowFormulaCustomization = true;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_HeaderFooterControl, HelpTopicId.RepDes_PageSetup_HeaderFooter);
            this.m_HeaderFooterControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_HeaderFooterControl, "m_HeaderFooterControl");
            this.m_HeaderFooterControl.Name = "m_HeaderFooterControl";
            this.m_HeaderFooterControl.PageSetup = null;
            this.m_HeaderFooterControl.ReportContext = null;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_SheetTab, default(Mivotor.Chromeleon.Help.HelpTopicId));
            this.m_SheetTab.Controls.Add(this.m_SheetSettingsControl);
            this.m_SheetTab.Image = null;
            this.m_SheetTab.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_SheetTab, "m_SheetTab");
            this.m_SheetTab.Name = "m_SheetTab";
            this.m_SheetTab.ShowCloseButton = true;
            this.m_SheetTab.ThemesEnabled = true;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_SheetSettingsControl, HelpTopicId.RepDes_PageSetup_Sheet);
            this.m_SheetSettingsControl.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_SheetSettingsControl, "m_SheetSettingsControl");
            this.m_SheetSettingsControl.Name = "m_SheetSettingsControl";
            this.m_SheetSettingsControl.PageSetup = null;
            resources.ApplyResources(this.m_BtOkay, "m_BtOkay");
            this.m_BtOkay.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_BtOkay, default(Mivotor.Chromeleon.Help.HelpTopicId));
            this.m_BtOkay.BackColor = System.Drawing.SystemColors.Control;
            this.m_BtOkay.BorderStyleAdv = default(Syncfusion.Windows.Forms.ButtonAdvBorderStyle);
            this.m_BtOkay.KeepFocusRectangle = false;
            this.m_BtOkay.Name = "m_BtOkay";
            this.m_BtOkay.UseVisualStyle = false;
            this.m_BtOkay.Click += new System.EventHandler(this.m_BtOkay_Click);
            resources.ApplyResources(this.m_BtCancel, "m_BtCancel");
            this.m_BtCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_BtCancel, default(Mivotor.Chromeleon.Help.HelpTopicId));
            this.m_BtCancel.BackColor = System.Drawing.SystemColors.Control;
            this.m_BtCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_BtCancel.KeepFocusRectangle = false;
            this.m_BtCancel.Name = "m_BtCancel";
            this.m_BtCancel.UseVisualStyle = false;
            this.m_BtCancel.Click += new System.EventHandler(this.m_BtCancel_Click);
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.formBackgroundPanel, default(Mivotor.Chromeleon.Help.HelpTopicId));
            this.formBackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
            this.formBackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel.Controls.Add(this.m_BtOkay);
            this.formBackgroundPanel.Controls.Add(this.m_TabControl);
            this.formBackgroundPanel.Controls.Add(this.m_BtCancel);
            resources.ApplyResources(this.formBackgroundPanel, "formBackgroundPanel");
            this.formBackgroundPanel.Name = "formBackgroundPanel";
            this.formBackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.AcceptButton = this.m_BtOkay;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, default(Mivotor.Chromeleon.Help.HelpTopicId));
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.m_BtCancel;
            this.Controls.Add(this.formBackgroundPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PageSetupDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseOffice2007SchemeBackColor = true;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OnHelpRequested);
            ((System.ComponentModel.ISupportInitialize)(this.m_TabControl)).EndInit();
            this.m_TabControl.ResumeLayout(false);
            this.m_PageTab.ResumeLayout(false);
            this.m_MarginsTab.ResumeLayout(false);
            this.m_HeaderFooterTab.ResumeLayout(false);
            this.m_SheetTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).EndInit();
            this.formBackgroundPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
