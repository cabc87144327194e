using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail
{
    /// <summary>
    /// Opens and closes the audit trail views of data items (the program's views come from 032's view
    /// manager, which the shell hands in at its start).
    /// </summary>
    public interface IObjectAudittrailViewManager
    {
        /// <summary>Opens (or brings forward) the audit trail view of a data item and returns its window.</summary>
        Control OpenObjectAudittrail(Uri dataItemUri);

        /// <summary>Opens (or brings forward) the version 6 history view of a data item and returns its window.</summary>
        Control OpenCm6History(Uri dataItemUri);

        /// <summary>Closes every open view; false when one stays open.</summary>
        bool CloseAllOpenViews();
    }

    /// <summary>
    /// The program's one access to the audit trail views: it hands each request to the view manager it
    /// was initialized with.
    /// </summary>
    public sealed class ObjectAudittrail
    {
        private static readonly ObjectAudittrail s_Instance = new ObjectAudittrail();
        private IObjectAudittrailViewManager m_ViewManager;

        private ObjectAudittrail()
        {
        }

        public static ObjectAudittrail Instance
        {
            get { return s_Instance; }
        }

        /// <summary>Sets the view manager that opens the views.</summary>
        public void Initialize(IObjectAudittrailViewManager viewManager)
        {
            if (viewManager == null)
                throw new ArgumentNullException("viewManager");
            m_ViewManager = viewManager;
        }

        public Control OpenObjectAudittrail(Uri dataItemUri)
        {
            return ViewManager.OpenObjectAudittrail(dataItemUri);
        }

        public Control OpenCm6History(Uri dataItemUri)
        {
            return ViewManager.OpenCm6History(dataItemUri);
        }

        /// <summary>Closes every open view (true when none was opened).</summary>
        public bool CloseAllOpenViews()
        {
            return m_ViewManager == null || m_ViewManager.CloseAllOpenViews();
        }

        private IObjectAudittrailViewManager ViewManager
        {
            get
            {
                if (m_ViewManager == null)
                    throw new InvalidOperationException("No audit trail view manager has been initialized.");
                return m_ViewManager;
            }
        }
    }
}
