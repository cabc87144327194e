/*
 * Edits signal-statistic settings through a radio-button group for the mode and an optional
 * time-range sub-editor. FillControls and GetValues hand the parameters to the sub-editor and copy
 * Mode themselves. Change events from both children are forwarded to OnParameterChanged, and
 * context changes are passed down with the trigger formula node.
 */
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
	internal class SignalStatisticParameterEditorControl : BaseParameterEditorControl
	{
		#region Constructors and the Finalizer

		public SignalStatisticParameterEditorControl()
		{
			this.InitializeComponent();
			// Handlers are attached after InitializeComponent, so settings made there are not
			// reported as edits.
			this.m_OptionalTimeRangeControl.ParameterChanged += this.OnParameterChanged;
			this.m_ModeEnumRadioButtons.ValueChanged += this.OnParameterChanged;
		}

		#endregion

		#region Overrides

		protected override void FillControls(IParameterContainer iparameters)
		{
			var parameters = (SignalStatisticParameters) iparameters;

			// The sub-editor receives the parameter object itself before it is filled from it.
			this.m_OptionalTimeRangeControl.EditedParameters = parameters;

			this.m_ModeEnumRadioButtons.Value = parameters.Mode;

			this.m_OptionalTimeRangeControl.FillControls(parameters);
		}

		protected override void GetValues(IParameterContainer iparameters)
		{
			var parameters = (SignalStatisticParameters) iparameters;

			this.m_OptionalTimeRangeControl.GetValues(parameters);

			// The cast relies on the radio buttons' EnumType being SignalStatisticMode, as
			// InitializeComponent sets it.
			parameters.Mode = (SignalStatisticParameters.SignalStatisticMode) this.m_ModeEnumRadioButtons.Value;
		}

		protected override void OnContextChanged()
		{
			this.m_OptionalTimeRangeControl.SetContext(this.Context, this.TriggerFormulaNode);
		}

		#endregion

		#region Overrides of UserControl

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
				this.components.Dispose();
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (SignalStatisticParameterEditorControl));
			this.m_OptionalTimeRangeControl = new OptionalRangeParameterEditorControl();
			this.m_ModeEnumRadioButtons = new Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog.EnumRadioButtonsControl();
			this.SuspendLayout();
			// 
			// m_OptionalTimeRangeControl
			// 
			this.m_OptionalTimeRangeControl.CanCommit = true;
			resources.ApplyResources(this.m_OptionalTimeRangeControl, "m_OptionalTimeRangeControl");
			this.m_OptionalTimeRangeControl.DecimalPlaces = 3;
			this.m_OptionalTimeRangeControl.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
			this.m_OptionalTimeRangeControl.Name = "m_OptionalTimeRangeControl";
			// 
			// m_ModeEnumRadioButtons
			// 
			this.m_ModeEnumRadioButtons.AdditionalGapBetweenButtons = 5;
			this.m_ModeEnumRadioButtons.BackColor = System.Drawing.SystemColors.Control;
			this.m_ModeEnumRadioButtons.EnumType = typeof (SignalStatisticParameters.SignalStatisticMode);
			resources.ApplyResources(this.m_ModeEnumRadioButtons, "m_ModeEnumRadioButtons");
			this.m_ModeEnumRadioButtons.Name = "m_ModeEnumRadioButtons";
			this.m_ModeEnumRadioButtons.SubControlIndent = 19;
			// 
			// SignalStatisticParameterEditorControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_OptionalTimeRangeControl);
			this.Controls.Add(this.m_ModeEnumRadioButtons);
			this.Name = "SignalStatisticParameterEditorControl";
			this.ResumeLayout(false);

		}

		#endregion

		#region Fields

		private AutoDialog.EnumRadioButtonsControl m_ModeEnumRadioButtons;
		private OptionalRangeParameterEditorControl m_OptionalTimeRangeControl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		#endregion
	}
}
