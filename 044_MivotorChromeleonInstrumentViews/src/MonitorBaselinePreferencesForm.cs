/*
 * Dialog in which the user edits the monitor baseline settings held by the
 * MonitorBaselinePreferences instance passed to the constructor. UpdateControls copies the stored
 * width, destination sequence and stop option into the controls; ValidateSaveSettings checks the
 * entered sequence and, when saving, copies the controls back and calls Write. The same check runs
 * without saving whenever a stop option becomes checked, the text box is validated or the sequence
 * picker is used, and it reports problems through the error provider next to the text box. OK
 * closes the dialog only when the check passes and the settings are written.
 */
using System;
using System.Windows.Forms;
using System.Globalization;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.CommonControls;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// The form is corresponding to a monitor baseline preference.
    /// </summary>
    public class MonitorBaselinePreferencesForm : Form
    {
        #region Fields

        /// <summary>
        /// Settings being edited; the form reads and writes its destination URI, while width and
        /// stop option go through the static members of MonitorBaselinePreferences.
        /// </summary>
        private readonly MonitorBaselinePreferences m_Preferences;

        private System.ComponentModel.IContainer components;
        private Button m_ButtonOK;
        private Button m_ButtonCancel;
        private Button m_ButtonSelectDestinationSequence;
        private GroupBox m_GroupBoxStopSetting;
        private RadioButton m_RadioButtonStopSettingNone;
        private RadioButton m_RadioButtonStopSettingSave;
        private RadioButton m_RadioButtonStopSettingSaveAs;
        private TextBox m_TextBoxDestinationSequence;
        private ErrorProvider m_ErrorProvider;

        #endregion

        #region Constructors

        /// <summary>
        /// Called first by the other constructor through this(); the limits fix the height at the
        /// designed value and let the width grow from the designed width up to the working area of
        /// the screen the form is on.
        /// </summary>
        private MonitorBaselinePreferencesForm ()
        {
            InitializeComponent ();

            // Get a screen that contains this form.
            Screen screen = Screen.FromControl (this);

            // Set the width of the form not to vary.
            MinimumSize = new System.Drawing.Size (Width, Height);
            MaximumSize = new System.Drawing.Size (screen.WorkingArea.Width, Height);
        }

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="preferences">Monitor baseline preference with which this class is initialized.</param>
        internal MonitorBaselinePreferencesForm (MonitorBaselinePreferences preferences) : this ()
        {
            if (preferences == null)
            {
                throw new ArgumentNullException ("preferences");
            }

            m_Preferences = preferences;

            string instrumentName = string.Empty;
            if (m_Preferences.Instrument != null)
            {
                instrumentName = string.Format (
                    CultureInfo.CurrentCulture,
                    Properties.Resources.UniqueNameFormat,
                    m_Preferences.Instrument.Name,
                    m_Preferences.Instrument.ServerName);
            }
            // The Save caption from resources is used as a format string so the instrument's
            // unique name can be placed in it; without an instrument an empty name is inserted.
            m_RadioButtonStopSettingSave.Text = string.Format (
                CultureInfo.CurrentCulture,
                m_RadioButtonStopSettingSave.Text,
                instrumentName);

            // Runs last, after the caption is set, so the controls show the stored values.
            UpdateControls ();
        }

        #endregion

        #region Methods

        private void UpdateControls ()
        {
            // Applies the stored width; MinimumSize and MaximumSize set in the constructor clamp
            // it, so an unset or too small value yields the designed width.
            Width = MonitorBaselinePreferences.DialogWidth;

            Uri destinationSequenceUri = m_Preferences.DestinationSequenceUri;
            // The text box shows the unescaped form of the URI, and ValidateSaveSettings converts
            // it back with MonitorBaselineHelper.GetEscapedUri.
            m_TextBoxDestinationSequence.Text = destinationSequenceUri == null ?
                string.Empty : Uri.UnescapeDataString (destinationSequenceUri.ToString ());

            // Any value other than Save or SaveAs checks the None button, so exactly one stop
            // option is checked after this.
            switch (MonitorBaselinePreferences.StopOption)
            {
                case MonitorBaselinePreferences.StopSetting.SaveAs:
                    m_RadioButtonStopSettingSaveAs.Checked = true;
                    break;
                case MonitorBaselinePreferences.StopSetting.Save:
                    m_RadioButtonStopSettingSave.Checked = true;
                    break;
                case MonitorBaselinePreferences.StopSetting.None:
                    m_RadioButtonStopSettingNone.Checked = true;
                    break;
                default:
                    m_RadioButtonStopSettingNone.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Runs the checks without saving; its result is ignored and errors are shown only through
        /// the error provider.
        /// </summary>
        private void ValidateSettings ()
        {
            ValidateSaveSettings (false);
        }

        private bool SaveSettings ()
        {
            return ValidateSaveSettings (true);
        }

        /// <summary>
        /// Returns false and marks the text box on the first error; otherwise returns true, and
        /// only then, with saveSettings true, copies the controls into the preferences and writes
        /// them. An empty destination is an error only when Save is checked, because the other
        /// options need no sequence; a non-empty text is always converted to a URI, and only with
        /// Save checked is the sequence checked for being signed or locked.
        /// </summary>
        private bool ValidateSaveSettings (bool saveSettings)
        {
            m_ErrorProvider.Clear ();

            if (!string.IsNullOrEmpty (m_TextBoxDestinationSequence.Text))
            {
                // Trimming writes back to the text box, so the user sees the exact text that is
                // checked and stored.
                m_TextBoxDestinationSequence.Text = m_TextBoxDestinationSequence.Text.Trim ();
            }

            Uri escapedSequenceUri = null;
            try
            {
                if (string.IsNullOrEmpty (m_TextBoxDestinationSequence.Text))
                {
                    if (m_RadioButtonStopSettingSave.Checked)
                    {
                        m_ErrorProvider.SetError (
                            m_TextBoxDestinationSequence, 
                            Properties.Resources.SequenceIsNotSpecified);
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        escapedSequenceUri = MonitorBaselineHelper.GetEscapedUri (m_TextBoxDestinationSequence.Text);
                    }
                    catch
                    {
                        // Any failure while building the URI is shown as an invalid vault path
                        // rather than with the exception's own message.
                        m_ErrorProvider.SetError (
                            m_TextBoxDestinationSequence,
                            Properties.Resources.SequenceVaultPathIsInvalid);
                        return false;
                    }

                    if (m_RadioButtonStopSettingSave.Checked)
                    {
                        MonitorBaselinePreferences.CheckDestinationSequence (escapedSequenceUri);
                    }
                }
            }
            catch (Exception exception)
            {
                // Shows the message of exceptions thrown by CheckDestinationSequence next to the
                // text box instead of letting them reach the caller.
                m_ErrorProvider.SetError (m_TextBoxDestinationSequence, exception.Message);
                return false;
            }

            if (saveSettings)
            {
                // Null when the text box is empty, so the stored destination is cleared.
                m_Preferences.DestinationSequenceUri = escapedSequenceUri;
                if (m_RadioButtonStopSettingSaveAs.Checked)
                {
                    MonitorBaselinePreferences.StopOption = MonitorBaselinePreferences.StopSetting.SaveAs;
                }
                else if (m_RadioButtonStopSettingSave.Checked)
                {
                    MonitorBaselinePreferences.StopOption = MonitorBaselinePreferences.StopSetting.Save;
                }
                else if (m_RadioButtonStopSettingNone.Checked)
                {
                    MonitorBaselinePreferences.StopOption = MonitorBaselinePreferences.StopSetting.None;
                }
                else
                {
                    // Reached only if no radio button is checked; the dialog then stores None and
                    // checks its button to match.
                    MonitorBaselinePreferences.StopOption = MonitorBaselinePreferences.StopSetting.None;
                    m_RadioButtonStopSettingNone.Checked = true;
                }

                // Saving the current width makes the next dialog open at the same width through
                // UpdateControls.
                MonitorBaselinePreferences.DialogWidth = Width;

                // Write also raises the events that make other preference instances re-read.
                m_Preferences.Write ();
            }

            return true;
        }

        /// <summary>
        /// CheckedChanged fires both for the button being checked and for the one being unchecked;
        /// testing Checked makes validation run once per change of option.
        /// </summary>
        private void OnRadioButtonStopSettingNoneCheckedChanged (object sender, EventArgs e)
        {
            if (m_RadioButtonStopSettingNone.Checked)
            {
                ValidateSettings ();
            }
        }

        private void OnRadioButtonStopSettingSaveCheckedChanged (object sender, EventArgs e)
        {
            if (m_RadioButtonStopSettingSave.Checked)
            {
                ValidateSettings ();
            }
        }

        private void OnRadioButtonStopSettingSaveAsCheckedChanged (object sender, EventArgs e)
        {
            if (m_RadioButtonStopSettingSaveAs.Checked)
            {
                ValidateSettings ();
            }
        }

        /// <summary>
        /// Never sets e.Cancel, so focus can always leave the text box even while an error is
        /// shown.
        /// </summary>
        private void OnDestinationSequenceValidating (object sender, System.ComponentModel.CancelEventArgs e)
        {
            ValidateSettings ();
        }

        /// <summary>
        /// The wait cursor covers the check and the write, and the finally block restores it even
        /// when an exception is reported. DialogResult is set only on success, which closes the
        /// modal dialog; otherwise it stays open with the errors visible.
        /// </summary>
        private void OnOK (object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            try
            {
                try
                {
                    if (SaveSettings ())
                    {
                        DialogResult = DialogResult.OK;
                    }
                }
                catch (Exception exception)
                {
                    ChromeleonExceptionHandler.ReportError (exception);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void OnSelectDestinationSequence (object sender, EventArgs e)
        {
            try
            {
                // Validates before the picker so errors in the current text show at once; the
                // current text is passed to the picker and, if the user picks a sequence, its
                // unescaped URI replaces the text and is checked again.
                ValidateSettings ();

                Uri sequenceUri = null;
                if (MonitorBaselineHelper.SelectSequence (
                    this,
                    m_Preferences.Instrument,
                    m_TextBoxDestinationSequence.Text,
                    out sequenceUri))
                {
                    m_TextBoxDestinationSequence.Text = Uri.UnescapeDataString (sequenceUri.ToString ());
                    ValidateSettings ();
                }
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError (exception);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose (bool disposing)
        {
            // components holds the error provider, so disposing it here releases that as well.
            if (disposing && components != null)
            {
                components.Dispose ();
            }
            base.Dispose (disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent ()
        {
            components = new System.ComponentModel.Container ();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (MonitorBaselinePreferencesForm));
            m_ButtonOK = new Button ();
            m_ButtonCancel = new Button ();
            m_GroupBoxStopSetting = new GroupBox ();
            m_ButtonSelectDestinationSequence = new Button ();
            m_RadioButtonStopSettingNone = new RadioButton ();
            m_TextBoxDestinationSequence = new TextBox ();
            m_RadioButtonStopSettingSave = new RadioButton ();
            m_RadioButtonStopSettingSaveAs = new RadioButton ();
            // Created with the container so it is disposed together with the form's components.
            m_ErrorProvider = new ErrorProvider (components);
            // Layout is suspended while controls are configured and added, and resumed at the end
            // so the form lays out once.
            m_GroupBoxStopSetting.SuspendLayout ();
            ((System.ComponentModel.ISupportInitialize) m_ErrorProvider).BeginInit ();
            SuspendLayout ();
            // 
            // m_ButtonOK
            // 
            resources.ApplyResources (m_ButtonOK, "m_ButtonOK");
            m_ButtonOK.Name = "m_ButtonOK";
            m_ButtonOK.UseVisualStyleBackColor = true;
            m_ButtonOK.Click += new EventHandler (OnOK);
            // 
            // m_ButtonCancel
            // 
            resources.ApplyResources (m_ButtonCancel, "m_ButtonCancel");
            // With validation off, pressing Cancel closes the dialog without running the text
            // box's Validating handler.
            m_ButtonCancel.CausesValidation = false;
            m_ButtonCancel.DialogResult = DialogResult.Cancel;
            m_ButtonCancel.Name = "m_ButtonCancel";
            m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_GroupBoxStopSetting
            // 
            resources.ApplyResources (m_GroupBoxStopSetting, "m_GroupBoxStopSetting");
            m_GroupBoxStopSetting.Controls.Add (m_ButtonSelectDestinationSequence);
            m_GroupBoxStopSetting.Controls.Add (m_RadioButtonStopSettingNone);
            m_GroupBoxStopSetting.Controls.Add (m_TextBoxDestinationSequence);
            m_GroupBoxStopSetting.Controls.Add (m_RadioButtonStopSettingSave);
            m_GroupBoxStopSetting.Controls.Add (m_RadioButtonStopSettingSaveAs);
            m_GroupBoxStopSetting.Name = "m_GroupBoxStopSetting";
            m_GroupBoxStopSetting.TabStop = false;
            // 
            // m_ButtonSelectDestinationSequence
            // 
            resources.ApplyResources (m_ButtonSelectDestinationSequence, "m_ButtonSelectDestinationSequence");
            m_ButtonSelectDestinationSequence.Name = "m_ButtonSelectDestinationSequence";
            m_ButtonSelectDestinationSequence.UseVisualStyleBackColor = true;
            m_ButtonSelectDestinationSequence.Click += new EventHandler (OnSelectDestinationSequence);
            // 
            // m_RadioButtonStopSettingNone
            // 
            resources.ApplyResources (m_RadioButtonStopSettingNone, "m_RadioButtonStopSettingNone");
            m_RadioButtonStopSettingNone.Name = "m_RadioButtonStopSettingNone";
            m_RadioButtonStopSettingNone.TabStop = true;
            m_RadioButtonStopSettingNone.UseVisualStyleBackColor = true;
            m_RadioButtonStopSettingNone.CheckedChanged += new EventHandler (OnRadioButtonStopSettingNoneCheckedChanged);
            // 
            // m_TextBoxDestinationSequence
            // 
            resources.ApplyResources (m_TextBoxDestinationSequence, "m_TextBoxDestinationSequence");
            m_TextBoxDestinationSequence.Name = "m_TextBoxDestinationSequence";
            m_TextBoxDestinationSequence.Validating += new System.ComponentModel.CancelEventHandler (OnDestinationSequenceValidating);
            // 
            // m_RadioButtonStopSettingSave
            // 
            resources.ApplyResources (m_RadioButtonStopSettingSave, "m_RadioButtonStopSettingSave");
            m_RadioButtonStopSettingSave.Name = "m_RadioButtonStopSettingSave";
            m_RadioButtonStopSettingSave.TabStop = true;
            m_RadioButtonStopSettingSave.UseVisualStyleBackColor = true;
            m_RadioButtonStopSettingSave.CheckedChanged += new EventHandler (OnRadioButtonStopSettingSaveCheckedChanged);
            // 
            // m_RadioButtonStopSettingSaveAs
            // 
            resources.ApplyResources (m_RadioButtonStopSettingSaveAs, "m_RadioButtonStopSettingSaveAs");
            m_RadioButtonStopSettingSaveAs.Name = "m_RadioButtonStopSettingSaveAs";
            m_RadioButtonStopSettingSaveAs.TabStop = true;
            m_RadioButtonStopSettingSaveAs.UseVisualStyleBackColor = true;
            m_RadioButtonStopSettingSaveAs.CheckedChanged += new EventHandler (OnRadioButtonStopSettingSaveAsCheckedChanged);
            // 
            // m_ErrorProvider
            // 
            m_ErrorProvider.ContainerControl = this;
            // 
            // MonitorBaselinePreferencesForm
            // 
            AcceptButton = m_ButtonOK;
            resources.ApplyResources (this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            // Escape presses the Cancel button, whose DialogResult of Cancel closes the dialog,
            // while AcceptButton makes Enter run OnOK.
            CancelButton = m_ButtonCancel;
            Controls.Add (m_ButtonOK);
            Controls.Add (m_ButtonCancel);
            Controls.Add (m_GroupBoxStopSetting);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "MonitorBaselinePreferencesForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            m_GroupBoxStopSetting.ResumeLayout (false);
            m_GroupBoxStopSetting.PerformLayout ();
            ((System.ComponentModel.ISupportInitialize) m_ErrorProvider).EndInit ();
            ResumeLayout (false);
        }

        #endregion
    }
}
