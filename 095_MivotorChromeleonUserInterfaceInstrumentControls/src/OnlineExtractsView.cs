// Written from the callers in 044 (the instrument view's filter tab): the online extracts started on an instrument
// (channels computed from its mass spectra while it runs) and the spectra it has delivered, each in a list that
// follows the instrument's list as it changes.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Utilities;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// Shows online extracts in the upper half of a horizontal split and delivered spectra in the
    /// lower half; each half is rebuilt in full from its SafeBindingList whenever that list raises
    /// ListChanged.
    /// </summary>
    public class OnlineExtractsView : UserControl
    {
        private readonly SplitContainer m_SplitContainer = new SplitContainer
        {
            Name = "m_SplitContainer",
            Dock = DockStyle.Fill,
            Orientation = Orientation.Horizontal,
        };

        private readonly ListView m_ListExtracts = new ListView
        {
            Name = "m_ListExtracts",
            Dock = DockStyle.Fill,
            View = View.Details,
            FullRowSelect = true,
            HeaderStyle = ColumnHeaderStyle.Nonclickable,
        };

        private readonly ListView m_ListSpectra = new ListView
        {
            Name = "m_ListSpectra",
            Dock = DockStyle.Fill,
            View = View.Details,
            FullRowSelect = true,
            HeaderStyle = ColumnHeaderStyle.Nonclickable,
        };

        /// <summary>
        /// The list bound to each half; the property setters keep exactly one ListChanged
        /// subscription, on the current list only.
        /// </summary>
        private SafeBindingList<SingleOnlineExtractRequest> m_OnlineExtracts;
        private SafeBindingList<SingleSpectrumData> m_Spectra;

        public OnlineExtractsView()
        {
            m_ListExtracts.Columns.Add("Extract", 160);
            m_ListExtracts.Columns.Add("Filter", 240);
            m_ListExtracts.Columns.Add("Unit", 80);
            m_ListSpectra.Columns.Add("Filter", 240);
            m_ListSpectra.Columns.Add("Time", 100);
            m_ListSpectra.Columns.Add("State", 100);
            m_SplitContainer.Panel1.Controls.Add(m_ListExtracts);
            m_SplitContainer.Panel2.Controls.Add(m_ListSpectra);
            Controls.Add(m_SplitContainer);
        }

        /// <summary>The extracts shown; null shows none.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public SafeBindingList<SingleOnlineExtractRequest> OnlineExtracts
        {
            get { return m_OnlineExtracts; }
            set
            {
                // The old list is unsubscribed first so its later changes no longer rebuild this
                // view; the new list is then shown at once, and null clears the rows.
                if (m_OnlineExtracts != null)
                    m_OnlineExtracts.ListChanged -= OnOnlineExtractsChanged;
                m_OnlineExtracts = value;
                if (m_OnlineExtracts != null)
                    m_OnlineExtracts.ListChanged += OnOnlineExtractsChanged;
                FillExtracts();
            }
        }

        /// <summary>The spectra shown; null shows none.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public SafeBindingList<SingleSpectrumData> Spectra
        {
            get { return m_Spectra; }
            set
            {
                if (m_Spectra != null)
                    m_Spectra.ListChanged -= OnSpectraChanged;
                m_Spectra = value;
                if (m_Spectra != null)
                    m_Spectra.ListChanged += OnSpectraChanged;
                FillSpectra();
            }
        }

        /// <summary>The number of extracts shown.</summary>
        public int ExtractCount
        {
            // Counts the rows shown, which can lag the bound list until a rebuild posted by
            // RunOnViewThread has run.
            get { return m_ListExtracts.Items.Count; }
        }

        /// <summary>The number of spectra shown.</summary>
        public int SpectrumCount
        {
            get { return m_ListSpectra.Items.Count; }
        }

        /// <summary>
        /// Any kind of change, even to a single item, rebuilds the whole list; the rebuild is
        /// passed through RunOnViewThread because the list may change off the UI thread.
        /// </summary>
        private void OnOnlineExtractsChanged(object sender, ListChangedEventArgs e)
        {
            RunOnViewThread(FillExtracts);
        }

        private void OnSpectraChanged(object sender, ListChangedEventArgs e)
        {
            RunOnViewThread(FillSpectra);
        }

        /// <summary>Runs the action on the view's thread (the lists change on the connection's thread).</summary>
        private void RunOnViewThread(Action action)
        {
            // BeginInvoke posts the rebuild and returns without waiting, so the thread that
            // changed the list is not held up; on the view's own thread the rebuild runs at once.
            if (InvokeRequired)
                BeginInvoke(action);
            else
                action();
        }

        private void FillExtracts()
        {
            // BeginUpdate and EndUpdate keep the list view from repainting after each added row.
            m_ListExtracts.BeginUpdate();
            m_ListExtracts.Items.Clear();
            if (m_OnlineExtracts != null)
            {
                // ToArray takes a copy, so the loop works on one state of the list; a null filter
                // or unit shows as an empty cell, and Tag keeps the request behind the row.
                foreach (SingleOnlineExtractRequest extract in m_OnlineExtracts.ToArray())
                    m_ListExtracts.Items.Add(new ListViewItem(new[] { extract.Name, extract.FilterPattern ?? string.Empty, extract.Unit ?? string.Empty }) { Tag = extract });
            }
            m_ListExtracts.EndUpdate();
        }

        private void FillSpectra()
        {
            m_ListSpectra.BeginUpdate();
            m_ListSpectra.Items.Clear();
            if (m_Spectra != null)
            {
                foreach (SingleSpectrumData spectrum in m_Spectra.ToArray())
                {
                    // The time is written in the current culture, followed by its unit after a
                    // space when there is one, e.g. 2.5 with "min" gives "2.5 min" (or "2,5 min"
                    // where the comma is the decimal separator), and 2.5 with no unit gives "2.5".
                    string time = spectrum.Time.ToString(CultureInfo.CurrentCulture) + (string.IsNullOrEmpty(spectrum.TimeUnit) ? string.Empty : " " + spectrum.TimeUnit);
                    // State is shown by its ToString, and Tag keeps the spectrum behind the row.
                    m_ListSpectra.Items.Add(new ListViewItem(new[] { spectrum.FilterPattern ?? string.Empty, time, spectrum.State.ToString() }) { Tag = spectrum });
                }
            }
            m_ListSpectra.EndUpdate();
        }
    }
}
