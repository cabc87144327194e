/*
 * Draws a chromatogram thumbnail for each injection row of a grouping grid, or a status text or
 * error icon when no image is available. Image bytes come from the cell model and
 * ChromatogramPlotCache. ReportTaskCompletion builds a new plot image when an injection task
 * succeeds and then repaints that row's cell. RefreshChromatogramCell maps an injection to its
 * displayed row and plot column, moving to the UI thread first when needed. PrintMode hooks the
 * grid's formatted-text query so printed output gets status text, and GetImage hands out a sized
 * bitmap of the plot for image-based output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.CommonControls.Printing;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Controls;
using log4net;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Draws a plot of chromatogram data
    /// </summary>
    internal class ChromatogramPlotCellRenderer : GridStaticCellRenderer, IImageCell
    {
        #region Members

        /// <summary>
        /// True if this cell renderer has been disposed
        /// </summary>
        bool m_IsDisposed;

        /// <summary>
        /// Cell UI model
        /// </summary>
        ChromatogramPlotCellModel m_CellModel;

        /// <summary>
        /// Table control owned by the grid
        /// </summary>
        GridTableControl m_TableControl;

        /// <summary>
        /// True if this cell renderer is drawing a print preview, otherwise false
        /// </summary>
        bool m_PrintMode;

        /// <summary>
        /// Single-row error image
        /// </summary>
        Image m_ErrorImage;

        #endregion Members

        #region Private Properties

        /// <summary>
        /// Casts Model once and caches it. If the model is of another type the field stays null,
        /// and the cast is retried on each access.
        /// </summary>
        private ChromatogramPlotCellModel CellModel
        {
            get
            {
                if (m_CellModel == null)
                {
                    m_CellModel = Model as ChromatogramPlotCellModel;
                }

                return m_CellModel;
            }
        }

        /// <summary>
        /// Casts Grid to a GridTableControl on first use; a null result is retried on each access.
        /// </summary>
        private GridTableControl TableControl
        {
            get
            {
                if (m_TableControl == null)
                {
                    m_TableControl = Grid as GridTableControl;
                }

                return m_TableControl;
            }
        }

        /// <summary>
        /// The handler is attached or detached only when the flag actually changes, so it is never
        /// subscribed twice. If no grouping control is present at that moment, only the flag
        /// changes.
        /// </summary>
        public bool PrintMode
        {
            get { return m_PrintMode; }
            set
            {
                if (value != m_PrintMode)
                {
                    m_PrintMode = value;

                    if (TableControl != null && TableControl.GroupingControl != null)
                    {
                        if (m_PrintMode)
                        {
                            TableControl.GroupingControl.QueryCellFormattedText += OnQueryCellFormattedText;
                        }
                        else
                        {
                            TableControl.GroupingControl.QueryCellFormattedText -= OnQueryCellFormattedText;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a private Bitmap copy of the resource on first use; Dispose releases it.
        /// </summary>
        private Image ErrorImage
        {
            get
            {
                if (m_ErrorImage == null)
                {
                    m_ErrorImage = new Bitmap(Resources.Error_16x16);
                }
                return m_ErrorImage;
            }
        }

        #endregion Private Properties

        #region Public Methods

        /// <summary>
        /// The cell only displays an image, so it takes no edits and hosts no focus control.
        /// </summary>
        public ChromatogramPlotCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            SupportsEditing = false;
            SupportsFocusControl = false;
        }

        /// <summary>
        /// Notify that an injection task has completed
        /// </summary>
        /// <param name="task"></param>
        /// <param name="result"></param>
        public void ReportTaskCompletion(InjectionTask task, InjectionTaskResult result)
        {
            // Ignores completions that arrive after the renderer or table is torn down or before
            // the table has a window handle.
            if (IsDisposed || TableControl.IsDisposing || TableControl.IsDisposed || !TableControl.IsHandleCreated)
            {
                return;
            }

            if (CellModel.InjectionList == null)
            {
                return;
            }

            // Get injection from uri
            IInjection injection;
            // Only injections that the item cache resolves and that belong to this cell model's
            // injection list are handled.
            if (ItemCache.TryGetItem(task.InjectionUri, out injection))
            {
                if (injection != null && injection.ContainingList == CellModel.InjectionList)
                {
                    // Render the plot if the injection is successful
                    if (result.Status == InjectionTaskStatus.Succeeded && CanCreatePlot(injection, task.Channel))
                    {
                        ISequence sequence = injection.Sequence;
                        IDictionary<string, object> plotStyles = CellModel.GetPlotStyles(sequence);
                        // Display styles are derived from the sequence's plot styles combined with
                        // this injection and channel.
                        IDictionary<string, object> displayStyles = ChromatogramPlotCache.GetDisplayPlotStyles(plotStyles, injection, task.Channel);
                        ChromatogramPlotCache.CreatePlotImage(injection, task.Channel, displayStyles);
                    }

                    if (CellModel.InjectionList != null)
                    {
                        // The injection's position in InjectionList is passed as an index into the
                        // grid's unsorted records.
                        RefreshChromatogramCell(CellModel.InjectionList.IndexOf(injection), TableControl.GroupingControl);
                    }
                }
            }
        }

        public void RefreshChromatogramCell(Uri injectionUri)
        {
            if (IsDisposed || TableControl.IsDisposing || TableControl.IsDisposed || !TableControl.IsHandleCreated || CellModel.InjectionList == null)
            {
                return;
            }

            // BeginInvoke reposts this same call to the UI thread without waiting, and the guards
            // above run again there.
            if (TableControl.InvokeRequired)
            {
                // Called on a thread, need to invoke on UI thread...
                TableControl.BeginInvoke(new Action<Uri>(RefreshChromatogramCell), new object[] { injectionUri });
                return;
            }
            
            if (CellModel.InjectionList != null)
            {
                // Get injection from URI
                IInjection injection;
                // The index is -1 when the URI is not in the cache, the cached item is null, or
                // the injection is not in the list; in those cases nothing is repainted.
                var injectionIndex = ItemCache.TryGetItem(injectionUri, out injection) && injection != null ? CellModel.InjectionList.IndexOf(injection) : -1;
                if (injectionIndex > -1)
                {
                    RefreshChromatogramCell(CellModel.InjectionList.IndexOf(injection), TableControl.GroupingControl);
                }
            }
        }

        /// <summary>
        /// Works from the unsorted record position and asks the record for its displayed row, so
        /// sorting and grouping do not matter. The column is the plot's position among visible
        /// columns plus the group indent, so a plot column at visible index 2 with one indent
        /// column becomes 3. Only a cell currently on screen is repainted.
        /// </summary>
        public static void RefreshChromatogramCell(int injectionIndex, GridGroupingControl grid)
        {
            if (injectionIndex >= 0 && injectionIndex < grid.Table.UnsortedRecords.Count)
            {
                var record = grid.Table.UnsortedRecords[injectionIndex];
                var row = record.GetRowIndex();
                var col = grid.TableDescriptor.VisibleColumns.IndexOf(ColumnsSetupMixin.ColumnNameChromatogramPlot);
                if (col > -1)
                {
                    col += grid.TableDescriptor.GetColumnIndentCount();
                    if (grid.TableControl.IsVisibleCell(row, col))
                    {
                        grid.TableControl.RefreshRange(GridRangeInfo.Cell(row, col));
                    }
                }
            }
        }

        #endregion Public Methods

        #region GridStaticCellRenderer

        protected override void Dispose(bool disposing)
        {
            // m_IsDisposed makes repeated calls harmless. Turning PrintMode off detaches the text
            // handler before the error bitmap is released, and the base class is disposed every
            // time.
            if (!m_IsDisposed)
            {
                if (disposing)
                {
                    // Cancel print-mode
                    PrintMode = false;
                    if (m_ErrorImage != null)
                    {
                        m_ErrorImage.Dispose();
                    }
                }
                m_IsDisposed = true;
            }
            // Call base class
            base.Dispose(disposing); 
        }

        /// <summary>
        /// Draws a plot of the chromatogram data
        /// </summary>
        protected override void OnDraw(Graphics g, Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            if (m_IsDisposed) { return; }

            GridTableCellStyleInfo cellStyle = style as GridTableCellStyleInfo;
            // Only record field cells are drawn; captions, headers and other row types are left
            // blank.
            if (cellStyle == null || cellStyle.TableCellIdentity == null || IsRecordRowType(cellStyle.TableCellIdentity.TableCellType) == false)
            {
                return;
            }

            IInjection injection = GetInjection(rowIndex);
            if (injection != null /* null == add record row */)
            {
                byte[] imageData = null;
                string errorMessage = null;
                bool isUpdate = false;
                bool canCreatePlot = CanCreatePlot(injection, CellModel.SelectedChannel);
                // The MS_Quantitation channel is never plotted; it is shown as grey disabled text
                // instead.
                bool isChannelDisabled = String.Equals(CellModel.SelectedChannel, "MS_Quantitation", StringComparison.OrdinalIgnoreCase);
                //Check if image is available in cache.
                if (canCreatePlot && !isChannelDisabled)
                {
                    // isUpdate stays false when the model had nothing for this injection yet,
                    // which later selects the loading text.
                    isUpdate = CellModel.TryGetPlotImageData(injection, CellModel.SelectedChannel, out imageData, out errorMessage);
                }
                //Create Image from cache or fetch Image from Cache.
                if (imageData != null)
                {
                    using (var image = ChromatogramPlotCache.GetImageFromData(imageData))
                    {
                        g.DrawImage(image, clientRectangle);
                    }
                }
                else
                {
                    // Errors other than the 3D-only case show a centred icon. For example, a
                    // 100x20 cell at the origin and a 16x16 image give x = 0 + 50 - 8 = 42 and y =
                    // 0 + 10 - 8 = 2.
                    if(!string.IsNullOrEmpty(errorMessage) && !ChromatogramPlotCache.Is3DOnlyError(errorMessage))
                    {
                        var iconX = clientRectangle.X + ((clientRectangle.Width / 2) - (ErrorImage.Width / 2));
                        var iconY = clientRectangle.Y + ((clientRectangle.Height / 2) - (ErrorImage.Height / 2));
                        g.DrawImage(ErrorImage, iconX, iconY);
                        return;
                    }

                    using (StringFormat format = new StringFormat())
                    {
                        format.LineAlignment = GridUtil.ConvertToStringAlignment(style.VerticalAlignment);
                        format.Alignment = GridUtil.ConvertToStringAlignment(style.HorizontalAlignment);
                        format.HotkeyPrefix = style.HotkeyPrefix;
                        format.Trimming = style.Trimming;
                        if (!style.WrapText)
                            format.FormatFlags |= StringFormatFlags.NoWrap;

                        Brush foreColor = Brushes.Black;
                        var noSignalText = string.Empty;
                        // Texts are chosen in a fixed order: the 3D-only error, then
                        // synchronizing, running, disabled channel, loading, and finally the none
                        // text.
                        if (canCreatePlot && ChromatogramPlotCache.Is3DOnlyError(errorMessage))
                        {
                            noSignalText = errorMessage;
                        }
                        else if (injection.IsSynchronizing(CellModel.Instrument))
                        {
                            noSignalText = Resources.InjectionStatus_Synchronizing;
                        }
                        else if (injection.IsRunning(CellModel.Instrument))
                        {
                            noSignalText = Resources.ChromatogramPlotNoSignal;
                        }
                        else if (isChannelDisabled)
                        {
                            noSignalText = Resources.ChromatogramPlotDisabled;
                            foreColor = SystemBrushes.GrayText;
                        }
                        //if image not found then display loading status in same cell.
                        else if (!isUpdate && (canCreatePlot == true))
                        {
                            noSignalText = Resources.ChromatogramPlotLoadingText;
                        }
                        else
                        {
                            noSignalText = Resources.ChromatogramPlotNoneText;
                        }

                        g.DrawString(noSignalText, style.GdipFont, foreColor, clientRectangle, format);
                    }
                }
            }
        }

        protected override System.Drawing.Rectangle OnLayout(int rowIndex, int colIndex, Syncfusion.Windows.Forms.Grid.GridStyleInfo style, System.Drawing.Rectangle innerBounds, System.Drawing.Rectangle[] buttonsBounds)
        {
            var bounds = base.OnLayout(rowIndex, colIndex, style, innerBounds, buttonsBounds);
            // Shrinks the layout by one pixel on each side, so a 50x20 inner rectangle becomes
            // 48x18 and the plot is drawn inset from the cell edges.
            bounds.Inflate(-1, -1);
            return bounds;
        }

        /// <summary>
        /// Provide text for the PrintPage implementation
        /// </summary>
        private void OnQueryCellFormattedText(object sender, GridCellTextEventArgs e)
        {
            // Handles only cells of this renderer's model. Text is supplied when no channel is
            // selected, when the injection is idle and was never injected, or when the cache holds
            // an entry without image bytes. A 3D-only error gives its own message, no message
            // gives the none text, and other errors are left to the grid.
            if (e.Style.CellModel == CellModel)
            {
                IInjection injection = GetInjection(e.Style.CellIdentity.RowIndex);
                if (injection != null)
                {
                    byte[] imageData = null;
                    string errorMessage = null;
                    if (String.IsNullOrEmpty(CellModel.SelectedChannel) ||
                        ((injection.IsIdle() && !injection.InjectTime.Value.HasValue) ||
                        (ChromatogramPlotCache.TryGetCachedImageData(injection, CellModel.SelectedChannel, out imageData, out errorMessage) && imageData == null)))
                    {
                        if (ChromatogramPlotCache.Is3DOnlyError(errorMessage))
                        {
                            e.Text = errorMessage;
                            e.Handled = true;
                        }
                        else if (string.IsNullOrEmpty(errorMessage))
                        {
                            e.Text = Resources.ChromatogramPlotNoneText;
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        #endregion GridStaticCellRenderer

        #region Private Methods

        /// <summary>
        /// checks whether the channel is valid and user has permission to create plot on the injection
        /// </summary>
        private bool CanCreatePlot(IInjection injection, string channelName)
        {
            // A plot needs a channel name, a valid data URL, an injection that is not deleted, and
            // a data source that is accessible.
            return !string.IsNullOrEmpty(channelName) && SequenceEditorHelper.IsValidDataUri(injection.Url) && !injection.Deleted &&
                   injection.DataSource != null && DataVaultStatusManagerHelper.IsAccessible(injection.DataSource);
        }

        /// <summary>
        /// Gets the injection at the table control row index
        /// </summary>
        private IInjection GetInjection(int rowIndex)
        {
            // DisplayElements is indexed by table row. Rows that are not part of a record have no
            // parent record and yield null.
            Syncfusion.Grouping.Record parent =
                TableControl.Table.DisplayElements[rowIndex].ParentRecord;
            if (parent == null)
                return null;

            return parent.GetData() as IInjection;
        }

        /// <summary>
        /// checks whether the GridTableCellType is record row or not
        /// </summary>
        private static bool IsRecordRowType(GridTableCellType gridTableCellType)
        {
            // Plain and alternate-shaded record rows both count as record rows.
            return gridTableCellType == GridTableCellType.RecordFieldCell ||
                   gridTableCellType == GridTableCellType.AlternateRecordFieldCell;
        }
        #endregion Private Methods

        #region IImageCell

        public Image GetImage(int rowIndex, int colIndex)
        {
            // Note that it is important for this method to be independent of focus changes
            // because Emf creation and printing can trigger focus changes.
            // We should not start another asynchronous image creation task whenever
            // this methods gets called.

            Image image = null;
            IInjection injection = GetInjection(rowIndex);
            // Without an injection, an injection list and a selected channel, the method returns
            // null.
            if (injection != null && CellModel.InjectionList != null && 
                // Without a selected channel, skip drawing the plot image.
                !String.IsNullOrEmpty(CellModel.SelectedChannel))
            {
                byte[] imageData;
                string errorMessage;
                if (CellModel.TryGetPlotImageData(injection, CellModel.SelectedChannel, out imageData, out errorMessage) && imageData != null)
                {
                    // The bitmap fills the column width and the row height less 4 pixels, so a
                    // 200-wide, 40-high cell gives a 200x36 image. The decoded source image is
                    // disposed here, while the new bitmap is returned to the caller undisposed.
                    var availableSize = new Size(TableControl.GetColWidth(colIndex), TableControl.GetRowHeight(rowIndex) - 4);
                    using (var disposableImage = ChromatogramPlotCache.GetImageFromData(imageData))
                    {
                        image = new Bitmap(disposableImage, availableSize);
                    }
                }
            }

            return image;
        }

        #endregion IImageCell
    }
}
