/*
 * Edits four settings: two decimal values held directly in up-down boxes, and two enum modes kept
 * in fields and picked from a context menu that a button opens. Each menu item carries its enum
 * value in Tag, so the click handlers and the check marks read values from Tag rather than from
 * item names. Every edit, typed or picked, ends in the single ValueChanged event, and mode changes
 * also refresh a label through SelectPeakParameters.GetParameterString.
 */
using System;
using System.Windows.Forms;

using Mivotor.Common.Globalization;
using Mivotor.Chromeleon.Data;
using Syncfusion.Windows.Forms.Tools;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
    internal partial class SelectPeakByRetentionTimeControl : UserControl
    {
        private Mivotor.Chromeleon.Data.ComponentMatch m_ComponentMatch;
        private Mivotor.Chromeleon.Data.WindowInterpretation m_WindowInterpretation;

        public SelectPeakByRetentionTimeControl() : base()
        {
            InitializeComponent();

            // Tags must be set before any menu click, because the handlers unbox Tag straight to
            // the enum type.
            this.windowInterpretationAbsoluteToolStripMenuItem.Tag = WindowInterpretation.Absolute;
            this.windowInterpretationRelativeToolStripMenuItem.Tag = WindowInterpretation.Relative;
            this.componentMatchFirstToolStripMenuItem.Tag = ComponentMatch.First;
            this.componentMatchGreatestToolStripMenuItem.Tag = ComponentMatch.Greatest;
            this.componentMatchNearestToolStripMenuItem.Tag = ComponentMatch.Nearest;

            // The label is filled here because the setters only refresh it when a value actually
            // differs.
            m_WindowInterpretation = WindowInterpretation.Absolute;
            m_ComponentMatch = ComponentMatch.Nearest;

            UpdateParameterString();
        }

        public WindowInterpretation WindowInterpretation
        {
            get { return m_WindowInterpretation; }
            // Assigning the current value skips the refresh; neither mode setter raises
            // ValueChanged, so only the menu handlers announce mode changes.
            set {
                if (m_WindowInterpretation != value)
                {
                    m_WindowInterpretation = value;

                    UpdateParameterString();
                }
            }
        }

        public ComponentMatch ComponentMatch
        {
            get { return m_ComponentMatch; }
            set {
                if (m_ComponentMatch != value)
                {
                    m_ComponentMatch = value;

                    UpdateParameterString();
                }
            }
        }

        public double RetentionTime
        {
            get { return (double)retentionTimeNumericUpDown.Value; }
            // A changed box value fires the box's ValueChanged, which the designer wires to
            // OnValueChanged, so setting this from code also raises the control's event.
            set { retentionTimeNumericUpDown.Value = (decimal)value; }
        }

        public double Window
        {
            get { return (double)windowNumericUpDown.Value; }
            set { windowNumericUpDown.Value = (decimal)value; }
        }

        public event EventHandler ValueChanged;

        protected virtual void OnValueChanged()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, EventArgs.Empty);
            }
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            OnValueChanged();
        }

        private void windowInterpretationButton_Click(object sender, EventArgs e)
        {
            foreach (object item in this.windowInterpretationContextMenu.Items)
            {
                var menuItem = item as ToolStripMenuItem;

                if (menuItem != null)
                {
                    // Boxed enum Equals compares type and value, so an interpretation tag only
                    // matches the current interpretation and a match tag only the current match;
                    // the separator fails the cast and is skipped.
                    menuItem.Checked =
                        this.WindowInterpretation.Equals(menuItem.Tag) ||
                        this.ComponentMatch.Equals(menuItem.Tag);
                }
            }

            this.windowInterpretationContextMenu.Show(Control.MousePosition);
        }

        private void UpdateParameterString()
        {
            interpretationDisplayLabel.Text = SelectPeakParameters.GetParameterString(WindowInterpretation, ComponentMatch);
        }

        private void windowInterpretationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;

            this.WindowInterpretation = (WindowInterpretation)menuItem.Tag;
            // Raised even when the same mode is picked again, since the setter does not raise it.
            OnValueChanged();
        }

        private void componentMatchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem menuItem = (ToolStripMenuItem)sender;

            this.ComponentMatch = (ComponentMatch)menuItem.Tag;
            OnValueChanged();
        }
    }
}
