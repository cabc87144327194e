using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.RawData;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog
{
    /// <summary>
    /// <p>
    ///   Control, allowing users to select and modify the spectrum filter.
    /// </p>
    /// </summary>
    public class SpectrumFilterControl : UserControl
    {
        #region events
        /// <summary>
        /// The event is backed by a private delegate so that RaiseFilterChanged can check for
        /// subscribers and hold the event back while the UI is being refreshed from the model.
        /// </summary>
        public event EventHandler FilterChanged
        {
            add { m_FilterChangedHandler += value; }
            remove { m_FilterChangedHandler -= value; }
        }
        #endregion events

        #region c'tor
        /// <summary>
        ///   Creates a new instance.
        /// </summary>
        public SpectrumFilterControl()
        {
            // Model is still null here. The designer code checks the two Any buttons before it
            // attaches the GroupCheckChanged handlers, so no handler reaches the model during this
            // call.
            InitializeComponent();

            // The tags must be set before the first Update, because CheckRadioButtonWithTag picks
            // buttons by comparing their tags with model values. The Any buttons carry the empty
            // string, which matches a model with no restriction.
            SetTagValuesOfScanTypeRadioButtons();
            SetTagValuesOfPhotomultiplierRadioButtons();

            // Update(string.Empty) fills every part of the UI from the new model. The subscription
            // comes afterwards, so only later changes go through Model_PropertyChanged.
            Model = new SpectrumFilterViewModel();
            Update(string.Empty);
            Model.PropertyChanged += Model_PropertyChanged;
        }

        /// <summary>
        ///   Sets the tag values of the radio buttons that allow to set the scan type.
        /// </summary>
        private void SetTagValuesOfScanTypeRadioButtons()
        {
            m_ScanTypeAnyRadioButton.Tag = SpectrumFilterViewModel.Any;
            m_ScanTypeEmissionRadioButton.Tag = SpectrumFilterViewModel.ScanType_Emission;
            m_ScanTypeExcitationRadioButton.Tag = SpectrumFilterViewModel.ScanType_Excitation;
            m_ScanTypeSynchronousRadioButton.Tag = SpectrumFilterViewModel.ScanType_Synchronous;
        }

        /// <summary>
        ///   Sets the tag values of the radio buttons that allow to set the photomultiplier setting.
        /// </summary>
        private void SetTagValuesOfPhotomultiplierRadioButtons()
        {
            m_PhotomultiplierAnyRadioButton.Tag = SpectrumFilterViewModel.Any;
            m_PhotomultplierPMT1RadioButton.Tag = SpectrumFilterViewModel.Photomultiplier_PMT1;
            m_PhotomultplierPMT2RadioButton.Tag = SpectrumFilterViewModel.Photomultiplier_PMT2;
        }
        #endregion c'tor

        #region properties
        /// <summary>
        ///   Model data.
        /// </summary>
        private SpectrumFilterViewModel Model { get; set; }
        #endregion

        #region UI
        /// <summary>
        ///   Updates the UI from the model.
        /// </summary>
        /// <param name="propertyName">
        ///   name of the property that changed, or empty if unknown.
        /// </param>
        private void Update(string propertyName)
        {
            // While this flag is set, control writes that come back into the model through
            // GroupCheckChanged or TextChanged do not raise FilterChanged.
            m_UpdatingFromModel = true;
            if (RequiresUpdate(propertyName, SpectrumFilterViewModel.PropertyInvariantAdditionalSettings))
            {
                // Setting Text raises TextChanged, which writes the same string back to the model.
                // The model setter ignores equal values, and that ends the cycle.
                m_MoreOptionsTextBox.Text = Model.InvariantAdditionalSettings;
            }
            if (RequiresUpdate(propertyName, SpectrumFilterViewModel.PropertyAllowPhotomultiplierSetting))
            {
                bool allow = Model.AllowPhotomultiplierSetting;
                m_PhotomultiplierPanel.Enabled = allow;
                m_PhotomultiplierLabel.Enabled = allow;
            }
            if (RequiresUpdate(propertyName, SpectrumFilterViewModel.PropertyPhotomultiplier))
            {
                CheckRadioButtonWithTag(m_PhotomultiplierPanel, Model.Photomultiplier);
            }
            if (RequiresUpdate(propertyName, SpectrumFilterViewModel.PropertyScanType))
            {
                CheckRadioButtonWithTag(m_ScanTypePanel, Model.ScanType);
            }
            m_UpdatingFromModel = false;
        }

        /// <summary>
        ///   Determines, if the property requires an update of the UI.
        /// </summary>
        /// <param name="propertyName">
        ///   name of the changed property, or empty, if unknown.
        /// </param>
        /// <param name="expectedName">
        ///   name of the property, that requires an update.
        /// </param>
        /// <returns>
        ///   <c>true</c> if the specified name matches the changed property name,
        ///   otherwise <c>false</c>.
        /// </returns>
        private bool RequiresUpdate(string propertyName, string expectedName)
        {
            // A null or empty name means the changed property is unknown, so every section is
            // refreshed.
            return string.IsNullOrEmpty(propertyName) || (propertyName == expectedName);
        }

        /// <summary>
        ///   Sets the check state of the radio button that has the given value.
        /// </summary>
        /// <param name="parentControl">
        ///   container, that contains the radio buttons.
        /// </param>
        /// <param name="value">
        ///   value specifying the radio button to check. This value is compared to the
        ///   radio buttons tag value. 
        /// </param>
        private void CheckRadioButtonWithTag(Panel parentControl, string value)
        {
            foreach (Control control in parentControl.Controls)
            {
                RadioButtonAdv button = control as RadioButtonAdv;
                if (button != null)
                {
                    string tag = button.Tag as string;
                    // Every button in the panel is assigned, so a value that matches no tag leaves
                    // the whole group unchecked. The match ignores case, so a model value of
                    // emission still checks the Emission button.
                    button.Checked = SpectrumFilterViewModel.CaseInsensitiveEquals(tag, value);
                }
            }
        }

        /// <summary>
        ///   Gets the tag value of the checked radio button in a radio button group.
        /// </summary>
        /// <param name="parentControl">
        ///   control, that contains the radio buttons of the group.
        /// </param>
        /// <returns>
        ///   the tag value of the currently checked radio button, or the empty string
        ///   if no radio button is checked.
        /// </returns>
        private string GetTagOfCheckedRadioButton(Panel parentControl)
        {
            string value = string.Empty;
            foreach (Control control in parentControl.Controls)
            {
                RadioButtonAdv button = control as RadioButtonAdv;
                if ((button != null) && button.Checked)
                {
                    // A tag that is not a string gives null here rather than the empty string.
                    value = button.Tag as string;
                    break;
                }
            }
            return value;
        }
        #endregion UI

        #region event handlers
        /// <summary>
        ///   Handles when the model changed.
        /// </summary>
        /// <param name="sender">
        ///   the <see cref="SpectrumFilterViewModel"/> that sent the event.
        /// </param>
        /// <param name="e">
        ///   the event arguments.
        /// </param>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update(e.PropertyName);
        }

        /// <summary>
        ///   Handles when the group check changed.
        /// </summary>
        /// <param name="sender">
        ///   the radio button group container, that contains this radio button.
        /// </param>
        /// <param name="e">
        ///   the event arguments.
        /// </param>
        private void ScanTypeAnyRadioButton_GroupCheckChanged(object sender, System.EventArgs e)
        {
            // Only the Any button is wired to this handler, but it reads the checked button of the
            // whole panel. Setting the model raises PropertyChanged, which runs Update
            // synchronously and clears m_UpdatingFromModel again before RaiseFilterChanged, so a
            // user click still notifies. When this handler runs inside a model-driven Update, the
            // flag is set and the event is held back.
            Model.ScanType = GetTagOfCheckedRadioButton(m_ScanTypePanel);
            RaiseFilterChanged();
        }

        /// <summary>
        ///   Handles when the group check changed.
        /// </summary>
        /// <param name="sender">
        ///   the radio button group container, that contains this radio button.
        /// </param>
        /// <param name="e">
        ///   the event arguments.
        /// </param>
        private void PhotomultiplierAnyRadioButton_GroupCheckChanged(object sender, System.EventArgs e)
        {
            Model.Photomultiplier = GetTagOfCheckedRadioButton(m_PhotomultiplierPanel);
            RaiseFilterChanged();
        }

        /// <summary>
        ///   Handles when the text changed.
        /// </summary>
        /// <param name="sender">
        ///   the text box.
        /// </param>
        /// <param name="e">
        ///   the event arguments.
        /// </param>
        private void MoreOptionsTextBox_TextChanged(object sender, EventArgs e)
        {
            // The model follows every keystroke, but FilterChanged is raised only from Validated,
            // so listeners are not told about each character.
            Model.InvariantAdditionalSettings = m_MoreOptionsTextBox.Text;
        }

        /// <summary>
        ///   Handles when the text box was left and the text was valid.
        /// </summary>
        /// <param name="sender">
        ///   the text box.
        /// </param>
        /// <param name="e">
        ///   the event arguments.
        /// </param>
        private void MoreOptionsTextBox_Validated(object sender, EventArgs e)
        {
            RaiseFilterChanged();
        }

        /// <summary>
        ///   Raises the filter changed event if currently not in an update.
        /// </summary>
        private void RaiseFilterChanged()
        {
            // This holds back notification for changes that start in the model, such as an
            // assignment to InvariantFilterDescription or SpectralField.
            if (!m_UpdatingFromModel)
            {
                if (m_FilterChangedHandler != null)
                {
                    m_FilterChangedHandler(this, EventArgs.Empty);
                }
            }
        }
        #endregion event handlers

        #region properties
        /// <summary>
        ///   Gets or sets the filter represented by this control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string InvariantFilterDescription
        {
            // A new filter is built on each read, always in the invariant culture.
            // Extra-conditions text that does not parse adds no items.
            get { return Model.CreateFilter().Description(CultureInfo.InvariantCulture); }
            // The UI refresh that follows runs with m_UpdatingFromModel set, so the radio-button
            // handlers it triggers do not raise FilterChanged.
            set { Model.InitializeFrom(value, CultureInfo.InvariantCulture); }
        }

        /// <summary>
        ///   Gets or sets the current <see cref="ISpectralField"/>.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISpectralField SpectralField
        {
            get { return Model.SpectralField; }
            // This enables or disables the photomultiplier controls through
            // AllowPhotomultiplierSetting and the resulting PropertyChanged.
            set { Model.SpectralField = value; }
        }
        #endregion properties

        #region overridden methods
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // The text box is null until InitializeComponent has created it.
            if (m_MoreOptionsTextBox != null)
            {
                // On .NET framework version 4.6.1 the flag AnchorStyles.Right does not work properly any more.
                // Thus the width is adjusted here.
                const int margin = 2;
                // For example, a Width of 300 and a Left of 80 give a text box width of 218.
                m_MoreOptionsTextBox.Width = Width - margin - m_MoreOptionsTextBox.Left;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion overridden methdods

        #region designer
        /// <summary>
        ///   Creates and lays out the child controls.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SpectrumFilterControl));
            this.m_MoreOptionsTextBox = new TextBox();
            this.m_ScanTypeLabel = new Label();
            this.m_PhotomultiplierLabel = new Label();
            this.m_ScanTypePanel = new Panel();
            this.m_ScanTypeExcitationRadioButton = new RadioButtonAdv();
            this.m_ScanTypeSynchronousRadioButton = new RadioButtonAdv();
            this.m_ScanTypeEmissionRadioButton = new RadioButtonAdv();
            this.m_ScanTypeAnyRadioButton = new RadioButtonAdv();
            this.m_PhotomultiplierPanel = new Panel();
            this.m_PhotomultplierPMT2RadioButton = new RadioButtonAdv();
            this.m_PhotomultplierPMT1RadioButton = new RadioButtonAdv();
            this.m_PhotomultiplierAnyRadioButton = new RadioButtonAdv();
            this.m_MoreOptionsLabel = new Label();
            this.m_ScanTypePanel.SuspendLayout();
            ((ISupportInitialize)(this.m_ScanTypeExcitationRadioButton)).BeginInit();
            ((ISupportInitialize)(this.m_ScanTypeSynchronousRadioButton)).BeginInit();
            ((ISupportInitialize)(this.m_ScanTypeEmissionRadioButton)).BeginInit();
            ((ISupportInitialize)(this.m_ScanTypeAnyRadioButton)).BeginInit();
            this.m_PhotomultiplierPanel.SuspendLayout();
            ((ISupportInitialize)(this.m_PhotomultplierPMT2RadioButton)).BeginInit();
            ((ISupportInitialize)(this.m_PhotomultplierPMT1RadioButton)).BeginInit();
            ((ISupportInitialize)(this.m_PhotomultiplierAnyRadioButton)).BeginInit();
            this.SuspendLayout();
            // 
            // m_MoreOptionsTextBox
            // 
            resources.ApplyResources(this.m_MoreOptionsTextBox, "m_MoreOptionsTextBox");
            this.m_MoreOptionsTextBox.Name = "m_MoreOptionsTextBox";
            this.m_MoreOptionsTextBox.TextChanged += new EventHandler(this.MoreOptionsTextBox_TextChanged);
            this.m_MoreOptionsTextBox.Validated += new EventHandler(this.MoreOptionsTextBox_Validated);
            // 
            // m_ScanTypeLabel
            // 
            resources.ApplyResources(this.m_ScanTypeLabel, "m_ScanTypeLabel");
            this.m_ScanTypeLabel.Name = "m_ScanTypeLabel";
            // 
            // m_PhotomultiplierLabel
            // 
            resources.ApplyResources(this.m_PhotomultiplierLabel, "m_PhotomultiplierLabel");
            this.m_PhotomultiplierLabel.Name = "m_PhotomultiplierLabel";
            // 
            // m_ScanTypePanel
            // 
            resources.ApplyResources(this.m_ScanTypePanel, "m_ScanTypePanel");
            this.m_ScanTypePanel.Controls.Add(this.m_ScanTypeExcitationRadioButton);
            this.m_ScanTypePanel.Controls.Add(this.m_ScanTypeSynchronousRadioButton);
            this.m_ScanTypePanel.Controls.Add(this.m_ScanTypeEmissionRadioButton);
            this.m_ScanTypePanel.Controls.Add(this.m_ScanTypeAnyRadioButton);
            this.m_ScanTypePanel.Name = "m_ScanTypePanel";
            // 
            // m_ScanTypeExcitationRadioButton
            // 
            resources.ApplyResources(this.m_ScanTypeExcitationRadioButton, "m_ScanTypeExcitationRadioButton");
            this.m_ScanTypeExcitationRadioButton.Name = "m_ScanTypeExcitationRadioButton";
            this.m_ScanTypeExcitationRadioButton.Office2007ColorScheme = Office2007Theme.Managed;
            this.m_ScanTypeExcitationRadioButton.Style = RadioButtonAdvStyle.Office2007;
            this.m_ScanTypeExcitationRadioButton.ThemesEnabled = false;
            // 
            // m_ScanTypeSynchronousRadioButton
            // 
            resources.ApplyResources(this.m_ScanTypeSynchronousRadioButton, "m_ScanTypeSynchronousRadioButton");
            this.m_ScanTypeSynchronousRadioButton.Name = "m_ScanTypeSynchronousRadioButton";
            this.m_ScanTypeSynchronousRadioButton.Office2007ColorScheme = Office2007Theme.Managed;
            this.m_ScanTypeSynchronousRadioButton.Style = RadioButtonAdvStyle.Office2007;
            this.m_ScanTypeSynchronousRadioButton.ThemesEnabled = false;
            // 
            // m_ScanTypeEmissionRadioButton
            // 
            resources.ApplyResources(this.m_ScanTypeEmissionRadioButton, "m_ScanTypeEmissionRadioButton");
            this.m_ScanTypeEmissionRadioButton.Name = "m_ScanTypeEmissionRadioButton";
            this.m_ScanTypeEmissionRadioButton.Office2007ColorScheme = Office2007Theme.Managed;
            this.m_ScanTypeEmissionRadioButton.Style = RadioButtonAdvStyle.Office2007;
            this.m_ScanTypeEmissionRadioButton.ThemesEnabled = false;
            // 
            // m_ScanTypeAnyRadioButton
            // 
            this.m_ScanTypeAnyRadioButton.Checked = true;
            resources.ApplyResources(this.m_ScanTypeAnyRadioButton, "m_ScanTypeAnyRadioButton");
            this.m_ScanTypeAnyRadioButton.Name = "m_ScanTypeAnyRadioButton";
            this.m_ScanTypeAnyRadioButton.Office2007ColorScheme = Office2007Theme.Managed;
            this.m_ScanTypeAnyRadioButton.Style = RadioButtonAdvStyle.Office2007;
            this.m_ScanTypeAnyRadioButton.ThemesEnabled = false;
            this.m_ScanTypeAnyRadioButton.GroupCheckChanged += new EventHandler(this.ScanTypeAnyRadioButton_GroupCheckChanged);
            // 
            // m_PhotomultiplierPanel
            // 
            resources.ApplyResources(this.m_PhotomultiplierPanel, "m_PhotomultiplierPanel");
            this.m_PhotomultiplierPanel.Controls.Add(this.m_PhotomultplierPMT2RadioButton);
            this.m_PhotomultiplierPanel.Controls.Add(this.m_PhotomultplierPMT1RadioButton);
            this.m_PhotomultiplierPanel.Controls.Add(this.m_PhotomultiplierAnyRadioButton);
            this.m_PhotomultiplierPanel.Name = "m_PhotomultiplierPanel";
            // 
            // m_PhotomultplierPMT2RadioButton
            // 
            resources.ApplyResources(this.m_PhotomultplierPMT2RadioButton, "m_PhotomultplierPMT2RadioButton");
            this.m_PhotomultplierPMT2RadioButton.Name = "m_PhotomultplierPMT2RadioButton";
            this.m_PhotomultplierPMT2RadioButton.Office2007ColorScheme = Office2007Theme.Managed;
            this.m_PhotomultplierPMT2RadioButton.Style = RadioButtonAdvStyle.Office2007;
            this.m_PhotomultplierPMT2RadioButton.ThemesEnabled = false;
            // 
            // m_PhotomultplierPMT1RadioButton
            // 
            resources.ApplyResources(this.m_PhotomultplierPMT1RadioButton, "m_PhotomultplierPMT1RadioButton");
            this.m_PhotomultplierPMT1RadioButton.Name = "m_PhotomultplierPMT1RadioButton";
            this.m_PhotomultplierPMT1RadioButton.Office2007ColorScheme = Office2007Theme.Managed;
            this.m_PhotomultplierPMT1RadioButton.Style = RadioButtonAdvStyle.Office2007;
            this.m_PhotomultplierPMT1RadioButton.ThemesEnabled = false;
            // 
            // m_PhotomultiplierAnyRadioButton
            // 
            this.m_PhotomultiplierAnyRadioButton.Checked = true;
            resources.ApplyResources(this.m_PhotomultiplierAnyRadioButton, "m_PhotomultiplierAnyRadioButton");
            this.m_PhotomultiplierAnyRadioButton.Name = "m_PhotomultiplierAnyRadioButton";
            this.m_PhotomultiplierAnyRadioButton.Office2007ColorScheme = Office2007Theme.Managed;
            this.m_PhotomultiplierAnyRadioButton.Style = RadioButtonAdvStyle.Office2007;
            this.m_PhotomultiplierAnyRadioButton.ThemesEnabled = false;
            this.m_PhotomultiplierAnyRadioButton.GroupCheckChanged += new EventHandler(this.PhotomultiplierAnyRadioButton_GroupCheckChanged);
            // 
            // m_MoreOptionsLabel
            // 
            resources.ApplyResources(this.m_MoreOptionsLabel, "m_MoreOptionsLabel");
            this.m_MoreOptionsLabel.Name = "m_MoreOptionsLabel";
            // 
            // SpectrumFilterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_MoreOptionsLabel);
            this.Controls.Add(this.m_PhotomultiplierPanel);
            this.Controls.Add(this.m_ScanTypePanel);
            this.Controls.Add(this.m_PhotomultiplierLabel);
            this.Controls.Add(this.m_ScanTypeLabel);
            this.Controls.Add(this.m_MoreOptionsTextBox);
            this.Name = "SpectrumFilterControl";
            this.m_ScanTypePanel.ResumeLayout(false);
            ((ISupportInitialize)(this.m_ScanTypeExcitationRadioButton)).EndInit();
            ((ISupportInitialize)(this.m_ScanTypeSynchronousRadioButton)).EndInit();
            ((ISupportInitialize)(this.m_ScanTypeEmissionRadioButton)).EndInit();
            ((ISupportInitialize)(this.m_ScanTypeAnyRadioButton)).EndInit();
            this.m_PhotomultiplierPanel.ResumeLayout(false);
            ((ISupportInitialize)(this.m_PhotomultplierPMT2RadioButton)).EndInit();
            ((ISupportInitialize)(this.m_PhotomultplierPMT1RadioButton)).EndInit();
            ((ISupportInitialize)(this.m_PhotomultiplierAnyRadioButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion designer

        #region fields
        /// <summary>
        ///   Notifies anyone interested, that the filter changed.
        /// </summary>
        private EventHandler m_FilterChangedHandler;
        /// <summary>
        ///   Indicates, if the control is currently updating from the model.
        /// </summary>
        private bool m_UpdatingFromModel;

        private IContainer components;
        private TextBox m_MoreOptionsTextBox;
        private Label m_ScanTypeLabel;
        private Label m_PhotomultiplierLabel;
        private Panel m_ScanTypePanel;
        private RadioButtonAdv m_ScanTypeExcitationRadioButton;
        private RadioButtonAdv m_ScanTypeSynchronousRadioButton;
        private RadioButtonAdv m_ScanTypeEmissionRadioButton;
        private RadioButtonAdv m_ScanTypeAnyRadioButton;
        private Panel m_PhotomultiplierPanel;
        private RadioButtonAdv m_PhotomultplierPMT2RadioButton;
        private RadioButtonAdv m_PhotomultplierPMT1RadioButton;
        private RadioButtonAdv m_PhotomultiplierAnyRadioButton;
        private Label m_MoreOptionsLabel;
        #endregion fields
    }
}
