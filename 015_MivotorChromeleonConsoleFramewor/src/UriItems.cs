using System;
using System.Collections.ObjectModel;


namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>Collection of Uri items representing Console items selected by the user in the Navigation Pane.</summary>
    [Serializable]
    public class UriItems : Collection<Uri>
    {
        /// <summary>
        /// Defaults to DataTree, the zero value of ItemOrigin, until a caller sets it; it is
        /// serialized along with the collection.
        /// </summary>
        private ItemOrigin m_ItemOrigin;

        /// <summary>Source of selected items.</summary>
        public ItemOrigin ItemOrigin
        {
            get
            {
                return m_ItemOrigin;
            }
            set
            {
                m_ItemOrigin = value;
            }
        }

    }
}
