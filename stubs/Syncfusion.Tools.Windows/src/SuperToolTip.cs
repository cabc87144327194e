// Stand-in for Syncfusion.Windows.Forms.Tools.SuperToolTip (Syncfusion.Tools.Windows): the rich tool tips of
// a form's controls. Here a tip is shown by a Windows Forms ToolTip: the header as its title, the body and
// the footer as its text; fonts, alignment, images and margins are kept as set.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    /// <summary>The rich tool tips of a form's controls.</summary>
    public class SuperToolTip : Component
    {
        private readonly Dictionary<Control, ToolTip> m_ToolTips = new Dictionary<Control, ToolTip>();

        public SuperToolTip(Control owner)
        {
        }

        /// <summary>The colour of the metro style (kept as set).</summary>
        public Color MetroColor { get; set; }

        /// <summary>Shows <paramref name="info"/> as the tool tip of <paramref name="control"/>; null removes it.</summary>
        public void SetToolTip(Control control, ToolTipInfo info)
        {
            ToolTip toolTip;
            if (!m_ToolTips.TryGetValue(control, out toolTip))
            {
                toolTip = new ToolTip();
                m_ToolTips.Add(control, toolTip);
            }
            if (info == null)
            {
                toolTip.SetToolTip(control, null);
                return;
            }
            toolTip.ToolTipTitle = info.Header.Text ?? string.Empty;
            string text = info.Body.Text ?? string.Empty;
            if (!string.IsNullOrEmpty(info.Footer.Text))
            {
                string separator = info.Separator ? "\n\u2014\n" : "\n";
                text = string.IsNullOrEmpty(text) ? info.Footer.Text : text + separator + info.Footer.Text;
            }
            toolTip.SetToolTip(control, text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var toolTip in m_ToolTips.Values)
                {
                    toolTip.Dispose();
                }
                m_ToolTips.Clear();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>The content of a rich tool tip: its header, body and footer.</summary>
    public class ToolTipInfo
    {
        private readonly ToolTipItem m_Header = new ToolTipItem();
        private readonly ToolTipItem m_Body = new ToolTipItem();
        private readonly ToolTipItem m_Footer = new ToolTipItem();

        public ToolTipItem Header
        {
            get { return m_Header; }
        }

        public ToolTipItem Body
        {
            get { return m_Body; }
        }

        public ToolTipItem Footer
        {
            get { return m_Footer; }
        }

        /// <summary>Whether a line parts the footer from the body.</summary>
        public bool Separator { get; set; }
    }

    /// <summary>A part of a rich tool tip: its text and how it is drawn.</summary>
    public class ToolTipItem
    {
        public ToolTipItem()
        {
            Font = Control.DefaultFont;
            TextAlign = ContentAlignment.TopLeft;
        }

        public string Text { get; set; }

        public Font Font { get; set; }

        public ContentAlignment TextAlign { get; set; }

        public Image Image { get; set; }

        public Padding TextMargin { get; set; }
    }
}
