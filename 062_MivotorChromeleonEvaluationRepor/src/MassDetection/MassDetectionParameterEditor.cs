/*
 * Edits a MassDetectionParameters container through an adduct control and an output option
 * control. FillControls pushes container values into the controls, GetValues stores the container,
 * and the ValueChanged handlers, attached in OnLoad outside design mode and detached in Dispose,
 * copy each control change back into the stored container.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection
{
	public partial class MassDetectionParameterEditor : BaseParameterEditorControl
	{
		#region members
		private MassDetectionParameters m_Parameters;
		private bool m_Binding = false;
		#endregion

		#region constructors

		public MassDetectionParameterEditor()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
		}
		#endregion

		#region Base class overrides

		protected override void OnLoad(EventArgs e)
		{
			if (!DesignMode)
			{
				m_AdductControl.ValueChanged += OnAdductChanged;
				m_OutputOptionControl.ValueChanged += OnOutputOptionChanged;
			}
			base.OnLoad(e);
		}

		protected override void FillControls(IParameterContainer parameters)
		{
			// m_Binding stays true while the controls are filled, so ValueChanged events raised by
			// these assignments are not written back into the container.
			m_Binding = true;
			var modeParameters = (MassDetectionParameters)parameters;
			m_AdductControl.AdductValue = modeParameters.AdductValue;
			m_OutputOptionControl.OutputFormatOption = modeParameters.OutputFormatOption;
			m_Binding = false;
		}

		protected override void GetValues(IParameterContainer parameters)
		{
			m_Parameters = parameters as MassDetectionParameters;
		}
		#endregion

		#region event handling

		/// <summary>
		/// Writes into the container GetValues last stored, skipping changes made while
		/// FillControls runs.
		/// </summary>
		private void OnAdductChanged(object sender, EventArgs e)
		{
			if (!m_Binding)
				m_Parameters.AdductValue = m_AdductControl.AdductValue;
		}

		private void OnOutputOptionChanged(object sender, EventArgs e)
		{
			if (!m_Binding)
				m_Parameters.OutputFormatOption = m_OutputOptionControl.OutputFormatOption;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_AdductControl != null)
				{
					m_AdductControl.ValueChanged -= OnAdductChanged;
				}
				if (m_OutputOptionControl != null)
				{
					m_OutputOptionControl.ValueChanged -= OnOutputOptionChanged;
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}
