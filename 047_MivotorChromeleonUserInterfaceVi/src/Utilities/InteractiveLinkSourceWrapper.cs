/*
 * Wraps another link source so it is listed under a distinct display name. Id and LinkSourceType
 * pass straight through, while Name is rebuilt on every read by formatting the inner name into a
 * resource string.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities
{
    internal class InteractiveLinkSourceWrapper : ILinkSource
    {
        private ILinkSource m_LinkSource;

        public InteractiveLinkSourceWrapper(ILinkSource linkSource)
        {
            m_LinkSource = linkSource;
        }

        #region ILinkSource Members

        public string Id
        {
            get
            {
                return m_LinkSource.Id;
            }
        }

        public string Name
        {
            get
            {
                // Not cached, so a change in the inner name shows up on the next read.
                return string.Format(Resources.InteractiveLinkSourceName, m_LinkSource.Name);
            }
        }

        public LinkSourceType LinkSourceType
        {
            get
            {
                return m_LinkSource.LinkSourceType;
            }
        }

        #endregion
    }
}
