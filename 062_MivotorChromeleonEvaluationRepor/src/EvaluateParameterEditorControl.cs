/*
 * Edits the formula of an evaluate parameter: four radio buttons pick a variable category, and a
 * list box picks a variable within that category, while a view model holds the formula.
 * OnContextChanged builds a fresh model, tags each button with its category, enables only buttons
 * whose category has variables, then selects the default category. Model change notifications
 * drive the buttons and the list box, and user clicks write back into the model and then call
 * OnParameterChanged. FillControls and GetValues copy the formula between the parameter container
 * and the model, so they need OnContextChanged to have run first.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Syncfusion.Windows.Forms.Tools;
    
namespace Mivotor.Chromeleon.Evaluation.ReportCategories
{
    public class EvaluateParameterEditorControl : BaseParameterEditorControl
    {
        /// <summary>
        /// Null until OnContextChanged runs, yet GetValues and FillControls dereference it.
        /// </summary>
        private EvaluateParameterEditorViewModel m_Model;
        private RadioButtonAdv[] m_RadioButtons;

		#region Designer Fields
		#pragma warning disable 1591
        private SeparatorLine m_ContextSeparatorLine;
        private RadioButtonAdv m_SequenceRadioButton;
        private RadioButtonAdv m_InjectionRadioButton;
        private RadioButtonAdv m_ComponentRadioButton;
        private SeparatorLine m_CustomVariable;
        private System.Windows.Forms.Panel m_RadioGroupPanel;
        private CustomVariablesListBox m_CustomVariableListBox;
        private RadioButtonAdv m_UnidentifiedPeakGroupRadioButton;
		#pragma warning restore 1591

		#endregion Designer Fields

		#region Construction

        public EvaluateParameterEditorControl()
		{
			InitializeComponent();

            // Built after InitializeComponent because the button fields are null before it;
            // OnContextChanged and SelectCurrentCategory loop over this array.
            this.m_RadioButtons = new RadioButtonAdv[] { m_SequenceRadioButton, m_InjectionRadioButton, m_ComponentRadioButton, m_UnidentifiedPeakGroupRadioButton };
		}

		#endregion Construction

		#region Base Class Overrides
        /// <inheritdoc/>
        protected override void GetValues(IParameterContainer parameters)
        {
            // The cast throws InvalidCastException if the container is not an EvaluateParameters.
            var tmp = (EvaluateParameters)parameters;
            tmp.Formula = m_Model.Formula;
        }

        /// <inheritdoc/>
        protected override void FillControls(IParameterContainer parameters)
        {
            var tmp = (EvaluateParameters)parameters;
            m_Model.Formula = tmp.Formula;
        }

        /// <inheritdoc/>
        protected override void OnContextChanged()
        {
            // Commit stays off until the model raises "CanCommit" and reports a valid formula.
            CanCommit = false;
            m_Model = new EvaluateParameterEditorViewModel(Context);
            m_Model.PropertyChanged += Model_PropertyChanged;

            m_SequenceRadioButton.Tag =  m_Model.SequenceCategory;
            m_InjectionRadioButton.Tag = m_Model.InjectionCategory;
            m_ComponentRadioButton.Tag = m_Model.ComponentCategory;
            m_UnidentifiedPeakGroupRadioButton.Tag = m_Model.UnidentifiedPeakGroupCategory;

            // A category with no variables leaves its button disabled, so it cannot be chosen; the
            // Tag cast relies on the Tags set just above.
            foreach (var rb in m_RadioButtons)
            {
                ((Control)rb).Enabled = ((EvaluateParameterEditorViewModel.Category)((Control)rb).Tag).HasVariables;
            }

            // Runs after the handler is attached, so any CurrentCategory or CurrentVariable
            // notifications it raises update the buttons and the list box.
            m_Model.SelectCategoryAndDefaultVariable(m_Model.DefaultCategory);
        }
        #endregion Base Class Overrides

        #region Private Methods
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(EvaluateParameterEditorViewModel.CurrentCategory):
                    SelectCurrentCategory();
                    break;
                case nameof(EvaluateParameterEditorViewModel.CurrentVariable):
                    SelectCurrentField();
                    break;
                // This is a string literal, so it must exactly match the name the model raises.
                case "CanCommit":
                    CanCommit = m_Model.HasValidFormula;
                    break;
            }
        }

        private void SelectCurrentField()
        {
            m_CustomVariableListBox.SelectedItem = m_Model.CurrentVariable;
        }

        private void SelectCurrentCategory()
        {
            // Matches by reference, so only the category instances stored as Tags in
            // OnContextChanged are found; with no match, the list box is emptied.
            var currentRadioButton = m_RadioButtons.FirstOrDefault(rb => ReferenceEquals(rb.Tag, m_Model.CurrentCategory));
            if(currentRadioButton != null)
            {
                m_CustomVariableListBox.SetItems(m_Model.CurrentCategory.Variables);
                currentRadioButton.Checked = true;
            }
            else
            {
                m_CustomVariableListBox.SetItems(null);
            }
        }
        #endregion Private Methods
        #region Event Callbacks

        private void m_CustomVariableListBox_SelectedItemChanged(object sender, EventArgs e)
        {
            m_Model.CurrentVariable = m_CustomVariableListBox.SelectedItem;
            OnParameterChanged();
        }

        private void RadioButton_CheckChanged(object sender, EventArgs e)
        {
            var rb = (RadioButtonAdv)sender;
            // Unchecking the previous button also raises CheckChanged, so only the newly checked
            // button updates the model, and one click changes the category once.
            if (rb.Checked)
            {
                m_Model.SelectCategoryAndDefaultVariable((EvaluateParameterEditorViewModel.Category)rb.Tag);
                OnParameterChanged();
            }
        }
        #endregion Event Callbacks

        #region Visual Studio Generated
        #pragma warning disable 1591
        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (this.components != null)
                    this.components.Dispose();

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(EvaluateParameterEditorControl));
            this.m_ContextSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_SequenceRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_InjectionRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_ComponentRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_CustomVariable = new Mivotor.Common.Controls.SeparatorLine();
            this.m_RadioGroupPanel = new System.Windows.Forms.Panel();
            this.m_UnidentifiedPeakGroupRadioButton = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_CustomVariableListBox = new Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities.CustomVariablesListBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_SequenceRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_InjectionRadioButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComponentRadioButton)).BeginInit();
            this.m_RadioGroupPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_UnidentifiedPeakGroupRadioButton)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ContextSeparatorLine
            // 
            resources.ApplyResources(this.m_ContextSeparatorLine, "m_ContextSeparatorLine");
            this.m_ContextSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_ContextSeparatorLine.Image = null;
            this.m_ContextSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_ContextSeparatorLine.Name = "m_ContextSeparatorLine";
            this.m_ContextSeparatorLine.TabStop = false;
            // 
            // m_SequenceRadioButton
            // 
            resources.ApplyResources(this.m_SequenceRadioButton, "m_SequenceRadioButton");
            this.m_SequenceRadioButton.Name = "m_SequenceRadioButton";
            this.m_SequenceRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_SequenceRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2003;
            this.m_SequenceRadioButton.ThemesEnabled = false;
            this.m_SequenceRadioButton.CheckChanged += new System.EventHandler(this.RadioButton_CheckChanged);
            // 
            // m_InjectionRadioButton
            // 
            resources.ApplyResources(this.m_InjectionRadioButton, "m_InjectionRadioButton");
            this.m_InjectionRadioButton.Name = "m_InjectionRadioButton";
            this.m_InjectionRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_InjectionRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2003;
            this.m_InjectionRadioButton.ThemesEnabled = false;
            this.m_InjectionRadioButton.CheckChanged += new System.EventHandler(this.RadioButton_CheckChanged);
            // 
            // m_ComponentRadioButton
            // 
            resources.ApplyResources(this.m_ComponentRadioButton, "m_ComponentRadioButton");
            this.m_ComponentRadioButton.Name = "m_ComponentRadioButton";
            this.m_ComponentRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_ComponentRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2003;
            this.m_ComponentRadioButton.ThemesEnabled = false;
            this.m_ComponentRadioButton.CheckChanged += new System.EventHandler(this.RadioButton_CheckChanged);
            // 
            // m_CustomVariable
            // 
            resources.ApplyResources(this.m_CustomVariable, "m_CustomVariable");
            this.m_CustomVariable.BackColor = System.Drawing.Color.Transparent;
            this.m_CustomVariable.Image = null;
            this.m_CustomVariable.LineColor = System.Drawing.Color.LightGray;
            this.m_CustomVariable.Name = "m_CustomVariable";
            this.m_CustomVariable.TabStop = false;
            // 
            // m_RadioGroupPanel
            // 
            resources.ApplyResources(this.m_RadioGroupPanel, "m_RadioGroupPanel");
            this.m_RadioGroupPanel.Controls.Add(this.m_UnidentifiedPeakGroupRadioButton);
            this.m_RadioGroupPanel.Controls.Add(this.m_SequenceRadioButton);
            this.m_RadioGroupPanel.Controls.Add(this.m_InjectionRadioButton);
            this.m_RadioGroupPanel.Controls.Add(this.m_ComponentRadioButton);
            this.m_RadioGroupPanel.Name = "m_RadioGroupPanel";
            // 
            // m_UnidentifiedPeakGroupRadioButton
            // 
            resources.ApplyResources(this.m_UnidentifiedPeakGroupRadioButton, "m_UnidentifiedPeakGroupRadioButton");
            this.m_UnidentifiedPeakGroupRadioButton.Name = "m_UnidentifiedPeakGroupRadioButton";
            this.m_UnidentifiedPeakGroupRadioButton.Office2007ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.m_UnidentifiedPeakGroupRadioButton.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2003;
            this.m_UnidentifiedPeakGroupRadioButton.ThemesEnabled = false;
            this.m_UnidentifiedPeakGroupRadioButton.CheckChanged += new System.EventHandler(this.RadioButton_CheckChanged);
            // 
            // m_CustomVariableListBox
            // 
            resources.ApplyResources(this.m_CustomVariableListBox, "m_CustomVariableListBox");
            this.m_CustomVariableListBox.Name = "m_CustomVariableListBox";
            this.m_CustomVariableListBox.SelectedItem = null;
            this.m_CustomVariableListBox.SelectedItemChanged += new System.EventHandler(this.m_CustomVariableListBox_SelectedItemChanged);
            // 
            // EvaluateParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_CustomVariableListBox);
            this.Controls.Add(this.m_RadioGroupPanel);
            this.Controls.Add(this.m_CustomVariable);
            this.Controls.Add(this.m_ContextSeparatorLine);
            this.Name = "EvaluateParameterEditorControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_SequenceRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_InjectionRadioButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComponentRadioButton)).EndInit();
            this.m_RadioGroupPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_UnidentifiedPeakGroupRadioButton)).EndInit();
            this.ResumeLayout(false);

        }
        #pragma warning restore 1591
        #endregion Visual Studio Generated
    }
}
