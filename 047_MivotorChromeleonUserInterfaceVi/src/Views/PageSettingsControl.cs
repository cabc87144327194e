/*
 * A Windows Forms control that edits an IPageSetup's orientation and scaling. Assigning PageSetup
 * copies the current values into the radios and spin boxes with event handling switched off, and
 * the controls' change events then write each edit back to that object. The Scale and Fit-to-pages
 * radios pick the scaling mode, and the mode enables one set of inputs and disables the other.
 * Every handler throws until a page setup has been assigned.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Common.Controls;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public class PageSettingsControl : UserControl, IPageSetupControl
    {
        /// <summary>
        /// Limits for the scale spin box, applied in the constructor because the designer code sets
        /// no range for it; the page-count boxes take 1 to 1000.
        /// </summary>
        public const int ScaleFactorMax = 400;
        public const int ScaleFactorMin = 10;
                
        private IPageSetup m_PageSetup = null;

        private IContainer components = null;
        private RadioButtonAdv m_RadioLandscape;
        private RadioButtonAdv m_RadioPortrait;
        private PictureBox m_ImagePortrait;
        private PictureBox pictureBox1;
        private RadioButtonAdv m_RadioScale;
        private NumericUpDownExt m_PrintingScaleFactor;
        private Label m_LabelPagesTall;
        private Label m_LabelPagesWide;
        private NumericUpDownExt m_PagesTall;
        private NumericUpDownExt m_PagesWide;
        private RadioButtonAdv m_RadioFitToPages;
        private Label m_LabelScale;
        private SeparatorLine separatorLineOrientation;
        private SeparatorLine separatorLineScaling;
        private Panel panelOrientation;

        /// <summary>
        /// When false, the change handlers ignore events, so values loaded by Initialize are not
        /// written back to the page setup.
        /// </summary>
        bool m_HandleControlEvents = true;

        public PageSettingsControl()
        {
            InitializeComponent();
            m_PrintingScaleFactor.Minimum = ScaleFactorMin;
            m_PrintingScaleFactor.Maximum = ScaleFactorMax;
        }

        /// <summary>
        /// Loads the controls from pageSetup with handlers muted. Scale must fall within 10–400 and
        /// the page counts within 1–1000, the spin boxes' ranges.
        /// </summary>
        private void Initialize(IPageSetup pageSetup)
        {
            m_HandleControlEvents = false;
            if (pageSetup.Orientation == PageOrientation.Landscape)
            {
                m_RadioLandscape.Checked = true;
            }
            else
            {
                m_RadioPortrait.Checked = true;
            }
            if (pageSetup.FitToPages)
            {
                m_RadioFitToPages.Checked = true;
                m_PrintingScaleFactor.Enabled = false;
                m_PagesTall.Enabled = true;
                m_PagesWide.Enabled = true;
            }
            else
            {
                m_RadioScale.Checked = true;
                m_PrintingScaleFactor.Enabled = true;
                m_PagesTall.Enabled = false;
                m_PagesWide.Enabled = false;
            }
            m_PrintingScaleFactor.Value = pageSetup.ScaleFactor;                        
            m_PagesTall.Value = pageSetup.FitToPagesTall;
            m_PagesWide.Value = pageSetup.FitToPagesWide;
            m_HandleControlEvents = true;
        }

        /// <summary>
        /// Shared by all four radios. Checking one radio also unchecks its partner and raises the
        /// event for both, so each branch requires the sender to be checked and only acts on the
        /// radio that was just checked.
        /// </summary>
        private void OnCheckChanged(object sender, EventArgs e)
        {
            if (m_PageSetup == null)
            {
                // This check runs before the mute flag is tested, so any radio change with no page
                // setup assigned throws.
                throw new Exception("PageSetup is a null-reference");
            }
            if (!m_HandleControlEvents)
            {
                return;
            }
            if (sender == m_RadioPortrait && m_RadioPortrait.Checked)
            {
                m_PageSetup.Orientation = PageOrientation.Portrait;
                return;
            }
            if (sender == m_RadioLandscape && m_RadioLandscape.Checked)
            {
                m_PageSetup.Orientation = PageOrientation.Landscape;
                return;
            }
            if (sender == m_RadioScale && m_RadioScale.Checked)
            {
                m_PageSetup.FitToPages = false;
                m_PrintingScaleFactor.Enabled = true;
                m_LabelScale.Enabled = true;
                
                m_PagesWide.Enabled = false;
                m_PagesTall.Enabled = false;
                m_LabelPagesWide.Enabled = false;
                m_LabelPagesTall.Enabled = false;
                return;
            }
            if (sender == m_RadioFitToPages && m_RadioFitToPages.Checked)
            {
                m_PageSetup.FitToPages = true;
                m_PrintingScaleFactor.Enabled = false;
                // Handlers are active here, so this raises OnValueChanged and resets the stored
                // ScaleFactor as well: a scale of 150 becomes 100 once Fit to pages is chosen.
                m_PrintingScaleFactor.Value = 100;
                m_LabelScale.Enabled = false;
                
                m_PagesWide.Enabled = true;
                m_PagesTall.Enabled = true;
                m_LabelPagesWide.Enabled = true;
                m_LabelPagesTall.Enabled = true;
            }
        }

        /// <summary>
        /// Shared by the three spin boxes; each writes its own property. The decimal value is cast
        /// to int, which is exact here because the boxes show no decimal places.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            if (m_PageSetup == null)
            {
                throw new Exception("PageSetup is a null-reference");
            }
            if (!m_HandleControlEvents)
            {
                return;
            }

            if (sender == m_PrintingScaleFactor)
            {
                m_PageSetup.ScaleFactor = (int)m_PrintingScaleFactor.Value;
                return;
            }
            if (sender == m_PagesTall)
            {
                m_PageSetup.FitToPagesTall = (int)m_PagesTall.Value;
                return;
            }
            if (sender == m_PagesWide)
            {
                m_PageSetup.FitToPagesWide = (int)m_PagesWide.Value;
            }
        }

        #region IPageSetupControl Members

        /// <summary>
        /// Hidden from the designer's property grid, since the page setup is only supplied at run
        /// time.
        /// </summary>
        [Browsable(false)]
        public IPageSetup PageSetup
        {
            get
            {
                return m_PageSetup;
            }
            set
            {
                m_PageSetup = value;
                // Assigning null stores it without touching the controls, and any later control
                // change then throws.
                if (value != null)
                {
                    this.Initialize(value);
                }
            }
        }

        /// <summary>
        /// Performs no checks and reports every state as valid.
        /// </summary>
        public bool ValidateControl()
        {
            return true;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Each event handler is attached after that control's starting value is set, so the
        /// designer defaults do not trigger the handlers while no page setup exists.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PageSettingsControl));
            this.pictureBox1 = new PictureBox();
            this.m_ImagePortrait = new PictureBox();
            this.m_RadioLandscape = new RadioButtonAdv();
            this.m_RadioPortrait = new RadioButtonAdv();
            this.m_LabelPagesTall = new Label();
            this.m_LabelPagesWide = new Label();
            this.m_PagesTall = new NumericUpDownExt();
            this.m_PagesWide = new NumericUpDownExt();
            this.m_RadioFitToPages = new RadioButtonAdv();
            this.m_LabelScale = new Label();
            this.m_PrintingScaleFactor = new NumericUpDownExt();
            this.m_RadioScale = new RadioButtonAdv();
            this.separatorLineOrientation = new SeparatorLine();
            this.separatorLineScaling = new SeparatorLine();
            this.panelOrientation = new Panel();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((ISupportInitialize)(this.m_ImagePortrait)).BeginInit();
            ((ISupportInitialize)(this.m_RadioLandscape)).BeginInit();
            ((ISupportInitialize)(this.m_RadioPortrait)).BeginInit();
            ((ISupportInitialize)(this.m_PagesTall)).BeginInit();
            ((ISupportInitialize)(this.m_PagesWide)).BeginInit();
            ((ISupportInitialize)(this.m_RadioFitToPages)).BeginInit();
            ((ISupportInitialize)(this.m_PrintingScaleFactor)).BeginInit();
            ((ISupportInitialize)(this.m_RadioScale)).BeginInit();
            this.panelOrientation.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.PageOrientationLandscape_32x32;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // m_ImagePortrait
            // 
            this.m_ImagePortrait.Image = Resources.PageOrientationPortrait_32x32;
            resources.ApplyResources(this.m_ImagePortrait, "m_ImagePortrait");
            this.m_ImagePortrait.Name = "m_ImagePortrait";
            this.m_ImagePortrait.TabStop = false;
            // 
            // m_RadioLandscape
            // 
            resources.ApplyResources(this.m_RadioLandscape, "m_RadioLandscape");
            this.m_RadioLandscape.MetroColor = Color.Empty;
            this.m_RadioLandscape.Name = "m_RadioLandscape";
            this.m_RadioLandscape.Office2007ColorScheme = ((Office2007Theme)(-1));
            this.m_RadioLandscape.Style = ((RadioButtonAdvStyle)(1));
            this.m_RadioLandscape.ThemesEnabled = false;
            this.m_RadioLandscape.CheckChanged += new EventHandler(this.OnCheckChanged);
            // 
            // m_RadioPortrait
            // 
            resources.ApplyResources(this.m_RadioPortrait, "m_RadioPortrait");
            this.m_RadioPortrait.MetroColor = Color.Empty;
            this.m_RadioPortrait.Name = "m_RadioPortrait";
            this.m_RadioPortrait.Office2007ColorScheme = ((Office2007Theme)(-1));
            this.m_RadioPortrait.Style = ((RadioButtonAdvStyle)(1));
            this.m_RadioPortrait.ThemesEnabled = false;
            this.m_RadioPortrait.CheckChanged += new EventHandler(this.OnCheckChanged);
            // 
            // m_LabelPagesTall
            // 
            resources.ApplyResources(this.m_LabelPagesTall, "m_LabelPagesTall");
            this.m_LabelPagesTall.Name = "m_LabelPagesTall";
            // 
            // m_LabelPagesWide
            // 
            resources.ApplyResources(this.m_LabelPagesWide, "m_LabelPagesWide");
            this.m_LabelPagesWide.Name = "m_LabelPagesWide";
            // 
            // m_PagesTall
            // 
            this.m_PagesTall.BackColor = Color.FromArgb(234, 242, 251);
            this.m_PagesTall.BorderColor = Color.FromArgb(177, 197, 218);
            this.m_PagesTall.ColorScheme = ((Office2007Theme)(-1));
            resources.ApplyResources(this.m_PagesTall, "m_PagesTall");
            this.m_PagesTall.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.m_PagesTall.MetroColor = Color.FromArgb(17, 158, 218);
            this.m_PagesTall.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.m_PagesTall.Name = "m_PagesTall";
            this.m_PagesTall.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.m_PagesTall.VisualStyle = ((VisualStyle)(4));
            this.m_PagesTall.ValueChanged += new EventHandler(this.OnValueChanged);
            // 
            // m_PagesWide
            // 
            this.m_PagesWide.BackColor = Color.FromArgb(234, 242, 251);
            this.m_PagesWide.BorderColor = Color.FromArgb(177, 197, 218);
            this.m_PagesWide.ColorScheme = ((Office2007Theme)(-1));
            resources.ApplyResources(this.m_PagesWide, "m_PagesWide");
            this.m_PagesWide.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.m_PagesWide.MetroColor = Color.FromArgb(17, 158, 218);
            this.m_PagesWide.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.m_PagesWide.Name = "m_PagesWide";
            this.m_PagesWide.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.m_PagesWide.VisualStyle = ((VisualStyle)(4));
            this.m_PagesWide.ValueChanged += new EventHandler(this.OnValueChanged);
            // 
            // m_RadioFitToPages
            // 
            resources.ApplyResources(this.m_RadioFitToPages, "m_RadioFitToPages");
            this.m_RadioFitToPages.MetroColor = Color.Empty;
            this.m_RadioFitToPages.Name = "m_RadioFitToPages";
            this.m_RadioFitToPages.Office2007ColorScheme = ((Office2007Theme)(-1));
            this.m_RadioFitToPages.Style = ((RadioButtonAdvStyle)(1));
            this.m_RadioFitToPages.ThemesEnabled = false;
            this.m_RadioFitToPages.CheckChanged += new EventHandler(this.OnCheckChanged);
            // 
            // m_LabelScale
            // 
            resources.ApplyResources(this.m_LabelScale, "m_LabelScale");
            this.m_LabelScale.Name = "m_LabelScale";
            // 
            // m_PrintingScaleFactor
            // 
            this.m_PrintingScaleFactor.BackColor = Color.FromArgb(234, 242, 251);
            this.m_PrintingScaleFactor.BorderColor = Color.FromArgb(177, 197, 218);
            this.m_PrintingScaleFactor.ColorScheme = ((Office2007Theme)(-1));
            resources.ApplyResources(this.m_PrintingScaleFactor, "m_PrintingScaleFactor");
            this.m_PrintingScaleFactor.MetroColor = Color.FromArgb(17, 158, 218);
            this.m_PrintingScaleFactor.Name = "m_PrintingScaleFactor";
            this.m_PrintingScaleFactor.Value = new decimal(new int[] { 100, 0, 0, 0 });
            this.m_PrintingScaleFactor.VisualStyle = ((VisualStyle)(4));
            this.m_PrintingScaleFactor.ValueChanged += new EventHandler(this.OnValueChanged);
            // 
            // m_RadioScale
            // 
            resources.ApplyResources(this.m_RadioScale, "m_RadioScale");
            this.m_RadioScale.MetroColor = Color.Empty;
            this.m_RadioScale.Name = "m_RadioScale";
            this.m_RadioScale.Office2007ColorScheme = ((Office2007Theme)(-1));
            this.m_RadioScale.Style = ((RadioButtonAdvStyle)(1));
            this.m_RadioScale.ThemesEnabled = false;
            this.m_RadioScale.CheckChanged += new EventHandler(this.OnCheckChanged);
            // 
            // separatorLineOrientation
            // 
            resources.ApplyResources(this.separatorLineOrientation, "separatorLineOrientation");
            this.separatorLineOrientation.BackColor = Color.Transparent;
            this.separatorLineOrientation.Image = null;
            this.separatorLineOrientation.LineColor = Color.LightGray;
            this.separatorLineOrientation.Name = "separatorLineOrientation";
            this.separatorLineOrientation.TabStop = false;
            // 
            // separatorLineScaling
            // 
            resources.ApplyResources(this.separatorLineScaling, "separatorLineScaling");
            this.separatorLineScaling.BackColor = Color.Transparent;
            this.separatorLineScaling.Image = null;
            this.separatorLineScaling.LineColor = Color.LightGray;
            this.separatorLineScaling.Name = "separatorLineScaling";
            this.separatorLineScaling.TabStop = false;
            // 
            // panelOrientation
            // 
            this.panelOrientation.Controls.Add(this.pictureBox1);
            this.panelOrientation.Controls.Add(this.m_RadioPortrait);
            this.panelOrientation.Controls.Add(this.m_RadioLandscape);
            this.panelOrientation.Controls.Add(this.m_ImagePortrait);
            resources.ApplyResources(this.panelOrientation, "panelOrientation");
            this.panelOrientation.Name = "panelOrientation";
            // 
            // PageSettingsControl
            // 
            this.Controls.Add(this.panelOrientation);
            this.Controls.Add(this.separatorLineScaling);
            this.Controls.Add(this.m_LabelPagesTall);
            this.Controls.Add(this.m_LabelPagesWide);
            this.Controls.Add(this.m_PagesTall);
            this.Controls.Add(this.separatorLineOrientation);
            this.Controls.Add(this.m_PagesWide);
            this.Controls.Add(this.m_RadioFitToPages);
            this.Controls.Add(this.m_LabelScale);
            this.Controls.Add(this.m_PrintingScaleFactor);
            this.Controls.Add(this.m_RadioScale);
            this.Name = "PageSettingsControl";
            resources.ApplyResources(this, "$this");
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            ((ISupportInitialize)(this.m_ImagePortrait)).EndInit();
            ((ISupportInitialize)(this.m_RadioLandscape)).EndInit();
            ((ISupportInitialize)(this.m_RadioPortrait)).EndInit();
            ((ISupportInitialize)(this.m_PagesTall)).EndInit();
            ((ISupportInitialize)(this.m_PagesWide)).EndInit();
            ((ISupportInitialize)(this.m_RadioFitToPages)).EndInit();
            ((ISupportInitialize)(this.m_PrintingScaleFactor)).EndInit();
            ((ISupportInitialize)(this.m_RadioScale)).EndInit();
            this.panelOrientation.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
