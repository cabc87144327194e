/*
 * Edits the parameters of the component amount report variable. Four radio buttons each carry an
 * AmountParameters.ModeEnum value in their Tag. FillControls checks the button whose tag equals
 * the stored mode and shows the unquoted calibration level name in the combo box. GetValues writes
 * the checked button's mode and the quoted, trimmed level name back. The combo box's list of level
 * names is loaded only on the first fill and then kept, while its text is replaced on every fill.
 */
namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Component
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using System.Drawing;
    using Syncfusion.Windows.Forms.Tools;

    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.ReportFormula.Categories;
    using Mivotor.Common.ReportFormula.Editor;

    internal class AmountParameterEditorControl : BaseParameterEditorControl
    {
        /// <summary>
        /// Holds the four mode buttons so FillControls and GetValues can loop over them instead of
        /// naming each one; it is built in the constructor after each Tag is set.
        /// </summary>
        private readonly RadioButtonAdv[] m_RadioButtons;
        /// <summary>
        /// Becomes true after the first fill, so later fills keep the already loaded list of level
        /// names.
        /// </summary>
        private bool m_NamesAreFilled;

        public AmountParameterEditorControl()
        {
            InitializeComponent();

            // Every edit to the combo text or to a radio button's checked state is passed to the
            // base class's OnParameterChanged handler.
            m_LevelNamesComboBox.TextChanged += this.OnParameterChanged;
            m_UseCurrentInjectionRadioButton.CheckChanged += this.OnParameterChanged;
            m_MaximumAmountRadioButton.CheckChanged += this.OnParameterChanged;
            m_MinimumAmountRadioButton.CheckChanged += this.OnParameterChanged;
            m_UseLevelNameRadioButton.CheckChanged += this.OnParameterChanged;

            // FillControls and GetValues cast Tag straight back to ModeEnum, so every button in
            // m_RadioButtons needs a ModeEnum tag or the cast throws.
            m_UseCurrentInjectionRadioButton.Tag = AmountParameters.ModeEnum.Default;
            m_UseLevelNameRadioButton.Tag = AmountParameters.ModeEnum.LevelName;
            m_MinimumAmountRadioButton.Tag = AmountParameters.ModeEnum.Minimum;
            m_MaximumAmountRadioButton.Tag = AmountParameters.ModeEnum.Maximum;
            m_RadioButtons = new RadioButtonAdv[] { m_UseCurrentInjectionRadioButton, m_UseLevelNameRadioButton, m_MinimumAmountRadioButton, m_MaximumAmountRadioButton };
        }

        protected override void FillControls(IParameterContainer iparameters)
        {
            var p = (AmountParameters)iparameters;
            foreach (var button in m_RadioButtons)
            {
                // Only a button whose tag equals p.Mode ends up checked; if p.Mode matches none of
                // the four tags, all of them are unchecked.
                button.Checked = ((AmountParameters.ModeEnum)button.Tag) == p.Mode;
            }

            // Evaluated once per fill from the freshly set checked state, so the combo box is
            // enabled only while the level-name mode is loaded.
            m_LevelNamesComboBox.Enabled = m_UseLevelNameRadioButton.Checked;
            // The stored name is quoted (GetValues applies StringHelper.Quote), so it is unquoted
            // here before it is shown.
            var levelName = StringHelper.Unquote( p.CalibrationLevelName );
            this.FillLevelNames( levelName );
        }

        private void FillLevelNames( string levelName )
        {
            // The text is set before the list is loaded, and the same name is also passed to the
            // shared loader.
            m_LevelNamesComboBox.Text = levelName;
            if (!m_NamesAreFilled)
            {
                // Uses the static helper of the concentration level editor with this control's
                // Context to load the level names into the combo box.
                ConcentrationLevelParameterEditorControl.FillLevelNames(this.Context, m_LevelNamesComboBox, levelName);
                m_NamesAreFilled = true;
            }
        }

        protected override void GetValues(IParameterContainer iparameters)
        {
            var p = (AmountParameters)iparameters;
            // If no button is checked, p is left completely unchanged: neither the mode nor the
            // level name is written.
            var chosen = m_RadioButtons.FirstOrDefault(r=>r.Checked);
            if (chosen != null)
            {
                p.Mode = (AmountParameters.ModeEnum)chosen.Tag;
                // Null or empty text becomes an empty string, and other text is trimmed; the name
                // is stored whatever mode is chosen, not only in level-name mode.
                string levelName = !string.IsNullOrEmpty(m_LevelNamesComboBox.Text) ? m_LevelNamesComboBox.Text.Trim() : string.Empty;
                // Quoting here matches the StringHelper.Unquote call in FillControls, so a name
                // survives a fill-then-read cycle.
                p.CalibrationLevelName = StringHelper.Quote(levelName);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        private IContainer components;
        private RadioButtonAdv m_UseCurrentInjectionRadioButton;
        private RadioButtonAdv m_UseLevelNameRadioButton;
        private Mivotor.Common.Controls.SeparatorLine m_HeaderSeparator;
        private RadioButtonAdv m_MinimumAmountRadioButton;
        private RadioButtonAdv m_MaximumAmountRadioButton;
        private ComboBox m_LevelNamesComboBox;

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(AmountParameterEditorControl));
            this.m_UseCurrentInjectionRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_UseLevelNameRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_HeaderSeparator = new Mivotor.Common.Controls.SeparatorLine();
            this.m_MinimumAmountRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_MaximumAmountRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_LevelNamesComboBox = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseCurrentInjectionRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseLevelNameRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MinimumAmountRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MaximumAmountRadioButton)).BeginInit();
            this.SuspendLayout();
            // 
            // m_UseCurrentInjectionRadioButton
            // 
            resources.ApplyResources(this.m_UseCurrentInjectionRadioButton, "m_UseCurrentInjectionRadioButton");
            this.m_UseCurrentInjectionRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_UseCurrentInjectionRadioButton.Name = "m_UseCurrentInjectionRadioButton";
            this.m_UseCurrentInjectionRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_UseCurrentInjectionRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_UseCurrentInjectionRadioButton.ThemesEnabled = false;
            // 
            // m_UseLevelNameRadioButton
            // 
            resources.ApplyResources(this.m_UseLevelNameRadioButton, "m_UseLevelNameRadioButton");
            this.m_UseLevelNameRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_UseLevelNameRadioButton.Name = "m_UseLevelNameRadioButton";
            this.m_UseLevelNameRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_UseLevelNameRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_UseLevelNameRadioButton.ThemesEnabled = false;
            // 
            // m_HeaderSeparator
            // 
            resources.ApplyResources(this.m_HeaderSeparator, "m_HeaderSeparator");
            this.m_HeaderSeparator.BackColor = System.Drawing.Color.Transparent;
            this.m_HeaderSeparator.Image = null;
            this.m_HeaderSeparator.LineColor = System.Drawing.Color.LightGray;
            this.m_HeaderSeparator.Name = "m_HeaderSeparator";
            this.m_HeaderSeparator.TabStop = false;
            // 
            // m_MinimumAmountRadioButton
            // 
            resources.ApplyResources(this.m_MinimumAmountRadioButton, "m_MinimumAmountRadioButton");
            this.m_MinimumAmountRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_MinimumAmountRadioButton.Name = "m_MinimumAmountRadioButton";
            this.m_MinimumAmountRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_MinimumAmountRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_MinimumAmountRadioButton.ThemesEnabled = false;
            // 
            // m_MaximumAmountRadioButton
            // 
            resources.ApplyResources(this.m_MaximumAmountRadioButton, "m_MaximumAmountRadioButton");
            this.m_MaximumAmountRadioButton.MetroColor = System.Drawing.Color.Empty;
            this.m_MaximumAmountRadioButton.Name = "m_MaximumAmountRadioButton";
            this.m_MaximumAmountRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_MaximumAmountRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Metro;
            this.m_MaximumAmountRadioButton.ThemesEnabled = false;
            // 
            // m_LevelNamesComboBox
            // 
            resources.ApplyResources(this.m_LevelNamesComboBox, "m_LevelNamesComboBox");
            this.m_LevelNamesComboBox.FormattingEnabled = true;
            this.m_LevelNamesComboBox.Name = "m_LevelNamesComboBox";
            // 
            // AmountParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_LevelNamesComboBox);
            this.Controls.Add(this.m_MaximumAmountRadioButton);
            this.Controls.Add(this.m_MinimumAmountRadioButton);
            this.Controls.Add(this.m_HeaderSeparator);
            this.Controls.Add(this.m_UseLevelNameRadioButton);
            this.Controls.Add(this.m_UseCurrentInjectionRadioButton);
            this.Name = "AmountParameterEditorControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_UseCurrentInjectionRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_UseLevelNameRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MinimumAmountRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_MaximumAmountRadioButton)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
