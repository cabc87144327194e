/*
 * Edits retention index parameters on a form. The constructor builds the designer controls.
 * FillControls copies a RetentionIndexParameters object into the radio buttons, check boxes and
 * condition text box. GetValues writes the control state back into the object. Both methods cast
 * the passed container to RetentionIndexParameters, so any other container type throws
 * InvalidCastException.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Peak
{
  internal partial class RetentionIndexParameterEditorControl : BaseParameterEditorControl
  {
    public RetentionIndexParameterEditorControl()
    {
      InitializeComponent();

      // Runs after InitializeComponent so that the controls exist before handlers are attached.
      AttachEventHandlerToControls();
    }

    protected override void FillControls(IParameterContainer iparameters)
    {
      RetentionIndexParameters parameters = (RetentionIndexParameters)iparameters;

      interpolationFunctionRadioButtons.Value = parameters.InterpolationFunction;
      referenceRadioButtons.Value = parameters.Reference;
      includeNotDetectedComponentsCheckBox.Checked = parameters.IncludeNotDetectedPeaks;
      extrapolateCheckBox.Checked = parameters.Extrapolate;
      subtractDeadTime.Checked = parameters.SubtractDeadTime;
      conditionTextBox.Text = parameters.Condition;

      // The condition box is editable only for the RefSample reference, yet GetValues still copies
      // its text back.
      conditionTextBox.Enabled = (parameters.Reference == RetentionIndexParameters.ReferenceEnum.RefSample);
    }

    protected override void GetValues(IParameterContainer iparameters)
    {
      RetentionIndexParameters parameters = (RetentionIndexParameters)iparameters;
      // Each radio group's Value is cast back to the enum type the designer assigned as its
      // EnumType.
      parameters.InterpolationFunction = (RetentionIndexParameters.InterpolationFunctionEnum)interpolationFunctionRadioButtons.Value;
      parameters.Reference = (RetentionIndexParameters.ReferenceEnum)referenceRadioButtons.Value;
      parameters.IncludeNotDetectedPeaks = includeNotDetectedComponentsCheckBox.Checked;
      parameters.Extrapolate = extrapolateCheckBox.Checked;
      parameters.Condition = conditionTextBox.Text;
      parameters.SubtractDeadTime = subtractDeadTime.Checked;
    }
  }
}
