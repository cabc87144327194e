/*
 * Lets a user edit the optional Time and SearchDirection values of an AuditTrailParameters object,
 * using the text box and combo box created in the designer part of this class. FillControls copies
 * the parameter values into the controls, and GetValues writes the control contents back. Both
 * cast the incoming container to AuditTrailParameters, so any other container type throws
 * InvalidCastException. Time is formatted and parsed with the current culture, so the same text
 * reads back the same only under that culture.
 */
using System.Windows.Forms;
using System.Globalization;

using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    internal partial class AuditTrailParametersControl : BaseParameterEditorControl
    {
        public AuditTrailParametersControl()
        {
            InitializeComponent();
            // InitializeComponent must run first because it creates the controls; before it every
            // control field is still null.
            AttachEventHandlerToControls();
        }

        #region BaseParameterEditorControl

        protected override void FillControls(IParameterContainer iparameters)
        {
            AuditTrailParameters parameters = (AuditTrailParameters)iparameters;

            // A null Time shows as an empty box, and an empty box sets Time to null in
            // GetValues.
            if (parameters.Time != null)
            {
                textBoxRetentionTime.Text = parameters.Time.Value.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                textBoxRetentionTime.Text = string.Empty;
            }

            if (parameters.SearchDirection != null)
            {
                // Sets the combo box text to a display name rather than selecting an item by
                // index; GetValues parses this same text back with ChoiceHelper.TryParse.
                comboBoxAdvSearchDirection.Text = ChoiceHelper.ToDisplayName(parameters.SearchDirection.Value);
            }
            else
            {
                comboBoxAdvSearchDirection.Text = string.Empty;
            }
        }

        protected override void GetValues(IParameterContainer iparameters)
        {
            AuditTrailParameters parameters = (AuditTrailParameters)iparameters;

            // NumberStyles.Number allows a sign, a decimal point and group separators but no
            // exponent, so under an English culture "1,234.5" gives 1234.5 while "1e3" fails to
            // parse.
            double value;
            // Unparsable text leaves the previous Time untouched; a cleared box resets it to
            // null.
            if (!string.IsNullOrEmpty(textBoxRetentionTime.Text) && double.TryParse(textBoxRetentionTime.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
            {
                parameters.Time = value;
            }
            else if (string.IsNullOrEmpty(textBoxRetentionTime.Text))
            {
                parameters.Time = null;
            }

            AuditTrailSearchDirection searchDirection;
            // Unlike Time, an empty or unparsable direction leaves the previous SearchDirection
            // unchanged, so clearing the combo box never resets it to null.
            if (!string.IsNullOrEmpty(comboBoxAdvSearchDirection.Text) && ChoiceHelper.TryParse<AuditTrailSearchDirection>(comboBoxAdvSearchDirection.Text, out searchDirection))
            {
                parameters.SearchDirection = searchDirection;
            }
        }

        #endregion
    }
}
