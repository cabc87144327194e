using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.VirtualColumn
{
    /// <summary>
    /// The virtual column: simulates the isocratic chromatogram of a column from its dimensions, its
    /// particle size, the flow and the retention factors of the components. The dead time follows
    /// from the column's pore volume and the flow, the plate count from the column length and the
    /// reduced plate height; each component elutes at t0·(1 + k) as a Gaussian peak of
    /// σ = tR/√N, and the resolution to the peak before it is 2·ΔtR/(w1 + w2).
    /// Written from its caller in 005 (ShellForm's Tools menu opens it modeless); the help topic
    /// "chromatogram simulation" and the isocratic licence feature name what it does.
    /// </summary>
    public class VirtualColumnForm : Form
    {
        private readonly NumericUpDown m_Length = CreateInput(1, 1000, 150, 0);
        private readonly NumericUpDown m_Diameter = CreateInput(0.1m, 50, 4.6m, 1);
        private readonly NumericUpDown m_ParticleSize = CreateInput(0.5m, 50, 5, 1);
        private readonly NumericUpDown m_Porosity = CreateInput(0.1m, 0.95m, 0.65m, 2);
        private readonly NumericUpDown m_ReducedPlateHeight = CreateInput(1, 20, 2, 1);
        private readonly NumericUpDown m_Flow = CreateInput(0.01m, 20, 1, 2);
        private readonly TextBox m_RetentionFactors = new TextBox { Text = "1; 2.5; 4", Width = 160 };
        private readonly ListView m_Peaks = new ListView { Dock = DockStyle.Bottom, Height = 120, View = View.Details, FullRowSelect = true };
        private readonly Panel m_Plot = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };
        private List<SimulatedPeak> m_SimulatedPeaks = new List<SimulatedPeak>();

        public VirtualColumnForm()
        {
            Text = "Virtual Column";
            ClientSize = new Size(640, 480);
            var inputs = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 64, Padding = new Padding(4) };
            AddInput(inputs, "Length (mm)", m_Length);
            AddInput(inputs, "Inner diameter (mm)", m_Diameter);
            AddInput(inputs, "Particle size (µm)", m_ParticleSize);
            AddInput(inputs, "Porosity", m_Porosity);
            AddInput(inputs, "Reduced plate height", m_ReducedPlateHeight);
            AddInput(inputs, "Flow (ml/min)", m_Flow);
            AddInput(inputs, "Retention factors", m_RetentionFactors);
            m_Peaks.Columns.Add("Component", 90);
            m_Peaks.Columns.Add("Retention time (min)", 130);
            m_Peaks.Columns.Add("Width (min)", 90);
            m_Peaks.Columns.Add("Resolution", 90);
            Controls.Add(m_Plot);
            Controls.Add(m_Peaks);
            Controls.Add(inputs);

            foreach (var input in new[] { m_Length, m_Diameter, m_ParticleSize, m_Porosity, m_ReducedPlateHeight, m_Flow })
                input.ValueChanged += (sender, e) => Simulate();
            m_RetentionFactors.TextChanged += (sender, e) => Simulate();
            m_Plot.Paint += OnPlotPaint;
            m_Plot.Resize += (sender, e) => m_Plot.Invalidate();
            Simulate();
        }

        /// <summary>The peaks of the last simulation, in the order of the retention factors.</summary>
        internal IList<SimulatedPeak> SimulatedPeaks
        {
            get { return m_SimulatedPeaks; }
        }

        private static NumericUpDown CreateInput(decimal minimum, decimal maximum, decimal value, int decimals)
        {
            return new NumericUpDown { Minimum = minimum, Maximum = maximum, Value = value, DecimalPlaces = decimals, Increment = decimals == 0 ? 1 : 0.1m, Width = 70 };
        }

        private static void AddInput(Control parent, string label, Control input)
        {
            parent.Controls.Add(new Label { Text = label, AutoSize = true, Margin = new Padding(3, 6, 0, 0) });
            parent.Controls.Add(input);
        }

        /// <summary>The retention factors typed (separated by ';' or spaces); entries that are no non-negative number are left out.</summary>
        private IEnumerable<double> ReadRetentionFactors()
        {
            foreach (string entry in m_RetentionFactors.Text.Split(new[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                double k;
                if (double.TryParse(entry, NumberStyles.Float, CultureInfo.CurrentCulture, out k) && k >= 0)
                    yield return k;
            }
        }

        private void Simulate()
        {
            double lengthMm = (double)m_Length.Value;
            double radiusMm = (double)m_Diameter.Value / 2;
            // Pore volume in ml (mm³ / 1000) over the flow in ml/min gives the dead time in minutes.
            double deadTime = (double)m_Porosity.Value * Math.PI * radiusMm * radiusMm * lengthMm / 1000 / (double)m_Flow.Value;
            double plates = lengthMm / ((double)m_ReducedPlateHeight.Value * (double)m_ParticleSize.Value / 1000);

            var peaks = new List<SimulatedPeak>();
            foreach (double k in ReadRetentionFactors())
            {
                double retentionTime = deadTime * (1 + k);
                peaks.Add(new SimulatedPeak(retentionTime, retentionTime / Math.Sqrt(plates)));
            }
            m_SimulatedPeaks = peaks;

            m_Peaks.BeginUpdate();
            m_Peaks.Items.Clear();
            for (int i = 0; i < peaks.Count; i++)
            {
                var item = new ListViewItem((i + 1).ToString(CultureInfo.CurrentCulture));
                item.SubItems.Add(peaks[i].RetentionTime.ToString("0.000", CultureInfo.CurrentCulture));
                item.SubItems.Add(peaks[i].Width.ToString("0.000", CultureInfo.CurrentCulture));
                item.SubItems.Add(i == 0 ? string.Empty : Resolution(peaks[i - 1], peaks[i]).ToString("0.00", CultureInfo.CurrentCulture));
                m_Peaks.Items.Add(item);
            }
            m_Peaks.EndUpdate();
            m_Plot.Invalidate();
        }

        internal static double Resolution(SimulatedPeak first, SimulatedPeak second)
        {
            return 2 * Math.Abs(second.RetentionTime - first.RetentionTime) / (first.Width + second.Width);
        }

        /// <summary>Draws the sum of the Gaussian peaks from time zero to past the last peak.</summary>
        private void OnPlotPaint(object sender, PaintEventArgs e)
        {
            if (m_SimulatedPeaks.Count == 0 || m_Plot.Width < 2 || m_Plot.Height < 2)
                return;
            double endTime = m_SimulatedPeaks.Max(peak => peak.RetentionTime + peak.Width);
            var points = new PointF[m_Plot.Width];
            var heights = new double[points.Length];
            for (int x = 0; x < points.Length; x++)
                heights[x] = m_SimulatedPeaks.Sum(peak => peak.Height(endTime * x / (points.Length - 1)));
            double maximum = heights.Max();
            for (int x = 0; x < points.Length; x++)
                points[x] = new PointF(x, (float)(m_Plot.Height - 1 - heights[x] / maximum * (m_Plot.Height - 10)));
            e.Graphics.DrawLines(Pens.Blue, points);
        }

        /// <summary>A simulated peak: its retention time and standard deviation in minutes, of unit area.</summary>
        internal class SimulatedPeak
        {
            public SimulatedPeak(double retentionTime, double sigma)
            {
                RetentionTime = retentionTime;
                Sigma = sigma;
            }

            public double RetentionTime { get; private set; }

            public double Sigma { get; private set; }

            /// <summary>The base width (4σ).</summary>
            public double Width
            {
                get { return 4 * Sigma; }
            }

            public double Height(double time)
            {
                double z = (time - RetentionTime) / Sigma;
                return Math.Exp(-z * z / 2) / (Sigma * Math.Sqrt(2 * Math.PI));
            }
        }
    }
}
