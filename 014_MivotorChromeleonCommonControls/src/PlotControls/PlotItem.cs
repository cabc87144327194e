/*
 * Pairs a grid-updatable plot with the column and row keys that locate it. Cleanup disposes the
 * plot only if it is disposable.
 */
using System;

namespace Mivotor.Chromeleon.CommonControls.PlotControls
{
    internal class PlotItem
    {
        public Guid ColumnKey { get; set; }
        public Guid RowKey { get; set; }
        public IGridUpdatablePlot Plot { get; private set; }

        public PlotItem(IGridUpdatablePlot plot)
        {
            Plot = plot;
        }
        
        public void Cleanup()
        {
            (Plot as IDisposable)?.Dispose();
        }
    }
}
