/*
 * Provides the base for tool strips placed on a report-table ribbon. Setting ViewModel moves the
 * status and command-target subscriptions to the new model and refreshes all controls. After that,
 * status changes call UpdateControls with the status ID and command-target changes call
 * UpdateAllControls, and derived strips override both. The designer-built merge container is
 * available to derived strips for their own tool strips.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls {

  using System;
  using Syncfusion.Windows.Forms.Tools;
  using System.Windows.Forms;
  using System.ComponentModel;
  using Mivotor.Common.LogicUtil.Commands;

  public class RibbonToolStrip: UserControl {

    #region Construction

    public RibbonToolStrip() {
      InitializeComponent();
    }

    #endregion

    #region Implementation

    [Browsable(false)]
    public virtual ToolStripEx ToolStrip {
      get { return null; }
    }

    public IViewModel ViewModel {
      get {
        return m_ViewModel;
      }
      set {
        // Assigning the same instance does nothing, so handlers are never attached twice.
        if( object.ReferenceEquals(m_ViewModel, value) == false ) {
          if( m_ViewModel != null ) {
            m_ViewModel.StatusChanged -= ViewModel_StatusChanged;
            m_ViewModel.CommandTargetChanged -= ViewModel_CommandTargetChanged;
          }
          m_ViewModel = value;
          if( m_ViewModel != null ) {
            m_ViewModel.StatusChanged += ViewModel_StatusChanged;
            m_ViewModel.CommandTargetChanged += ViewModel_CommandTargetChanged;
          }
          // Runs for any change of instance, including a change to null.
          UpdateAllControls();
        }
      }
    }

    internal GenericReportTableRibbon Ribbon { get; set; }

    public bool IsStudioRunning {
      get {
        bool isRunning = false;
        if (Ribbon != null) {
          var env = Ribbon.Environment;
          if (env != null) {
            // False when no ribbon is attached, when the ribbon has no environment, or when the
            // state is not StudioRunning.
            isRunning = env.State.EnvironmentState == Frame.EnvironmentState.StudioRunning;
          }
        }
        return isRunning;
      }
    }

    private void ViewModel_StatusChanged(object sender, StatusChangedEventArgs e) {
      UpdateControls(e.StatusId);
    }

    private void ViewModel_CommandTargetChanged(object sender, EventArgs e) {
      UpdateAllControls();
    }

    protected virtual void UpdateAllControls() {
    }

    protected virtual void UpdateControls(string statusId) {
    }

    /// <summary>
    /// Overridden by strips that register keys; GenericReportTableRibbon calls it for each added
    /// strip.
    /// </summary>
    public virtual void InitAcceleratorKeys(SuperAccelerator accelerator) { }

    #endregion

    #region Disposal

    protected override void Dispose(bool disposing) {
      if (disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Main Menu

    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RibbonToolStrip));
      this.m_RibbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
      this.SuspendLayout();
      // 
      // m_RibbonPanelMergeContainer
      // 
      resources.ApplyResources(this.m_RibbonPanelMergeContainer, "m_RibbonPanelMergeContainer");
      this.m_RibbonPanelMergeContainer.Name = "m_RibbonPanelMergeContainer";
      this.m_RibbonPanelMergeContainer.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
      this.m_RibbonPanelMergeContainer.ScrollPosition = 0;
      // 
      // RibbonToolStrip
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_RibbonPanelMergeContainer);
      this.Name = "RibbonToolStrip";
      this.ResumeLayout(false);

    }
    #endregion

    private IViewModel m_ViewModel;
    private System.ComponentModel.IContainer components;
    protected RibbonPanelMergeContainer m_RibbonPanelMergeContainer;

  }
}
