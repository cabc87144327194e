/*
 * Hosts a FormulaTextBox as a tool strip item and passes its model, formula source, dialog button
 * and text colour settings through to the box. The formula texts, parser localization and context
 * are read and written on the box's Model, so a model has to be set before those properties are
 * used.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
    /// <summary>
    /// A <see cref="FormulaTextBox"/> on a tool strip.
    /// </summary>
    public class ToolStripFormulaTextBox : ToolStripControlHost
    {
        public ToolStripFormulaTextBox()
            : base(new FormulaTextBox())
        {
            // Re-raised with the tool strip item as sender, so handlers attached here see the item
            // rather than the inner box.
            FormulaTextBox.FormulaChanged += (sender, e) => FormulaChanged?.Invoke(this, e);
            // The box is one line of its text box in the font the strip hands it.
            FormulaTextBox.FontChanged += (sender, e) => Height = FormulaTextBox.InnerControl.PreferredHeight;
        }

        /// <summary>Raised when the user committed a changed formula.</summary>
        public event EventHandler FormulaChanged;

        public FormulaTextBox FormulaTextBox
        {
            // Control holds the box that was passed to the base constructor.
            get { return (FormulaTextBox)Control; }
        }

        public FormulaLineViewModel Model
        {
            get { return FormulaTextBox.Model; }
            set { FormulaTextBox.Model = value; }
        }

        /// <summary>The formula as shown.</summary>
        public string Formula
        {
            get { return Model.Text; }
            // Clearing IsTextChanged marks text set from code as unchanged, so it does not count
            // as a user edit.
            set { Model.Text = value; Model.IsTextChanged = false; }
        }

        /// <summary>The formula in its invariant form.</summary>
        public string InvariantFormula
        {
            get { return Model.CultureInvariantText; }
            // As with Formula, the invariant text is set and then marked as unchanged.
            set { Model.CultureInvariantText = value; Model.IsTextChanged = false; }
        }

        public IParserLocalization ParserLocalization
        {
            get { return Model.ParserLocalization; }
            set { Model.ParserLocalization = value; }
        }

        public IReportObject Context
        {
            get { return Model.Context; }
            set { Model.Context = value; }
        }

        public ICustomFormulaSource CustomFormulaSource
        {
            get { return FormulaTextBox.CustomFormulaSource; }
            set { FormulaTextBox.CustomFormulaSource = value; }
        }

        public CustomFormulaSourceManager CustomFormulaSourceManager
        {
            get { return FormulaTextBox.CustomFormulaSourceManager; }
            set { FormulaTextBox.CustomFormulaSourceManager = value; }
        }

        public bool OpenDialogButtonVisible
        {
            get { return FormulaTextBox.OpenDialogButtonVisible; }
            set { FormulaTextBox.OpenDialogButtonVisible = value; }
        }

        public Color TextColor
        {
            get { return FormulaTextBox.TextColor; }
            set { FormulaTextBox.TextColor = value; }
        }
    }
}
