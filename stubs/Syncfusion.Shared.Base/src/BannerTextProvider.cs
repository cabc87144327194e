// Stand-in for Syncfusion.Windows.Forms.BannerTextProvider and BannerTextInfo (Syncfusion.Shared.Base): a
// component that shows a hint ("banner text") in an empty text box. Here the hint is the text box's cue
// text: drawn in gray over the empty box while it has no focus.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public class BannerTextInfo
    {
        public BannerTextInfo()
        {
        }

        public BannerTextInfo(string text, bool visible)
        {
            Text = text;
            Visible = visible;
        }

        public string Text { get; set; } = string.Empty;

        public bool Visible { get; set; }

        public Color Color { get; set; } = SystemColors.GrayText;

        public Font Font { get; set; }

        public BannerTextMode Mode { get; set; }
    }

    public enum BannerTextMode
    {
        FocusMode,
        EditMode,
    }

    public class BannerTextProvider : Component
    {
        private readonly Dictionary<Control, BannerTextInfo> m_Infos = new Dictionary<Control, BannerTextInfo>();

        public BannerTextProvider()
        {
        }

        public BannerTextProvider(IContainer container)
        {
            container?.Add(this);
        }

        public BannerTextInfo GetBannerText(Control control)
        {
            BannerTextInfo info;
            return m_Infos.TryGetValue(control, out info) ? info : new BannerTextInfo();
        }

        public void SetBannerText(Control control, BannerTextInfo info)
        {
            if (!m_Infos.ContainsKey(control))
            {
                control.Paint += OnPaint;
                control.TextChanged += (sender, e) => control.Invalidate();
                control.GotFocus += (sender, e) => control.Invalidate();
                control.LostFocus += (sender, e) => control.Invalidate();
            }
            m_Infos[control] = info;
            control.Invalidate();
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            var control = (Control)sender;
            BannerTextInfo info;
            if (!m_Infos.TryGetValue(control, out info) || !info.Visible || control.Text.Length > 0
                || info.Mode == BannerTextMode.FocusMode && control.Focused)
            {
                return;
            }
            TextRenderer.DrawText(e.Graphics, info.Text, info.Font ?? control.Font, control.ClientRectangle, info.Color,
                TextFormatFlags.Left | TextFormatFlags.Top);
        }
    }
}
