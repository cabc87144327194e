/*
 * Ribbon tool strip with three radio buttons that choose which IRC case types the report table
 * shows: SST cases, unconditional cases, or all. UpdateAllControls copies CaseTypesToShow from the
 * command object into the buttons, and the CheckedChanged handlers write a user's choice back.
 * m_IsUpdatingControls and the Pressed check keep checks made in code from writing back. The
 * launcher opens table properties with the case-filter dialog type. When ViewModel is not an
 * IRCReportTableCommands, each of these paths does nothing.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    public partial class IRCCaseFilterRibbonToolStrip : RibbonToolStrip
    {
        /// <summary>
        /// True while UpdateAllControls sets Checked, so the CheckedChanged events raised by those
        /// assignments do not set CaseTypesToShow again.
        /// </summary>
        private bool m_IsUpdatingControls;

        public IRCCaseFilterRibbonToolStrip()
        {
            InitializeComponent();
            // The collapsed drop-down button shows the same text as the strip.
            caseFilterToolStripEx.CollapsedDropDownButtonText = caseFilterToolStripEx.Text;
        }

        /// <summary>
        /// Null whenever the base ViewModel is not an IRC command object.
        /// </summary>
        private IRCReportTableCommands Commands
        {
            get { return ViewModel as IRCReportTableCommands; }
        }

        public override ToolStripEx ToolStrip
        {
            get { return caseFilterToolStripEx; }
        }

        public override void InitAcceleratorKeys(SuperAccelerator accelerator)
        {
            accelerator.SetAccelerator(toolStripRadioButtonSSTCase, "SS");
            accelerator.SetAccelerator(toolStripRadioButtonUnconditionalCase, "SU");
            accelerator.SetAccelerator(toolStripRadioButtonBoth, "SB");
        }

        protected override void UpdateAllControls()
        {
            IRCReportTableCommands commands = this.Commands;
            if (commands != null)
            {
                // The finally block clears the guard flag even if setting Checked throws, so later
                // user clicks still reach the command object.
                try
                {
                    m_IsUpdatingControls = true;
                    // A value outside these three cases leaves every button as it was.
                    switch (commands.CaseTypesToShow)
                    {
                        case IRCReportTableProperties.IRCCaseTypesToShowEnum.SSTCases:
                            toolStripRadioButtonSSTCase.Checked = true;
                            break;
                        case IRCReportTableProperties.IRCCaseTypesToShowEnum.UnconditionalCases:
                            toolStripRadioButtonUnconditionalCase.Checked = true;
                            break;
                        case IRCReportTableProperties.IRCCaseTypesToShowEnum.AllCases:
                            toolStripRadioButtonBoth.Checked = true;
                            break;
                    }
                }
                finally
                {
                    m_IsUpdatingControls = false;
                }
            }
        }

        protected override void UpdateControls(string statusId)
        {
            // Refreshes only on a table-properties change or a change of the command-target list.
            bool commandTargetListChanged = statusId == "CommandTargetListChanged";
            if (statusId == "TableProperties" || commandTargetListChanged)
            {
                UpdateAllControls();
            }
        }

        private void toolStripRadioButtonSSTCase_CheckedChanged(object sender, EventArgs e)
        {
            SetGroupingIfChecked(toolStripRadioButtonSSTCase, IRCReportTableProperties.IRCCaseTypesToShowEnum.SSTCases);
        }

        private void toolStripRadioButtonUnconditionalCase_CheckedChanged(object sender, EventArgs e)
        {
            SetGroupingIfChecked(toolStripRadioButtonUnconditionalCase, IRCReportTableProperties.IRCCaseTypesToShowEnum.UnconditionalCases);
        }

        private void toolStripRadioButtonBoth_CheckedChanged(object sender, EventArgs e)
        {
            SetGroupingIfChecked(toolStripRadioButtonBoth, IRCReportTableProperties.IRCCaseTypesToShowEnum.AllCases);
        }

        private void caseFilterToolStripEx_LauncherClick(object sender, EventArgs e)
        {
            IRCReportTableCommands commands = this.Commands;
            if (commands != null)
            {
                commands.ShowTableProperties(typeof(IRCFilterByCasePropertiesDialog));
            }
        }

        private void SetGroupingIfChecked(ToolStripRadioButton radioButton, IRCReportTableProperties.IRCCaseTypesToShowEnum typeToShow)
        {
            // Pressed limits writes to user clicks. isChecked matters because unchecking the old
            // button also raises CheckedChanged. For example, clicking Both while SST is checked
            // fires for both buttons, and only Both writes AllCases.
            if (radioButton.Pressed && !m_IsUpdatingControls)
            {
                bool isChecked = radioButton.Checked;
                IRCReportTableCommands commands = this.Commands;
                if (isChecked && commands != null)
                {
                    commands.CaseTypesToShow = typeToShow;
                }
            }
        }
    }
}
