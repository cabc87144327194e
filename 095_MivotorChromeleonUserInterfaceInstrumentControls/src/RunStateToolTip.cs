// Written from the callers in 038 (run bar) and 044 (queue's run state cells): the tool tip that tells
// why a queued sequence is in its run state and offers what the user can do about it.
using System;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// A drop-down that shows the run state of a queued sequence and, as links, the actions that fit
    /// that state; a click on a link raises <see cref="LinkClicked"/> and closes it.
    /// </summary>
    public class RunStateToolTip : ToolStripDropDown
    {
        /// <summary>The actions the tool tip offers.</summary>
        public enum LinkId
        {
            RetryDownload,
            RetryUpload,
            DeleteFailed,
            DisplayAuditTrail,
            InstrumentLog,
            HelpDesk,
            ShowHelpTopic
        }

        private readonly FlowLayoutPanel m_Panel = new FlowLayoutPanel();
        private ISequenceQueueUiItem m_QueueItem;

        public RunStateToolTip()
        {
            m_Panel.FlowDirection = FlowDirection.TopDown;
            m_Panel.AutoSize = true;
            m_Panel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            m_Panel.WrapContents = false;
            m_Panel.Padding = new Padding(4);
            var host = new ToolStripControlHost(m_Panel) { AutoSize = true, Margin = Padding.Empty, Padding = Padding.Empty };
            Items.Add(host);
            AutoSize = true;
        }

        /// <summary>Raised when the user clicks one of the tool tip's links.</summary>
        public event EventHandler<RunStateLinkEventArgs> LinkClicked;

        /// <summary>The queued sequence the tool tip tells of.</summary>
        public ISequenceQueueUiItem QueueItem
        {
            get { return m_QueueItem; }
            set
            {
                m_QueueItem = value;
                Fill();
            }
        }

        /// <summary>Shows the tool tip below the screen rectangle <paramref name="screenBounds"/>.</summary>
        public void Show(Rectangle screenBounds)
        {
            Show(new Point(screenBounds.Left, screenBounds.Bottom));
        }

        private void Fill()
        {
            m_Panel.Controls.Clear();
            if (m_QueueItem == null)
                return;
            m_Panel.Controls.Add(new Label { AutoSize = true, Text = m_QueueItem.RunState.ToString() });
            switch (m_QueueItem.RunState)
            {
                case SequenceQueueItemState.DownloadFailed:
                    AddLink(LinkId.RetryDownload, "Retry download");
                    break;
                case SequenceQueueItemState.UploadFailed:
                    AddLink(LinkId.RetryUpload, "Retry upload");
                    AddLink(LinkId.DeleteFailed, "Delete from queue");
                    break;
            }
            AddLink(LinkId.DisplayAuditTrail, "Show audit trail");
            AddLink(LinkId.ShowHelpTopic, "Help");
        }

        private void AddLink(LinkId linkId, string text)
        {
            var link = new LinkLabel { AutoSize = true, Text = text, Tag = linkId };
            link.LinkClicked += OnLinkClicked;
            m_Panel.Controls.Add(link);
        }

        private void OnLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var linkId = (LinkId)((Control)sender).Tag;
            Close();
            EventHandler<RunStateLinkEventArgs> handler = LinkClicked;
            if (handler != null)
                handler(this, new RunStateLinkEventArgs(linkId, m_QueueItem != null ? m_QueueItem.SequenceUri : null));
        }
    }

    /// <summary>Which link of a <see cref="RunStateToolTip"/> was clicked, for which queued sequence.</summary>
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
}
