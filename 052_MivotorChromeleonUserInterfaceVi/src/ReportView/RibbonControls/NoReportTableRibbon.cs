/*
 * Provides a shared do-nothing report-table ribbon: it contributes no tab items, ignores any
 * command target and offers no printer-layout menu items.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
  using Mivotor.Common.LogicUtil.Commands;
  using Syncfusion.Windows.Forms.Tools;
  using Syncfusion.Windows.Forms.Tools.XPMenus;

  class NoReportTableRibbon: IReportTableRibbon {
    #region Construction
    private NoReportTableRibbon() {
    }

    public static NoReportTableRibbon Instance {
      get {
        // Created lazily on first access; every later access returns the same instance.
        if( m_Instance == null )
          m_Instance = new NoReportTableRibbon();
        return m_Instance;
      }
    }
    #endregion

    #region Interface IReportTableRibbon
    public System.Collections.Generic.IEnumerable<ToolStripTabItem> TabItems {
      get {
        // An empty array, so the manager inserts no table-specific tabs between its common ones.
        return m_TabItems;
      }
    }

    public IChangeCommandTarget ChangeCommandTarget {
      get {
        return null;
      }
      set {
      }
    }

    public BarItems PrinterLayoutContextMenuItems {
      get {
        return null;
      }
    }
    #endregion

    #region Fields
    private static NoReportTableRibbon m_Instance = null;
    private ToolStripTabItem[] m_TabItems = new ToolStripTabItem[] { };
    #endregion
  }
}
