// Written from the callers in 044 (the queue's ready check pane, the consumables check): the list of what a ready
// check of an instrument found, and a dialog that shows it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    public class CheckResultsControl : UserControl
    {
        private readonly ListView m_List = new ListView
        {
            Name = "m_List",
            Dock = DockStyle.Fill,
            View = View.Details,
            FullRowSelect = true,
            HeaderStyle = ColumnHeaderStyle.Nonclickable,
        };

        public CheckResultsControl()
        {
            m_List.Columns.Add("Level", 80);
            m_List.Columns.Add("Message", 400);
            m_List.Columns.Add("Source", 160);
            Controls.Add(m_List);
        }

        /// <summary>The number of results shown.</summary>
        public int ResultCount
        {
            get { return m_List.Items.Count; }
        }

        /// <summary>Shows the results (none when null), most severe first.</summary>
        public void ProcessCheckResults(ReadyCheckResults results)
        {
            m_List.BeginUpdate();
            m_List.Items.Clear();
            if (results != null)
            {
                foreach (ReadyCheckResultItem item in results.OrderByDescending(result => result.Level))
                {
                    var row = new ListViewItem(new[] { item.Level.ToString(), item.Message, item.SourceName ?? string.Empty }) { Tag = item };
                    if (item.Level >= AuditLevel.Error)
                        row.ForeColor = Color.DarkRed;
                    m_List.Items.Add(row);
                }
            }
            m_List.EndUpdate();
        }

        public void ClearCheckResults()
        {
            m_List.Items.Clear();
        }

        /// <summary>The results of an instrument newly assigned to the queue are not yet known.</summary>
        public void InstrumentAssigned()
        {
            ClearCheckResults();
        }

        /// <summary>The most severe level among the results; None when there are none.</summary>
        public static AuditLevel GetCheckResultsMaxLevel(IEnumerable<ReadyCheckResultItem> results)
        {
            return results == null || !results.Any() ? AuditLevel.None : results.Max(item => item.Level);
        }
    }

    /// <summary>Shows what a ready check found; Ignore (when offered) carries the request out despite it.</summary>
    public class CheckResultsForm : Form
    {
        private readonly CheckResultsControl m_CheckResultsControl = new CheckResultsControl { Name = "m_CheckResultsControl", Dock = DockStyle.Fill };
        private readonly Button m_ButtonIgnore = new Button { Name = "m_ButtonIgnore", Text = "Ignore", AutoSize = true, DialogResult = DialogResult.Ignore, Visible = false };
        private readonly Button m_ButtonClose = new Button { Name = "m_ButtonClose", Text = "Close", AutoSize = true, DialogResult = DialogResult.Cancel };

        public CheckResultsForm(ReadyCheckResults results)
        {
            Text = "Ready Check";
            ClientSize = new Size(640, 280);
            StartPosition = FormStartPosition.CenterParent;
            var buttons = new FlowLayoutPanel { Name = "m_PanelButtons", Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.Add(m_ButtonClose);
            buttons.Controls.Add(m_ButtonIgnore);
            Controls.Add(m_CheckResultsControl);
            Controls.Add(buttons);
            CancelButton = m_ButtonClose;
            m_CheckResultsControl.ProcessCheckResults(results);
        }

        /// <summary>Whether the user may carry the request out despite the results.</summary>
        public bool AllowIgnore
        {
            get { return m_ButtonIgnore.Visible; }
            set { m_ButtonIgnore.Visible = value; }
        }
    }
}
