/*
 * Shows and edits the mass spectrum selection settings of a raw mass spectra report table through
 * a change command target. A target assignment sets the environment, passes the report context to
 * the selection control once, and refreshes it. Later status, sample and channel changes only
 * reload the settings. UpdateControls clears the selection when there is no target or no
 * properties. Otherwise it gives the control new settings built from the stored ones, with default
 * peak parameters if none are stored. Edits are compared field by field with EqualSettings, and a
 * new settings object is written back only when something differs.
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
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsRawSpectra.PropCtrls
{
	/// <summary>
	/// Spectrum Selection Properties
	/// </summary>
	public class MsRawSpecSpecSelPropCtrl : UserControl, IObjectWithChangeCommandTarget
	{
    #region Constructor
    public MsRawSpecSpecSelPropCtrl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      m_EnvironmentEventRegistration = new EnvironmentEventRegistration();
      m_EnvironmentEventRegistration.OnSampleChanged += new EventHandler<SampleContextData.EventArgs>(OnContext_SampleChanged);
      m_EnvironmentEventRegistration.OnChannelChanged += new EventHandler<ChannelContextData.EventArgs>(OnContext_ChannelChanged);
    }
    #endregion

    #region properties
    /// <summary>
    /// Null when there is no target, whether no link exists yet or the link holds a null target;
    /// otherwise resolved through the table command helper.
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

    /// <summary>
    /// Returns null until a target has been assigned, because the link is only created by the
    /// setter.
    /// </summary>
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
        OnCommandTargetChanged();
			}
		}

    #endregion

    #region Private methodes
    private void UpdateControls()
    {
      // Returns with no change while the child control does not exist.
      if(m_SpectrumSelectionControl == null)
      {
        return;
      }
      
      // With no target, the selection is cleared instead of keeping settings from a previous
      // target.
      if (ChangeCommandTarget == null)
      {
        m_SpectrumSelectionControl.SelectionSettings = null;
        return;
      }
      
      MsRawSpectraReportTableProperties p = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);
      
      if (p == null)
      {
        m_SpectrumSelectionControl.SelectionSettings = null;
        return;
      }
      
      // The control receives new settings built from the stored ones.
      MassSpectrumSelectionSettings s = new MassSpectrumSelectionSettings(p.SpectrumSelectionSettings);
      
      // EqualSettings reads PeakParameters on both sides without null checks, so a default is
      // filled in here and again in OnMassSpectrumSelectionChanged.
      if (s.PeakParameters == null)
      {
        s.PeakParameters = new SelectPeakParameters();
      }

      
      m_SpectrumSelectionControl.SelectionSettings = s;
    }
    
    /// <summary>
    /// Retention times, peak retention time and window are compared with Accuracy.EpsilonEquals;
    /// scan numbers, selection type, component match, mode, number and window interpretation are
    /// compared exactly. Condition, name and parameter string are compared ignoring case, so
    /// "Peak1" and "PEAK1" count as equal. The method returns false at the first group that
    /// differs.
    /// </summary>
    private bool EqualSettings(MassSpectrumSelectionSettings a, MassSpectrumSelectionSettings b)
    {
      if (!Accuracy.EpsilonEquals(a.RetentionTimeEnd, b.RetentionTimeEnd) ||
        !Accuracy.EpsilonEquals(a.RetentionTimeStart, b.RetentionTimeStart))
      {
        return false;
      }
      if (a.ScanNumberEnd != b.ScanNumberEnd ||
        a.ScanNumberStart != b.ScanNumberStart)
      {
        return false;
      }

      if (a.SelectionType != b.SelectionType)
      {
        return false;
      }

      if (a.PeakParameters.ComponentMatch != b.PeakParameters.ComponentMatch ||
        !string.Equals(a.PeakParameters.Condition, b.PeakParameters.Condition, StringComparison.OrdinalIgnoreCase) ||
        a.PeakParameters.Mode != b.PeakParameters.Mode ||
        !string.Equals(a.PeakParameters.Name, b.PeakParameters.Name, StringComparison.OrdinalIgnoreCase) ||
        a.PeakParameters.Number != b.PeakParameters.Number ||
        !string.Equals(a.PeakParameters.ParameterString, b.PeakParameters.ParameterString, StringComparison.OrdinalIgnoreCase) ||
        !Accuracy.EpsilonEquals(a.PeakParameters.RetentionTime, b.PeakParameters.RetentionTime) ||
        !Accuracy.EpsilonEquals(a.PeakParameters.Window, b.PeakParameters.Window) ||
        a.PeakParameters.WindowInterpretation != b.PeakParameters.WindowInterpretation)
      {
        return false;
      }
      
      return true;
    }

    #endregion

    #region Private

    /// <summary>
    /// The report context is passed only on a target change, not on status, sample or channel
    /// refreshes.
    /// </summary>
    protected void OnCommandTargetChanged()
    {
      m_EnvironmentEventRegistration.Environment = Environment;
      // The context is set before UpdateControls so the control has it when the new settings
      // arrive.
      m_SpectrumSelectionControl.SetContext(ReportContext, null);
      UpdateControls();
    }

    private void OnCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
    {
      UpdateControls();
    }

    private void OnContext_ChannelChanged(object sender, ChannelContextData.EventArgs e)
    {
      UpdateControls();
    }
    
    private void OnContext_SampleChanged(object sender, SampleContextData.EventArgs e)
    {
      UpdateControls();
    }

    /// <summary>
    /// ValueChanged is hooked here rather than in the constructor, so design-time instances never
    /// write settings back.
    /// </summary>
    protected override void OnLoad(EventArgs e)
    {
      if (!DesignMode)
      {
        m_SpectrumSelectionControl.ValueChanged += new EventHandler(OnMassSpectrumSelectionChanged);
      }
      base.OnLoad(e);
    }

    
    /// <summary>
    /// Builds the stored side the same way UpdateControls does, including the default peak
    /// parameters, so an unchanged control compares equal and sends no command.
    /// </summary>
    private void OnMassSpectrumSelectionChanged(object sender, EventArgs e)
    {
      MsRawSpectraReportTableProperties p = MsRawSpectraReportTableCommands.GetProperties(ChangeCommandTarget);

      MassSpectrumSelectionSettings stored = new MassSpectrumSelectionSettings(p.SpectrumSelectionSettings);
      if (stored.PeakParameters == null)
      {
        stored.PeakParameters = new SelectPeakParameters();
      }

      if (!EqualSettings(stored, m_SpectrumSelectionControl.SelectionSettings))
      {
        // Hands the command a new settings object built from the control's settings, not the
        // control's own instance.
        MsRawSpectraReportTableCommands.SetSpectrumSelectionValue(ChangeCommandTarget, new MassSpectrumSelectionSettings(m_SpectrumSelectionControl.SelectionSettings));
      }
    }
    #endregion

    #region Fields
    /// <summary>
    /// Its Environment follows the command target and is set to null on disposal.
    /// </summary>
    private readonly EnvironmentEventRegistration m_EnvironmentEventRegistration;
    private ChangeCommandTargetLink m_CommandTarget;
    private System.ComponentModel.IContainer components;
    private Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry.MassSpectrumSelectionSettingsControl m_SpectrumSelectionControl;
    /// <summary>
    /// Container that holds the selection control beneath the header label.
    /// </summary>
    private System.Windows.Forms.Panel m_PanelSelection;
    private System.Windows.Forms.Label m_LabelHeader;
    #endregion    
    #region Clean Up
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Detaching the environment keeps sample and channel events from reaching the
				// disposed control.
				m_EnvironmentEventRegistration.Environment = null;
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MsRawSpecSpecSelPropCtrl));
      this.m_SpectrumSelectionControl = new Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry.MassSpectrumSelectionSettingsControl();
      this.m_PanelSelection = new System.Windows.Forms.Panel();
      this.m_LabelHeader = new System.Windows.Forms.Label();
      this.m_PanelSelection.SuspendLayout();
      this.SuspendLayout();
      // 
      // m_SpectrumSelectionControl
      // 
      this.m_SpectrumSelectionControl.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.m_SpectrumSelectionControl, "m_SpectrumSelectionControl");
      this.m_SpectrumSelectionControl.Name = "m_SpectrumSelectionControl";
      // 
      // m_PanelSelection
      // 
      resources.ApplyResources(this.m_PanelSelection, "m_PanelSelection");
      this.m_PanelSelection.Controls.Add(this.m_SpectrumSelectionControl);
      this.m_PanelSelection.Name = "m_PanelSelection";
      // 
      // m_LabelHeader
      // 
      resources.ApplyResources(this.m_LabelHeader, "m_LabelHeader");
      this.m_LabelHeader.Name = "m_LabelHeader";
      // 
      // MsRawSpecSpecSelPropCtrl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_LabelHeader);
      this.Controls.Add(this.m_PanelSelection);
      this.Name = "MsRawSpecSpecSelPropCtrl";
      this.m_PanelSelection.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion    
  }
}
