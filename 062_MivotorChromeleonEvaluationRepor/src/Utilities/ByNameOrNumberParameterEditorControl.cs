using System;
using System.ComponentModel;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Controls;

// PEC = ParameterEditorControl

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{

  /// <summary>
  /// Editor control for e.g. a peak ;
  /// useable for any report variable that has a value for <paramref name="Area"/>
  /// or <paramref name="RetentionTime"/> and takes all the usual peak identification criteria
  /// (except concetration limits etc.).
  /// It allows selection of a peak by name and an occurence (n-th peak) or by flickering. <br/>
  /// This is the ParameterEditorControl that gets instantiated and assigned
  /// to report variables with <see cref="ParameterContainer"/> of type <see cref="ByNameOrNumberParameters"/> .
  /// </summary>
  public partial class ByNameOrNumberParameterEditorControl : Mivotor.Common.ReportFormula.Editor.BaseParameterEditorControl
  {

    /// <summary>
    /// Constructor. [needed for the VSEditor even here, due to inheritance from BasePEC]
    /// </summary>
    public ByNameOrNumberParameterEditorControl ()
    {
      InitializeComponent ();
      // Runs after InitializeComponent, because the controls it works on are only created there.
      AttachEventHandlerToControls ();
    }

    /// <summary>
    /// The label of the paramter edit control that lets the user select a value by name.
    /// </summary>
    [Localizable (true)]
    [System.ComponentModel.Category ("Localization")]
    public string ByNameLabel
    {
      get
      {
        return this.byNameRadioButton.Text;
      }
      set
      {
        byNameRadioButton.Text = value;
      }
    }

    /// <summary>
    /// The label of the paramter edit control that lets the user select a value by number.
    /// </summary>
    [Localizable (true)]
    [System.ComponentModel.Category ("Localization")]
    public string ByNumberLabel
    {
      get
      {
        return this.byNumberRadioButton.Text;
      }
      set
      {
        byNumberRadioButton.Text = value;
      }
    }

    /// <summary>
    /// The header text of the paramter edit control 
    /// </summary>
    [Localizable (true)]
    [System.ComponentModel.Category ("Localization")]
    public string HeaderText
    {
      get
      {
        return separatorLine.Text;
      }
      set
      {
        separatorLine.Text = value;
      }
    }



    /// <summary>
    /// implements abstract method from BasePEC, overriden from Dimension Info work.
    /// </summary>
    protected override void GetValues (IParameterContainer iparameters)
    {
      ByNameOrNumberParameters parameters = (ByNameOrNumberParameters)iparameters;
      // Any state where the number button is not checked, including neither button being checked,
      // is stored as by-name.
      if (byNumberRadioButton.Checked)
      {
        parameters.Mode = ByNameOrNumberParameters.ModeEnum.ByNumber;
        // Adding 0.5 before the cast rounds to the nearest integer instead of truncating: 2.4
        // becomes 2.9 and gives 2, while 2.6 becomes 3.1 and gives 3.
        parameters.Number = (int)(0.5 + ParameterEditorControlUtilities.GetDisplayedValue (numberNumericUpDown));
      }
      else // byNameRadioButton.Checked
      {
        parameters.Mode = ByNameOrNumberParameters.ModeEnum.ByName;
        parameters.Name = nameComboBox.Text;
      }
    }

    /// <summary>
    /// implements abstract method from BasePEC, overriden from Dimension Info work.
    /// </summary>
    protected override void FillControls (IParameterContainer iparameters)
    {
      ByNameOrNumberParameters parameters = (ByNameOrNumberParameters)iparameters;
      // A mode other than these two leaves the controls as they are.
      switch (parameters.Mode)
      {
        case ByNameOrNumberParameters.ModeEnum.ByName:
          {
            // Setting the text below raises TextChanged, which checks this same button again, so
            // the two steps do not conflict.
            byNameRadioButton.Checked = true;
            nameComboBox.Text = parameters.Name;
            break;
          }
        case ByNameOrNumberParameters.ModeEnum.ByNumber:
          {
            byNumberRadioButton.Checked = true;
            ParameterEditorControlUtilities.SafeSetValue (numberNumericUpDown, parameters.Number);
            break;
          }
      }
    }

    /// <summary>
    /// Sets the items to (choose from) in the name list control.
    /// When all items are placed, the control is populated.
    /// It is also called once (from FillComboBoxes()) when the editor is instiuated,
    /// and then things are initialized and not shown correctly, such that
    /// switching between popup fixes them.
    /// </summary>
    /// <param name="names">the strings to select from</param>
    protected void SetComboBoxItems (string[] names)
    {
      // names must not be null, because its Length is read below.
      var theItems = nameComboBox.Items;
      theItems.Clear ();
      theItems.AddRange (names);

      // pick a non-empty default entry if the current one is not already sth
      // (may not be the case when called from FillComboBoxes())
      if (string.IsNullOrEmpty (nameComboBox.Text) && names.Length > 0)
        nameComboBox.Text = names[0];
    }

    /// <summary>
    /// Sets the extent (the minimal and the maximal value) of the integer text box.
    /// </summary>
    protected void SetNumberRange (int min, int max)
    {
      ParameterEditorControlUtilities.SetRange (numberNumericUpDown, min, max);
    }


    /// <summary>
    /// Obligatory implementation.
    /// </summary>
    protected override void Dispose (bool disposing)
    {
      // components stays null here, because InitializeComponent never assigns it.
      if (disposing && (components != null))
        components.Dispose ();
      base.Dispose (disposing);
    }

    /// <summary>
    /// Editing or clicking either control selects its mode, so GetValues reads the control the user
    /// last touched. These handlers also run when FillControls sets values, and there they check
    /// the button FillControls has just checked.
    /// </summary>
    private void numberNumericUpDown_ValueChanged (object sender, EventArgs e)
    {
      byNumberRadioButton.Checked = true;
    }

    private void nameComboBox_TextChanged (object sender, EventArgs e)
    {
      byNameRadioButton.Checked = true;
    }

    private void numberNumericUpDown_Click (object sender, EventArgs e)
    {
      byNumberRadioButton.Checked = true;
    }

    private void nameComboBox_Click (object sender, EventArgs e)
    {
      byNameRadioButton.Checked = true;
    }

  }
}
