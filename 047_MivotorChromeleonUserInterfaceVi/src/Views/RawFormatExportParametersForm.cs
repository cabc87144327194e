#region --- Used Directives ---

using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  internal partial class RawFormatExportParametersForm : Syncfusion.Windows.Forms.Office2007Form
  {
    private readonly IRawFormatExportParameters m_RawFormatParameters;
    
    #region --- Constructors ---

    private RawFormatExportParametersForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Initializes an instance of the <see cref="RawFormatExportParametersForm" /> class.
    /// </summary>
    /// <param name="rawFormatParameters">A reference to the raw format export parameters.</param>
    public RawFormatExportParametersForm(IRawFormatExportParameters rawFormatParameters)
      : this()
    {
      // Clone the original parameters object for editing, so when Cancel is pressed then
      // the original parameters object remains unchanged.
      m_RawFormatParameters = ((ICloneable)rawFormatParameters).Clone() as IRawFormatExportParameters;

      filenameFormulaControl.Initialize(m_RawFormatParameters);
      checkBoxAdvExportSequence.Checked = m_RawFormatParameters.ExportSequenceData;

      // Setting Checked above can raise CheckStateChanged, which writes ExportSequenceData back
      // into the clone. Clearing the flag afterwards makes the dialog open as unmodified.
      m_RawFormatParameters.IsModified = false;
    }
    #endregion

    #region --- Public Members ---

    /// <summary>
    /// Gets the object being edited.
    /// </summary>
    public IRawFormatExportParameters EditingObject
    {
      get
      {
        // Returns the clone made in the constructor. This form never changes the object passed in.
        return m_RawFormatParameters;
      }
    }
    #endregion

    #region --- Event Handler ---
    /// <summary>
    /// Handles the Click event of the Ok button control
    /// </summary>
    /// <param name="sender">A reference to the sender.</param>
    /// <param name="e">The EventArgs instance where the event handler is being attached.</param>
    private void ButtonAdvOkClick(object sender, EventArgs e)
    {
      // AutoValidate is EnableAllowFocusChange, so focus can leave a control that fails
      // validation. The dialog stays open if any child cancels its Validating event here.
      if (ValidateChildren())
      {
        DialogResult = DialogResult.OK;
        Close();
      }
    }

    /// <summary>
    /// Handles the Click event of the Cancel button control
    /// </summary>
    /// <param name="sender">A reference to the sender.</param>
    /// <param name="e">The EventArgs instance where the event handler is being attached.</param>
    private void ButtonAdvCancelClick(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    /// <summary>
    /// Called when the HelpButton has been clicked by the user.
    /// </summary>
    /// <param name="sender">A reference to the sender.</param>
    /// <param name="e">An instance that contains the event data.</param>
    private void OnHelpClicked(object sender, CancelEventArgs e)
    {
      // Cancelling suppresses the default help-cursor mode. The form's own help topic is shown
      // instead.
      e.Cancel = true;
      simpleHelpManagerProvider.Manager.DisplayTopicId(this, simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
    }

    /// <summary>
    /// Handles the CheckedChanged event of the CheckBox control
    /// </summary>
    /// <param name="sender">A reference to the sender.</param>
    /// <param name="e">The EventArgs instance where the event handler is being attached.</param>
    private void CheckBoxAdvExportSequenceCheckedChanged(object sender, EventArgs e)
    {
      // Wired to CheckStateChanged in the designer. Every toggle goes straight to the clone.
      m_RawFormatParameters.ExportSequenceData = checkBoxAdvExportSequence.Checked;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion
  }
}
