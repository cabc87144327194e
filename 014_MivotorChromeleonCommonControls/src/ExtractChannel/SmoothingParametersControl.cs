/*
 * Lets the user pick a smoothing filter and an odd point count from two drop-down lists, and turns
 * the two selections into smoothing parameters. The filter list is filled in the same order as
 * s_Algorithms, so a list index is also an index into that array, in both directions. A read
 * builds parameters from the current selections. A write selects the matching entries under the
 * m_Updating flag and then raises one change notification. The designer code routes both lists'
 * selection changes to OnSelectionChanged, which keeps the enabled state current and raises the
 * same notification for user edits.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.CommonControls.ExtractChannel
{
    /// <summary>
    /// Edits the smoothing of an extracted channel: the filter (or none) and its number of points.
    /// </summary>
    public partial class SmoothingParametersControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Position matters: entry i is the algorithm shown at index i of the filter list, so a new
        /// filter has to be added here and to the list items at the same place.
        /// </summary>
        private static readonly SmoothingAlgorithm[] s_Algorithms =
        {
            SmoothingAlgorithm.NoSmoothing, SmoothingAlgorithm.MovingAverage, SmoothingAlgorithm.Olympic,
            SmoothingAlgorithm.Gaussian, SmoothingAlgorithm.SavitzkyGolay,
        };

        /// <summary>
        /// Set while the setter changes the selections, so the selection-changed handler neither
        /// updates the enabled state nor notifies once per list.
        /// </summary>
        private bool m_Updating;
        private bool m_ReadOnly;

        public SmoothingParametersControl()
        {
            InitializeComponent();
            m_ComboBoxFilter.Items.AddRange(new object[]
            {
                Resources.SmoothingFilter_None, Resources.SmoothingFilter_MovingAverage, Resources.SmoothingFilter_Olympic,
                Resources.SmoothingFilter_Gaussian, Resources.SmoothingFilter_SavitzkyGolay,
            });
            // Odd numbers of points from 3 to 999, as the smoothing of a channel takes them.
            foreach (int size in Enumerable.Range(0, 499).Select(x => 3 + x * 2))
                m_ComboBoxPoints.Items.Add(size);
            // Gives a defined start state of no filter and 3 points, with the points list
            // disabled.
            SmoothingParameters = new SmoothingParameters(SmoothingAlgorithm.NoSmoothing, 3);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The smoothing shown; a new object is returned on each read.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ISmoothingParameters SmoothingParameters
        {
            get
            {
                int index = m_ComboBoxFilter.SelectedIndex;
                var algorithm = index >= 0 ? s_Algorithms[index] : SmoothingAlgorithm.NoSmoothing;
                // With no point selected, the count falls back to 3, the first entry of the list.
                int points = m_ComboBoxPoints.SelectedItem is int ? (int)m_ComboBoxPoints.SelectedItem : 3;
                return new SmoothingParameters(algorithm, points);
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_Updating = true;
                try
                {
                    // An algorithm not in s_Algorithms shows as no smoothing, and a count not in
                    // the list, such as 4 or 1001, selects 3.
                    int index = Array.IndexOf(s_Algorithms, value.SmoothingAlgorithm);
                    m_ComboBoxFilter.SelectedIndex = index >= 0 ? index : 0;
                    if (m_ComboBoxPoints.Items.Contains(value.SmoothingPoints))
                        m_ComboBoxPoints.SelectedItem = value.SmoothingPoints;
                    else
                        m_ComboBoxPoints.SelectedIndex = 0;
                }
                finally
                {
                    m_Updating = false;
                }
                UpdateEnabled();
                OnPropertyChanged("SmoothingParameters");
            }
        }

        /// <summary>Whether the smoothing can only be looked at.</summary>
        [DefaultValue(false)]
        public bool ReadOnly
        {
            get { return m_ReadOnly; }
            // Only changes what can be edited, so it raises no PropertyChanged.
            set
            {
                m_ReadOnly = value;
                UpdateEnabled();
            }
        }

        private void UpdateEnabled()
        {
            m_ComboBoxFilter.Enabled = !m_ReadOnly;
            // The points only count for a filter.
            m_ComboBoxPoints.Enabled = !m_ReadOnly && m_ComboBoxFilter.SelectedIndex > 0;
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            if (m_Updating)
                return;
            UpdateEnabled();
            OnPropertyChanged("SmoothingParameters");
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means that a subscriber leaving between the check and the
            // call cannot cause a call on null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
