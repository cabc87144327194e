/*
 * Shows and edits the exact spectrum filter of a raw mass spectra report table through a change
 * command target. Assigning ChangeCommandTarget points the environment registration at that
 * target's environment and refreshes the panel. Status changes on the target and sample or channel
 * changes in the environment all lead to UpdateControls. UpdateControls pushes the current
 * injection into the table report context and loads the stored filter into the child control.
 * Edits in the child control go back through SetExactFilterValue only when they differ from the
 * stored value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra.PropCtrls
{
	/// <summary>
	/// Summary description for MsRawSpecFilterPropCtrl.
	/// </summary>
	public class MsRawSpecFilterPropCtrl : UserControl, IObjectWithChangeCommandTarget
  {
    /// <summary>
    /// Source of the sample and channel change events that refresh this panel; its Environment
    /// follows the command target and is set to null on disposal.
    /// </summary>
    private readonly EnvironmentEventRegistration m_EnvironmentEventRegistration;
    /// <summary>
    /// Created on the first ChangeCommandTarget assignment and reused afterwards; while it is null,
    /// the getter and TryGetEnvironment both return null.
    /// </summary>
    private ChangeCommandTargetLink m_CommandTarget;

    private System.ComponentModel.IContainer components;
    private Chromeleon.Evaluation.ReportCategories.MassSpectrometry.MassSpectrumFilterSettingsControl m_FilterSettingsControl;
    private System.Windows.Forms.Label m_LabelHeader;

		public MsRawSpecFilterPropCtrl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
      // The handlers are attached once for the control's lifetime, but no events arrive until an
      // Environment is assigned in OnCommandTargetChanged.
      m_EnvironmentEventRegistration = new EnvironmentEventRegistration();
      m_EnvironmentEventRegistration.OnSampleChanged += new EventHandler<SampleContextData.EventArgs>(Context_OnSampleChanged);
      m_EnvironmentEventRegistration.OnChannelChanged += new EventHandler<ChannelContextData.EventArgs>(Context_OnChannelChanged);
    }

    /// <summary>
    /// The child's ValueChanged is hooked here rather than in the constructor, so design-time
    /// instances never write the filter back through commands.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      if (!DesignMode)
      {
        m_FilterSettingsControl.ValueChanged += OnFilterSettingsControl_ValueChanged;        
      }
      base.OnLoad(e);
    }

    #region Public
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
        // The first assignment creates the link and subscribes to StatusChanged once; later
        // assignments retarget the same link, so the handler is never added twice.
        if (m_CommandTarget == null)
        {
          m_CommandTarget = new ChangeCommandTargetLink(value);
          m_CommandTarget.StatusChanged += new EventHandler<StatusChangedEventArgs>(OnCommandTarget_StatusChanged);
        }
        else
        {
          m_CommandTarget.CommandTarget = value;
        }
        // Runs for every assignment, including null, so the environment and the displayed filter
        // always follow the current target.
        OnCommandTargetChanged();
      }
    }
    #endregion

    #region private
    private void UpdateControls()
    {
      IChangeCommandTarget commandTarget = ChangeCommandTarget;

      if (commandTarget != null)
      {
        // Reads the injection from the registered environment, so Environment must already be
        // assigned, as OnCommandTargetChanged does, before this runs.
        IInjection injection = ReportTableExtensions.GetCurrentInjection(m_EnvironmentEventRegistration.Environment);
        // Only a ReportTableContextBase gets the injection and is handed to the child control; any
        // other report object skips that step, but the filter value is still refreshed.
        ReportTableContextBase context = commandTarget.QueryStatusObject<IReportObject>("TableReportContext") as ReportTableContextBase;
        if (context != null)
        {
          context.Injection = injection;
          m_FilterSettingsControl.SetContext(context, null);
        }
        MsRawSpectraReportTableProperties p = MsRawSpectraReportTableCommands.GetProperties(commandTarget);
        if (p != null)
        {
          // the template does not update the value so the following trick is required
          m_FilterSettingsControl.SpectrumFilter = string.Empty;
          m_FilterSettingsControl.SpectrumFilter = p.ExactFilterValue;
        }        
      }
    }

    

    /// <summary>
    /// Returns null before any target has been assigned; otherwise the environment comes from the
    /// table command helper.
    /// </summary>
    private IDataPresentationEnvironment TryGetEnvironment()
    {
      if (m_CommandTarget == null)
      {
        return null;
      }

      return MsRawSpectraReportTableCommands.GetEnvironment(ChangeCommandTarget);
    }

    private void OnCommandTargetChanged()
    {
      m_EnvironmentEventRegistration.Environment = TryGetEnvironment();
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
    /// Writes only on a real difference, ignoring case: stored "abc" against edited "ABC" sends no
    /// command, while "abc" against "abd" calls SetExactFilterValue.
    /// </summary>
    private void OnFilterSettingsControl_ValueChanged(object sender, EventArgs e)
    {
      MsRawSpectraReportTableProperties p = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);

      if (!string.Equals(p.ExactFilterValue, m_FilterSettingsControl.SpectrumFilter, StringComparison.OrdinalIgnoreCase))
      {
        MsRawSpectraReportTableCommands.SetExactFilterValue(ChangeCommandTarget, m_FilterSettingsControl.SpectrumFilter);
      }
    }

    protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Detaching the environment here keeps sample and channel events from reaching a
				// disposed control.
				m_EnvironmentEventRegistration.Environment = null;
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsRawSpecFilterPropCtrl));
      this.m_FilterSettingsControl = new Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry.MassSpectrumFilterSettingsControl();
      this.m_LabelHeader = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // m_FilterSettingsControl
      // 
      resources.ApplyResources(this.m_FilterSettingsControl, "m_FilterSettingsControl");
      this.m_FilterSettingsControl.Name = "m_FilterSettingsControl";
      // 
      // m_LabelHeader
      // 
      resources.ApplyResources(this.m_LabelHeader, "m_LabelHeader");
      this.m_LabelHeader.Name = "m_LabelHeader";
      // 
      // MsRawSpecFilterPropCtrl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_LabelHeader);
      this.Controls.Add(this.m_FilterSettingsControl);
      this.Name = "MsRawSpecFilterPropCtrl";
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    #endregion
	}
}
