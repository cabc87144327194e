/*
 * When registered as a Windows Forms message filter, catches messages of one chosen kind that are
 * not already aimed at a target window. It reposts them to that window with PostMessage and stops
 * their normal dispatch.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;

namespace Mivotor.Common.Utilities
{
    [SecurityPermission(SecurityAction.LinkDemand)]
    public class RedirectMessageFilter : IMessageFilter
    {
        private WindowsMessages m_Message;
        private IntPtr m_hWndTo;

        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        public static extern IntPtr PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public RedirectMessageFilter(WindowsMessages message, IntPtr hWndTo)
        {
            m_Message = message;
            m_hWndTo = hWndTo;
        }

        public bool PreFilterMessage(ref Message m)
        {
            // Skipping messages already addressed to the target keeps the reposted copy from being
            // caught and reposted again.
            if (m.Msg == (int)m_Message && m.HWnd != m_hWndTo)
            {
                PostMessage(m_hWndTo, m.Msg, m.WParam, m.LParam);
                // Returning true stops the original message from being dispatched to its first
                // window.
                return true;
            }
            return false;
        }
    }
}
