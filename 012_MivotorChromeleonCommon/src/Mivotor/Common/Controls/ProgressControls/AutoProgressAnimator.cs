using System;
using System.Globalization;
using System.Windows.Forms;

namespace Mivotor.Common.Controls.ProgressControls
{
    /// <summary>
    /// A <see cref="ProgressAnimator"/> that starts when made and stops when disposed (a using block
    /// around the work); the work may report how far it came.
    /// </summary>
    public sealed class AutoProgressAnimator : IDisposable
    {
        private readonly ProgressAnimator m_Animator;
        private readonly string m_Text;

        public AutoProgressAnimator(Control panel, string text)
        {
            m_Animator = new ProgressAnimator(panel);
            m_Text = text;
            m_Animator.StartProgress(text);
        }

        /// <summary>Shows that current of count steps are done.</summary>
        public void OnProgress(int current, int count)
        {
            m_Animator.StartProgress(string.Format(CultureInfo.CurrentCulture, "{0} ({1}/{2})", m_Text, current, count));
        }

        public void Dispose()
        {
            m_Animator.StopProgress();
        }
    }
}
