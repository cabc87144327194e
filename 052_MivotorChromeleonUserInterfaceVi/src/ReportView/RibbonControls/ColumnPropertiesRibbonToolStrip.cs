/*
 * Shows a ribbon group with three formula boxes for the selected report column's formula, header
 * and unit, and keeps them in step with the column view model in both directions.
 * UpdateAllControls copies the column values into a shared FormulaColumnViewModel whose sub-models
 * back the boxes. Edits flow back through that mediator's PropertyChanged event to a
 * ColumnViewModelUpdater, which writes them onto the column view model. A direction flag set
 * during each pass stops one direction from echoing into the other.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
    public class ColumnPropertiesRibbonToolStrip : RibbonToolStrip
    {
        /// <summary>
        /// Which way a sync pass is running, or None between passes. UpdateAllControls sets
        /// ToControls and the PropertyChanged handler sets ToReport, and each resets it to None in
        /// a finally block so that an exception cannot leave it set and block later passes.
        /// </summary>
        private EventDispatchingDirection m_EventDispatchingDirection;
        /// <summary>
        /// Shared mediator holding the culture-invariant formula, header and unit texts. The three
        /// boxes edit its sub-models, and its PropertyChanged event is the only route from those
        /// values back to the column.
        /// </summary>
        private readonly FormulaColumnViewModel m_FormulaLineMediator;
        /// <summary>
        /// Cached once GetCustomFormulaSource finds a source. It stays null, and is looked up again
        /// on the next call, while the current layout does not implement ICustomFormulaSource.
        /// </summary>
        private ICustomFormulaSource m_CustomFormulaSource;
        private readonly ColumnViewModelUpdater m_ColumnViewModelUpdater;

        private IContainer components;
        private ToolStripEx toolStripExColumnProperties;
        private ToolStripPanelItem toolStripPanelItemColumnProperties;
        private ToolStripLabel toolStripLabelColumnFormula;
        private ToolStripLabel toolStripLabelColumnHeader;
        private ToolStripLabel toolStripLabelColumnDimension;
        private ToolStripFormulaTextBox toolStripFormulaTextBoxColumnFormula;
        private ToolStripFormulaTextBox toolStripFormulaTextBoxColumnHeader;
        private ToolStripFormulaTextBox toolStripFormulaTextBoxColumnUnit;

        public ColumnPropertiesRibbonToolStrip()
        {
            InitializeComponent();
            m_FormulaLineMediator = new FormulaColumnViewModel(null)
            {
                ParserLocalization = Mivotor.Common.ReportFormula.ReportFormula.CreateCurrentThreadParserLocalization()
            };
            toolStripFormulaTextBoxColumnFormula.Model = m_FormulaLineMediator.FormulaViewModel;
            toolStripFormulaTextBoxColumnHeader.Model = m_FormulaLineMediator.HeaderViewModel;
            toolStripFormulaTextBoxColumnUnit.Model = m_FormulaLineMediator.UnitViewModel;


            // Property changes on the mediator are forwarded to the column view model through this
            // handler.
            m_FormulaLineMediator.PropertyChanged += FormulaLineMediator_PropertyChanged;

            // Create and implement a collpased drop-down button text for 'Column Properties' ribbon group.
            toolStripExColumnProperties.CollapsedDropDownButtonText = Properties.Resources.CollapsedDropDownButtonText_RibbonGroup_ColumnProperties;
            m_ColumnViewModelUpdater = new ColumnViewModelUpdater();
        }

        /// <summary>
        /// Null when no view model is set or when it is not a column view model, and every caller
        /// checks for that.
        /// </summary>
        private IColumnViewModel ColumnViewModel
        {
            get
            {
                return ViewModel as IColumnViewModel;
            }
        }

        public override ToolStripEx ToolStrip
        {
            get
            {
                return toolStripExColumnProperties;
            }
        }

        /// <summary>
        /// Skipped while a ToReport pass is writing into the view model, so status changes raised
        /// by that write do not reload the boxes in the middle of it.
        /// </summary>
        protected override void UpdateAllControls()
        {
            if (m_EventDispatchingDirection != EventDispatchingDirection.ToReport)
            {
                try
                {
                    // Marks the pass so that the PropertyChanged events raised by the mediator
                    // setters below are not sent back to the view model.
                    m_EventDispatchingDirection = EventDispatchingDirection.ToControls;

                    var columnViewModel = ColumnViewModel;
                    if (columnViewModel != null)
                    {
                        SetTextBox(toolStripFormulaTextBoxColumnFormula, v => m_FormulaLineMediator.CultureInvariantFormula = v, columnViewModel.Formula);
                        SetTextBox(toolStripFormulaTextBoxColumnHeader, v => m_FormulaLineMediator.CultureInvariantHeader = v, columnViewModel.HeaderFormula);
                        SetTextBox(toolStripFormulaTextBoxColumnUnit, v => m_FormulaLineMediator.CultureInvariantUnit = v, columnViewModel.UnitFormula);

                        m_FormulaLineMediator.Context = columnViewModel.ReportContext;
                        m_FormulaLineMediator.AllowFormulaCustomization = columnViewModel.AllowFormulaCustomization;

                        // Disables the whole group when the selection is not a valid column,
                        // although the values above are still loaded.
                        ToolStrip.Enabled = columnViewModel.SelectedColumnIsValid;
                    }

                    // Only needs some view model, not a column one, because GetEnvironment queries
                    // its ChangeCommandTarget.
                    if (ViewModel != null)
                    {
                        var environment = GetEnvironment();

                        var contextHelper = new DataPresentationContextHelper(environment.Context);

                        var customFormulaSourceManager = contextHelper.CurrentCustomFormulaSourceManager;

                        // All three boxes share the same cached custom formula source and the
                        // source manager of the current context.
                        toolStripFormulaTextBoxColumnFormula.CustomFormulaSource = GetCustomFormulaSource();
                        toolStripFormulaTextBoxColumnFormula.CustomFormulaSourceManager = customFormulaSourceManager;
                        toolStripFormulaTextBoxColumnHeader.CustomFormulaSource = GetCustomFormulaSource();
                        toolStripFormulaTextBoxColumnHeader.CustomFormulaSourceManager = customFormulaSourceManager;
                        toolStripFormulaTextBoxColumnUnit.CustomFormulaSource = GetCustomFormulaSource();
                        toolStripFormulaTextBoxColumnUnit.CustomFormulaSourceManager = customFormulaSourceManager;
                    }
                }
                finally
                {
                    m_EventDispatchingDirection = EventDispatchingDirection.None;
                }

            }
        }

        /// <summary>
        /// A null DisplayValue is loaded as an empty string. The text colour comes from
        /// MultiValue.GetRibbonColor, depending on whether the value has a single distinct value,
        /// and the model's IsTextChanged flag is cleared after this programmatic load.
        /// </summary>
        private static void SetTextBox(ToolStripFormulaTextBox textBox, Action<string> setter, MultiValue<string> value)
        {
            setter(value.DisplayValue ?? string.Empty);

            textBox.TextColor = MultiValue.GetRibbonColor(value.HasSingleDistinctValue);
            textBox.Model.IsTextChanged = false;
        }

        /// <summary>
        /// Updates the color and value of controls in the Ribbon based on the column view model.
        /// </summary>
        /// <param name="statusId">The source for the request to update the controls.</param>
        protected override void UpdateControls(string statusId)
        {
            // Only these three status ids trigger a full refresh, and any other id is ignored.
            if (statusId == "SelectedColumnIndexChanged"
                || statusId == "SelectedColumnSettingsChanged"
                || statusId == "CommandTargetListChanged")
            {
                UpdateAllControls();
            }
        }

        public override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            accelerator.SetAccelerator(toolStripFormulaTextBoxColumnUnit, "CU");
            accelerator.SetAccelerator(toolStripFormulaTextBoxColumnFormula, "CF");
            accelerator.SetAccelerator(toolStripFormulaTextBoxColumnHeader, "CH");
        }

        private void FormulaLineMediator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards only outside a ToControls pass and only while IsStudioRunning is true, so
            // loading values into the boxes never writes them back.
            if (m_EventDispatchingDirection != EventDispatchingDirection.ToControls && IsStudioRunning)
            {
                try
                {
                    // Marks the pass so that UpdateAllControls returns without reloading the boxes
                    // if the view model's reaction to this write triggers it.
                    m_EventDispatchingDirection = EventDispatchingDirection.ToReport;

                    if (m_ColumnViewModelUpdater != null)
                    {
                        m_ColumnViewModelUpdater.HandlePropertyChangedEvent(m_FormulaLineMediator, e, ColumnViewModel);
                    }
                }
                finally
                {
                    m_EventDispatchingDirection = EventDispatchingDirection.None;
                }
            }
        }

        /// <summary>
        /// Opens the column properties dialog only when the studio is running and a column view
        /// model is set.
        /// </summary>
        private void ToolStripExColumnProperties_LauncherClick(object sender, EventArgs e)
        {
            if (IsStudioRunning)
            {
                var columnViewModel = ColumnViewModel;

                if (columnViewModel != null)
                {
                    columnViewModel.ShowReportColumnPropertiesDialog();
                }
            }
        }

        private ICustomFormulaSource GetCustomFormulaSource()
        {
            if (m_CustomFormulaSource == null)
            {
                var environment = GetEnvironment();

                var contextHelper = new DataPresentationContextHelper(environment.Context);

                m_CustomFormulaSource = contextHelper.CurrentDataPresentationLayout as ICustomFormulaSource;
            }

            return m_CustomFormulaSource;
        }

        /// <summary>
        /// Needs a non-null ViewModel. Returns the object its command target exposes under the
        /// status id "Environment".
        /// </summary>
        private IDataPresentationEnvironment GetEnvironment()
        {
            return ViewModel.ChangeCommandTarget.QueryStatusObject<IDataPresentationEnvironment>("Environment");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: one table-layout panel item holds three labels and three formula boxes,
        /// and only the formula box shows its open-dialog button. The group's launcher is wired to
        /// ToolStripExColumnProperties_LauncherClick.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ColumnPropertiesRibbonToolStrip));
            toolStripExColumnProperties = new ToolStripEx();
            toolStripPanelItemColumnProperties = new ToolStripPanelItem();
            toolStripLabelColumnFormula = new ToolStripLabel();
            toolStripLabelColumnHeader = new ToolStripLabel();
            toolStripLabelColumnDimension = new ToolStripLabel();
            toolStripFormulaTextBoxColumnFormula = new ToolStripFormulaTextBox();
            toolStripFormulaTextBoxColumnHeader = new ToolStripFormulaTextBox();
            toolStripFormulaTextBoxColumnUnit = new ToolStripFormulaTextBox();
            m_RibbonPanelMergeContainer.SuspendLayout();
            toolStripExColumnProperties.SuspendLayout();
            SuspendLayout();
            // 
            // m_RibbonPanelMergeContainer
            // 
            m_RibbonPanelMergeContainer.Controls.Add(toolStripExColumnProperties);
            resources.ApplyResources(m_RibbonPanelMergeContainer, "m_RibbonPanelMergeContainer");
            // 
            // toolStripExColumnProperties
            // 
            toolStripExColumnProperties.CaptionAlignment = CaptionAlignment.Bottom;
            resources.ApplyResources(toolStripExColumnProperties, "toolStripExColumnProperties");
            toolStripExColumnProperties.ForeColor = Color.MidnightBlue;
            toolStripExColumnProperties.GripStyle = ToolStripGripStyle.Hidden;
            toolStripExColumnProperties.Image = Properties.Resources.ReportFormula_16x16;
            toolStripExColumnProperties.Items.AddRange(new ToolStripItem[] {
                toolStripPanelItemColumnProperties});
            toolStripExColumnProperties.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            toolStripExColumnProperties.Name = "toolStripExColumnProperties";
            toolStripExColumnProperties.ShowItemToolTips = true;
            toolStripExColumnProperties.LauncherClick += ToolStripExColumnProperties_LauncherClick;
            // 
            // toolStripPanelItemColumnProperties
            // 
            toolStripPanelItemColumnProperties.CausesValidation = false;
            toolStripPanelItemColumnProperties.ForeColor = Color.MidnightBlue;
            toolStripPanelItemColumnProperties.Items.AddRange(new ToolStripItem[] {
                toolStripLabelColumnFormula,
                toolStripLabelColumnHeader,
                toolStripLabelColumnDimension,
                toolStripFormulaTextBoxColumnFormula,
                toolStripFormulaTextBoxColumnHeader,
                toolStripFormulaTextBoxColumnUnit});
            toolStripPanelItemColumnProperties.LayoutStyle = ToolStripLayoutStyle.Table;
            toolStripPanelItemColumnProperties.Name = "toolStripPanelItemColumnProperties";
            toolStripPanelItemColumnProperties.Padding = new Padding(2, 0, 5, 0);
            resources.ApplyResources(toolStripPanelItemColumnProperties, "toolStripPanelItemColumnProperties");
            toolStripPanelItemColumnProperties.Transparent = true;
            // 
            // toolStripLabelColumnFormula
            // 
            toolStripLabelColumnFormula.Margin = new Padding(0, 3, 0, 0);
            toolStripLabelColumnFormula.Name = "toolStripLabelColumnFormula";
            resources.ApplyResources(toolStripLabelColumnFormula, "toolStripLabelColumnFormula");
            // 
            // toolStripLabelColumnHeader
            // 
            toolStripLabelColumnHeader.Margin = new Padding(0, 5, 0, 0);
            toolStripLabelColumnHeader.Name = "toolStripLabelColumnHeader";
            resources.ApplyResources(toolStripLabelColumnHeader, "toolStripLabelColumnHeader");
            // 
            // toolStripLabelColumnDimension
            // 
            toolStripLabelColumnDimension.Margin = new Padding(0, 5, 0, 0);
            toolStripLabelColumnDimension.Name = "toolStripLabelColumnDimension";
            resources.ApplyResources(toolStripLabelColumnDimension, "toolStripLabelColumnDimension");
            // 
            // toolStripFormulaTextBoxColumnFormula
            // 
            toolStripFormulaTextBoxColumnFormula.BackColor = SystemColors.Window;
            toolStripFormulaTextBoxColumnFormula.Margin = new Padding(0, 1, 0, 0);
            toolStripFormulaTextBoxColumnFormula.Name = "toolStripFormulaTextBoxColumnFormula";
            toolStripFormulaTextBoxColumnFormula.OpenDialogButtonVisible = true;
            resources.ApplyResources(toolStripFormulaTextBoxColumnFormula, "toolStripFormulaTextBoxColumnFormula");
            toolStripFormulaTextBoxColumnFormula.TextColor = SystemColors.WindowText;
            // 
            // toolStripFormulaTextBoxColumnHeader
            // 
            toolStripFormulaTextBoxColumnHeader.BackColor = SystemColors.Window;
            toolStripFormulaTextBoxColumnHeader.Margin = new Padding(0, 3, 0, 0);
            toolStripFormulaTextBoxColumnHeader.Name = "toolStripFormulaTextBoxColumnHeader";
            toolStripFormulaTextBoxColumnHeader.OpenDialogButtonVisible = false;
            resources.ApplyResources(toolStripFormulaTextBoxColumnHeader, "toolStripFormulaTextBoxColumnHeader");
            toolStripFormulaTextBoxColumnHeader.TextColor = SystemColors.WindowText;
            // 
            // toolStripFormulaTextBoxColumnUnit
            // 
            toolStripFormulaTextBoxColumnUnit.BackColor = SystemColors.Window;
            toolStripFormulaTextBoxColumnUnit.Margin = new Padding(0, 3, 0, 0);
            toolStripFormulaTextBoxColumnUnit.Name = "toolStripFormulaTextBoxColumnUnit";
            toolStripFormulaTextBoxColumnUnit.OpenDialogButtonVisible = false;
            resources.ApplyResources(toolStripFormulaTextBoxColumnUnit, "toolStripFormulaTextBoxColumnUnit");
            toolStripFormulaTextBoxColumnUnit.TextColor = SystemColors.WindowText;
            // 
            // ColumnPropertiesRibbonToolStrip
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Name = "ColumnPropertiesRibbonToolStrip";
            m_RibbonPanelMergeContainer.ResumeLayout(false);
            m_RibbonPanelMergeContainer.PerformLayout();
            toolStripExColumnProperties.ResumeLayout(false);
            toolStripExColumnProperties.PerformLayout();
            ResumeLayout(false);
        }

        private enum EventDispatchingDirection
        {
            None,
            ToReport,
            ToControls
        }
    }
}
