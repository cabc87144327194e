/*
 * Shows a modal Windows Forms dialog for filling a sequence column, either by renumbering from a
 * start position with a step and injection count, or by copying. The constructor loads stored
 * parameters and checks the start index. OnLoad copies those values into the controls and fills
 * the position list from the discrete value collection. OnOK reads the controls back into the
 * parameters and saves them only if the user asked to. Callers read FillColumnRenumberParameters,
 * Start and SaveAsDefault after the dialog closes. The rack-layout flag picks between tray and
 * vial spinners and a list of named positions.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;

namespace Mivotor.Chromeleon.SequenceEditorControl.Dialogs
{
    internal class FillColumnRenumberDialog : Form
    {
        private int m_Start;
        private readonly string m_Name;
        private readonly bool m_RackMustHaveLayout;
        private bool m_SaveAsDefault;
        /// <summary>
        /// Named positions whose enumeration order defines the index stored in Start.
        /// </summary>
        private IDiscreteValueCollection<double> m_DiscreteValueCollection;

        private IContainer components;
        private Button m_ButtonOk;
        private Button m_ButtonCancel;
        private GroupBox m_GroupBoxFillMode;
        private RadioButton m_RadioButtonRenumber;
        private RadioButton m_RadioButtonCopy;
        private Label m_LabelStart;
        private NumericUpDown m_NumericUpDownInjections;
        private NumericUpDown m_NumericUpDownStep;
        private CheckBox m_CheckBoxSaveAsDefault;
        private Label m_LabelStep;
        private Label m_LabelInjections;
        private Label m_LabelVial;
        private NumericUpDown m_NumericUpDownStartTray;
        private Label m_LabelStartTray;
        private NumericUpDown m_NumericUpDownVial;
        private DomainUpDown m_DomainUpDown;
        private ErrorProvider m_ErrorProvider;
        private SimpleHelpManagerProvider m_SimpleHelpManagerProvider;

        public FillColumnRenumberParameters FillColumnRenumberParameters
        {
            get { return m_FillColumnRenumberParameters; }
        }

        public bool SaveAsDefault
        {
            get { return m_SaveAsDefault; }
            private set { m_SaveAsDefault = value; }
        }

        public int Start
        {
            get { return m_Start; }
            private set { m_Start = value; }
        }

        /// <summary>
        /// The injection count is stored in the parameters' Interval field, not in a field of its
        /// own.
        /// </summary>
        private int Injections
        {
            get => FillColumnRenumberParameters.Interval;
            set => FillColumnRenumberParameters.Interval = value;
        }

        /// <summary>
        /// This initial instance is replaced in the constructor by the loaded parameters.
        /// </summary>
        private readonly FillColumnRenumberParameters m_FillColumnRenumberParameters = new FillColumnRenumberParameters();

        public FillColumnRenumberDialog(string name, int start, bool rackMustHaveLayout, IDiscreteValueCollection<double> discreteValueCollection)
        {
            // InitializeComponent must run first, because the start check below uses
            // m_RadioButtonCopy and m_ErrorProvider.
            InitializeComponent();

            m_FillColumnRenumberParameters = FillColumnRenumberParameters.Load();
            if (start < 0)
            {
                // invalid start, disable "Copy" option
                m_RadioButtonCopy.Enabled = false;
                m_ErrorProvider.SetError(m_RadioButtonCopy, Resources.InvalidSourcePosition);
                // A negative start such as -1 becomes 0, and the disabled Copy button shows an
                // error icon.
                start = 0;
            }
            Start = start;
            m_Name = name;
            m_RackMustHaveLayout = rackMustHaveLayout;
            m_DiscreteValueCollection = discreteValueCollection;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Renumber is forced when Copy is disabled. When this assignment changes Checked, the
            // CheckedChanged handler writes Renumber back and enables the matching controls.
            m_RadioButtonRenumber.Checked = FillColumnRenumberParameters.Renumber || !m_RadioButtonCopy.Enabled;
            m_RadioButtonCopy.Checked = !m_RadioButtonRenumber.Checked;
            // The stored Interval and Step must lie within 1..999, the spinner range set in
            // InitializeComponent, because NumericUpDown.Value rejects values outside Minimum and
            // Maximum.
            m_NumericUpDownInjections.Value = Convert.ToDecimal(Injections, CultureInfo.CurrentCulture);
            m_NumericUpDownStep.Value = Convert.ToDecimal(FillColumnRenumberParameters.Step, CultureInfo.CurrentCulture);
            Text = string.Format(CultureInfo.CurrentCulture, Resources.ColumnFillDialogCaptionFormat, m_Name);
            SetRackLayoutVisibility();

            foreach (var discreteValue in m_DiscreteValueCollection)
            {
                // Entries with blank names are skipped, so a position in the list need not equal
                // the index in the collection. For that reason OnOK matches by name.
                if (discreteValue.Name is null || discreteValue.Name.Length <= 0)
                {
                    continue;
                }
                m_DomainUpDown.Items.Add(discreteValue.Name);
            }
            // Autosampler dropdown items are sorted in reverse order in context menu
            m_DomainUpDown.Items.Reverse();
            {
                // Selects by collection index. Start 2 selects the third entry's name; an index
                // past the end returns null and leaves nothing selected.
                var val = m_DiscreteValueCollection.ElementAtOrDefault(Start);
                if (val != null)
                {
                    m_DomainUpDown.SelectedItem = val.Name;
                }
            }

        }

        /// <summary>
        /// Only one way of entering a start is visible: tray and vial spinners when a layout is
        /// required, otherwise the named-position list.
        /// </summary>
        private void SetRackLayoutVisibility()
        {
            m_DomainUpDown.Visible = !m_RackMustHaveLayout;
            m_LabelStart.Visible = !m_RackMustHaveLayout;
            m_NumericUpDownStartTray.Visible = m_RackMustHaveLayout;
            m_LabelStartTray.Visible = m_RackMustHaveLayout;
            m_LabelVial.Visible = m_RackMustHaveLayout;
            m_NumericUpDownVial.Visible = m_RackMustHaveLayout;
        }

        private void OnRadioButtonRenumberCheckedChanged(object sender, EventArgs e)
        {
            // Runs on both check and uncheck, so choosing Copy also comes here and stores false.
            FillColumnRenumberParameters.Renumber = ((RadioButton) sender).Checked;
            // disable start selection in case of "copy" mode
            if (m_RackMustHaveLayout)
            {
                m_NumericUpDownStartTray.Enabled = FillColumnRenumberParameters.Renumber;
                m_LabelStartTray.Enabled = FillColumnRenumberParameters.Renumber;
                m_LabelVial.Enabled = FillColumnRenumberParameters.Renumber;
                m_NumericUpDownVial.Enabled = FillColumnRenumberParameters.Renumber;
            }
            else
            {
                m_DomainUpDown.Enabled = FillColumnRenumberParameters.Renumber;
                m_LabelStart.Enabled = FillColumnRenumberParameters.Renumber;
            }
            m_NumericUpDownInjections.Enabled = FillColumnRenumberParameters.Renumber;
            m_NumericUpDownStep.Enabled = FillColumnRenumberParameters.Renumber;
            m_LabelInjections.Enabled = FillColumnRenumberParameters.Renumber;
            m_LabelStep.Enabled = FillColumnRenumberParameters.Renumber;

        }

        /// <summary>
        /// Start changes only when the selected name matches an entry, compared ordinally and
        /// ignoring case. The index counts every entry, including blank ones. For example, with
        /// entries [A, "", C] and selection "c", Start becomes 2.
        /// </summary>
        private void OnOK(object sender, EventArgs e)
        {
            SaveAsDefault = m_CheckBoxSaveAsDefault.Checked;
            string selectedItemName = m_DomainUpDown.SelectedItem != null
                                          ? m_DomainUpDown.SelectedItem.ToString()
                                          : string.Empty;

            if (!string.IsNullOrEmpty(selectedItemName))
            {
                var index = 0;
                foreach (var discreteValue in m_DiscreteValueCollection)
                {
                    if (string.Equals(discreteValue.Name, selectedItemName, StringComparison.OrdinalIgnoreCase))
                    {
                        Start = index;
                        break;
                    }
                    index++;
                }
            }
            FillColumnRenumberParameters.Start = Start;
            // Step and Interval are taken from the spinners whether or not Renumber is chosen.
            FillColumnRenumberParameters.Step = Convert.ToInt32(m_NumericUpDownStep.Value, CultureInfo.CurrentCulture);
            Injections = Convert.ToInt32(m_NumericUpDownInjections.Value, CultureInfo.CurrentCulture);
            if (SaveAsDefault)
            {
                // Without the checkbox, the changes stay in this instance for the caller only.
                FillColumnRenumberParameters.Save(FillColumnRenumberParameters);
            }
        }

        /// <summary>
        /// Cancelling keeps focus in the list while its text is empty or names no entry. The Cancel
        /// button has CausesValidation off, so it can still close the dialog.
        /// </summary>
        private void OnDomainUpDownStartValidating(object sender, CancelEventArgs e)
        {
            string errorText = null;
            if (string.IsNullOrEmpty(m_DomainUpDown.Text) || m_DiscreteValueCollection.FindByName(m_DomainUpDown.Text) is null)
            {
                errorText = Resources.InvalidAutosamplerPositionEntry;
                e.Cancel = true;
            }
            m_ErrorProvider.SetError((Control)sender, errorText);
        }

        private void OnDomainUpDownSelectedItemChanged(object sender, EventArgs e)
        {
            // Typed text such as "a1" is first tried as "A1". If no item matches, SelectedItem
            // stays null and the raw text is tried instead.
            var tempText = m_DomainUpDown.Text.ToUpper(CultureInfo.CurrentCulture);
            m_DomainUpDown.SelectedItem = tempText;

            if (m_DomainUpDown.SelectedItem is null)
            {
                m_DomainUpDown.SelectedItem = m_DomainUpDown.Text.ToString(CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// The components container owns the error provider and the help provider, so both are
        /// released here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts and placement come from the form's resources. The injection and step spinners are
        /// limited to 1..999, and OK and Cancel are wired as the accept and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FillColumnRenumberDialog));
            this.m_ButtonOk = new Button();
            this.m_ButtonCancel = new Button();
            this.m_GroupBoxFillMode = new GroupBox();
            this.m_DomainUpDown = new DomainUpDown();
            this.m_NumericUpDownVial = new NumericUpDown();
            this.m_LabelVial = new Label();
            this.m_NumericUpDownStartTray = new NumericUpDown();
            this.m_LabelStartTray = new Label();
            this.m_LabelInjections = new Label();
            this.m_LabelStep = new Label();
            this.m_CheckBoxSaveAsDefault = new CheckBox();
            this.m_NumericUpDownInjections = new NumericUpDown();
            this.m_NumericUpDownStep = new NumericUpDown();
            this.m_LabelStart = new Label();
            this.m_RadioButtonRenumber = new RadioButton();
            this.m_RadioButtonCopy = new RadioButton();
            this.m_ErrorProvider = new ErrorProvider(this.components);
            this.m_SimpleHelpManagerProvider = new SimpleHelpManagerProvider(this.components);
            this.m_GroupBoxFillMode.SuspendLayout();
            ((ISupportInitialize)(this.m_NumericUpDownVial)).BeginInit();
            ((ISupportInitialize)(this.m_NumericUpDownStartTray)).BeginInit();
            ((ISupportInitialize)(this.m_NumericUpDownInjections)).BeginInit();
            ((ISupportInitialize)(this.m_NumericUpDownStep)).BeginInit();
            ((ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ButtonOk
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonOk, HelpTopicId.None);
            this.m_ButtonOk.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.m_ButtonOk, "m_ButtonOk");
            this.m_ButtonOk.Name = "m_ButtonOk";
            this.m_ButtonOk.UseVisualStyleBackColor = true;
            this.m_ButtonOk.Click += new EventHandler(this.OnOK);
            // 
            // m_ButtonCancel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ButtonCancel, HelpTopicId.None);
            this.m_ButtonCancel.CausesValidation = false;
            this.m_ButtonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.m_ButtonCancel, "m_ButtonCancel");
            this.m_ButtonCancel.Name = "m_ButtonCancel";
            this.m_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // m_GroupBoxFillMode
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GroupBoxFillMode, HelpTopicId.None);
            this.m_GroupBoxFillMode.Controls.Add(this.m_DomainUpDown);
            this.m_GroupBoxFillMode.Controls.Add(this.m_NumericUpDownVial);
            this.m_GroupBoxFillMode.Controls.Add(this.m_LabelVial);
            this.m_GroupBoxFillMode.Controls.Add(this.m_NumericUpDownStartTray);
            this.m_GroupBoxFillMode.Controls.Add(this.m_LabelStartTray);
            this.m_GroupBoxFillMode.Controls.Add(this.m_LabelInjections);
            this.m_GroupBoxFillMode.Controls.Add(this.m_LabelStep);
            this.m_GroupBoxFillMode.Controls.Add(this.m_CheckBoxSaveAsDefault);
            this.m_GroupBoxFillMode.Controls.Add(this.m_NumericUpDownInjections);
            this.m_GroupBoxFillMode.Controls.Add(this.m_NumericUpDownStep);
            this.m_GroupBoxFillMode.Controls.Add(this.m_LabelStart);
            this.m_GroupBoxFillMode.Controls.Add(this.m_RadioButtonRenumber);
            this.m_GroupBoxFillMode.Controls.Add(this.m_RadioButtonCopy);
            resources.ApplyResources(this.m_GroupBoxFillMode, "m_GroupBoxFillMode");
            this.m_GroupBoxFillMode.Name = "m_GroupBoxFillMode";
            this.m_GroupBoxFillMode.TabStop = false;
            // 
            // m_DomainUpDown
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_DomainUpDown, HelpTopicId.None);
            resources.ApplyResources(this.m_DomainUpDown, "m_DomainUpDown");
            this.m_DomainUpDown.Name = "m_DomainUpDown";
            this.m_DomainUpDown.SelectedItemChanged += new EventHandler(this.OnDomainUpDownSelectedItemChanged);
            this.m_DomainUpDown.Validating += new CancelEventHandler(this.OnDomainUpDownStartValidating);
            // 
            // m_NumericUpDownVial
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_NumericUpDownVial, HelpTopicId.None);
            resources.ApplyResources(this.m_NumericUpDownVial, "m_NumericUpDownVial");
            this.m_NumericUpDownVial.Name = "m_NumericUpDownVial";
            // 
            // m_LabelVial
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelVial, HelpTopicId.None);
            resources.ApplyResources(this.m_LabelVial, "m_LabelVial");
            this.m_LabelVial.Name = "m_LabelVial";
            // 
            // m_NumericUpDownStartTray
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_NumericUpDownStartTray, HelpTopicId.None);
            resources.ApplyResources(this.m_NumericUpDownStartTray, "m_NumericUpDownStartTray");
            this.m_NumericUpDownStartTray.Name = "m_NumericUpDownStartTray";
            // 
            // m_LabelStartTray
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelStartTray, HelpTopicId.None);
            resources.ApplyResources(this.m_LabelStartTray, "m_LabelStartTray");
            this.m_LabelStartTray.Name = "m_LabelStartTray";
            // 
            // m_LabelInjections
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelInjections, HelpTopicId.None);
            resources.ApplyResources(this.m_LabelInjections, "m_LabelInjections");
            this.m_LabelInjections.Name = "m_LabelInjections";
            // 
            // m_LabelStep
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelStep, HelpTopicId.None);
            resources.ApplyResources(this.m_LabelStep, "m_LabelStep");
            this.m_LabelStep.Name = "m_LabelStep";
            // 
            // m_CheckBoxSaveAsDefault
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CheckBoxSaveAsDefault, HelpTopicId.None);
            resources.ApplyResources(this.m_CheckBoxSaveAsDefault, "m_CheckBoxSaveAsDefault");
            this.m_CheckBoxSaveAsDefault.Name = "m_CheckBoxSaveAsDefault";
            this.m_CheckBoxSaveAsDefault.UseVisualStyleBackColor = true;
            // 
            // m_NumericUpDownInjections
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_NumericUpDownInjections, HelpTopicId.None);
            resources.ApplyResources(this.m_NumericUpDownInjections, "m_NumericUpDownInjections");
            this.m_NumericUpDownInjections.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.m_NumericUpDownInjections.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.m_NumericUpDownInjections.Name = "m_NumericUpDownInjections";
            this.m_NumericUpDownInjections.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // m_NumericUpDownStep
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_NumericUpDownStep, HelpTopicId.None);
            resources.ApplyResources(this.m_NumericUpDownStep, "m_NumericUpDownStep");
            this.m_NumericUpDownStep.Maximum = new decimal(new int[] { 999, 0, 0, 0 });
            this.m_NumericUpDownStep.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.m_NumericUpDownStep.Name = "m_NumericUpDownStep";
            this.m_NumericUpDownStep.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // m_LabelStart
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelStart, HelpTopicId.None);
            resources.ApplyResources(this.m_LabelStart, "m_LabelStart");
            this.m_LabelStart.Name = "m_LabelStart";
            // 
            // m_RadioButtonRenumber
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_RadioButtonRenumber, HelpTopicId.None);
            resources.ApplyResources(this.m_RadioButtonRenumber, "m_RadioButtonRenumber");
            this.m_RadioButtonRenumber.Name = "m_RadioButtonRenumber";
            this.m_RadioButtonRenumber.TabStop = true;
            this.m_RadioButtonRenumber.UseVisualStyleBackColor = true;
            this.m_RadioButtonRenumber.CheckedChanged += new EventHandler(this.OnRadioButtonRenumberCheckedChanged);
            // 
            // m_RadioButtonCopy
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_RadioButtonCopy, HelpTopicId.None);
            resources.ApplyResources(this.m_RadioButtonCopy, "m_RadioButtonCopy");
            this.m_RadioButtonCopy.Name = "m_RadioButtonCopy";
            this.m_RadioButtonCopy.TabStop = true;
            this.m_RadioButtonCopy.UseVisualStyleBackColor = true;
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // FillColumnRenumberDialog
            // 
            this.AcceptButton = this.m_ButtonOk;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, HelpTopicId.FillColumnRenumberDialog);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.m_ButtonCancel;
            this.Controls.Add(this.m_GroupBoxFillMode);
            this.Controls.Add(this.m_ButtonCancel);
            this.Controls.Add(this.m_ButtonOk);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FillColumnRenumberDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.OnLoad);
            this.m_GroupBoxFillMode.ResumeLayout(false);
            this.m_GroupBoxFillMode.PerformLayout();
            ((ISupportInitialize)(this.m_NumericUpDownVial)).EndInit();
            ((ISupportInitialize)(this.m_NumericUpDownStartTray)).EndInit();
            ((ISupportInitialize)(this.m_NumericUpDownInjections)).EndInit();
            ((ISupportInitialize)(this.m_NumericUpDownStep)).EndInit();
            ((ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
