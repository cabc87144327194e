/*
 * Shows and edits the noise reduction settings of a raw mass spectra report table through a change
 * command target. A target assignment, a status change, or a sample or channel change in the
 * registered environment all call UpdateControls. UpdateControls hands the report context to the
 * noise reduction control and loads the stored settings together with the use-processing-method
 * flag. The control's ValueChanged is wired in InitializeComponent, so it is active from
 * construction. Each edit sends at most one command, and a change of the flag takes priority over
 * changes to the values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra.PropCtrls
{
	/// <summary>
	/// Noise Reduction Properties
	/// </summary>
	public class MsRawSpecNoiseRedPropCtrl : UserControl, IObjectWithChangeCommandTarget
	{  
    #region Constructor
    public MsRawSpecNoiseRedPropCtrl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      m_EnvironmentEventRegistration = new EnvironmentEventRegistration();
      m_EnvironmentEventRegistration.OnSampleChanged += new EventHandler<SampleContextData.EventArgs>(Context_OnSampleChanged);
      m_EnvironmentEventRegistration.OnChannelChanged += new EventHandler<ChannelContextData.EventArgs>(Context_OnChannelChanged);
    }
    #endregion

    #region properties
    /// <summary>
    /// Null when there is no target, whether no link exists yet or the link holds a null target;
    /// otherwise resolved through the table command helper on every read.
    /// </summary>
    private IDataPresentationEnvironment Environment
    {
      get
      {
        if (ChangeCommandTarget == null)
        {
          return null;
        }

        return MsRawSpectraReportTableCommands.GetEnvironment(ChangeCommandTarget);
      }
    }

    /// <summary>
    /// Queried from the link on every read; null before the first target assignment.
    /// </summary>
    protected IReportObject ReportContext
    {
      get
      {
        if (m_CommandTarget == null)
        {
          return null;
        }

        return m_CommandTarget.QueryStatusObject<IReportObject>("TableReportContext");
      }
    }
    #endregion

    #region IObjectWithCommandTarget Member
    public IChangeCommandTarget ChangeCommandTarget
    {
			get
			{
        if (m_CommandTarget == null)
        {
          return null;
        }

        return m_CommandTarget.CommandTarget;
			}
			set
			{
        if (m_CommandTarget == null)
        {
          // The first assignment creates the link and subscribes to StatusChanged once; later
          // assignments retarget the same link.
          m_CommandTarget = new ChangeCommandTargetLink(value);
          m_CommandTarget.StatusChanged += new EventHandler<StatusChangedEventArgs>(OnCommandTarget_StatusChanged);
        }
        else
        {
          m_CommandTarget.CommandTarget = value;
        }
        // Runs for every assignment, including null, so the environment and the control contents
        // follow the current target.
        OnCommandTargetChanged();
			}
		}
    #endregion

    #region Private
    private void UpdateControls()
    {
      // The context is passed before the properties check, so the control receives the current
      // context, possibly null, even when the refresh stops early.
      m_NoiseReductionControl.SetContext(ReportContext, null);
 
      MsRawSpectraReportTableProperties p = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);

      if (p == null)
      {
        return;
      }

      // The processing-method flag is stored separately from NoiseReduction in the table
      // properties, so it is added to the settings object here before the object is given to the
      // control.
      NoiseReductionSettings s = new NoiseReductionSettings(p.NoiseReduction);
      s.UseProcessingMethod = p.NoiseReductionFromProcessingMethod;
      m_NoiseReductionControl.NoiseReductionSettings = s;
    }
    #endregion

    #region Private

    protected void OnCommandTargetChanged()
    {
      // The environment is assigned before UpdateControls so that the sample and channel events of
      // the new target are in place.
      m_EnvironmentEventRegistration.Environment = Environment;
      UpdateControls();
    }

    private void OnCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
    {
      UpdateControls();
    }

    private void Context_OnChannelChanged(object sender, ChannelContextData.EventArgs e)
    {
      UpdateControls();
    }

    private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
    {
      UpdateControls();
    }

    /// <summary>
    /// Compares the processing-method flag first; if it changed, only that flag is written and any
    /// value differences in the same event are left unsent. Otherwise a difference in Mode, fixed
    /// threshold value or relative threshold value sends the whole NoiseReduction. For example,
    /// with the flag and Mode unchanged, a fixed threshold of 100 stored and 200 edited calls
    /// SetNoiseReduction.
    /// </summary>
    private void OnNoiseReductionControl_ValueChanged(object sender, EventArgs e)
    {
      MsRawSpectraReportTableProperties p = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);

      if (m_NoiseReductionControl.NoiseReductionSettings.UseProcessingMethod != p.NoiseReductionFromProcessingMethod)
      {
       MsRawSpectraReportTableCommands.SetUseNoiseReductionFromProcessingMethod(ChangeCommandTarget, m_NoiseReductionControl.NoiseReductionSettings.UseProcessingMethod);
      }
      else if(p.NoiseReduction.Mode != m_NoiseReductionControl.NoiseReductionSettings.NoiseReduction.Mode ||
              !p.NoiseReduction.FixedThreshold.Value.Equals(m_NoiseReductionControl.NoiseReductionSettings.NoiseReduction.FixedThreshold.Value) ||
              !p.NoiseReduction.RelativeThreshold.Value.Equals(m_NoiseReductionControl.NoiseReductionSettings.NoiseReduction.RelativeThreshold.Value))
      {
        MsRawSpectraReportTableCommands.SetNoiseReduction(ChangeCommandTarget, m_NoiseReductionControl.NoiseReductionSettings.NoiseReduction );
      }
    }
    #endregion

    #region Fields
    /// <summary>
    /// Its Environment is reassigned on each target change and set to null in Dispose.
    /// </summary>
    private readonly EnvironmentEventRegistration m_EnvironmentEventRegistration;
    private ChangeCommandTargetLink m_CommandTarget;
    private System.ComponentModel.IContainer components;
    private Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry.NoiseReductionControl m_NoiseReductionControl;
    private System.Windows.Forms.Label m_LabelHeader;
    #endregion    

    #region Clean Up
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
		{
      if (disposing)
      {
        // Detaching the environment stops sample and channel events from reaching the disposed
        // control.
        m_EnvironmentEventRegistration.Environment = null;
        if (components != null)
        {
          components.Dispose();
        }
      }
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsRawSpecNoiseRedPropCtrl));
      this.m_NoiseReductionControl = new Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry.NoiseReductionControl();
      this.m_LabelHeader = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // m_NoiseReductionControl
      // 
      resources.ApplyResources(this.m_NoiseReductionControl, "m_NoiseReductionControl");
      this.m_NoiseReductionControl.Name = "m_NoiseReductionControl";
      this.m_NoiseReductionControl.ValueChanged += new System.EventHandler(this.OnNoiseReductionControl_ValueChanged);
      // 
      // m_LabelHeader
      // 
      resources.ApplyResources(this.m_LabelHeader, "m_LabelHeader");
      this.m_LabelHeader.Name = "m_LabelHeader";
      // 
      // MsRawSpecNoiseRedPropCtrl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_LabelHeader);
      this.Controls.Add(this.m_NoiseReductionControl);
      this.Name = "MsRawSpecNoiseRedPropCtrl";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
  }
}
