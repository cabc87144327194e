/*
 * A read-only wrapper over a sequence of link settings that can be enumerated or looked up by
 * source type. The sequence is stored by reference and not copied, so a lazily evaluated source is
 * evaluated again on each lookup or enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public class LinkSettingsCollection : IEnumerable<ILinkSettings>
    {
        public LinkSettingsCollection(params ILinkSettings[] linkSettingsCollection)
        {
            m_LinkSettingsCollection = linkSettingsCollection;
        }

        public LinkSettingsCollection(IEnumerable<ILinkSettings> linkSettingsCollection)
        {
            m_LinkSettingsCollection = linkSettingsCollection;
        }

        public ILinkSettings this[LinkSourceType type]
        {
            // Returns the first entry of that source type, or null if there is none. A later entry
            // of the same type is never reached by this indexer.
            get { return m_LinkSettingsCollection.FirstOrDefault(l => l.LinkSourceType == type); }
        }

        #region IEnumerable<ILinkSettings> Members

        public IEnumerator<ILinkSettings> GetEnumerator()
        {
            return m_LinkSettingsCollection.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_LinkSettingsCollection.GetEnumerator();
        }

        #endregion

        #region Private Fields
        private IEnumerable<ILinkSettings>  m_LinkSettingsCollection;
        #endregion
    }
}
