/*
 * Implements a ribbon group with two buttons that send result table data to a trend plot, one for
 * data trending and one for a scatter XY chart. UpdateAllControls asks the view model's change
 * command target for the "SupportsDataTrending" status and uses it to set each button's
 * visibility, enabled state and tooltip. UpdateControls runs that refresh only for three status
 * ids. The constructor saves the designer tooltips so they can be put back after a not-supported
 * hint has replaced them. Both buttons share one click handler, which tells them apart by the
 * sender.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
    using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;

    using Syncfusion.Windows.Forms.Tools;

    /// <summary>
    /// Implements a <see cref="RibbonToolStrip"/> that allows applying charting features on the result table.
    /// </summary>
    public class ChartingRibbonToolStrip : RibbonToolStrip
    {
        /// <summary>
        /// The original tool tip of the Data Trending button.
        /// </summary>
        private readonly string m_ToolTipDataTrendingButton;

        /// <summary>
        /// The the original tool tip of the Scatter XY button.
        /// </summary>
        private readonly string m_ToolTipScatterXyButton;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButtonDataTrending;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButtonScatterXY;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private ToolStripEx toolStripExCharting;

        #region Constructors, Destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="ChartingRibbonToolStrip" /> class.
        /// </summary>
        public ChartingRibbonToolStrip()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();
            // Set after InitializeComponent, so this resource text replaces anything the designer
            // resources applied to the group.
            this.toolStripExCharting.CollapsedDropDownButtonText = Resources.CollapsedDropDownButtonText_RibbonGroup_ResultCharts;

            // Captured right after InitializeComponent, while the tooltips still hold their
            // resource text, so UpdateAllControls can restore them once a disabled button becomes
            // enabled again.
            this.m_ToolTipDataTrendingButton = this.toolStripButtonDataTrending.ToolTipText;
            this.m_ToolTipScatterXyButton = this.toolStripButtonScatterXY.ToolTipText;
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the tool strip.
        /// </summary>
        /// <value>
        ///     The tool strip.
        /// </value>
        public override ToolStripEx ToolStrip
        {
            get
            {
                // Exposes the charting group built in InitializeComponent, which hosts both
                // buttons.
                return this.toolStripExCharting;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates all controls.
        /// </summary>
        protected override void UpdateAllControls()
        {
            if (this.ViewModel != null && this.ViewModel.ChangeCommandTarget != null)
            {
                var result = this.ViewModel.ChangeCommandTarget.QueryStatus("SupportsDataTrending", null)
                             as SupportsDataTrendingResult;
                // When support is ruled out generally, both buttons are hidden rather than only
                // disabled.
                var notSupportedGenerally = result.IsNotSupportedGenerally;

                this.toolStripButtonDataTrending.Visible = !notSupportedGenerally;
                this.toolStripButtonScatterXY.Visible = !notSupportedGenerally;

                // Visibility and enabled state are set separately. For example, if only the trend
                // plot is supported, both buttons stay visible, data trending is enabled and
                // scatter XY is disabled.
                this.toolStripButtonDataTrending.Enabled = result.TrendPlotSupported;
                this.toolStripButtonScatterXY.Enabled = result.ScatterXyChartSupported;

                // A disabled button shows the hint from the status result explaining why, instead
                // of its normal tooltip.
                if (!this.toolStripButtonDataTrending.Enabled)
                {
                    this.toolStripButtonDataTrending.ToolTipText = result.TrendPlotNotSupportedHint;
                }

                if (!this.toolStripButtonScatterXY.Enabled)
                {
                    this.toolStripButtonScatterXY.ToolTipText = result.ScatterXyChartNotSupportedHint;
                }
            }
            else
            {
                // Without a view model or command target, both buttons are disabled, while their
                // visibility and tooltips keep their previous values.
                this.toolStripButtonDataTrending.Enabled = false;
                this.toolStripButtonScatterXY.Enabled = false;
            }

            // Runs after either branch, so a button that earlier received a not-supported hint
            // gets its original tooltip back as soon as it is enabled.
            if (this.toolStripButtonDataTrending.Enabled)
            {
                this.toolStripButtonDataTrending.ToolTipText = this.m_ToolTipDataTrendingButton;
            }

            if (this.toolStripButtonScatterXY.Enabled)
            {
                this.toolStripButtonScatterXY.ToolTipText = this.m_ToolTipScatterXyButton;
            }
        }

        /// <summary>
        /// Init keyboard accelerator keys
        /// </summary>
        /// <param name="accelerator">keyboard accelerator</param>
        public override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            base.InitAcceleratorKeys(accelerator);
            // The two key sequences for the buttons are registered after the accelerators that the
            // base class sets up.
            accelerator.SetAccelerator(this.toolStripButtonDataTrending, "RC");
            accelerator.SetAccelerator(this.toolStripButtonScatterXY, "RS");
        }

        /// <summary>
        /// Updates the controls.
        /// </summary>
        /// <param name="statusId">
        /// The status id.
        /// </param>
        protected override void UpdateControls(string statusId)
        {
            // Only these three status changes refresh the buttons; any other status id leaves them
            // untouched.
            if (statusId == "SelectedColumnIndexChanged" || statusId == "SelectedColumnSettingsChanged"
                || statusId == "TableProperties")
            {
                this.UpdateAllControls();
            }
        }

        /// <summary>
        /// Called when a the buttons for applying charing are clicked.
        /// </summary>
        /// <param name="sender">Ignored.</param>
        /// <param name="e">Ignored.</param>
        private void OnChartButtonClick(object sender, EventArgs e)
        {
            var viewModel = this.ApplyChartingViewModel;
            // Nothing happens on click when the view model does not implement
            // IApplyToTrendPlotViewModel.
            if (viewModel != null)
            {
                // Stays null for the data trending button, so only the scatter XY button passes a
                // chart type: ScatterXY with false as the second argument.
                ChartType3DModePair chartType3DModePair = null;
                if (sender == this.toolStripButtonScatterXY)
                {
                    chartType3DModePair = new ChartType3DModePair(ChartType.ScatterXY, false);
                }

                viewModel.ApplyToTrendPlot(chartType3DModePair);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        /// true if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are disposed only when managed resources are being released; the
            // base disposal runs in both cases.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ChartingRibbonToolStrip));
            this.toolStripExCharting = new ToolStripEx();
            this.toolStripButtonDataTrending = new System.Windows.Forms.ToolStripButton();
            this.toolStripButtonScatterXY = new System.Windows.Forms.ToolStripButton();
            this.m_RibbonPanelMergeContainer.SuspendLayout();
            this.toolStripExCharting.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_RibbonPanelMergeContainer
            // 
            this.m_RibbonPanelMergeContainer.Controls.Add(this.toolStripExCharting);
            resources.ApplyResources(this.m_RibbonPanelMergeContainer, "m_RibbonPanelMergeContainer");
            // 
            // toolStripExCharting
            // 
            this.toolStripExCharting.CaptionAlignment = CaptionAlignment.Center;
            resources.ApplyResources(this.toolStripExCharting, "toolStripExCharting");
            this.toolStripExCharting.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExCharting.GripStyle = ToolStripGripStyle.Hidden;
            this.toolStripExCharting.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TrendPlot_32x32;
            this.toolStripExCharting.Items.AddRange(
                new System.Windows.Forms.ToolStripItem[]
                { this.toolStripButtonDataTrending, this.toolStripButtonScatterXY });
            this.toolStripExCharting.Name = "toolStripExCharting";
            this.toolStripExCharting.ShowItemToolTips = true;
            this.toolStripExCharting.ShowLauncher = false;
            // 
            // toolStripButtonDataTrending
            // 
            this.toolStripButtonDataTrending.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TrendPlot_32x32;
            resources.ApplyResources(this.toolStripButtonDataTrending, "toolStripButtonDataTrending");
            this.toolStripButtonDataTrending.Name = "toolStripButtonDataTrending";
            this.toolStripButtonDataTrending.Click += new EventHandler(this.OnChartButtonClick);
            // 
            // toolStripButtonScatterXY
            // 
            this.toolStripButtonScatterXY.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ScatterPeaks_32x32;
            resources.ApplyResources(this.toolStripButtonScatterXY, "toolStripButtonScatterXY");
            this.toolStripButtonScatterXY.Name = "toolStripButtonScatterXY";
            this.toolStripButtonScatterXY.Click += new EventHandler(this.OnChartButtonClick);
            // 
            // PeakChartingRibbonToolStrip
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "PeakChartingRibbonToolStrip";
            this.m_RibbonPanelMergeContainer.ResumeLayout(false);
            this.m_RibbonPanelMergeContainer.PerformLayout();
            this.toolStripExCharting.ResumeLayout(false);
            this.toolStripExCharting.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Gets a view model that allows to trigger the apply charting actions.
        /// </summary>
        private IApplyToTrendPlotViewModel ApplyChartingViewModel
        {
            get
            {
                // Yields null when ViewModel is null or does not implement the interface, which
                // the click handler checks for.
                return this.ViewModel as IApplyToTrendPlotViewModel;
            }
        }

        #endregion

        #endregion
    }
}
