/*
 * Lets the user choose how a concentration level parameter is given: from the injection, by level
 * number, or by level name picked from a combo box. FillControls copies a
 * ConcentrationLevelParameter into the radio buttons, numeric up-down and combo box, and GetValues
 * writes the control states back into the parameter. Every input's change event is routed to
 * OnParameterChanged. The combo box's list of level names is read from the context's chromatogram
 * processing method, and the m_NamesAreFilled flag keeps that list from being filled more than
 * once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    internal class ConcentrationLevelParameterEditorControl : BaseParameterEditorControl
    {
        /// <summary>
        /// Set after the first FillNames call so the level names are added to the combo box only
        /// once; later calls only change its text.
        /// </summary>
        private bool m_NamesAreFilled;

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_NameRadioButton;
        private Mivotor.Common.Controls.SeparatorLine m_TitleSeparatorLine;
        private Mivotor.Common.Controls.AutoSelectNumericUpDownExt m_NumberNumericUpDown;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_NumberRadioButton;
        private ComboBox m_NamesComboBox;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_UseInjectionRadioButton;


        /// <summary>
        /// The constructor
        /// </summary>
        public ConcentrationLevelParameterEditorControl()
        {
            InitializeComponent();

            // The lower bound comes from the parameter class; the upper bound of 1000 and the
            // start value of 1 are set in InitializeComponent.
            m_NumberNumericUpDown.Minimum = ConcentrationLevelParameter.MinNumber;

            m_UseInjectionRadioButton.CheckChanged += OnParameterChanged;
            m_NumberRadioButton.CheckChanged += OnParameterChanged;
            m_NumberNumericUpDown.ValueChanged += OnParameterChanged;
            m_NameRadioButton.CheckChanged += OnParameterChanged;
            m_NamesComboBox.TextChanged += OnParameterChanged;
        }


        /// <summary>
        /// Injection matches neither comparison, so both the number and the name input are disabled
        /// in that mode.
        /// </summary>
        private void UpdateControls(ConcentrationLevelParameter.ParameterType patameterType)
        {
            m_NumberNumericUpDown.Enabled = (patameterType == ConcentrationLevelParameter.ParameterType.Number);
            m_NamesComboBox.Enabled = (patameterType == ConcentrationLevelParameter.ParameterType.Name);
        }


        private void FillNames(string name)
        {
            m_NamesComboBox.Text = name;
            if (!m_NamesAreFilled)
            {
                FillLevelNames(Context, m_NamesComboBox, name);
                m_NamesAreFilled = true;
            }
        }

        /// <summary>
        /// Fills the combobox with the level names.
        /// </summary>
        /// <param name="reportContext">Chromatogram context.</param>
        /// <param name="levelNamesComboBox">The combobox.</param>
        /// <param name="levelName">Selected level name or empty.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public static void FillLevelNames(IReportObject reportContext, ComboBox levelNamesComboBox, string levelName)
        {
            if (reportContext == null)
            {
                throw new ArgumentNullException("reportContext");
            }

            if (levelNamesComboBox == null)
            {
                throw new ArgumentNullException("levelNamesComboBox");
            }

            // The text is set before any early return, so the given name is shown even when no
            // chromatogram or level list is found, or when the name is not among the levels.
            levelNamesComboBox.Text = levelName;
            var chromatogram = ParameterEditorControlUtilities.TryGetChromatogram(reportContext);

            // A missing chromatogram, processing method or component list ends the call without an
            // exception and leaves the item list as it was.
            if (chromatogram == null || chromatogram.ProcessingMethod == null ||
                chromatogram.ProcessingMethod.Components == null)
            {
                return;
            }

            var concentrationLevelCollection = chromatogram.ProcessingMethod.Components.ConcentrationLevelCollection;

            if (concentrationLevelCollection == null)
            {
                return;
            }

            // Short names are appended in the order GetSortedLevels returns them. Existing items
            // are not cleared, so a second call on the same combo box adds every name again.
            IEnumerable<IField> concentrationLevels = concentrationLevelCollection.GetSortedLevels();

            foreach (IField concentrationLevel in concentrationLevels)
            {
                levelNamesComboBox.Items.Add(concentrationLevel.ShortName);
            }
        }

        /// <summary>
        /// Fills controls with parameter values.
        /// </summary>
        /// <param name="parameters">Parameters</param>
        protected override void FillControls(IParameterContainer parameters)
        {
            // The cast throws InvalidCastException if the container is not a
            // ConcentrationLevelParameter.
            var parameter = (ConcentrationLevelParameter) parameters;

            switch (parameter.ParamType)
            {
                case ConcentrationLevelParameter.ParameterType.Injection:
                    m_UseInjectionRadioButton.Checked = true;
                    break;
                case ConcentrationLevelParameter.ParameterType.Number:
                    m_NumberRadioButton.Checked = true;
                    break;
                case ConcentrationLevelParameter.ParameterType.Name:
                    m_NameRadioButton.Checked = true;
                    break;
                // An unknown type selects the Name button, but UpdateControls below receives the
                // raw value and so disables both inputs.
                default:
                    m_NameRadioButton.Checked = true;
                    break;
            }

            UpdateControls(parameter.ParamType);

            // Number and name are loaded whatever the type, so switching modes in the editor shows
            // the stored values.
            ParameterEditorControlUtilities.SafeSetValue(m_NumberNumericUpDown, parameter.Number );

            FillNames(parameter.Name);
        }


        /// <summary>
        /// Produces parameter values from control states.
        /// </summary>
        /// <param name="parameters">Parameters</param>
        protected override void GetValues(IParameterContainer parameters)
        {
            var parameter = (ConcentrationLevelParameter) parameters;

            // The buttons are tested in this order and the first checked one wins; if none is
            // checked, Name is used, the same fallback as in FillControls.
            if (m_UseInjectionRadioButton.Checked)
            {
                parameter.ParamType = ConcentrationLevelParameter.ParameterType.Injection;
            }
            else if (m_NumberRadioButton.Checked)
            {
                parameter.ParamType = ConcentrationLevelParameter.ParameterType.Number;
            }
            else if (m_NameRadioButton.Checked)
            {
                parameter.ParamType = ConcentrationLevelParameter.ParameterType.Name;
            }
            else
            {
                parameter.ParamType = ConcentrationLevelParameter.ParameterType.Name;
            }

            // Keeps the enabled state of the inputs in step with the selected mode each time
            // values are read.
            UpdateControls(parameter.ParamType);

            // Number and name are both stored whatever the mode. The decimal value is truncated to
            // an int.
            parameter.Number = (int)m_NumberNumericUpDown.Value;

            // Surrounding spaces are removed, so "  L2 " is stored as "L2"; an empty combo text is
            // stored as string.Empty.
            parameter.Name = !string.IsNullOrEmpty(m_NamesComboBox.Text) ? m_NamesComboBox.Text.Trim() : string.Empty;
        }

        /// <summary>
        /// See <see cref="BaseParameterEditorControl.Dispose(bool)"/>.
        /// </summary>
        /// <param name="disposing">See <see cref="BaseParameterEditorControl.Dispose(bool)"/>.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConcentrationLevelParameterEditorControl));
            this.m_NameRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_TitleSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_NumberNumericUpDown = new Mivotor.Common.Controls.AutoSelectNumericUpDownExt();
            this.m_NumberRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_NamesComboBox = new System.Windows.Forms.ComboBox();
            this.m_UseInjectionRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            ((System.ComponentModel.ISupportInitialize)(this.m_NameRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumberNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumberRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseInjectionRadioButton)).BeginInit();
            this.SuspendLayout();
            // 
            // m_NameRadioButton
            // 
            this.m_NameRadioButton.AutoHeight = true;
            resources.ApplyResources(this.m_NameRadioButton, "m_NameRadioButton");
            this.m_NameRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_NameRadioButton.Name = "m_NameRadioButton";
            this.m_NameRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_NameRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_NameRadioButton.ThemesEnabled = false;
            // 
            // m_TitleSeparatorLine
            // 
            resources.ApplyResources(this.m_TitleSeparatorLine, "m_TitleSeparatorLine");
            this.m_TitleSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_TitleSeparatorLine.Image = null;
            this.m_TitleSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_TitleSeparatorLine.Name = "m_TitleSeparatorLine";
            this.m_TitleSeparatorLine.TabStop = false;
            // 
            // m_NumberNumericUpDown
            // 
            this.m_NumberNumericUpDown.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            resources.ApplyResources(this.m_NumberNumericUpDown, "m_NumberNumericUpDown");
            this.m_NumberNumericUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.m_NumberNumericUpDown.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
            this.m_NumberNumericUpDown.Name = "m_NumberNumericUpDown";
            this.m_NumberNumericUpDown.ThemesEnabled = true;
            this.m_NumberNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.m_NumberNumericUpDown.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007Outlook;
            // 
            // m_NumberRadioButton
            // 
            this.m_NumberRadioButton.AutoHeight = true;
            resources.ApplyResources(this.m_NumberRadioButton, "m_NumberRadioButton");
            this.m_NumberRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_NumberRadioButton.Name = "m_NumberRadioButton";
            this.m_NumberRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_NumberRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_NumberRadioButton.ThemesEnabled = false;
            // 
            // m_NamesComboBox
            // 
            resources.ApplyResources(this.m_NamesComboBox, "m_NamesComboBox");
            this.m_NamesComboBox.FormattingEnabled = true;
            this.m_NamesComboBox.Name = "m_NamesComboBox";
            // 
            // m_UseInjectionRadioButton
            // 
            this.m_UseInjectionRadioButton.AutoHeight = true;
            resources.ApplyResources(this.m_UseInjectionRadioButton, "m_UseInjectionRadioButton");
            this.m_UseInjectionRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_UseInjectionRadioButton.Name = "m_UseInjectionRadioButton";
            this.m_UseInjectionRadioButton.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_UseInjectionRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_UseInjectionRadioButton.ThemesEnabled = false;
            // 
            // ConcentrationLevelParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_NamesComboBox);
            this.Controls.Add(this.m_NumberNumericUpDown);
            this.Controls.Add(this.m_UseInjectionRadioButton);
            this.Controls.Add(this.m_NameRadioButton);
            this.Controls.Add(this.m_TitleSeparatorLine);
            this.Controls.Add(this.m_NumberRadioButton);
            this.Name = "ConcentrationLevelParameterEditorControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_NameRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumberNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NumberRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseInjectionRadioButton)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
