/*
 * Null-object status bar: it reports that no status bar exists, discards any text written to it,
 * and hands out one shared instance created on first use.
 */
#region Using Directives

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    public class NoDataPresentationStatusBar : IDataPresentationStatusBar
    {
        static NoDataPresentationStatusBar m_NoStatusBar;
        public static IDataPresentationStatusBar NoStatusBar
        {
            get
            {
                if (m_NoStatusBar == null)
                {
                    m_NoStatusBar = new NoDataPresentationStatusBar();
                }
                return m_NoStatusBar;
            }
        }

        #region IDataPresentationStatusBar Member
        bool IDataPresentationStatusBar.HasStatusBar
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The setter discards the value, so the getter returns an empty string even right after a
        /// write.
        /// </summary>
        string IDataPresentationStatusBar.Text
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }
        #endregion
    }
}
