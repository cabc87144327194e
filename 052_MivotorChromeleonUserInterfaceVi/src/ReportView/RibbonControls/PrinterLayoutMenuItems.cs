/*
 * Builds a popup menu of column, table-property and chart commands for a report table, and keeps
 * each item's enabled, visible and tooltip state in line with the attached view model. Setting
 * ViewModel subscribes to its status and command-target events and runs UpdateControls, which
 * tests the view model against several command types and interfaces to decide what each item may
 * do. The click handlers call back into the same view model through those interfaces and do
 * nothing when it lacks the one they need. A chromatogram link item is appended after the designer
 * items and is handed the view model's change-command target.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools.XPMenus;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
    public partial class PrinterLayoutMenuItems : UserControl
    {
        /// <summary>
        /// The attached view model, null until set; the handlers reach it through `as` casts or a
        /// null check, so a null model makes them do nothing.
        /// </summary>
        private IViewModel m_ViewModel;
        /// <summary>
        /// Created once in the constructor; the Dispose override in the designer part disposes it
        /// and clears the field.
        /// </summary>
        private ChromatogramLinkBarItem m_ChromatogramLinkBarItem;

        public PrinterLayoutMenuItems()
        {
            InitializeComponent();
            appendColumnItem.Image = (ImageExt)Properties.Resources.AddColumn_16x16;
            removeColumnItem.Image = (ImageExt)Properties.Resources.DeleteColumn_16x16;
            insertColumnItem.Image = (ImageExt)Properties.Resources.InsertColumn_16x16;
            tablePropertiesItem.Image = (ImageExt)Properties.Resources.TableProperties_32x32;
            resultChartItem.Image = (ImageExt)Properties.Resources.TrendPlot_16x16;
            scatterChartItem.Image = (ImageExt)Properties.Resources.Scatter_16x16;
            // The link item is added after InitializeComponent, so it follows the designer items
            // in the menu.
            m_ChromatogramLinkBarItem = new ChromatogramLinkBarItem();
            popupMenu1.ParentBarItem.Items.Add(m_ChromatogramLinkBarItem);
        }

        /// <summary>
        /// The same collection the popup shows, because popupMenu1.ParentBarItem was set to
        /// parentBarItem1 in InitializeComponent.
        /// </summary>
        public BarItems Items
        {
            get { return parentBarItem1.Items; }
        }

        public IViewModel ViewModel
        {
            get { return m_ViewModel; }
            set
            {
                // Setting the same instance again changes nothing and triggers no refresh.
                if (m_ViewModel != value)
                {
                    // Unsubscribes from the old model first, so its events stop reaching this
                    // control once it is replaced.
                    if (m_ViewModel != null)
                    {
                        m_ViewModel.StatusChanged -= ViewModel_StatusChanged;
                        m_ViewModel.CommandTargetChanged -= ViewModel_CommandTargetChanged;
                        m_ChromatogramLinkBarItem.ChangeCommandTarget = null;
                    }
                    m_ViewModel = value;
                    if (m_ViewModel != null)
                    {
                        m_ViewModel.StatusChanged += ViewModel_StatusChanged;
                        m_ViewModel.CommandTargetChanged += ViewModel_CommandTargetChanged;
                        m_ChromatogramLinkBarItem.ChangeCommandTarget = value.ChangeCommandTarget;
                    }
                    // Also runs when the value is null. The chart items and link item are then
                    // hidden, insert, append and remove are disabled, and column properties stays
                    // enabled.
                    UpdateControls();
                }
            }
        }

        /// <summary>
        /// Recomputes every item's state from scratch. Only summary and integration command objects
        /// yield trending info. If the model is both, the integration result wins because it is
        /// checked second. Any other model hides both chart items and drops the second separator.
        /// </summary>
        private void UpdateControls()
        {
            SupportsDataTrendingResult trendingResult = null;
            SummaryReportTableCommands summaryCommands = ViewModel as SummaryReportTableCommands;
            if (summaryCommands != null)
            {
                trendingResult = summaryCommands.Table.SupportsDataTrending();
            }
            IntegrationReportTableCommands integrationCommands = ViewModel as IntegrationReportTableCommands;
            if (integrationCommands != null)
            {
                trendingResult = integrationCommands.Table.SupportsDataTrending();
            }
            IRCReportTableCommands ircCommands = ViewModel as IRCReportTableCommands;
            // Column properties is disabled only for IRC tables and enabled for every other model,
            // including null.
            if (ircCommands != null)
            {
                columnPropertiesItem.Enabled = false;
            }
            else
            {
                columnPropertiesItem.Enabled = true;
            }

            if (trendingResult != null)
            {
                // Visibility and enablement are separate. For example, IsNotSupportedGenerally
                // false with TrendPlotSupported false leaves the result chart visible but
                // disabled, and shows the hint as its tooltip.
                bool notSupported = trendingResult.IsNotSupportedGenerally;
                resultChartItem.Visible = !notSupported;
                scatterChartItem.Visible = !notSupported;
                if (resultChartItem.Visible || scatterChartItem.Visible)
                {
                    // The Contains check keeps repeated refreshes from adding the separator twice.
                    if (!popupMenu1.ParentBarItem.Items.Contains(barItemSeparator2))
                    {
                        popupMenu1.ParentBarItem.Items.Add(barItemSeparator2);
                    }
                }
                resultChartItem.Enabled = trendingResult.TrendPlotSupported;
                scatterChartItem.Enabled = trendingResult.ScatterXyChartSupported;
                // A tooltip is written only when an item is disabled. An enabled item keeps its
                // last tooltip, but the popup tooltip flag set below is then off.
                if (!resultChartItem.Enabled)
                {
                    resultChartItem.Tooltip = trendingResult.TrendPlotNotSupportedHint;
                }
                if (!scatterChartItem.Enabled)
                {
                    scatterChartItem.Tooltip = trendingResult.ScatterXyChartNotSupportedHint;
                }
            }
            else
            {
                resultChartItem.Visible = false;
                scatterChartItem.Visible = false;
                popupMenu1.ParentBarItem.Items.Remove(barItemSeparator2);
            }

            // The link item is shown only when the command target answers "IsLinkTarget" true. Its
            // target is set again here, because a CommandTargetChanged event can run this method
            // without the setter.
            if (ViewModel != null && ViewModel.ChangeCommandTarget.QueryStatusBoolean("IsLinkTarget"))
            {
                ((BarItem)m_ChromatogramLinkBarItem).Visible = true;
                m_ChromatogramLinkBarItem.ChangeCommandTarget = m_ViewModel.ChangeCommandTarget;
            }
            else
            {
                ((BarItem)m_ChromatogramLinkBarItem).Visible = false;
            }

            // Popup tooltips are shown only for disabled chart items, which are the ones given a
            // not-supported hint above.
            resultChartItem.ShowToolTipInPopUp = !resultChartItem.Enabled;
            scatterChartItem.ShowToolTipInPopUp = !scatterChartItem.Enabled;

            // Insert, append and remove each need an IColumnViewModel and its matching Can flag;
            // any other model leaves all three disabled.
            IColumnViewModel columnViewModel = ViewModel as IColumnViewModel;
            insertColumnItem.Enabled = columnViewModel != null && columnViewModel.CanInsertColumn;
            appendColumnItem.Enabled = columnViewModel != null && columnViewModel.CanAppendColumn;
            removeColumnItem.Enabled = columnViewModel != null && columnViewModel.CanDeleteColumn;
        }

        private void columnPropertiesItem_Click(object sender, EventArgs e)
        {
            IColumnViewModel columnViewModel = ViewModel as IColumnViewModel;
            if (columnViewModel != null)
            {
                columnViewModel.EditColumn();
            }
        }

        private void tablePropertiesItem_Click(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                // Opens table properties for the model's change-command target rather than calling
                // a method on the model itself.
                ReportTableExtensions.ShowTableProperties(ViewModel.ChangeCommandTarget, 0);
            }
        }

        private void appendColumnItem_Click(object sender, EventArgs e)
        {
            IColumnViewModel columnViewModel = ViewModel as IColumnViewModel;
            if (columnViewModel != null)
            {
                columnViewModel.AppendColumn();
            }
        }

        private void insertColumnItem_Click(object sender, EventArgs e)
        {
            IColumnViewModel columnViewModel = ViewModel as IColumnViewModel;
            if (columnViewModel != null)
            {
                columnViewModel.InsertColumn();
            }
        }

        private void removeColumnItem_Click(object sender, EventArgs e)
        {
            IColumnViewModel columnViewModel = ViewModel as IColumnViewModel;
            if (columnViewModel != null)
            {
                columnViewModel.DeleteColumn();
            }
        }

        private void resultChartItem_Click(object sender, EventArgs e)
        {
            IApplyToTrendPlotViewModel trendPlotViewModel = ViewModel as IApplyToTrendPlotViewModel;
            if (trendPlotViewModel != null)
            {
                // A null chart type is passed, leaving the choice to the view model; the scatter
                // handler below passes an explicit Scatter pair instead.
                trendPlotViewModel.ApplyToTrendPlot(null);
            }
        }

        private void scatterChartItem_Click(object sender, EventArgs e)
        {
            IApplyToTrendPlotViewModel trendPlotViewModel = ViewModel as IApplyToTrendPlotViewModel;
            if (trendPlotViewModel != null)
            {
                ChartType3DModePair chartType = new ChartType3DModePair(ChartType.Scatter, false);
                trendPlotViewModel.ApplyToTrendPlot(chartType);
            }
        }

        private void ViewModel_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Only these three status ids trigger a refresh; every other status change is ignored.
            if (e.StatusId == "SelectedColumnIndexChanged" || e.StatusId == "SelectedColumnSettingsChanged" || e.StatusId == "TableProperties")
            {
                UpdateControls();
            }
        }

        private void ViewModel_CommandTargetChanged(object sender, EventArgs e)
        {
            // A command target change always refreshes, because the link item's visibility and
            // target depend on it.
            UpdateControls();
        }
    }
}
