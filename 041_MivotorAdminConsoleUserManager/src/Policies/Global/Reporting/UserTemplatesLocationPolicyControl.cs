/*
 * Edits four global reporting policies, each a location held as a Uri, through four text boxes
 * that each have a browse button. LoadSettingsToControls reads the locations from this control's
 * CurrentPoliciesSet into the boxes, and StoreInputTo writes the box texts back into the policy
 * set of the context it is given. All four browse buttons share one click handler, which uses the
 * sender to choose the box that seeds the picker and the box that receives the picked item. Every
 * change to a box's text raises the policy-settings-changed event.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.AdminConsole.UserManager.Properties;

using Mivotor.AdminConsole.UserManager.Policies.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Controls;

namespace Mivotor.AdminConsole.UserManager.Policies.Global.Reporting
{
  internal partial class UserTemplatesLocationPolicyControl : SinglePolicyEditControl
  {
    public UserTemplatesLocationPolicyControl()
    {
      InitializeComponent();
    }

    protected override void LoadSettingsToControls()
    {
      // The four locations are read through a GlobalPolicies wrapper built over the set currently
      // being edited.
      GlobalPolicies globalPolicies = new GlobalPolicies(this.CurrentPoliciesSet);

      textBoxReportTemplates.Text = UriToString(globalPolicies.UserReportTemplatesLocation);
      textBoxReportTables.Text = UriToString(globalPolicies.UserReportTablesLocation);
      textBoxPlots.Text = UriToString(globalPolicies.UserPlotsLocation);
      textBoxResultCharts.Text = UriToString(globalPolicies.UserResultChartsLocation);

      base.LoadSettingsToControls();
    }

    /// <summary>
    /// Reads the input from the controls and stores the settings to the PoliciesSet
    /// </summary>
    public override bool StoreInputTo(IEditPoliciesContext context)
    {
      if (context == null) throw new ArgumentNullException("context");

      PoliciesSet pSet = context.CurrentPoliciesSet;
      GlobalPolicies globalPolicies = new GlobalPolicies(pSet);

      // Writes go to the set taken from the context passed in, not to this control's
      // CurrentPoliciesSet.
      globalPolicies.UserReportTemplatesLocation = StringToUri(textBoxReportTemplates.Text);
      globalPolicies.UserReportTablesLocation = StringToUri(textBoxReportTables.Text);
      globalPolicies.UserPlotsLocation = StringToUri(textBoxPlots.Text);
      globalPolicies.UserResultChartsLocation = StringToUri(textBoxResultCharts.Text);

      // The return value is whatever the base class reports after the four locations are written.
      return base.StoreInputTo(context);
    }

    private void checkBoxPrintWaterMark_CheckedChanged(object sender, EventArgs e)
    {
      this.RaisePolicySettingsChangedEvent();
    }

    /// <summary>
    /// The sender is compared with each button twice: once to seed InitialUrl and once to write the
    /// result. A sender that matches none of the four buttons sets no InitialUrl and updates no
    /// box.
    /// </summary>
    private void OnObjectPickerButtonClick(object sender, EventArgs e)
    {
      try
      {
        using (ObjectPickerDialog objectPickerDialog = new ObjectPickerDialog())
        {
          if (sender == this.buttonReportTemplates)
          {
            objectPickerDialog.InitialUrl = StringToUri(textBoxReportTemplates.Text);
          }
          else if (sender == this.buttonReportTables)
          {
            objectPickerDialog.InitialUrl = StringToUri(textBoxReportTables.Text);
          }
          else if (sender == this.buttonPlots)
          {
            objectPickerDialog.InitialUrl = StringToUri(textBoxPlots.Text);
          }
          else if (sender == this.buttonResultCharts)
          {
            objectPickerDialog.InitialUrl = StringToUri(textBoxResultCharts.Text);
          }

          // Every button gets the same single-item picker, filtered to report templates and using
          // the same title.
          objectPickerDialog.PickMode = PickMode.OpenItem;
          objectPickerDialog.MultiSelect = false;
          objectPickerDialog.AddFilter(ItemTypeId.ReportTemplate);
          objectPickerDialog.Title = Resources.CAPTION_BROWSE_USER_TEMPLATES;
          // The help handler is attached to a new dialog on each click, and the using block
          // disposes that dialog when the click is handled.
          objectPickerDialog.HelpButtonClicked += OnBrowseDialog_HelpButtonClicked;
          DialogResult dlgResult = objectPickerDialog.ShowDialog();
          // Cancelling leaves the text box unchanged.
          if (dlgResult != DialogResult.OK) return;

          List<Uri> results = new List<Uri>(objectPickerDialog.SelectedUrls);
          // An empty selection returns with nothing written. If several items are selected, only
          // the first is used.
          if (results.Count < 1) return;

          string urlString = UriToString(results[0]);

          if (sender == this.buttonReportTemplates)
          {
            // Setting Text fires TextChanged when the value differs, so a pick raises the
            // settings-changed event through OnTextChanged.
            textBoxReportTemplates.Text = urlString;
          }
          else if (sender == this.buttonReportTables)
          {
            textBoxReportTables.Text = urlString;
          }
          else if (sender == this.buttonPlots)
          {
            textBoxPlots.Text = urlString;
          }
          else if (sender == this.buttonResultCharts)
          {
            textBoxResultCharts.Text = urlString;
          }
        }
      }
      catch (Exception ex)
      {
        // Exceptions from the dialog or the Uri conversions are reported here and do not leave the
        // click handler.
        ChromeleonExceptionHandler.ReportError(ex);
      }
    }

    private void OnTextChanged(object sender, EventArgs e)
    {
      this.RaisePolicySettingsChangedEvent();
    }

    private void OnBrowseDialog_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Setting Cancel stops the dialog's own handling of the help click, so only the console's
      // topic for this policy is shown.
      e.Cancel = true;
      AdminConsoleCommands.ShowHelp(this, HelpTopicId.GlobalPol_UserTemplatesLocation);
    }
  }
}
