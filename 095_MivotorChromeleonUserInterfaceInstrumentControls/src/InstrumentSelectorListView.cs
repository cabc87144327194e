// Written from the callers in 039 and 044 (the instrument list of the sequence wizard and the instrument views).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// The list of instruments of an <see cref="InstrumentList"/>: a row an instrument, with the columns
    /// <see cref="VisibleColumns"/> names; ListChanged (Reset) is raised each time the rows are filled anew.
    /// </summary>
    public class InstrumentSelectorListView : ListView
    {
        /// <summary>The columns the list can show.</summary>
        [Flags]
        public enum ColumnOptions
        {
            None = 0,
            Name = 1,
            ServerName = 2,
            UniqueName = 4,
            Connection = 8,
        }

        private ColumnOptions m_VisibleColumns = ColumnOptions.Name | ColumnOptions.ServerName;

        public InstrumentSelectorListView()
        {
            View = View.Details;
            FullRowSelect = true;
            HideSelection = false;
            ShowColumns();
        }

        public event ListChangedEventHandler ListChanged;

        public ColumnOptions VisibleColumns
        {
            get { return m_VisibleColumns; }
            set
            {
                m_VisibleColumns = value;
                ShowColumns();
            }
        }

        /// <summary>The instruments of the selected rows.</summary>
        public IEnumerable<IInstrument> SelectedInstruments
        {
            get { return SelectedItems.Cast<ListViewItem>().Select(item => (IInstrument)item.Tag).ToList(); }
        }

        /// <summary>Shows the instruments, one a row, and raises ListChanged (Reset).</summary>
        public void Fill(IEnumerable<IInstrument> instruments)
        {
            BeginUpdate();
            Items.Clear();
            foreach (IInstrument instrument in instruments)
            {
                var item = new ListViewItem(Cells(instrument).ToArray()) { Tag = instrument };
                Items.Add(item);
            }
            EndUpdate();
            ListChanged?.Invoke(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
        }

        private IEnumerable<ColumnOptions> Shown
        {
            get
            {
                return new[] { ColumnOptions.Name, ColumnOptions.ServerName, ColumnOptions.UniqueName, ColumnOptions.Connection }
                    .Where(column => (m_VisibleColumns & column) != 0);
            }
        }

        private IEnumerable<string> Cells(IInstrument instrument)
        {
            foreach (ColumnOptions column in Shown)
            {
                switch (column)
                {
                    case ColumnOptions.Name:
                        yield return instrument.Name;
                        break;
                    case ColumnOptions.ServerName:
                        yield return instrument.ServerName;
                        break;
                    case ColumnOptions.UniqueName:
                        yield return instrument.UniqueName;
                        break;
                    default:
                        yield return instrument.Connection.ToString();
                        break;
                }
            }
        }

        private void ShowColumns()
        {
            Columns.Clear();
            foreach (ColumnOptions column in Shown)
            {
                Columns.Add(column.ToString(), 120);
            }
        }
    }
}
