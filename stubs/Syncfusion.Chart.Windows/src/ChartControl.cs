// Stand-in for Syncfusion.Windows.Forms.Chart.ChartControl and ChartSeries (Syncfusion.Chart.Windows): a chart
// of series of points. Here it draws pie series (the only kind its callers make): one slice a point, sized
// by its Y value, colored from the palette, with a legend of the points' style texts. The axis, title and
// area settings are kept but draw nothing of their own.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Syncfusion.Drawing;

namespace Syncfusion.Windows.Forms.Chart
{
    public enum ChartSeriesType
    {
        Line,
        Column,
        Bar,
        Pie,
    }

    public enum ChartColorPalette
    {
        Default,
        Custom,
    }

    public enum ChartAccumulationLabelStyle
    {
        Disabled,
        Inside,
        Outside,
        OutsideInColumn,
    }

    public class ChartPoint
    {
        public ChartPoint(double x, double y)
        {
            X = x;
            YValues = new[] { y };
        }

        public double X { get; set; }

        public double[] YValues { get; set; }
    }

    public class ChartPointIndexer : List<ChartPoint>
    {
        internal event EventHandler Changed;

        public void Add(double x, double y)
        {
            Add(new ChartPoint(x, y));
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public new void Clear()
        {
            base.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ChartStyleInfo
    {
        public string Text { get; set; } = string.Empty;

        public bool DisplayText { get; set; }

        public BrushInfo Interior { get; set; }
    }

    /// <summary>The style of each point, by index (created when first asked for).</summary>
    public class ChartStyleInfoIndexer
    {
        private readonly Dictionary<int, ChartStyleInfo> m_Styles = new Dictionary<int, ChartStyleInfo>();

        public ChartStyleInfo this[int index]
        {
            get
            {
                ChartStyleInfo style;
                if (!m_Styles.TryGetValue(index, out style))
                {
                    style = new ChartStyleInfo();
                    m_Styles[index] = style;
                }
                return style;
            }
        }
    }

    public class ChartPieConfigItem
    {
        /// <summary>
        /// This value is only stored: OnPaint draws no labels on the slices whatever it is set to,
        /// while Syncfusion places pie labels by it.
        /// </summary>
        public ChartAccumulationLabelStyle LabelStyle { get; set; }
    }

    public class ChartConfigItems
    {
        public ChartPieConfigItem PieItem { get; } = new ChartPieConfigItem();
    }

    public class ChartSeries
    {
        public ChartSeries()
        {
            Points = new ChartPointIndexer();
            Styles = new ChartStyleInfoIndexer();
            Style = new ChartStyleInfo();
            ConfigItems = new ChartConfigItems();
        }

        public ChartSeries(string name)
            : this()
        {
            Name = name;
        }

        public string Name { get; set; }

        public string Text { get; set; }

        public ChartSeriesType Type { get; set; }

        public ChartPointIndexer Points { get; private set; }

        public ChartStyleInfoIndexer Styles { get; private set; }

        public ChartStyleInfo Style { get; private set; }

        public ChartConfigItems ConfigItems { get; private set; }

        public double Resolution { get; set; }

        public string StackingGroup { get; set; }
    }

    public class ChartSeriesCollection : List<ChartSeries>
    {
    }

    public class ChartAxis
    {
        public double Crossing { get; set; }

        public bool Margin { get; set; }

        public Color TitleColor { get; set; }

        public string Title { get; set; }
    }

    public class ChartArea
    {
        public BrushInfo BackInterior { get; set; }

        public Point CursorLocation { get; set; }

        public bool CursorReDraw { get; set; }
    }

    public class ChartLegend
    {
        public Point Location { get; set; }

        public bool Visible { get; set; } = true;
    }

    public class ChartTitle
    {
        public string Name { get; set; }

        public string Text { get; set; }
    }

    public class ChartControl : Control
    {
        private static readonly Color[] s_DefaultPalette = { Color.SteelBlue, Color.Orange, Color.SeaGreen, Color.IndianRed, Color.MediumPurple, Color.Goldenrod };

        public ChartControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            Series = new ChartSeriesCollection();
            PrimaryXAxis = new ChartAxis();
            PrimaryYAxis = new ChartAxis();
            ChartArea = new ChartArea();
            Legend = new ChartLegend();
            Title = new ChartTitle();
        }

        public ChartSeriesCollection Series { get; private set; }

        public ChartAxis PrimaryXAxis { get; private set; }

        public ChartAxis PrimaryYAxis { get; private set; }

        public ChartArea ChartArea { get; private set; }

        public ChartLegend Legend { get; private set; }

        public ChartTitle Title { get; private set; }

        public BrushInfo BackInterior { get; set; }

        public ChartColorPalette Palette { get; set; }

        public Color[] CustomPalette { get; set; }

        public bool IsWindowLess { get; set; }

        public object Localize { get; set; }

        private Color PointColor(int index)
        {
            Color[] palette = Palette == ChartColorPalette.Custom && CustomPalette != null && CustomPalette.Length > 0 ? CustomPalette : s_DefaultPalette;
            return palette[index % palette.Length];
        }

        /// <summary>Draws the pie series: slices by Y value, and the legend of the points' texts.</summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (BackInterior != null)
            {
                BackInterior.Fill(e.Graphics, ClientRectangle);
            }
            // Only the first series of type Pie is drawn; series of other types and any further
            // pie series draw nothing, while Syncfusion draws every series in the collection.
            ChartSeries series = Series.FirstOrDefault(s => s.Type == ChartSeriesType.Pie);
            if (series == null || series.Points.Count == 0)
            {
                return;
            }
            double total = series.Points.Sum(p => Math.Max(0, p.YValues[0]));
            int legendWidth = Legend.Visible ? Math.Min(ClientSize.Width / 2, 160) : 0;
            int size = Math.Max(0, Math.Min(ClientSize.Width - legendWidth, ClientSize.Height) - 8);
            var pie = new Rectangle(4, (ClientSize.Height - size) / 2, size, size);
            float start = -90f;
            for (int index = 0; index < series.Points.Count; index++)
            {
                float sweep = total > 0 ? (float)(360.0 * Math.Max(0, series.Points[index].YValues[0]) / total) : 0f;
                // Each slice and its legend box take their color from the palette by point index.
                // Styles[index].Interior and DisplayText are never read, though in Syncfusion a
                // point's Interior sets its color.
                using (var brush = new SolidBrush(PointColor(index)))
                {
                    if (sweep > 0 && size > 0)
                    {
                        e.Graphics.FillPie(brush, pie, start, sweep);
                    }
                    if (legendWidth > 0)
                    {
                        int top = 8 + index * 20;
                        e.Graphics.FillRectangle(brush, pie.Right + 8, top + 3, 12, 12);
                        TextRenderer.DrawText(e.Graphics, series.Styles[index].Text, Font,
                            new Rectangle(pie.Right + 24, top, legendWidth - 28, 20), ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
                    }
                }
                start += sweep;
            }
        }
    }
}
