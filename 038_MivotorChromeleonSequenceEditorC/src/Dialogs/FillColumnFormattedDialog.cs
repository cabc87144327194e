/*
 * Shows the column-fill dialog and round-trips a FillColumnRenumberParameters object through its
 * controls. The constructor loads the stored parameters, OnLoad copies them into the controls, and
 * OnOk copies the control values back. Callers read the edited object through the
 * FillColumnRenumberParameters property after the dialog closes. The radio buttons choose between
 * copy mode and renumber mode, and OnUseTemplateCheckedChanged enables the template and numbering
 * controls only in renumber mode.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;

namespace Mivotor.Chromeleon.SequenceEditorControl.Dialogs
{
    internal partial class FillColumnFormattedDialog : Form
    {
        #region Data Members

        private readonly string m_Name;
        private readonly string m_CellValue;

        /// <summary>
        /// Replaced in the constructor by the loaded instance, so after construction this always
        /// holds the result of Load().
        /// </summary>
        private readonly FillColumnRenumberParameters m_FillColumnRenumberParameters = new FillColumnRenumberParameters();

        private bool m_SaveAsDefault;

        #endregion

        #region Construction

        /// <summary>
        /// InitializeComponent runs first so the controls exist before OnLoad fills them; name is
        /// used only in the window caption.
        /// </summary>
        public FillColumnFormattedDialog( string name, string cellValue )
        {
            InitializeComponent();
            m_Name = name;
            m_CellValue = cellValue;

            //Load previous state
            m_FillColumnRenumberParameters = FillColumnRenumberParameters.Load();
        }

        #endregion

        #region Public Properties

        public FillColumnRenumberParameters FillColumnRenumberParameters
        {
            get { return m_FillColumnRenumberParameters; }
        }

        public int Start
        {
            get { return FillColumnRenumberParameters.Start; }
            private set { FillColumnRenumberParameters.Start = value; }
        }

        public bool SaveAsDefault
        {
            get
            {
                return m_SaveAsDefault;
            }

            private set
            {
                m_SaveAsDefault = value;
            }
        }

        #endregion

        #region Event Handling

        private void OnLoad( object sender, EventArgs e )
        {
            m_ColumnFillTemplateFormatChooser.Context = FillFormatsLoader.ItemFilter.SequenceEditor;

            // Setting Checked raises CheckedChanged when the value changes, which runs
            // OnUseTemplateCheckedChanged and sets the enabled state.
            m_RadioButtonCopy.Checked = !FillColumnRenumberParameters.Renumber;
            m_RadioButtonUseTemplate.Checked = FillColumnRenumberParameters.Renumber;

            // NumericUpDown.Value throws if the value is outside Minimum..Maximum, so loaded
            // values must be 1..9999 for Repeat and -9999..9999 for Step and Start.
            m_NumericUpDownRepeat.Value = Convert.ToDecimal(FillColumnRenumberParameters.Interval, CultureInfo.CurrentCulture);
            m_NumericUpDownStep.Value = Convert.ToDecimal(FillColumnRenumberParameters.Step, CultureInfo.CurrentCulture);
            m_NumericUpDownStart.Value = Convert.ToDecimal(Start, CultureInfo.CurrentCulture);
            // An empty or null stored template falls back to the current cell value.
            m_TextBoxTemplateFormat.Text = string.IsNullOrEmpty(FillColumnRenumberParameters.Template) ? m_CellValue : FillColumnRenumberParameters.Template;

            m_ColumnFillTemplateFormatChooser.Format += OnFormatSelection;
            Text = string.Format(CultureInfo.CurrentCulture, Resources.ColumnFillDialogCaptionFormat, m_Name);
        }

        private void OnUseTemplateCheckedChanged( object sender, EventArgs e )
        {
            FillColumnRenumberParameters.Renumber = ( ( RadioButton )sender ).Checked;
            m_TextBoxTemplateFormat.Enabled = FillColumnRenumberParameters.Renumber;
            m_ColumnFillTemplateFormatChooser.Enabled = FillColumnRenumberParameters.Renumber;

            m_LabelStart.Enabled = FillColumnRenumberParameters.Renumber;
            m_LabelStep.Enabled = FillColumnRenumberParameters.Renumber;
            m_LabeRepeat.Enabled = FillColumnRenumberParameters.Renumber;
            m_NumericUpDownRepeat.Enabled = FillColumnRenumberParameters.Renumber;
            m_NumericUpDownStart.Enabled = FillColumnRenumberParameters.Renumber;
            m_NumericUpDownStep.Enabled = FillColumnRenumberParameters.Renumber;
        }

        /// <summary>
        /// Appends the chosen format to the end of the text, not at the caret: "abc" plus a
        /// selected "X" gives "abcX".
        /// </summary>
        private void OnFormatSelection( object sender, Mivotor.Common.Utilities.DataEventArgs<string> e )
        {
            m_TextBoxTemplateFormat.Text += e.Data;
        }

        /// <summary>
        /// Runs before the dialog closes with OK; it updates the in-memory parameters even when
        /// nothing is saved, so the caller still sees the edits.
        /// </summary>
        private void OnOk( object sender, EventArgs e )
        {
            FillColumnRenumberParameters.Renumber = m_RadioButtonUseTemplate.Checked;

            FillColumnRenumberParameters.Interval = Convert.ToInt32(m_NumericUpDownRepeat.Value, CultureInfo.CurrentCulture);
            FillColumnRenumberParameters.Step = Convert.ToInt32(m_NumericUpDownStep.Value, CultureInfo.CurrentCulture);
            Start = Convert.ToInt32(m_NumericUpDownStart.Value, CultureInfo.CurrentCulture);
            SaveAsDefault = m_CheckBoxSaveAsDefault.Checked;

            FillColumnRenumberParameters.Template = m_TextBoxTemplateFormat.Text;
            // Only a checked "save as default" box persists the values for the next Load().
            if (SaveAsDefault)
            {
                //Save for subsequent usage
                FillColumnRenumberParameters.Save(FillColumnRenumberParameters);
            }
        }

        #endregion

        #region Control Event Handling

        /// <summary>
        /// Selects the whole text on entry, so typing replaces the old number instead of inserting
        /// into it.
        /// </summary>
        private void OnNumericUpDownEnter( object sender, EventArgs e )
        {
            var nud = sender as NumericUpDown;
            nud.Select( 0, nud.Text.Length );
        }

        #endregion
    }
}
