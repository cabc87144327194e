/*
 * Sends mouse-wheel messages to the control under the cursor instead of the focused one by posting
 * a copy to that control's window. A flag is set after each successful repost, so the next wheel
 * message passes through unchanged and clears the flag.
 */
namespace Mivotor.Chromeleon.Shell
{
    using System;
    using System.Windows.Forms;

    using NM = Mivotor.Common.NativeMethods;

    internal class MouseWheelRedirectFilter : IMessageFilter
    {
        private bool m_Redirected = false;

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == NM.WM_MOUSEWHEEL)
            {
                if (!m_Redirected)
                {
                    var currentCursorPosition = Control.MousePosition;
                    var hwnd = NM.WindowFromPoint(new NM.POINT(currentCursorPosition.X, Control.MousePosition.Y));

                    if (hwnd != System.IntPtr.Zero)
                    {
                        var ctl = Control.FromHandle(hwnd);
                        // A control that already contains the focus receives the wheel message
                        // normally.
                        if (ctl != null && !ctl.ContainsFocus)
                        {
                            // remember the redirection so that the posted message is not redirected again
                            m_Redirected = NM.PostMessage(ctl.Handle, (UInt32)m.Msg, m.WParam, m.LParam);
                            // Returns true only if posting succeeded, which drops the original
                            // message. If posting fails, the focused control handles the message
                            // as usual.
                            return m_Redirected;
                        }
                    }
                }
                else
                {
                    m_Redirected = false;
                }
            }

            return false;
        }
    }
}
