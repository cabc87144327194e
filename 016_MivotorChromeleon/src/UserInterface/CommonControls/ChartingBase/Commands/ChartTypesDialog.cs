/*
 * Builds a multi-select list of chart types: every ChartType value in its flat form, followed by
 * the three column types in 3D. Each entry is wrapped in an Entry whose text is what the list
 * shows. OK is enabled only while something is selected, a double-click accepts a non-empty
 * selection, and after OK the caller reads the selected pairs in list order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands
{
    /// <summary>
    /// Lets the user pick chart types (each chart type flat, the column charts also in three dimensions); OK is offered
    /// once one is selected.
    /// </summary>
    public class ChartTypesDialog : Form
    {
        private readonly ListBox m_ChartTypes;
        private readonly Button m_Ok;

        public ChartTypesDialog()
        {
            Text = "Chart Types";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 290);

            // MultiExtended lets the user pick several entries with Shift and Ctrl.
            m_ChartTypes = new ListBox { Location = new Point(8, 8), Size = new Size(284, 240), SelectionMode = SelectionMode.MultiExtended };
            foreach (ChartType chartType in System.Enum.GetValues(typeof(ChartType)))
            {
                m_ChartTypes.Items.Add(new Entry(new ChartType3DModePair(chartType, false)));
            }
            foreach (ChartType chartType in new[] { ChartType.ClusteredColumn, ChartType.StackedColumn, ChartType.StackedColumn100 })
            {
                m_ChartTypes.Items.Add(new Entry(new ChartType3DModePair(chartType, true)));
            }
            m_Ok = new Button { Text = "OK", Location = new Point(136, 256), Size = new Size(75, 25), DialogResult = DialogResult.OK, Enabled = false };
            var cancel = new Button { Text = "Cancel", Location = new Point(217, 256), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };
            // Kept in step with the selection so OK cannot close the dialog while nothing is
            // chosen.
            m_ChartTypes.SelectedIndexChanged += (sender, e) => m_Ok.Enabled = m_ChartTypes.SelectedItems.Count > 0;
            m_ChartTypes.DoubleClick += (sender, e) =>
            {
                if (m_ChartTypes.SelectedItems.Count > 0)
                {
                    // Setting DialogResult on a modal form closes it, as pressing OK would.
                    DialogResult = DialogResult.OK;
                }
            };
            Controls.AddRange(new Control[] { m_ChartTypes, m_Ok, cancel });
            AcceptButton = m_Ok;
            CancelButton = cancel;
        }

        /// <summary>The chart types selected, in the order of the list.</summary>
        public IList<ChartType3DModePair> SelectedChartTypeInfoList
        {
            // SelectedItems follows the list's order, not the click order: picking "StackedColumn
            // (3D)" and then a flat type yields the flat type first, because all flat entries come
            // before the 3D ones.
            get { return m_ChartTypes.SelectedItems.Cast<Entry>().Select(entry => entry.Pair).ToList(); }
        }

        private sealed class Entry
        {
            public Entry(ChartType3DModePair pair)
            {
                Pair = pair;
            }

            public ChartType3DModePair Pair { get; private set; }

            public override string ToString()
            {
                // The enum name, with " (3D)" added for the three-dimensional entries, e.g.
                // "ClusteredColumn (3D)".
                return Pair.ChartType + (Pair.Is3D ? " (3D)" : string.Empty);
            }
        }
    }
}
