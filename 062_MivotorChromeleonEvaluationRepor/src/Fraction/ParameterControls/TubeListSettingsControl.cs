/*
 * Shows a WinForms editor that lets the user choose how tube-list values are separated: newline,
 * comma or semicolon. The constructor builds the designer controls and then fills the combo box
 * with items that pair resource text with an enum value. FillControls selects the item that
 * matches the container's Separator. GetValues stores the container, and the combo box's Validated
 * handler writes the chosen value back into that stored container, so nothing is written until
 * GetValues has stored a TubeListParameters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;


namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.ParameterControls
{
    public class TubeListSettingsControl : BaseParameterEditorControl
    {
        #region Nested Types
        /// <summary>
        /// Pairs the text shown in the combo box with the enum value it stands for; the
        /// DisplayMember "DisplayValue" set in InitializeComponent makes the list show the text.
        /// </summary>
        private class SeparatorComboBoxItem
        {
            #region Properties

            public string DisplayValue { get; set; }

            public TubeListParameters.ValueSeparator Value { get; set; }

            #endregion
        }
        #endregion


        #region Fields
        private IContainer components;
        private ComboBoxAdv m_SeparatorComboBox;
        private SeparatorLine m_SeparatorLine;
        #endregion


        #region Constructors
        /// <summary>
        /// Creates a new tube list settings control.
        /// </summary>
        public TubeListSettingsControl()
        {
            this.InitializeComponent();

            // Must run after InitializeComponent, because the combo box does not exist before that
            // call.
            FillSeparatorComboBox();
        }
        #endregion


        #region Private Properties
        /// <summary>
        /// Set by GetValues; stays null if the container is not a TubeListParameters, in which case
        /// the Validated handler leaves everything unchanged.
        /// </summary>
        private TubeListParameters Parameters { get; set; }
        #endregion


        #region Private Methods

        /// <summary>
        /// The adding order fixes the indexes: newline becomes index 0, which FillControls falls
        /// back to.
        /// </summary>
        private void FillSeparatorComboBox()
        {
            SeparatorComboBoxItem item = new SeparatorComboBoxItem();
            item.DisplayValue = FractionVariableResources.TUBELIST_SEPARATOR_NEWLINE;
            item.Value = TubeListParameters.ValueSeparator.NewLine;
            m_SeparatorComboBox.Items.Add(item);

            item = new SeparatorComboBoxItem();
            item.DisplayValue = FractionVariableResources.TUBELIST_SEPARATOR_COMMA;
            item.Value = TubeListParameters.ValueSeparator.Comma;
            m_SeparatorComboBox.Items.Add(item);

            item = new SeparatorComboBoxItem();
            item.DisplayValue = FractionVariableResources.TUBELIST_SEPARATOR_SEMICOLON;
            item.Value = TubeListParameters.ValueSeparator.Semicolon;
            m_SeparatorComboBox.Items.Add(item);
        }


        /// <summary>
        /// Searches the items in order and returns null when none carries the value, for example an
        /// enum number that has no entry here.
        /// </summary>
        private SeparatorComboBoxItem FindItemByValue(TubeListParameters.ValueSeparator separator)
        {
            foreach (var item in m_SeparatorComboBox.Items)
            {
                SeparatorComboBoxItem separatorComboBoxItem = item as SeparatorComboBoxItem;
                if (item != null && separatorComboBoxItem.Value == separator)
                {
                    return separatorComboBoxItem;
                }
            }
            return null;
        }

        #endregion


        #region Methods

        protected override void GetValues(IParameterContainer parameters)
        {
            base.GetValues(parameters);

            // The as cast yields null for any other container type.
            Parameters = parameters as TubeListParameters;
        }

        protected override void FillControls(IParameterContainer parameters)
        {
            base.FillControls(parameters);

            TubeListParameters tubeListParameters = parameters as TubeListParameters;
            if (tubeListParameters != null)
            {
                SeparatorComboBoxItem item = FindItemByValue(tubeListParameters.Separator);
                if (item != null)
                {
                    m_SeparatorComboBox.SelectedItem = item;
                }
                else // Should not be the case, but if someone messes with the EXPORT file use the first entry
                {
                    m_SeparatorComboBox.SelectedIndex = 0;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion


        #region Event Handlers
        /// <summary>
        /// Validated fires after the combo box has lost focus and passed validation, so the
        /// separator is written when the user leaves the control, not on each change of selection.
        /// </summary>
        private void OnSeparatorComboBoxValidated(object sender, EventArgs e)
        {
            if (Parameters != null)
            {
                SeparatorComboBoxItem item = m_SeparatorComboBox.SelectedItem as SeparatorComboBoxItem;
                if (item != null)
                {
                    Parameters.Separator = item.Value;
                }
            }
        }

        #endregion


        #region Component Designer generated code
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TubeListSettingsControl));
            this.m_SeparatorComboBox = new ComboBoxAdv();
            this.m_SeparatorLine = new SeparatorLine();
            ((ISupportInitialize)(this.m_SeparatorComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_SeparatorComboBox
            // 
            this.m_SeparatorComboBox.AllowNewText = false;
            resources.ApplyResources(this.m_SeparatorComboBox, "m_SeparatorComboBox");
            this.m_SeparatorComboBox.AutoComplete = false;
            this.m_SeparatorComboBox.BackColor = Color.FromArgb(234, 242, 251);
            this.m_SeparatorComboBox.DisplayMember = "DisplayValue";
            this.m_SeparatorComboBox.Name = "m_SeparatorComboBox";
            this.m_SeparatorComboBox.Office2007ColorTheme = unchecked((Office2007Theme)(-1));
            this.m_SeparatorComboBox.Style = (VisualStyle)4;
            this.m_SeparatorComboBox.Validated += new EventHandler(this.OnSeparatorComboBoxValidated);
            // 
            // m_SeparatorLine
            // 
            this.m_SeparatorLine.BackColor = Color.Transparent;
            this.m_SeparatorLine.LineColor = Color.LightGray;
            resources.ApplyResources(this.m_SeparatorLine, "m_SeparatorLine");
            this.m_SeparatorLine.Name = "m_SeparatorLine";
            this.m_SeparatorLine.TabStop = false;
            // 
            // TubeListSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_SeparatorLine);
            this.Controls.Add(this.m_SeparatorComboBox);
            this.Name = "TubeListSettingsControl";
            ((ISupportInitialize)(this.m_SeparatorComboBox)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
