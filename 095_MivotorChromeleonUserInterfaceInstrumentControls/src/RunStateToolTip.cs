// Written from the callers in 038 and 044 (the queue's run status cells, the sequence control bar): a tool tip
// window that tells why a queued sequence failed and offers links to retry its transfer, open the instrument's
// audit trail or ask the help desk.
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>A link of the run state tool tip was clicked for the sequence.</summary>
    public class RunStateLinkEventArgs : EventArgs
    {
        public RunStateLinkEventArgs(RunStateToolTip.LinkId linkId, Uri sequenceUri)
        {
            LinkId = linkId;
            SequenceUri = sequenceUri;
        }

        public RunStateToolTip.LinkId LinkId { get; private set; }

        public Uri SequenceUri { get; private set; }
    }

    public class RunStateToolTip : Form
    {
        public enum LinkId
        {
            RetryDownload,
            RetryUpload,
            InstrumentLog,
            HelpDesk,
            /// <summary>Removes the sequence whose upload failed from the queue.</summary>
            DeleteFailed,
            // The names the sequence control bar (038) gives the same links.
            DisplayAuditTrail = InstrumentLog,
            ShowHelpTopic = HelpDesk,
        }

        private readonly Label m_LabelState = new Label { Name = "m_LabelState", AutoSize = true, MaximumSize = new Size(360, 0) };
        private readonly FlowLayoutPanel m_PanelLinks = new FlowLayoutPanel { Name = "m_PanelLinks", AutoSize = true, FlowDirection = FlowDirection.TopDown, Dock = DockStyle.Fill };
        private ISequenceQueueUiItem m_QueueItem;

        public RunStateToolTip()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = SystemColors.Info;
            m_PanelLinks.Controls.Add(m_LabelState);
            Controls.Add(m_PanelLinks);
            Deactivate += (sender, e) => Hide();
        }

        /// <summary>Raised when the user clicks a link; the tool tip closes.</summary>
        public event EventHandler<RunStateLinkEventArgs> LinkClicked;

        /// <summary>The sequence whose state the tool tip tells.</summary>
        public ISequenceQueueUiItem QueueItem
        {
            get { return m_QueueItem; }
            set
            {
                m_QueueItem = value;
                UpdateContent();
            }
        }

        /// <summary>Shows the tool tip below the screen rectangle given.</summary>
        public void Show(Rectangle screenBounds)
        {
            Location = new Point(screenBounds.Left, screenBounds.Bottom);
            Show();
        }

        private void UpdateContent()
        {
            while (m_PanelLinks.Controls.Count > 1)
            {
                Control link = m_PanelLinks.Controls[1];
                m_PanelLinks.Controls.RemoveAt(1);
                link.Dispose();
            }
            if (m_QueueItem == null)
            {
                m_LabelState.Text = string.Empty;
                return;
            }
            m_LabelState.Text = m_QueueItem.RunState.ToString();
            if (m_QueueItem.RunState == SequenceQueueItemState.DownloadFailed)
                AddLink(LinkId.RetryDownload, "Retry download");
            if (m_QueueItem.RunState == SequenceQueueItemState.UploadFailed)
            {
                AddLink(LinkId.RetryUpload, "Retry upload");
                AddLink(LinkId.DeleteFailed, "Remove from the queue");
            }
            AddLink(LinkId.InstrumentLog, "Show instrument audit trail");
            AddLink(LinkId.HelpDesk, "Contact the help desk");
        }

        private void AddLink(LinkId id, string text)
        {
            var link = new LinkLabel { Name = "m_Link" + id, Text = text, AutoSize = true, Tag = id };
            link.LinkClicked += (sender, e) =>
            {
                Hide();
                LinkClicked?.Invoke(this, new RunStateLinkEventArgs(id, m_QueueItem != null ? m_QueueItem.SequenceUri : null));
            };
            m_PanelLinks.Controls.Add(link);
        }
    }
}
