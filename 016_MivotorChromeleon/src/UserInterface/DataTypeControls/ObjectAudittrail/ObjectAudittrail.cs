using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail
{
    /// <summary>
    /// Opens and closes the audit trail windows of data items. The program hands it the view
    /// manager that makes the windows (the shell: <see cref="Initialize"/>); the data views, the
    /// Studio and the audit trail itself open windows through it.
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

        /// <summary>Sets the view manager that makes the windows.</summary>
        public void Initialize(IObjectAudittrailViewManager viewManager)
        {
            m_ViewManager = viewManager;
        }

        /// <summary>Opens (or brings forward) the audit trail window of the item; null without a view manager.</summary>
        public Control OpenObjectAudittrail(Uri dataItemUri)
        {
            return m_ViewManager != null ? m_ViewManager.OpenObjectAudittrail(dataItemUri) : null;
        }

        /// <summary>Opens (or brings forward) the version 6 history window of the item; null without a view manager.</summary>
        public Control OpenCm6History(Uri dataItemUri)
        {
            return m_ViewManager != null ? m_ViewManager.OpenCm6History(dataItemUri) : null;
        }

        /// <summary>Closes every open audit trail window; true when they closed (or none was open).</summary>
        public bool CloseAllOpenViews()
        {
            return m_ViewManager == null || m_ViewManager.CloseAllOpenViews();
        }
    }

    /// <summary>Makes and keeps the audit trail windows of data items.</summary>
    public interface IObjectAudittrailViewManager
    {
        Control OpenObjectAudittrail(Uri dataItemUri);

        Control OpenCm6History(Uri dataItemUri);

        bool CloseAllOpenViews();
    }
}
