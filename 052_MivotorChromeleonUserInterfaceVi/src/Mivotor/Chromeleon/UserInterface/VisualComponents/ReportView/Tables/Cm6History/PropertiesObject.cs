/*
 * Edits where a history report table takes its history from. Six radio buttons pick the source
 * type, and a fixed object path with a recursive flag applies when the fixed object type is
 * chosen. DoLoadDataToControls copies a properties object into the controls. The event handlers
 * read the controls back through SetCurrentlySelectedHistorySource and send the result through
 * Commands. Apart from the browse button, the handlers do nothing while Initializing is set or
 * ChangeCommandTarget is null. Whether the fixed object controls are enabled follows the source
 * type held in Properties, so it is refreshed after each load and each source type change.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
    /// <summary>
    /// Tabble properties, general settings of the history report table
    /// </summary>
    public partial class PropertiesObject : PropertiesControl
    {
        public PropertiesObject()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Enables the path box, browse button and recursive box only when Properties holds the
        /// FixObject source type; with null Properties all three are disabled. It reads Properties
        /// rather than the radio buttons, so it only reflects a new choice once the properties
        /// carry that source type.
        /// </summary>
        private void EnableDisableControls()
        {
            Cm6HistoryReportTableProperties cm6HistoryReportTableProperties = Properties;
            bool isFixobject = false;
            if (cm6HistoryReportTableProperties != null)
            {
                isFixobject = cm6HistoryReportTableProperties.SourceObject.SourceType ==
                           Cm6HistoryReportTableProperties.HistorySourceType.FixObject;                
            }
            textBoxFixObject.Enabled = isFixobject;
            buttonBrowseFixObject.Enabled = isFixobject;
            checkBoxFixObjectRecursive.Enabled = isFixobject;
            
        }



        #region set values from the controls into the table properties


        /// <summary>
        /// Sends the source for the first checked radio button in this order; if none is checked,
        /// no command is sent. The five fixed types send only the enum value. The fixed object case
        /// sends the path text and recursive flag instead, so any change to either of them reaches
        /// the properties only through this branch.
        /// </summary>
        private void SetCurrentlySelectedHistorySource()
        {            
            if (radioButtonCurrentInjection.Checked)
            {
                Commands.SetHistorySource(Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjection);
            }
            else if (radioButtonCurrentSequence.Checked)
            {
                Commands.SetHistorySource(Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequence);
            }
            else if (radioButtonCurrentReport.Checked)
            {
                Commands.SetHistorySource(Cm6HistoryReportTableProperties.HistorySourceType.CurrentReportTemplate);
            }
            else if (radioButtonCurrentInjectionIncludingQuantification.Checked)
            {
                Commands.SetHistorySource(Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjectionIncludingQuantification);
            }
            else if (radioButtonCurrentSequenceIncludingQuantification.Checked)
            {
                Commands.SetHistorySource(Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequenceIncludingQuantification);
            }
            else if (radioButtonFixObject.Checked)
            {
                Commands.SetHistorySource(textBoxFixObject.Text, checkBoxFixObjectRecursive.Checked);
            }
        }


        #endregion


        #region implementation
        #region DoLoadDataToControls


        /// <summary>
        /// Returns after the base call when props is null, leaving the controls as they were.
        /// </summary>
        internal override void DoLoadDataToControls(Cm6HistoryReportTableProperties props)
        {
            base.DoLoadDataToControls(props);
            if (props == null)
            {
                return;
            }

            Cm6HistoryReportTableProperties.HistorySource historySource = props.SourceObject;
            Cm6HistoryReportTableProperties.HistorySourceType sourceType = historySource.SourceType;
            // Each radio button is set to whether it matches the stored type, so at most one ends
            // up checked.
            radioButtonCurrentInjection.Checked = (sourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjection);
            radioButtonCurrentSequence.Checked = (sourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequence);
            radioButtonCurrentReport.Checked = (sourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentReportTemplate);
            radioButtonCurrentInjectionIncludingQuantification.Checked = (sourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentInjectionIncludingQuantification);
            radioButtonCurrentSequenceIncludingQuantification.Checked = (sourceType == Cm6HistoryReportTableProperties.HistorySourceType.CurrentSequenceIncludingQuantification);
            radioButtonFixObject.Checked = (sourceType == Cm6HistoryReportTableProperties.HistorySourceType.FixObject);
            // A null fixed object path shows as an empty box.
            textBoxFixObject.Text = historySource.FixObject ?? string.Empty;
            checkBoxFixObjectRecursive.Checked = historySource.Recursive;

            // Runs last so that enabling reflects the source type just loaded.
            EnableDisableControls();

        }

        #endregion


        protected override void OnStatusChanged(StatusChangedEventArgs e)
        {
            base.OnStatusChanged(e);
        }

              #endregion

        #region event handling

        /// <summary>
        /// All six radio buttons share this handler, so a single switch can raise it for both the
        /// button being unchecked and the one being checked. Each call sends whatever is checked at
        /// that moment.
        /// </summary>
        private void radioButtonHistorySourceType_CheckedChanged(object sender, EventArgs e)
        {
            if (Initializing || ChangeCommandTarget == null)
            {
                return;
            }

            SetCurrentlySelectedHistorySource();
            EnableDisableControls();
        }
         
        #region fix object
        /// <summary>
        /// The box is read-only, so leaving it resends the current source rather than a typed path.
        /// </summary>
        private void textBoxFixObject_Leave(object sender, EventArgs e)
        {
            if (Initializing || ChangeCommandTarget == null)
            {
                return;
            }

            SetCurrentlySelectedHistorySource();
        }

        #endregion
        #region source object selection


        private void buttonBrowseFixObject_Click(object sender, EventArgs e)
        {
            // Text that does not parse as an absolute URI, such as a bare name, makes the picker
            // open without an initial location instead of failing.
            Uri initialUri = null;
            try
            {
                if (!string.IsNullOrEmpty(textBoxFixObject.Text))
                {
                    initialUri = new Uri(textBoxFixObject.Text);
                }
            }
            catch
            {
                initialUri = null;
            }

            try
            {
                // Only sequences, injections and instrument methods can be picked as fixed objects.
                using (IObjectPickerDialog objectPickerDialog = new ObjectPickerDialog())
                {
                    objectPickerDialog.Title = Resources.FIXED_OBJECT_BROWSER_TITLE;
                    // The version 6 kinds of custom field results, batch items and injections with
                    // dependent vials have no item type of their own in the picker.
                    objectPickerDialog.AddFilter(ItemTypeId.Sequence);
                    objectPickerDialog.AddFilter(ItemTypeId.Injection);
                    objectPickerDialog.AddFilter(ItemTypeId.InstrumentMethod);
                    objectPickerDialog.DefaultView = ObjectPickerView.AllFolders;
                    if (initialUri != null)
                    {
                        objectPickerDialog.InitialUrl = initialUri;
                    }

                    objectPickerDialog.PickMode = PickMode.Pick;
                    objectPickerDialog.CheckObjectExists = false;

                    if (objectPickerDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    // Only the first selected URL is used. The next call sends it as the fixed
                    // object only while the fixed object radio button is checked.
                    textBoxFixObject.Text = objectPickerDialog.SelectedUrls[0].ToString();
                    SetCurrentlySelectedHistorySource();
                }
            }
            catch (Exception ex)
            {
                // Any failure while building or showing the picker, or while sending the command,
                // is reported here instead of propagating out of the click event.
                ChromeleonExceptionHandler.ReportError(ex);
            }
        }

        /// <summary>
        /// Resends the whole fixed object source, path included, whenever the recursive flag
        /// changes.
        /// </summary>
        private void checkBoxFixObjectRecursive_CheckedChanged(object sender, EventArgs e)
        {
            if (Initializing || ChangeCommandTarget == null)
            {
                return;
            }

            SetCurrentlySelectedHistorySource();
        }

        #endregion
        #endregion


        #region IDisposable Members

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose call, not from a
            // finalizer; the base class then releases its own resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion

    }
}
