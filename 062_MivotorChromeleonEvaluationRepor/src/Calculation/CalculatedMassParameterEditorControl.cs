/*
 * Edits a CalculatedMassParameters object: where the mass formula comes from (fixed text, a custom
 * variable or the component chemical formula), the formula type, polarity, charge and adduct
 * identity. FillControls copies the parameters into the controls with the parameter handlers
 * unhooked, so that filling does not write back. GetValues keeps the parameters object in
 * m_Params, and from then on each parameter handler writes its control's value straight into it. A
 * second, always-hooked set of handlers only switches the formula text box and custom variable
 * combo on or off to match the checked formula source radio button.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Calculation
{
  using Utilities;

  public partial class CalculatedMassParameterEditorControl : BaseParameterEditorControl
  {
    public CalculatedMassParameterEditorControl()
    {
      // The designer controls must exist before InitializeControls sets their defaults, and the
      // defaults are set before any handler is hooked, so they write nothing.
      InitializeComponent();
      InitializeControls();

      HookupParameterChangedEvents();
      HookupOtherChangedEvents();
    }

    #region BaseParameterEditorControl abstract members

    /// <summary>
    /// Set from the parameters in FillControls; it chooses which custom variables are listed and
    /// whether the component chemical formula option stays visible.
    /// </summary>
    public Type CustomVariableProvider { get; set; }

    protected override void FillControls(IParameterContainer parameters)
    {
      // Setting Checked and Text below would otherwise fire the handlers and write into m_Params.
      // OnRadioButtonCheckedChanged stays hooked, so enabling still follows the radio buttons.
      UnhookParameterChangedEvents();
      var calculatedMassParameters = (CalculatedMassParameters)parameters;
      // Stored before FillFormulaSource, which compares it with IComponent.
      CustomVariableProvider = calculatedMassParameters.CustomVariableProviderType;
      // Only show the component chemical formula option when appriopriate
      if (CustomVariableProvider != typeof(Data.IComponent))
        m_RadioButtonComponentChemicalFormula.Visible = false;
      FillFormulaSource(calculatedMassParameters);

      // Fill type, chemical polarity and adduct identify
      if (calculatedMassParameters.FormulaType == FormulaType.ChemicalFormula)
        m_RadioButtonChemicalFormulaType.Checked = true;
      else
        m_RadioButtonPeptideType.Checked = true;

      // Any polarity other than Positive is shown as Negative, and likewise any formula type other
      // than ChemicalFormula is shown as Peptide.
      if (calculatedMassParameters.ChemicalPolarity == Polarity.Positive)
        m_RadioButtonPositivePolarity.Checked = true;
      else
        m_RadioButtonNegativePolarity.Checked = true;

      ParameterEditorControlUtilities.SafeSetValue(m_NumericUpDownExtCharge, calculatedMassParameters.Charge);
      // The designer limits the control to -99..99. If the value the control ends up holding
      // differs from the stored charge, the parameter takes the shown value so both agree.
      if (calculatedMassParameters.Charge != (int)m_NumericUpDownExtCharge.Value)
        calculatedMassParameters.Charge = (int)m_NumericUpDownExtCharge.Value;    // Update the value with what were accepted

      m_ComboBoxAdductIndentity.Text = calculatedMassParameters.AdductIdentity;
      HookupParameterChangedEvents();
    }
    protected override void GetValues(IParameterContainer parameters)
    {
      // The 'as' cast leaves m_Params null for any other container type, and every handler then
      // does nothing.
      m_Params = parameters as CalculatedMassParameters;
    }
    #endregion

    // Fills the list with the text and list type Custom Variables
    private void InitializeCustomVariableComboBox() 
    {
      // Only fills an empty list, so the repeated calls from OnRadioButtonCheckedChanged add no
      // duplicates. Context and the provider are usually still null at construction, which makes
      // that first call a no-op.
      if (Context != null && CustomVariableProvider != null && m_ComboBoxCustomVariable.Items.Count == 0)
      {
        var customVariables = ParameterEditorControlUtilities.GetCustomVariables(Context, CustomVariableProvider);
        if (customVariables != null)
        {
          foreach (var property in customVariables)
          {
            // Only string-typed or list-type custom variables can be chosen.
            if (property.TypeId == Data.ValueTypeId.TypeString || CustomVariable.IsListType(property.CustomFieldType))
            {
              m_ComboBoxCustomVariable.Items.Add(property.ShortName);
            }
          }
        }
      }
      if (m_ComboBoxCustomVariable.Items.Count > 0)
      {
        // The combo is sorted, so this selects the alphabetically first name, and each call resets
        // the selection.
        m_ComboBoxCustomVariable.SelectedIndex = 0;
      }
    }

    // Initial values
    private void InitializeControls()
    {
      m_RadioButtonPositivePolarity.Checked = true;
      m_NumericUpDownExtCharge.Value = 1;
      m_RadioButtonChemicalFormulaType.Checked = true;
      m_ComboBoxAdductIndentity.Items.AddRange(s_AdductIdentityList);
      InitializeCustomVariableComboBox();
    }

    /// <summary>
    /// Checking m_RadioButtonCustomVariable fires OnRadioButtonCheckedChanged, which fills the
    /// combo before the name is matched against its items.
    /// </summary>
    private void FillFormulaSource(CalculatedMassParameters parameters)
    {
      FormulaSource formulaSource = CalculatedMassHelper.GetFormulaSource(parameters.Formula);

      if (formulaSource == FormulaSource.CustomVariable)
      {
        m_RadioButtonCustomVariable.Checked = true;
        string customVariableName;

        if (CalculatedMassHelper.ParseCustomVariableFormula(parameters.Formula, out customVariableName))
        {
          // Matching ignores case, so a stored "customVar.variable1" selects an item named
          // "Variable1".
          var matchingItem = m_ComboBoxCustomVariable.Items.OfType<string>().FirstOrDefault(delegate(string item) { return item.Equals(customVariableName, StringComparison.CurrentCultureIgnoreCase); });

          if (matchingItem != null)
          {
            m_ComboBoxCustomVariable.SelectedItem = matchingItem;
            return;
          }
        } // if text doesn't match allow it to fall through
        // An unparsable or unknown name leaves no item selected, rather than keeping the default
        // first item.
        m_ComboBoxCustomVariable.SelectedIndex = -1; // deselect the item, nothing matched.
      }
      else if (CustomVariableProvider == typeof(Data.IComponent) && formulaSource == FormulaSource.ComponentChemicalFormula)
      {
        // A component formula with any other provider falls through to the fixed formula branch
        // and shows the raw formula text.
        m_RadioButtonComponentChemicalFormula.Checked = true;
      }
      else
      {
        m_RadioButtonFixedFormula.Checked = true;
        m_TextBoxFixedFormula.Text = parameters.Formula;
      }
    }

    // "Custom Variables" format: customVar.Variable1
    private string ConstructCustomVariableString()
    {
      var customVariable = m_ComboBoxCustomVariable.SelectedItem == null ? string.Empty : m_ComboBoxCustomVariable.SelectedItem.ToString();
      // With "Variable1" selected this gives "customVar.Variable1". With nothing selected the name
      // part is empty.
      return string.Format(CultureInfo.InvariantCulture, "customVar.{0}", customVariable);
    } 

    /// @brief Store the formula input from the UI in the parameters.
    private void UpdateParameterFormula()
    {
      // Does nothing until GetValues has supplied parameters. If no source radio is checked, the
      // formula is left unchanged.
      if (m_Params == null)
        return;
      if (m_RadioButtonFixedFormula.Checked)
      {
        m_Params.Formula = m_TextBoxFixedFormula.Text;
      }
      else if (m_RadioButtonCustomVariable.Checked)
      {
        m_Params.Formula = ConstructCustomVariableString();
      }
      else if (m_RadioButtonComponentChemicalFormula.Checked)
      {
        m_Params.Formula = CalculatedMassHelper.ComponentChemicalFormulaString;
      }
    }

    private void HookupParameterChangedEvents()
    {
      // CheckChanged fires for the button losing its check as well as the one gaining it.
      // UpdateParameterFormula reads the current state, so either call gives the same result.
      m_RadioButtonComponentChemicalFormula.CheckChanged += OnFormulaSourceChanged;
      m_RadioButtonCustomVariable.CheckChanged += OnFormulaSourceChanged;
      m_ComboBoxCustomVariable.SelectedIndexChanged += OnFormulaSourceChanged;
      m_RadioButtonFixedFormula.CheckChanged += OnFormulaSourceChanged;
      // The text box, charge and adduct commit on Validated, when focus leaves the control, not on
      // each keystroke.
      m_TextBoxFixedFormula.Validated += OnFormulaSourceChanged;

      // Each pair sits in its own panel, so a change on one button means the other changed too,
      // and one handler per pair is enough.
      m_RadioButtonPeptideType.CheckChanged += OnTypeChanged;
      m_RadioButtonPositivePolarity.CheckChanged += OnPolarityChanged;
      m_NumericUpDownExtCharge.Validated += OnChargeChanged;
      m_ComboBoxAdductIndentity.Validated += OnAdductsChanged;
    }

    private void UnhookParameterChangedEvents()
    {
      m_RadioButtonComponentChemicalFormula.CheckChanged -= OnFormulaSourceChanged;
      m_RadioButtonCustomVariable.CheckChanged -= OnFormulaSourceChanged;
      m_ComboBoxCustomVariable.SelectedIndexChanged -= OnFormulaSourceChanged;
      m_RadioButtonFixedFormula.CheckChanged -= OnFormulaSourceChanged;
      m_TextBoxFixedFormula.Validated -= OnFormulaSourceChanged;

      m_RadioButtonPeptideType.CheckChanged -= OnTypeChanged;
      m_RadioButtonPositivePolarity.CheckChanged -= OnPolarityChanged;
      m_NumericUpDownExtCharge.Validated -= OnChargeChanged;
      m_ComboBoxAdductIndentity.Validated -= OnAdductsChanged;
    }

    private void HookupOtherChangedEvents()
    {
      m_RadioButtonCustomVariable.CheckChanged += OnRadioButtonCheckedChanged;
      m_RadioButtonFixedFormula.CheckChanged += OnRadioButtonCheckedChanged;
      m_RadioButtonComponentChemicalFormula.CheckChanged += OnRadioButtonCheckedChanged;
    }

    private void UnhookOtherChangedEvents()
    {
      m_RadioButtonCustomVariable.CheckChanged -= OnRadioButtonCheckedChanged;
      m_RadioButtonFixedFormula.CheckChanged -= OnRadioButtonCheckedChanged;
      m_RadioButtonComponentChemicalFormula.CheckChanged -= OnRadioButtonCheckedChanged;
    }

    private void OnFormulaSourceChanged(object sender, EventArgs e)
    {
      UpdateParameterFormula();
    }

    private void OnTypeChanged(object sender, EventArgs e)
    {
      if (m_Params != null)
        m_Params.FormulaType = m_RadioButtonChemicalFormulaType.Checked ? FormulaType.ChemicalFormula : FormulaType.Peptide;
    }

    private void OnPolarityChanged(object sender, EventArgs e)
    {
      if (m_Params != null)
        m_Params.ChemicalPolarity = m_RadioButtonPositivePolarity.Checked ? Polarity.Positive : Polarity.Negative;
    }

    private void OnChargeChanged(object sender, EventArgs e)
    {
      if (m_Params != null)
        m_Params.Charge = (int)m_NumericUpDownExtCharge.Value;
    }

    private void OnAdductsChanged(object sender, EventArgs e)
    {
      if (m_Params != null)
        m_Params.AdductIdentity = m_ComboBoxAdductIndentity.Text;
    }

    // Enabled and Disabled some controls correspond to the user's selection.
    private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
    {
      // Only the control belonging to the checked source is enabled. The component formula needs
      // no input, so both are disabled.
      if (m_RadioButtonFixedFormula.Checked)
      {
        m_TextBoxFixedFormula.Enabled = true;
        m_ComboBoxCustomVariable.Enabled = false;
      }
      else if (m_RadioButtonCustomVariable.Checked)
      {
        // Fills the list if Context and the provider are now available.
        InitializeCustomVariableComboBox();
        m_ComboBoxCustomVariable.Enabled = true;
        m_TextBoxFixedFormula.Enabled = false;
      }
      else if (m_RadioButtonComponentChemicalFormula.Checked)
      {
        m_ComboBoxCustomVariable.Enabled = false;
        m_TextBoxFixedFormula.Enabled = false;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Both handler sets are removed before the designer components are disposed.
        UnhookParameterChangedEvents();
        UnhookOtherChangedEvents();
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }
    
    private CalculatedMassParameters m_Params = null;
    /// <summary>
    /// Offered as choices in the adduct combo. The stored value is the combo's Text, whatever it
    /// holds.
    /// </summary>
    private static readonly string[] s_AdductIdentityList = { "H", "K", "Na" };
  }
}
