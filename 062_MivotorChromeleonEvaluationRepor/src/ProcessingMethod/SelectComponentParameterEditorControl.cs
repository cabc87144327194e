/*
 * Edits the component selection of a SelectComponentParameters object: a mode drop-down chooses
 * how the component is picked, and a card layout below it shows either a name combo box or a
 * number spinner. FillControls copies the stored mode and the one value that belongs to it into
 * the controls. GetValues copies them back, writing only the field of the mode selected in the UI.
 * A shared flag mutes the event handlers while FillControls runs, so loading never reports a
 * parameter change, while user edits of the mode or of either input do.
 */
using System;
using System.Linq;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    /// <summary>
    /// The combo box serves both ByName and ByGroup, and the spinner serves ByNumber,
    /// ReferenceComponent and ISTD, so the five modes map onto two cards.
    /// </summary>
    internal class SelectComponentParameterEditorControl : BaseParameterEditorControl
    {
        /// <summary>
        /// Card keys: the constructor assigns them to the two inputs, and FillControls selects
        /// cards by the same strings.
        /// </summary>
        private const string ByNameCardName = "ByNameCardName";
        private const string ByNumberCardName = "ByNumberCardName";

        private System.ComponentModel.IContainer components;
        private Mivotor.Common.Controls.SeparatorLine separatorLine;
        private Mivotor.Common.Controls.EnumComboBox enumComboBoxSelectionMode;
        private System.Windows.Forms.Panel panel1;
        private NumericUpDownExt numericUpDownByNumber;
        private CardLayout cardLayout;
        private ComboBoxAdv comboBoxAdvName;

        /// <summary>
        /// False only while FillControls runs, so the SelectedIndexChanged and Validated handlers
        /// ignore programmatic changes.
        /// </summary>
        private bool m_HandleControlEvents = true;

        public SelectComponentParameterEditorControl()
        {
            InitializeComponent();

            // These calls run after InitializeComponent, so the card names here replace the ones
            // the designer loaded from resources.
            enumComboBoxSelectionMode.EnumType = typeof(SelectComponentParameters.ModeEnum);
            cardLayout.SetCardName(comboBoxAdvName, ByNameCardName);
            cardLayout.SetCardName(numericUpDownByNumber, ByNumberCardName);
        }

        /// <summary>
        /// Expects a SelectComponentParameters; any other container makes the as-cast yield null,
        /// and reading Mode then throws. The combo is refilled with component names or group names
        /// before its text is set.
        /// </summary>
        protected override void FillControls(IParameterContainer iparameters)
        {
            m_HandleControlEvents = false;

            var parameters = iparameters as SelectComponentParameters;
            enumComboBoxSelectionMode.SelectedEnumValue = parameters.Mode;

            switch (parameters.Mode)
            {
                case SelectComponentParameters.ModeEnum.ByName:
                    cardLayout.SelectedCard = ByNameCardName;
                    ParameterEditorControlUtilities.FillWithComponentNames(Context, comboBoxAdvName);
                    comboBoxAdvName.Text = parameters.ComponentName;
                    break;
                case SelectComponentParameters.ModeEnum.ByGroup:
                    cardLayout.SelectedCard = ByNameCardName;
                    ParameterEditorControlUtilities.FillWithComponentGroups(Context, comboBoxAdvName);
                    comboBoxAdvName.Text = parameters.GroupName;
                    break;
                case SelectComponentParameters.ModeEnum.ByNumber:
                    cardLayout.SelectedCard = ByNumberCardName;
                    ParameterEditorControlUtilities.SafeSetValue(numericUpDownByNumber, parameters.ComponentNumber);
                    break;
                case SelectComponentParameters.ModeEnum.ReferenceComponent:
                    cardLayout.SelectedCard = ByNumberCardName;
                    ParameterEditorControlUtilities.SafeSetValue(numericUpDownByNumber, parameters.ReferenceNumber);
                    break;
                case SelectComponentParameters.ModeEnum.ISTD:
                    cardLayout.SelectedCard = ByNumberCardName;
                    ParameterEditorControlUtilities.SafeSetValue(numericUpDownByNumber, parameters.ISTDNumber);
                    break;
            }

            m_HandleControlEvents = true;
        }

        /// <summary>
        /// The mode is read from the drop-down, not the stored parameters, so a user's mode change
        /// is saved; fields of the other modes keep their previous values.
        /// </summary>
        protected override void GetValues(IParameterContainer iparameters)
        {
            var parameters = iparameters as SelectComponentParameters;
            parameters.Mode = GetModeSelectedInUI();

            switch (parameters.Mode)
            {
                case SelectComponentParameters.ModeEnum.ByGroup:
                    parameters.GroupName = comboBoxAdvName.Text;
                    break;
                case SelectComponentParameters.ModeEnum.ByName:
                    parameters.ComponentName = comboBoxAdvName.Text;
                    break;
                case SelectComponentParameters.ModeEnum.ByNumber:
                    parameters.ComponentNumber = (int)ParameterEditorControlUtilities.GetDisplayedValue(
                        numericUpDownByNumber);
                    break;
                case SelectComponentParameters.ModeEnum.ISTD:
                    parameters.ISTDNumber = (int)ParameterEditorControlUtilities.GetDisplayedValue(
                        numericUpDownByNumber);
                    break;
                case SelectComponentParameters.ModeEnum.ReferenceComponent:
                    parameters.ReferenceNumber = (int)ParameterEditorControlUtilities.GetDisplayedValue(
                        numericUpDownByNumber);
                    break;
            }
        }

        /// <summary>
        /// Choosing ByName or ByGroup presets the combo text to the alphabetically first distinct
        /// name or group, and the other modes leave the inputs as they are. Either way a parameter
        /// change is reported.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_HandleControlEvents)
            {
                switch (GetModeSelectedInUI())
                {
                    case SelectComponentParameters.ModeEnum.ByName:
                        comboBoxAdvName.Text = FirstOrEmpty(pg => pg.Name.Value);
                        break;
                    case SelectComponentParameters.ModeEnum.ByGroup:
                        comboBoxAdvName.Text = FirstOrEmpty(pg => pg.Group.Value);
                        break;
                }

                OnParameterChanged();
            }
        }

        /// <summary>
        /// Example: names B, A, A become distinct B, A, ordered A, B, so A is returned. With no
        /// components FirstOrDefault yields null, which becomes String.Empty so the combo text is
        /// never set to null.
        /// </summary>
        private string FirstOrEmpty(Func<IComponent, string> selector)
        {
            // Unique is required to prevent duplicate suggestions.
            // The processing method may contain duplicate names if the
            // original method containted duplicates.
            string name = ParameterEditorControlUtilities.GetComponents(Context)
                .Select(component => selector(component))
                .Distinct()
                .OrderBy(s => s)
                .FirstOrDefault();
            if (string.IsNullOrEmpty(name))
            {
                name = String.Empty;
            }

            return name;
        }

        private SelectComponentParameters.ModeEnum GetModeSelectedInUI()
        {
            return (SelectComponentParameters.ModeEnum)enumComboBoxSelectionMode.SelectedEnumValue;
        }

        /// <summary>
        /// Both the combo box and the spinner raise this on Validated, so a committed edit in
        /// either reports a change.
        /// </summary>
        private void OnValidated(object sender, EventArgs e)
        {
            if (m_HandleControlEvents)
            {
                OnParameterChanged();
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

        /// <summary>
        /// Designer layout: the spinner allows 1 to 999 and starts at 1, the mode list is
        /// drop-down-only, and both inputs sit in panel1, which the card layout manages.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectComponentParameterEditorControl));
            this.separatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.enumComboBoxSelectionMode = new Mivotor.Common.Controls.EnumComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.comboBoxAdvName = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.numericUpDownByNumber = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.cardLayout = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownByNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cardLayout)).BeginInit();
            this.SuspendLayout();
            // 
            // separatorLine
            // 
            resources.ApplyResources(this.separatorLine, "separatorLine");
            this.separatorLine.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine.Image = null;
            this.separatorLine.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine.Name = "separatorLine";
            this.separatorLine.TabStop = false;
            // 
            // enumComboBoxSelectionMode
            // 
            resources.ApplyResources(this.enumComboBoxSelectionMode, "enumComboBoxSelectionMode");
            this.enumComboBoxSelectionMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.enumComboBoxSelectionMode.FormattingEnabled = true;
            this.enumComboBoxSelectionMode.Name = "enumComboBoxSelectionMode";
            this.enumComboBoxSelectionMode.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.comboBoxAdvName);
            this.panel1.Controls.Add(this.numericUpDownByNumber);
            this.panel1.Name = "panel1";
            // 
            // comboBoxAdvName
            // 
            resources.ApplyResources(this.comboBoxAdvName, "comboBoxAdvName");
            this.comboBoxAdvName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.cardLayout.SetCardName(this.comboBoxAdvName, resources.GetString("comboBoxAdvName.CardName"));
            this.cardLayout.SetMinimumSize(this.comboBoxAdvName, ((System.Drawing.Size)(resources.GetObject("comboBoxAdvName.MinimumSize"))));
            this.comboBoxAdvName.MinimumSize = new System.Drawing.Size(100, 21);
            this.comboBoxAdvName.Name = "comboBoxAdvName";
            this.comboBoxAdvName.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.cardLayout.SetPreferredSize(this.comboBoxAdvName, ((System.Drawing.Size)(resources.GetObject("comboBoxAdvName.PreferredSize"))));
            this.comboBoxAdvName.Sorted = true;
            this.comboBoxAdvName.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.comboBoxAdvName.Validated += new System.EventHandler(this.OnValidated);
            // 
            // numericUpDownByNumber
            // 
            this.numericUpDownByNumber.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.numericUpDownByNumber.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.cardLayout.SetCardName(this.numericUpDownByNumber, resources.GetString("numericUpDownByNumber.CardName"));
            this.numericUpDownByNumber.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            resources.ApplyResources(this.numericUpDownByNumber, "numericUpDownByNumber");
            this.numericUpDownByNumber.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numericUpDownByNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownByNumber.MinimumSize = new System.Drawing.Size(120, 0);
            this.cardLayout.SetMinimumSize(this.numericUpDownByNumber, ((System.Drawing.Size)(resources.GetObject("numericUpDownByNumber.MinimumSize"))));
            this.numericUpDownByNumber.Name = "numericUpDownByNumber";
            this.cardLayout.SetPreferredSize(this.numericUpDownByNumber, ((System.Drawing.Size)(resources.GetObject("numericUpDownByNumber.PreferredSize"))));
            this.numericUpDownByNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownByNumber.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.numericUpDownByNumber.Validated += new System.EventHandler(this.OnValidated);
            // 
            // cardLayout
            // 
            this.cardLayout.AutoLayout = false;
            this.cardLayout.ContainerControl = this.panel1;
            resources.ApplyResources(this.cardLayout, "cardLayout");
            // 
            // SelectComponentParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.enumComboBoxSelectionMode);
            this.Controls.Add(this.separatorLine);
            this.Name = "SelectComponentParameterEditorControl";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownByNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cardLayout)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
