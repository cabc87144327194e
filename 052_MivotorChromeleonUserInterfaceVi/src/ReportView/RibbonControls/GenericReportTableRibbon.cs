/*
 * Builds a report-table ribbon from a view model and a set of tool strips, and shows them as one
 * tab whose panel is a merge container. Each strip passed to Add receives the shared view model
 * and a back-reference to this ribbon, and its tool strip is placed in the container. Setting
 * ChangeCommandTarget stores the target on the view model. It then finds the data-presentation
 * environment through that target and registers accelerator keys for the tab and for every strip
 * added so far.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls {
  using Mivotor.Common.LogicUtil.Commands;
  using Mivotor.Common.Controls;
  using System;
  using Syncfusion.Windows.Forms.Tools;
  using Syncfusion.Windows.Forms.Tools.XPMenus;
  using Frame;
  using System.Collections.Generic;

  internal class GenericReportTableRibbon: IReportTableRibbon, IDisposable {

    #region Construction

    public GenericReportTableRibbon( IViewModel viewModel ) {
      if( viewModel == null )
        throw new ArgumentNullException( nameof(viewModel) );
      ViewModel = viewModel;
      m_MergeContainer = new RibbonPanelMergeContainer();
      // The title is kept as the merge container's Text. TabItem copies it only when the tab is
      // first built, so a title set after that does not reach the tab.
      Title = "<untitled ribbon>";
    }

    #endregion

    #region Interface IReportTableRibbon

    public IEnumerable<ToolStripTabItem> TabItems {
      get {
        // The list is built once and holds only the single TabItem.
        if (m_TabItems == null) {
          m_TabItems = new List<ToolStripTabItem>();
          m_TabItems.Add(TabItem);
        }
        return m_TabItems;
      }
    }

    public BarItems PrinterLayoutContextMenuItems {
      get {
        // The menu items are created on first use and bound to the view model given to the
        // constructor.
        if( m_MenuItems == null ) {
          m_MenuItems = new PrinterLayoutMenuItems();
          m_MenuItems.ViewModel = ViewModel;
        }
        return m_MenuItems.Items;
      }
    }

    public IChangeCommandTarget ChangeCommandTarget {
      get {
        return ViewModel.ChangeCommandTarget;
      }
      set {
        ViewModel.ChangeCommandTarget = value;
        // This must run after the target is stored, because Environment resolves through it.
        // Strips added later get their keys only at the next assignment.
        InitAcceleratorKeys();
      }
    }

    #endregion

    #region Implementation

    public ToolStripTabItem TabItem {
      get {
        if( m_TabItem == null ) {
          m_TabItem = new ToolStripTabItem();
          var container = m_MergeContainer;
          m_TabItem.Panel = container;
          m_TabItem.Text = container.Text;
          m_TabItem.FixTabItemAssignment();
        }
        return m_TabItem;
      }
    }

    public IViewModel ViewModel { get; private set; }

    public string Title {
      get { return m_MergeContainer.Text; }
      set { m_MergeContainer.Text = value; }
    }

    public string InteractiveAccelerator { get; set; }

    public string PrinterLayoutAccelerator {
      get {
        // Falls back to InteractiveAccelerator when unset or empty, so one key serves both
        // categories unless a separate one is given.
        if( string.IsNullOrEmpty(m_PrinterLayoutAccelerator) )
          return InteractiveAccelerator;
        return m_PrinterLayoutAccelerator;
      }
      set { m_PrinterLayoutAccelerator = value; }
    }

    public void Add(RibbonToolStrip ribbonToolStrip) {
      if (ribbonToolStrip == null)
        throw new ArgumentNullException(nameof(ribbonToolStrip));
      // Assigning the view model lets the strip subscribe to its events and refresh its controls.
      // Setting Ribbon gives the strip access to Environment, for example for IsStudioRunning.
      ribbonToolStrip.ViewModel = ViewModel;
      ribbonToolStrip.Ribbon = this;
      m_RibbonToolStrips.Add(ribbonToolStrip);
      var toolStrip = ribbonToolStrip.ToolStrip;
      if (toolStrip != null)
        m_MergeContainer.Controls.Add(toolStrip);
    }

    private void InitAcceleratorKeys() {
      IDataPresentationEnvironment environment = Environment;
      if( environment == null )
        return;
      Frame.MainWindow.IDataPresentationFrameControls frameControls = environment.FrameControls;
      IDataPresentationCategory category = environment.ActiveCategory;
      if( frameControls == null || category == null )
        return;
      Syncfusion.Windows.Forms.Tools.SuperAccelerator accelerator = frameControls.GetKeyAccelerator(category.ObjectTypeID);
      if( accelerator == null )
        return;
      // The DataProcessing category uses InteractiveAccelerator; any other category uses
      // PrinterLayoutAccelerator.
      accelerator.SetAccelerator(TabItem, environment.ActiveCategory.ObjectTypeID == "DataProcessing" ? InteractiveAccelerator : PrinterLayoutAccelerator);
      m_RibbonToolStrips.ForEach(strip => strip.InitAcceleratorKeys(accelerator));
    }

    internal IDataPresentationEnvironment Environment {
      get {
        IChangeCommandTarget target = ChangeCommandTarget;
        // The environment is queried once a target exists and is then kept, even if the target
        // changes later.
        if( m_Environment == null && target != null )
          m_Environment = target.QueryStatusObject<IDataPresentationEnvironment>("Environment");
        return m_Environment;
      }
    }

    #endregion

    #region IDisposable

    public void Dispose() {
      foreach (RibbonToolStrip strip in m_RibbonToolStrips) {
        strip.Dispose();
      }
      m_MergeContainer.Dispose();
    }

    #endregion

    #region Fields

    private readonly RibbonPanelMergeContainer m_MergeContainer;
    private Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.IDataPresentationEnvironment m_Environment;
    private PrinterLayoutMenuItems m_MenuItems;
    private string m_PrinterLayoutAccelerator;
    private ToolStripTabItem m_TabItem;
    private List<ToolStripTabItem> m_TabItems;
    private readonly List<RibbonToolStrip> m_RibbonToolStrips = new List<RibbonToolStrip>();

    #endregion

  }
}
