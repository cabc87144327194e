/*
 * Serves as a UserControl base for report-table ribbons, whose derived types supply the panel,
 * command target, menu items and accelerator keys. TabItem wraps the panel from TableRibbonPanel
 * in a tab once, and TabItems returns that tab as a one-item list. Environment and
 * InitAcceleratorKeys use ChangeCommandTarget to find the data-presentation environment and the
 * key accelerator of its active category. They then hand the accelerator to an overridable
 * overload, and with the base target of null they do nothing.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls {

  using System;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
  using Syncfusion.Windows.Forms.Tools;
  using Syncfusion.Windows.Forms.Tools.XPMenus;
  using System.Collections.Generic;
  using Mivotor.Common.LogicUtil.Commands;
  using Mivotor.Common.Controls;
  using System.Windows.Forms;

  /// <summary>
  /// This base class is indented to be used for repot tables without specific format capabilities.
  /// It provides all functions for making a tab page available.
  /// </summary>
  public class ReportTableRibbon: UserControl, IReportTableRibbon {
    public ReportTableRibbon() {
      InitializeComponent();
    }

    #region Implementation
    public ToolStripTabItem TabItem {
      get {
        if( m_TabItem == null ) {
          m_TabItem = new ToolStripTabItem();
          var container = TableRibbonPanel;
          m_TabItem.Panel = container;
          // The tab text is copied from the panel once; later changes to the panel's Text are not
          // carried over.
          m_TabItem.Text = container.Text;
          m_TabItem.FixTabItemAssignment();
        }
        return m_TabItem;
      }
    }
    #endregion

    #region IReportTableRibbon
    public IEnumerable<ToolStripTabItem> TabItems {
      get {
        if (m_TabItems == null) {
          m_TabItems = new List<ToolStripTabItem>();
          m_TabItems.Add(TabItem);
        }
        return m_TabItems;
      }
    }

    /// <summary>
    /// TabItem builds the tab from the container returned here; the base returns null.
    /// </summary>
    public virtual RibbonPanelMergeContainer TableRibbonPanel { get { return null; } }
    #endregion 

    #region Environment Accessor
    protected IDataPresentationEnvironment Environment {
      get {
        IChangeCommandTarget target = ChangeCommandTarget;
        // Looked up once a target exists and kept afterwards, even if the target changes.
        if (m_Environment == null && target != null)
          m_Environment = target.QueryStatusObject<IDataPresentationEnvironment>("Environment");
        return m_Environment;
      }
    }
    #endregion

    #region PrinterLayout
    public virtual BarItems PrinterLayoutContextMenuItems {
      get {
        return null;
      }
    }
    #endregion PrinterLayout

    #region IReportTableRibbon
    /// <summary>
    /// The base has no target and drops assignments, so Environment, TryExecuteCommand and
    /// InitAcceleratorKeys stay inactive unless a derived type overrides this.
    /// </summary>
    public virtual IChangeCommandTarget ChangeCommandTarget {
      get {
        return null;
      }
      set {
      }
    }
    #endregion

    #region Helper functions
    protected void TryExecuteCommand(IChangeCommand command) {
      var target = ChangeCommandTarget;
      // Without a target the command is silently skipped.
      if (target != null)
        target.TryExecuteCommandAndReportErrors(command);
    }
    #endregion

    #region Accelerator Keys
    protected void InitAcceleratorKeys() {
      IDataPresentationEnvironment environment = Environment;
      if (environment == null)
        return;
      Frame.MainWindow.IDataPresentationFrameControls frameControls = environment.FrameControls;
      IDataPresentationCategory category = environment.ActiveCategory;
      if (frameControls == null || category == null)
        return;
      Syncfusion.Windows.Forms.Tools.SuperAccelerator accelerator = frameControls.GetKeyAccelerator(category.ObjectTypeID);
      if (accelerator == null)
        return;
      // Returns early, without calling the overload, when the environment, its frame controls, its
      // active category or the accelerator is missing.
      InitAcceleratorKeys(accelerator);
    }

    /// <summary>
    /// Derived types register their keys on the accelerator here; the base registers none.
    /// </summary>
    protected virtual void InitAcceleratorKeys(SuperAccelerator accelerator) { }

    #endregion

    #region Dispose
    protected override void Dispose(bool disposing) {
      if( disposing && components != null )
        components.Dispose();
      base.Dispose(disposing);
    }
    #endregion
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTableRibbon));
      this.SuspendLayout();
      // 
      // ReportTableRibbon
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "ReportTableRibbon";
      this.ResumeLayout(false);

    }

    #region Fields
    private List<ToolStripTabItem> m_TabItems;
    private ToolStripTabItem m_TabItem;
    private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.IDataPresentationEnvironment m_Environment;
    private System.ComponentModel.IContainer components;
    #endregion

  }
}
