using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow
{
    /// <summary>
    /// Provides default implementation for Framework rule 3.1.1, 3.1.2. It also
    /// provides access to the PropertyPage for the a given Pump or Detector.
    /// </summary>
    public class PropertyWindowContent : IPropertyWindowContent,
        IObjectWithChangeCommandTarget, IPropertyWindowHelp, IDisposable
    {
        #region Properties
        private List<NamedWindowItem> Items
        {
            get { return m_Items; }
        }
        #endregion
        #region IPropertyWindowContent implementation
        string IPropertyWindowContent.SourceName
        {
            get { return SourceName; }
        }

        /// <summary>
        /// Page indexes run from 0 to NumberOfPages - 1, in the order the pages were added. An
        /// index outside that range throws from the list.
        /// </summary>
        int IPropertyWindowContent.NumberOfPages
        {
            get { return Items.Count; }
        }

        string IPropertyWindowContent.GetPageName(int index)
        {
            return Items[index].Name;
        }

        System.Windows.Forms.Control IPropertyWindowContent.GetPage(int index)
        {
            // Asking for a page counts as activating it. The index is stored before the page is
            // built.
            m_LastActivePageIndex = index;
            // A page is built only on its first request and is given the current command target
            // right after construction.
            return Items[index].GetOrCreatePropertyPage(m_CommandTarget);
        }

        int IPropertyWindowContent.LastActivePageIndex
        {
            get { return m_LastActivePageIndex; }
        }
        #endregion

        #region Object methods
        /// <summary>
        /// Adds a new Page to the PropertyWindow, which will be constructed
        /// with the default constructor of the given type.
        /// </summary>
        /// <param name="itemName">The name for the new Page</param>
        /// <param name="type">The type of the Control associated with the new 
        /// Page</param>
        /// <param name="helpTopic">Associate help topic id.</param>
        public void Add(string itemName, Type type, HelpTopicId helpTopic)
        {
            // Dispose clears all items, so both Add overloads refuse to add afterwards.
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }
            // The type is instantiated only when the page is first requested. A type without a
            // public parameterless constructor, or one that is not a Control, fails then, not
            // here.
            Add(itemName, () => (System.Windows.Forms.Control)Activator.CreateInstance(type)
                , helpTopic);
        }

        /// <summary>
        /// Adds a new Page to the PropertyWindow, which will be constructed
        /// with the given constructor.
        /// </summary>
        /// <param name="itemName">The name for the new Page</param>
        /// <param name="construct">The constructor function to construct
        /// the page</param>
        /// <param name="helpTopic">Associate help topic id.</param>
        public void Add(string itemName, Func<System.Windows.Forms.Control> construct,
            HelpTopicId helpTopic)
        {
            if (m_IsDisposed)
            {
                throw new ObjectDisposedException(GetType().ToString());
            }
            // NamedWindowItem rejects an empty name or a null constructor. Duplicate names are
            // accepted.
            Items.Add(new NamedWindowItem(itemName, construct, helpTopic));
        }

        /// <summary>
        /// Holds on to the title of the PropertyWindow, for example 
        /// "M-3800 Configuration".
        /// </summary>
        public string SourceName
        {
            get { return m_SourceName; }
            set { m_SourceName = value; }
        }
        #endregion

        #region IObjectWithChangeCommandTarget implementation
        /// <summary>
        /// The ChangeCommjand target is held in m_CommandTarget.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get { return m_CommandTarget; }
            set
            {
                // The field is set first, so pages built later pick up the new target. Pages
                // already built are updated right away.
                m_CommandTarget = value;
                UpdateCommandTargetOfAllItems();
            }
        }

        /// <summary>
        /// If a Page implets the IObjectWithChangeCommandTarget interface, its
        /// ChangeCommandTarget is set to the current command target.
        /// </summary>
        private void UpdateCommandTargetOfAllItems()
        {
            foreach (NamedWindowItem item in m_Items)
            {
                item.SetCommandTargetIfPossible(m_CommandTarget);
            }
        }
        #endregion
        #region IPropertyWindowHelp Members
        HelpTopicId IPropertyWindowHelp.GetHelpTopicId(int index)
        {
            return Items[index].HelpTopic;
        }

        #endregion
        #region IDisposable
        /// <summary>
        /// True after Dispose has been called.
        /// </summary>
        public bool IsDisposed
        {
            get { return m_IsDisposed; }
        }

        /// <summary>
        /// Dispose of all resources in this object including all children
        /// Control's Pages.
        /// </summary>
        /// <param name="disposing">
        /// True if Dispose is being called from Dispose()
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_IsDisposed)
            {
                // Pages are disposed only when called with disposing true. In both cases the items
                // are cleared and the flag is set, so later calls do nothing.
                if (disposing)
                {
                    // Dispose all of the items we have.
                    foreach (NamedWindowItem item in m_Items)
                    {
                        // A page that was never requested was never constructed, so there is
                        // nothing to dispose.
                        if (item.IsPropertyPageCreated)
                        {
                            item.PropertyPage.Dispose();
                        }
                    }
                }

                // now remove them and mark this object as disposed.
                m_Items.Clear();
                m_IsDisposed = true;
            }
        }

        /// <summary>
        /// Dispose of all resources in this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
        #region nested class NamedWindowItem
        private class NamedWindowItem
        {
            public NamedWindowItem(string name, Func<System.Windows.Forms.Control> constructor,
                HelpTopicId helpTopic)
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException("name shouldn't be null or empty",
                        "name");
                }
                if (constructor == null)
                {
                    throw new ArgumentNullException("constructor");
                }

                Name = name;
                Constructor = constructor;
                HelpTopic = helpTopic;
            }

            public System.Windows.Forms.Control PropertyPage { get; private set; }

            public bool IsPropertyPageCreated
            {
                get { return (PropertyPage != null); }
            }

            public string Name { get; private set; }

            public Func<System.Windows.Forms.Control> Constructor { get; private set; }

            public HelpTopicId HelpTopic { get; private set; }

            public System.Windows.Forms.Control GetOrCreatePropertyPage(
                IChangeCommandTarget target)
            {
                if (!IsPropertyPageCreated)
                {
                    PropertyPage = Constructor();
                    // The delegate is dropped after its single use, so it and anything it captured
                    // can be released. The page is never rebuilt.
                    Constructor = null;
                    SetCommandTargetIfPossible(target);
                }
                return PropertyPage;
            }

            public void SetCommandTargetIfPossible(IChangeCommandTarget target)
            {
                // Items whose page is not built yet, and pages that do not implement
                // IObjectWithChangeCommandTarget, are skipped.
                IObjectWithChangeCommandTarget cmdTarget =
                    PropertyPage as IObjectWithChangeCommandTarget;

                if (cmdTarget != null)
                {
                    cmdTarget.ChangeCommandTarget = target;
                }
            }
        }
        #endregion
        #region Constructor
        public PropertyWindowContent()
        {
        }
        #endregion
        #region Data

        private bool m_IsDisposed;

        private List<NamedWindowItem> m_Items = new List<NamedWindowItem>();

        private IChangeCommandTarget m_CommandTarget;

        private string m_SourceName;

        /// <summary>
        /// This stays 0 until some page is requested.
        /// </summary>
        private int m_LastActivePageIndex = 0;

        #endregion
    }
}
