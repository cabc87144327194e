namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Common.Controls;
    using Syncfusion.Windows.Forms.Tools;
    using Mivotor.Chromeleon.Common.DataTypes;


    /// <summary>
    /// Control to show or edit the name of a spectral field.
    /// </summary>
    public partial class SpectralFieldNameControl : UserControl
    {
        /// <summary>
        /// Gets and sets IsManualStep.
        /// </summary>
        public bool IsManualStep
        {
            get
            {
                return this.m_IsManualStep;
            }
            set
            {
                // Switching modes only changes the visible card. Text is not copied between the
                // label and the combo box, so set OriginalSpectralFieldName after choosing the
                // mode.
                this.m_IsManualStep = value;
                this.SetCard();
            }
        }

        /// <summary>
        /// Gets and sets Injection.
        /// </summary>
        public IInjection Injection { get; set; }

        /// <summary>
        /// Gets and sets the original spectral field name.
        /// </summary>
        public string OriginalSpectralFieldName
        {
            get
            {
                if (this.m_IsManualStep == false)
                {
                    return this.m_ComboBoxFieldName.Text;
                }
                else
                {
                    return this.m_LabelFieldName.Text;
                }
            }
            set
            {
                if (this.m_IsManualStep)
                {
                    this.m_LabelFieldName.Text = value;
                }
                else
                {
                    this.m_ComboBoxFieldName.Text = value;
                }
            }
        }

        /// <summary>
        /// The event is fired when the spectral field name has been changed.
        /// </summary>
        public event EventHandler SpectralFieldNameChanged;

        /// <summary>
        /// Fired when the list of spectral field names is needed.
        /// </summary>
        public event EventHandler GetSpectralFieldList;

        private bool m_IsManualStep;

        /// <summary>
        /// SpectralFieldNameControl
        /// </summary>
        public SpectralFieldNameControl()
        {
            this.InitializeComponent();
            // Must follow InitializeComponent, because SetCard uses the card layout created there.
            // The control starts on the fixed-text card.
            this.IsManualStep = true;
        }

        /// <summary>
        /// SpectralFieldNameControl
        /// </summary>
        /// <param name="isManualStep">IsManualStep</param>
        public SpectralFieldNameControl(bool isManualStep)
            : this()
        {
            this.IsManualStep = isManualStep;
        }

        /// <summary>
        /// Shows the card matching the step mode.
        /// </summary>
        private void SetCard()
        {
            // These names must match the card names the resources give the label and the combo
            // box.
            this.m_CardLayoutFieldName.Show(this.m_IsManualStep ? "Card1" : "Card2");
        }

        /// <summary>
        /// ValidateFieldName
        /// </summary>
        /// <returns>bool</returns>
        private bool ValidateFieldName()
        {
            string inputText = this.m_ComboBoxFieldName.Text;
            // A null or empty name gets its own message and skips the string type check.
            if (string.IsNullOrEmpty(inputText))
            {
                this.m_errorProvider.SetError(this.m_ComboBoxFieldName, Properties.Resources.ErrorEmptyName);
                return false;
            }
            
            TypeString stringType = new TypeString(255, this.m_ComboBoxFieldName.Text, false, true, false);
            Mivotor.Chromeleon.Common.DataTypes.StringValue taskName = new Common.DataTypes.StringValue(stringType);

            ParseResult result = taskName.Validate(inputText);
            if (!result.Success)
            {
                this.m_errorProvider.SetError(this.m_ComboBoxFieldName, result.Message);
                return false;
            }

            // Setting an empty string clears the error icon.
            this.m_errorProvider.SetError(this.m_ComboBoxFieldName, string.Empty);
            return true;
        }

        /// <summary>
        /// On Field Name Changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void OnFieldNameChanged(object sender, EventArgs e)
        {
            // Only the editable combo box is validated. The event is raised in both modes, even
            // while the name is invalid.
            if (this.m_IsManualStep == false)
            {
                this.ValidateFieldName();
            }

            EventHandler handler = this.SpectralFieldNameChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// OnFieldNameValidating
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">CancelEventArgs</param>
        private void OnFieldNameValidating(object sender, CancelEventArgs e)
        {
            // Cancelling keeps focus in the combo box until the name is valid.
            if (this.m_IsManualStep == false && this.ValidateFieldName() == false)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// On SpectralFieldName Control Layout
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">LayoutEventArgs</param>
        private void OnSpectralFieldNameControlLayout(object sender, LayoutEventArgs e)
        {
            // Suspended so that resizing the children does not start nested layout passes.
            this.SuspendLayout();

            // Panel
            this.m_PanelOriginalChannel.Width = this.Width;

            // Leaves room for the error icon on the right. For example, a width of 200, an icon of
            // 16 and padding of 0 gives 184.
            this.m_ComboBoxFieldName.Width = this.Width - this.m_errorProvider.Icon.Width - this.m_errorProvider.GetIconPadding(this.m_ComboBoxFieldName);

            this.ResumeLayout();
        }

        /// <summary>
        /// On ComboBox FieldName Enter
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void OnComboBoxFieldNameEnter(object sender, EventArgs e)
        {
            // The list is requested on enter and again on drop-down, so it is current whenever the
            // name is edited. A handler can answer by calling SetSpectralFieldList.
            if (this.GetSpectralFieldList != null)
            {
                this.GetSpectralFieldList(this, new EventArgs());
            }
        }

        /// <summary>
        /// On ComboBoxFieldName DropDown.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">EventArgs</param>
        private void OnComboBoxFieldNameDropDown(object sender, EventArgs e)
        {
            if (this.GetSpectralFieldList != null)
            {
                this.GetSpectralFieldList(this, new EventArgs());
            }
        }

        /// <summary>
        /// SetSpectralFieldList
        /// </summary>
        /// <param name="actionSpectralFieldList">actionSpectralFieldList</param>
        public void SetSpectralFieldList(List<string> actionSpectralFieldList)
        {
            // Binding a new data source can change the text, so the typed name is saved and
            // restored afterwards.
            var selText = this.m_ComboBoxFieldName.Text;
            this.m_ComboBoxFieldName.DataSource = actionSpectralFieldList;
            this.m_ComboBoxFieldName.Text = selText;
        }
    }
}
