#region Using directives


#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow
{
    #region NoDataPresentationPropertyWindow
    /// <summary>
    /// picipates in IDataPresentationPropertyWindow but has a not window
    /// this class was design so that when a data processenter is created in
    /// the frame without a property window it has some value (never null).
    /// </summary>
    class NoDataPresentationPropertyWindow : IDataPresentationPropertyWindow
    {
        #region NoPropertyWindow
        private static IDataPresentationPropertyWindow m_NoPropertyWindow;

        /// <summary>
        /// Shared instance, created on first access and then returned on every access.
        /// </summary>
        public static IDataPresentationPropertyWindow NoPropertyWindow
        {
            get
            {
                if (m_NoPropertyWindow == null)
                {
                    m_NoPropertyWindow = new NoDataPresentationPropertyWindow();
                }

                return m_NoPropertyWindow;
            }
        }
        #endregion

        #region IDataPresentationPropertyWindow Members

        /// <summary>
        /// Stands in where no property window exists. Reads give false, null or 0, and every setter
        /// ignores its value.
        /// </summary>
        bool IDataPresentationPropertyWindow.HasWindow
        {
            get { return false; }
        }

        bool IDataPresentationPropertyWindow.Visible
        {
            get { return false; }
            set { }
        }

        IPropertyWindowContent IDataPresentationPropertyWindow.Content
        {
            get { return null; }
            set { }
        }

        int IDataPresentationPropertyWindow.ActivePage
        {
            get { return 0; }
            set { }
        }
        #endregion
    }
    #endregion
}
