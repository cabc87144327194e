/*
 * Keeps one shared manager of panel editor forms and reuses an open editor for a panel of the same
 * name instead of opening another. The Instance getter creates the manager under a lock on first
 * use and sets HasInstance. EditPanel then finds, adds and shows forms through the FormManager
 * base.
 */
using System;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PanelManagement;

namespace Mivotor.Chromeleon.InstrumentViews
{
    internal class PanelEditorFormManager : FormManager<EditorForm>
    {
        #region [Instance] Property

        private static PanelEditorFormManager m_Instance;

        public static PanelEditorFormManager Instance
        {
            get
            {
                // The lock makes concurrent first calls create only one instance.
                lock (m_LockObject)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = new PanelEditorFormManager();
                        HasInstance = true;
                    }
                }

                return m_Instance;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Both panelSet and panelItem are required; discoveryAccess is not checked and goes only
        /// to new forms. Names are compared with case-sensitive current-culture equality. A reused
        /// form keeps its original panel set and discovery access.
        /// </summary>
        public void EditPanel(IDiscoveryAccess discoveryAccess, IPanelSet panelSet, IPanelItem panelItem)
        {
            if (panelSet == null)
            {
                throw new ArgumentNullException("panelSet");
            }

            if (panelItem == null)
            {
                throw new ArgumentNullException("panelItem");
            }

            EditorForm editorForm = FindForm(item => item.PanelItem != null && item.PanelItem.Name.Equals(panelItem.Name, StringComparison.CurrentCulture));
            if (editorForm == null)
            {
                editorForm = new EditorForm(panelSet, panelItem);
                editorForm.DiscoveryAccess = discoveryAccess;

                AddForm(editorForm);
            }

            ShowForm(editorForm);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Public, so instances can still be created outside Instance, and those do not set
        /// HasInstance.
        /// </summary>
        public PanelEditorFormManager()
        {
            // nothing to do ...
        }

        #endregion

        #region Member Variables

        private static object m_LockObject = new object();

        #endregion
    }
}
