// Plain stand-in for the charting engine of report sheets (not in the first commit): the chart keeps its
// variables (cell ranges) and draws their numeric values as lines in a frame, each variable a colour, with
// its name; chart types, axes, legends and styles of the engine are not drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View
{
    /// <summary>
    /// Charting variables flow from DefineChartingRange or ReadFrom into m_Variables. Draw reads
    /// their cells through a cell renderer and plots them all on one shared vertical scale. Every
    /// change to the variables or the interior goes through OnChanged, except ReadFrom.
    /// </summary>
    internal class PrinterLayoutChart : IPrinterLayoutPresentationChart, ICmSerializable
    {
        public const string ChartPlotType = "General Chart";

        /// <summary>
        /// Cycled by series index, so a seventh variable is blue again (6 % 6 = 0).
        /// </summary>
        private static readonly Color[] s_SeriesColors = { Color.Blue, Color.Red, Color.Green, Color.Orange, Color.Purple, Color.Brown };

        private readonly List<SheetChartingVariable> m_Variables = new List<SheetChartingVariable>();
        /// <summary>
        /// Renderer of the sheet the chart belongs to. Variables on other sheets are reached
        /// through its workbook.
        /// </summary>
        private ICellRenderer m_CellRenderer;
        /// <summary>
        /// Starts with white fills and a single border; only Execute replaces it.
        /// </summary>
        private PlotInterior m_Interior = new PlotInterior(new SolidBrushStyle(Color.White), new SolidBrushStyle(Color.White), PlotBorderStyle.Single);
        private bool m_IsModified;

        public IDataPresentationEnvironment Environment { get; set; }

        public Guid UndoRedoId { get; set; }

        public bool Visible { get; set; } = true;

        public string PlotType
        {
            get { return ChartPlotType; }
        }

        public HelpTopicId HelpTopicId
        {
            get { return HelpTopicId.None; }
        }

        public bool IsModified
        {
            get { return m_IsModified; }
            set
            {
                // ModifiedChanged fires only on a real change of the value.
                if (m_IsModified != value)
                {
                    m_IsModified = value;
                    ModifiedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ModifiedChanged;

        public event EventHandler PlotChanged;

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        public IList<SheetChartingVariable> ChartingVariables
        {
            get { return m_Variables; }
        }

        public void AssignCellRenderer(ICellRenderer cellRenderer)
        {
            m_CellRenderer = cellRenderer;
        }

        public void UpdateSheetReferences(ISheet oldSheet, ISheet newSheet)
        {
            // Moves every variable of the old sheet to the new sheet's id and keeps its range. A
            // null oldSheet matches nothing, yet the chart is still marked modified.
            foreach (SheetChartingVariable variable in m_Variables.Where(v => oldSheet != null && v.SheetId == oldSheet.Id))
            {
                variable.SetRange(newSheet.Id, variable.Range);
            }
            OnChanged();
        }

        /// <summary>
        /// Makes one variable per column of the range. A text top cell becomes the name and the
        /// data start a row lower, unless the range is one row high. Example: B1:C5 with B1 =
        /// "Area" and C1 = 3.2 gives "Area" over B2:B5 and "C" over C1:C5.
        /// </summary>
        public void DefineChartingRange(CellRange range, ICellRenderer cellRenderer, ChartType3DModePair chartTypeInfo)
        {
            m_CellRenderer = cellRenderer;
            m_Variables.Clear();
            // Without a renderer or sheet the id is null. Such variables count as being on any
            // sheet in SelectChartingRange and always read through the assigned renderer.
            string sheetId = cellRenderer != null && cellRenderer.Sheet != null ? cellRenderer.Sheet.Id : null;
            for (int column = range.Left; column <= range.Right; column++)
            {
                int firstRow = range.Top;
                string name = cellRenderer == null ? null : cellRenderer.GetValue(firstRow, column) as string;
                if (name != null && range.Height > 1)
                {
                    firstRow++;
                }
                m_Variables.Add(new SheetChartingVariable(name ?? CellRange.ConvertColumnToCellAdressFormat(column), sheetId,
                    new CellRange(column, firstRow, column, range.Bottom)));
            }
            OnChanged();
        }

        public CellRange GetChartingRange()
        {
            // Null when there are no variables; otherwise built from all the variables' ranges,
            // whatever their sheets.
            return m_Variables.Count == 0 ? null : new CellRange(m_Variables.Select(v => v.Range));
        }

        public void SelectChartingRange(ChartRangeSelector chartRangeSelector)
        {
            string sheetId = m_CellRenderer != null && m_CellRenderer.Sheet != null ? m_CellRenderer.Sheet.Id : null;
            // Offers only the ranges on the renderer's current sheet, plus those that have no
            // sheet id.
            chartRangeSelector.Select(m_Variables.Where(v => v.SheetId == null || v.SheetId == sheetId).Select(v => v.Range));
        }

        private void OnChanged()
        {
            // Modified is set before PlotChanged, so PlotChanged handlers already see IsModified
            // as true.
            IsModified = true;
            PlotChanged?.Invoke(this, EventArgs.Empty);
        }

        #region Drawing

        /// <summary>The values of a variable that are numbers, in cell order.</summary>
        private IList<double> GetValues(SheetChartingVariable variable)
        {
            // A variable on another sheet is read through that sheet's own renderer. An id with no
            // sheet in the workbook gives an empty list, and the variable then draws nothing.
            ICellRenderer renderer = m_CellRenderer;
            if (renderer != null && renderer.Sheet != null && variable.SheetId != null && variable.SheetId != renderer.Sheet.Id)
            {
                ISheet sheet = renderer.Sheet.Workbook.GetSheet(variable.SheetId);
                renderer = sheet == null ? null : sheet.CellRenderer;
            }
            var values = new List<double>();
            if (renderer == null)
            {
                return values;
            }
            // Cells are read row by row. Only double, int, float and decimal values count; text
            // and empty cells are skipped and the remaining points close up, so 1, "x", 3 become
            // two points.
            for (int row = variable.Range.Top; row <= variable.Range.Bottom; row++)
            {
                for (int column = variable.Range.Left; column <= variable.Range.Right; column++)
                {
                    object value = renderer.GetValue(row, column);
                    if (value is double || value is int || value is float || value is decimal)
                    {
                        values.Add(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    }
                }
            }
            return values;
        }

        private void Draw(Graphics graphics, int width, int height)
        {
            // The brush made from the interior style is disposed here; without an interior fill
            // the background is white.
            using (Brush background = m_Interior.ChartInterior != null ? m_Interior.ChartInterior.CreateBrush() : new SolidBrush(Color.White))
            {
                graphics.FillRectangle(background, 0, 0, width, height);
            }
            // Margins are 8 px on three sides and 20 px at the bottom for the names: 200×100 gives
            // the area (8, 8, 184, 72), whose bottom is 80. Math.Max keeps tiny sizes positive.
            var area = new Rectangle(8, 8, Math.Max(1, width - 16), Math.Max(1, height - 28));
            if (m_Interior.Border != PlotBorderStyle.None)
            {
                graphics.DrawRectangle(Pens.Gray, area);
            }
            List<IList<double>> series = m_Variables.Select(GetValues).ToList();
            List<double> all = series.SelectMany(s => s).ToList();
            // With no numeric value at all, only the background and the frame are drawn.
            if (all.Count == 0)
            {
                return;
            }
            // The scale always includes zero when values are positive: 5..20 gives min 0 and span
            // 20. All negative values, -5..-1, give min -5 and max -1. Equal values get span 1 to
            // avoid dividing by zero.
            double min = Math.Min(0, all.Min());
            double max = all.Max();
            double span = max - min == 0 ? 1 : max - min;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var font = new Font(FontFamily.GenericSansSerif, 7f))
            {
                for (int i = 0; i < series.Count; i++)
                {
                    IList<double> values = series[i];
                    Color color = s_SeriesColors[i % s_SeriesColors.Length];
                    using (var pen = new Pen(color, 1.5f))
                    using (var brush = new SolidBrush(color))
                    {
                        // Each series is spread across the full width by its own count. With area
                        // left 8 and width 184, three values sit at x 8, 100 and 192. Value 10
                        // with min 0, span 20, bottom 80 and height 72 lands at y 44. A single
                        // value is centred.
                        var points = values.Select((v, index) => new PointF(
                            area.Left + (values.Count == 1 ? area.Width / 2f : index * area.Width / (float)(values.Count - 1)),
                            (float)(area.Bottom - (v - min) / span * area.Height))).ToArray();
                        // DrawLines needs at least two points, so a single value is shown only as
                        // its dot.
                        if (points.Length > 1)
                        {
                            graphics.DrawLines(pen, points);
                        }
                        foreach (PointF point in points)
                        {
                            graphics.FillEllipse(brush, point.X - 2, point.Y - 2, 4, 4);
                        }
                        // Names go in one row below the area, 60 px apart, each in its series
                        // colour.
                        graphics.DrawString(m_Variables[i].Name ?? string.Empty, font, brush, area.Left + i * 60, area.Bottom + 4);
                    }
                }
            }
        }

        public Bitmap RenderToBitmap(int width, int height)
        {
            // Sizes below 1 become 1, because a Bitmap cannot have a zero dimension.
            var bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                Draw(graphics, bitmap.Width, bitmap.Height);
            }
            return bitmap;
        }

        public Metafile RenderToMetafile(int width, int height)
        {
            using (var reference = new Bitmap(1, 1))
            using (Graphics referenceGraphics = Graphics.FromImage(reference))
            {
                // The 1×1 bitmap only supplies a reference device context for the metafile. The
                // context must be released, here in finally even when construction throws, before
                // GDI+ can draw on either side again.
                IntPtr hdc = referenceGraphics.GetHdc();
                Metafile metafile;
                try
                {
                    metafile = new Metafile(new MemoryStream(), hdc, new Rectangle(0, 0, Math.Max(1, width), Math.Max(1, height)), MetafileFrameUnit.Pixel, EmfType.EmfPlusOnly);
                }
                finally
                {
                    referenceGraphics.ReleaseHdc(hdc);
                }
                // The metafile records EMF+ into an in-memory stream. Recording is finished when
                // this Graphics is disposed, so the metafile is returned only after that.
                using (Graphics graphics = Graphics.FromImage(metafile))
                {
                    Draw(graphics, Math.Max(1, width), Math.Max(1, height));
                }
                return metafile;
            }
        }

        #endregion

        public bool ApplyPlotSettingsFromClipboard(ClipboardData clipboardData)
        {
            return false;
        }

        public IPrinterLayoutObjectControls CreatePrinterLayoutObjectControls()
        {
            return null;
        }

        public bool SupportsAutorepeating(AutorepeatType autorepeatType)
        {
            return true;
        }

        #region IChangeCommandTarget

        public void Execute(IChangeCommand command)
        {
            // Handles only the plot-interior change, and the command must be a
            // ChangeCommand<PlotInterior>, or the cast throws. StatusChanged fires after
            // PlotChanged. Every other command is ignored.
            if (command != null && command.CommandId == PlotStyleCommands.CommandId_ChangePlotInterior)
            {
                m_Interior = ((ChangeCommand<PlotInterior>)command).Value;
                OnChanged();
                StatusChanged?.Invoke(this, new StatusChangedEventArgs(PlotStyleCommands.StatusChanged_PlotInteriorChanged));
            }
        }

        public MayExecuteResult MayExecute(IChangeCommand command)
        {
            // Must agree with Execute: only the interior command is offered, and every other
            // command is hidden.
            return command != null && command.CommandId == PlotStyleCommands.CommandId_ChangePlotInterior
                ? MayExecuteResult.OK
                : MayExecuteResult.Hide;
        }

        public object QueryStatus(string statusId, object parameter = null)
        {
            // Gives the current interior for its query id and null otherwise; the parameter is
            // ignored.
            return statusId == PlotStyleCommands.QueryId_PlotInterior ? m_Interior : null;
        }

        #endregion

        #region Serialization

        public void ReadXml(XmlNode node)
        {
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // Clears first, so a source without a count leaves the chart empty. Keys are numbered
            // from 0, as WriteTo writes them. An empty sheet id becomes null again. Reading
            // neither marks the chart modified nor raises PlotChanged.
            m_Variables.Clear();
            int count;
            if (!source.ReadInteger("VariableCount", out count, false))
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                string name, sheetId, address;
                source.ReadString("VariableName" + i, out name, false);
                source.ReadString("VariableSheet" + i, out sheetId, false);
                source.ReadString("VariableRange" + i, out address, true);
                m_Variables.Add(new SheetChartingVariable(name, string.IsNullOrEmpty(sheetId) ? null : sheetId, new CellRange(address)));
            }
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // Writes null names and sheet ids as empty strings. The range's text form must be one
            // that new CellRange(string) reads back.
            target.WriteInteger("VariableCount", m_Variables.Count);
            for (int i = 0; i < m_Variables.Count; i++)
            {
                target.WriteString("VariableName" + i, m_Variables[i].Name ?? string.Empty);
                target.WriteString("VariableSheet" + i, m_Variables[i].SheetId ?? string.Empty);
                target.WriteString("VariableRange" + i, m_Variables[i].Range.ToString());
            }
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // One property per variable, named by the variable with its range as the value; the
            // sheet ids are not written.
            foreach (SheetChartingVariable variable in m_Variables)
            {
                target.WriteProperty(variable.Name ?? string.Empty, variable.Range.ToString());
            }
        }

        #endregion

        public void Dispose()
        {
        }
    }
}
