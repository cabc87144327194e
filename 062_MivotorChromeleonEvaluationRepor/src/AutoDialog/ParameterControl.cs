using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog
{
    /// <summary>
    /// Base of the controls the automatic parameter dialog places for a parameter: the control shows and edits
    /// the parameter's value and tells when the user changed it.
    /// </summary>
    internal abstract class ParameterControl : UserControl, IParameterControl
    {
        /// <summary>
        /// The value of the parameter.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public abstract object Value { get; set; }

        /// <summary>
        /// Gives the control the report context the formula is edited in; by default the control does not need it.
        /// </summary>
        public virtual void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode)
        {
        }

        /// <summary>
        /// Raised when the user changed the value.
        /// </summary>
        public event EventHandler ValueChanged;

        protected void OnValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
