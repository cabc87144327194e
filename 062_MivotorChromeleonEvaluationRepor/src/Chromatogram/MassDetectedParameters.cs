/*
 * Edits a report variable's mass-detection arguments, an MS filter string and an adduct value,
 * held in a MassDetectedParameters container. FillControls copies the container into the filter
 * and adduct child controls under the m_Binding guard. GetValues only stores the container, and
 * the ValueChanged handlers then write each user edit straight back into it. Filter edits, and
 * adduct edits other than the use-injection option, rebuild the adduct control's charge list from
 * the current filter.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassDetection;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Common.Controls;
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram
{
	public class MassDetectedParameterEditorControl : BaseParameterEditorControl
	{
		#region Fields

		private MassDetectedParameters m_Parameters;
		/// <summary>
		/// True only while FillControls pushes container values into the child controls, so the
		/// handlers ignore those programmatic changes.
		/// </summary>
		private bool m_Binding;
		private System.ComponentModel.IContainer components;
		private MassSpectrumFilterSettingsControl m_MsFilterControl;
		private SeparatorLine separatorLine4;
		private AdductControl m_AdductControl;

		#endregion

		#region Construction / Initialization

		public MassDetectedParameterEditorControl()
		{
			InitializeComponent();
		}

		protected override void OnLoad(EventArgs e)
		{
			// Handlers are attached only at run time and detached again in Dispose.
			if (!DesignMode)
			{
				m_AdductControl.ValueChanged += OnAdductChanged;
				m_MsFilterControl.ValueChanged += OnMsFilterChanged;
			}

			base.OnLoad(e);
		}

		#endregion

		#region Event handling

		protected override void FillControls(IParameterContainer parameters)
		{
            m_Binding = true;
			MassDetectedParameters massDetectedParams = (MassDetectedParameters)parameters;

		    m_AdductControl.AdductValue = massDetectedParams.AdductValue;
		    m_MsFilterControl.SpectrumFilter = massDetectedParams.MsFilter;
			
			m_Binding = false;
		}

		protected override void GetValues(IParameterContainer parameters)
		{
		    // Only keeps the reference; the change handlers write into it, so they need this to
		    // have stored a MassDetectedParameters before the user edits.
		    m_Parameters = parameters as MassDetectedParameters;
		}

		protected override void OnContextChanged()
		{
			base.OnContextChanged();
            m_MsFilterControl.SetContext(Context, TriggerFormulaNode);
		}

        #endregion

		#region Eventhandlers

		private void OnAdductChanged(object sender, EventArgs e)
        {
			if (!m_Binding)
			{
			    m_Parameters.AdductValue = m_AdductControl.AdductValue;
                // The charge list is rebuilt from the stored filter only for a specific adduct;
                // the use-injection option leaves it unchanged.
                if (m_AdductControl.AdductValue != AdductParameters.UseInjectionAdductOptionValue)
			    {
			        m_AdductControl.PopulateCharges(m_Parameters.MsFilter);
			    }
			}
		}

        private void OnMsFilterChanged(object sender, EventArgs e)
        {
            if (!m_Binding)
            {
                m_Parameters.MsFilter = m_MsFilterControl.SpectrumFilter;
                m_AdductControl.PopulateCharges(m_Parameters.MsFilter);
            }
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_AdductControl != null)
				{
					m_AdductControl.ValueChanged -= OnAdductChanged;
				}
				if (m_MsFilterControl != null)
				{
					m_MsFilterControl.ValueChanged -= OnMsFilterChanged;    
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

        #endregion

		#region Component Designer generated code

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MassDetectedParameterEditorControl));
			m_MsFilterControl = new MassSpectrumFilterSettingsControl();
			separatorLine4 = new SeparatorLine();
			m_AdductControl = new AdductControl();
			SuspendLayout();
			// 
			// m_MsFilterControl
			// 
			resources.ApplyResources(m_MsFilterControl, "m_MsFilterControl");
			m_MsFilterControl.Name = "m_MsFilterControl";
			// 
			// separatorLine4
			// 
			separatorLine4.BackColor = System.Drawing.Color.Transparent;
			separatorLine4.Image = null;
			separatorLine4.LineColor = System.Drawing.Color.LightGray;
			resources.ApplyResources(separatorLine4, "separatorLine4");
			separatorLine4.Name = "separatorLine4";
			separatorLine4.TabStop = false;
			// 
			// m_AdductControl
			// 
			m_AdductControl.AdductValue = "InjectionAdducts";
			resources.ApplyResources(m_AdductControl, "m_AdductControl");
			m_AdductControl.Name = "m_AdductControl";
			// 
			// MassDetectedParameterEditorControl
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(m_AdductControl);
			Controls.Add(separatorLine4);
			Controls.Add(m_MsFilterControl);
			Name = "MassDetectedParameterEditorControl";
			ResumeLayout(false);
		}

		#endregion
    }

	internal class MassDetectedParameters : ParameterContainer
	{
		[Parameter(0)]
		public string MsFilter { get; set; }

		[Parameter(1)]
		public string AdductValue { get; set; }

		public MassDetectedParameters()
		{
			// A new container starts with the use-injection adduct option rather than null.
			AdductValue = AdductParameters.UseInjectionAdductOptionValue;
		}
	}
}
