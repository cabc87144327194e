using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.AdminConsole.Model
{
  /// <summary>
  /// Used to sort lists of admin console plugins.
  /// </summary>
  #region Sort Order Indexes

  public class AdminConsoleSortOrder : IComparer<IAdminConsolePlugin>
  {
    #region Constants

    /// <summary>
    /// Create a higher order index than the current order index or use it to let the plugin appear 
    /// at the end of a sorted list.
    /// </summary>
    public const int SORT_ORDER_INDEX_DEFAULT         = int.MaxValue;

    /// <summary>
    /// Spaced by 100 so new plugins can be placed between existing ones.
    /// </summary>
    public const int SORT_ORDER_INDEX_LICENSE_MANAGER = 100;
    public const int SORT_ORDER_INDEX_SCHEDULER       = 200;
    public const int SORT_ORDER_INDEX_ALL_ORG_UNITS   = 300;
    public const int SORT_ORDER_INDEX_GLOBAL_POLICIES = 400;
    public const int SORT_ORDER_INDEX_USER_DATABASE   = 500;
    public const int SORT_ORDER_INDEX_EWORKFLOW_TAGS  = 600;
    public const int SORT_ORDER_INDEX_ORGUNIT_AUDIT_TRAIL  = 700;
    public const int SORT_ORDER_INDEX_DISCOVERY       = 800;
    public const int SORT_ORDER_INDEX_LOCAL_MACHINE   = 900;
    #endregion

    private bool m_SortAscending;
    /// <summary>
    /// Initializes an instance.
    /// </summary>
    /// <param name="ascending">True to use ascending (default) or false to use descending sort order while sorting.</param>
    public AdminConsoleSortOrder() : this(true) { }

    /// <summary>
    /// Passing false reverses the order of every comparison.
    /// </summary>
    public AdminConsoleSortOrder(bool ascending)
    {
      m_SortAscending = ascending;
    }

    /// <summary>
    /// Gets whether or not to use ascending (default) or descending sort order while sorting.
    /// </summary>
    public bool SortAscending 
    {
      get
      {
        return m_SortAscending;
      }
    }

    private static AdminConsoleSortOrder s_Ascending;
    /// <summary>
    /// Gets an <see cref="AdminConsoleSortOrder"/> instance that will sort ascending.
    /// </summary>
    public static AdminConsoleSortOrder Ascending
    {
      get
      {
        // Created lazily without a lock; a race can create two equal instances, which is harmless.
        if (s_Ascending == null)
          s_Ascending = new AdminConsoleSortOrder(true);
        return s_Ascending;
      }
    }

    private static AdminConsoleSortOrder s_Descending;
    /// <summary>
    /// Gets an <see cref="AdminConsoleSortOrder"/> instance that will sort descending.
    /// </summary>
    public static AdminConsoleSortOrder Descending
    {
      get
      {
        if (s_Descending == null)
          s_Descending = new AdminConsoleSortOrder(false);
        return s_Descending;
      }
    }

    /// <summary>
    /// Implemented for <see cref="IComparer&lt;IAdminConsoleplugin&gt;"/>.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public int Compare(IAdminConsolePlugin x, IAdminConsolePlugin y)
    {
      // A null plugin sorts like the default index, at the end when ascending.
      int xOrder = x == null ? SORT_ORDER_INDEX_DEFAULT : x.SortOrderIndex;
      int yOrder = y == null ? SORT_ORDER_INDEX_DEFAULT : y.SortOrderIndex;

      // Compares rather than subtracts, so int.MaxValue cannot overflow; equal indexes keep no
      // defined order in an unstable sort.
      if (xOrder < yOrder)
      {
        return SortAscending ? -1 : 1;
      }
      else if (xOrder > yOrder)
      {
        return SortAscending ? 1 : -1;
      }
      return 0;
    }
  }
  #endregion
}
