/*
 * Keeps a reusable set of plot items, each bound to a grid cell by a column key and row key, where
 * a pair of Guid.Empty keys marks an item as free. The indexer and SetSelected look up the item
 * for a cell; otherwise they take a free item or have the IPlotProvider create a new one, so plots
 * are recycled as cells change. An update pass runs BeginUpdate, then indexer calls for the cells
 * still shown, then EndUpdate, which detaches viewers of items left unkeyed. The selected item
 * keeps its keys across passes until the selection moves or ClearSelected runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.CommonControls.PlotControls
{
    internal class PlotPool : IDisposable
    {
        /// <summary>
        /// Lookups never remove items; they unkey and reuse them, so the list grows only when no
        /// free item is left.
        /// </summary>
        private readonly List<PlotItem> m_PlotItems;
        private PlotItem m_SelectedPlotItem;
        private bool m_Disposed;

        /// <summary>
        /// Initial list capacity used when no capacity is given.
        /// </summary>
        private static readonly int s_DefaultCapacity = 50;

        /// <summary>
        /// Gets the selected plot item from the plot pool.
        /// </summary>
        public PlotItem SelectedPlotItem
        {
            get
            {
                return m_SelectedPlotItem;
            }

            private set
            {
                if (value == m_SelectedPlotItem)
                    return;

                // The previous selection is unkeyed only when its viewer has no parent, so a
                // previous selection that is still shown keeps its cell. Example: selecting
                // another cell after the old one was detached frees the old item for reuse.
                if (m_SelectedPlotItem != null &&
                    m_SelectedPlotItem.Plot != null &&
                    m_SelectedPlotItem.Plot.PlotViewer != null &&
                    m_SelectedPlotItem.Plot.PlotViewer.Parent == null)
                {
                    m_SelectedPlotItem.ColumnKey = Guid.Empty;
                    m_SelectedPlotItem.RowKey = Guid.Empty;
                }

                m_SelectedPlotItem = value;
            }
        }

        public IPlotProvider PlotProvider { get; private set; }

        public IGridUpdatablePlot this[Guid columnKey, Guid rowKey]
        {
            get
            {
                // The selected item is checked before the list, so it is returned for its own
                // cell.
                PlotItem plotItem =
                    (SelectedPlotItem != null &&
                        SelectedPlotItem.ColumnKey == columnKey &&
                        SelectedPlotItem.RowKey == rowKey) ?
                            SelectedPlotItem :
                            m_PlotItems.FirstOrDefault(item => item.ColumnKey == columnKey && item.RowKey == rowKey);

                // With no match, a free item is reused or a new one is created, then rebound to
                // the requested cell.
                if (plotItem == null)
                    plotItem = GetAvailablePlotItem();

                plotItem.ColumnKey = columnKey;
                plotItem.RowKey = rowKey;

                return plotItem.Plot;
            }
        }

        public PlotPool(IPlotProvider plotProvider)
            : this(plotProvider, s_DefaultCapacity)
        {
        }

        public PlotPool(IPlotProvider plotProvider, int capacity)
        {
            PlotProvider = plotProvider;
            m_PlotItems = new List<PlotItem>(capacity);
        }

        /// <summary>
        /// Starts a pass by unkeying every item except the selection, so only cells requested again
        /// through the indexer before EndUpdate stay bound.
        /// </summary>
        public void BeginUpdate()
        {
            foreach (PlotItem plotItem in m_PlotItems)
            {
                if (plotItem != SelectedPlotItem)
                {
                    plotItem.ColumnKey = Guid.Empty;
                    plotItem.RowKey = Guid.Empty;
                }

                // EndUpdate reads a null Tag on the selected viewer as not set during this pass.
                plotItem.Plot.PlotViewer.Tag = null;
            }
        }

        public void EndUpdate()
        {
            // Items not rebound during the pass have their viewer detached from its parent but
            // stay in the pool for reuse.
            foreach (PlotItem plotItem in m_PlotItems.Where(item => item.ColumnKey == Guid.Empty && item.RowKey == Guid.Empty))
            {
                plotItem.Plot.PlotViewer.Parent = null;
            }

            // The selected item kept its keys, so it is detached only when its viewer Tag is still
            // null after the pass.
            if (SelectedPlotItem != null &&
                SelectedPlotItem.Plot != null &&
                SelectedPlotItem.Plot.PlotViewer != null &&
                SelectedPlotItem.Plot.PlotViewer.Tag == null)
            {
                SelectedPlotItem.Plot.PlotViewer.Parent = null;
            }

            // Unkeyed, unselected items at positions past the list's Capacity are removed and
            // cleaned up; ToList copies the matches first so the list can change inside the loop.
            foreach (PlotItem plotItem in m_PlotItems.Skip(m_PlotItems.Capacity).Where(item => item != SelectedPlotItem && item.ColumnKey == Guid.Empty && item.RowKey == Guid.Empty).ToList())
            {
                m_PlotItems.Remove(plotItem);
                plotItem.Cleanup();
            }
        }

        /// <summary>
        /// Returns true only when the selection changes. An unknown cell first gets a free or new
        /// item bound to it.
        /// </summary>
        public bool SetSelected(Guid columnKey, Guid rowKey)
        {
            PlotItem plotItem = m_PlotItems.FirstOrDefault(item => item.ColumnKey == columnKey && item.RowKey == rowKey);

            if (plotItem == null)
            {
                plotItem = GetAvailablePlotItem();
                plotItem.ColumnKey = columnKey;
                plotItem.RowKey = rowKey;
            }

            if (plotItem != SelectedPlotItem)
            {
                SelectedPlotItem = plotItem;
                return true;
            }

            return false;
        }

        public void ClearSelected()
        {
            // The keys are cleared before the selection is dropped, so the item becomes free
            // whether or not its viewer is attached.
            if (SelectedPlotItem != null)
            {
                SelectedPlotItem.ColumnKey = Guid.Empty;
                SelectedPlotItem.RowKey = Guid.Empty;
                SelectedPlotItem = null;
            }
        }

        public IEnumerable<PlotItem> GetActivePlotItems()
        {
            // An item is active when both keys are set and free when both are empty.
            return m_PlotItems.Where(item => item.ColumnKey != Guid.Empty && item.RowKey != Guid.Empty);
        }

        public IEnumerable<PlotItem> GetActivePlotItems(IEnumerable<IGridUpdatablePlot> plots)
        {
            foreach (IGridUpdatablePlot plot in plots)
            {
                // Plots not in the pool, or whose item is unkeyed, are skipped. The results follow
                // the order of the given plots.
                PlotItem plotItem = m_PlotItems.FirstOrDefault(item => item.Plot == plot);
                if (plotItem != null && plotItem.ColumnKey != Guid.Empty && plotItem.RowKey != Guid.Empty)
                    yield return plotItem;
            }
        }

        private PlotItem GetAvailablePlotItem()
        {
            // The selected item is never handed out, even if its keys are empty.
            PlotItem plotItem = m_PlotItems.FirstOrDefault(item => item != SelectedPlotItem && item.ColumnKey == Guid.Empty && item.RowKey == Guid.Empty);

            if (plotItem == null)
            {
                plotItem = new PlotItem(PlotProvider.Create());
                m_PlotItems.Add(plotItem);
            }

            return plotItem;
        }

        #region IDisposable implementation

        protected bool Disposed
        {
            get
            {
                lock (this)
                {
                    return m_Disposed;
                }
            }
        }

        public void Dispose()
        {
            // Cleanup runs once under a lock on this instance, and later calls do nothing.
            lock (this)
            {
                if (!m_Disposed)
                {
                    Dispose(true);
                    m_Disposed = true;
                    GC.SuppressFinalize(this);
                }
            }
        }

        /// <summary>
        /// Only the explicit path cleans up items. The finalizer passes false, so it leaves the
        /// plot items untouched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (PlotItem plotItem in m_PlotItems)
                {
                    plotItem.Cleanup();
                }

                m_PlotItems.Clear();
            }
        }

        ~PlotPool()
        {
            Dispose(false);
        }

        #endregion IDisposable implementation

        #region Helper methods

        /// <summary>
        /// Throws ObjectDisposedException once Dispose has run.
        /// </summary>
        protected void CheckDisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(ToString());
            }
        }

        #endregion Helper methods
    }
}
