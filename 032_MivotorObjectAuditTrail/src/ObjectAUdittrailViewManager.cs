using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.UserInterface.DataTypeControls.ObjectAudittrail;
using Mivotor.Common.Controls;
using Mivotor.ObjectAuditTrail.Properties;

namespace Mivotor.ObjectAuditTrail
{
    /// <summary>
    /// Keeps at most one open window per item URI and view kind, so reopening an item brings its
    /// existing window forward. A view stays listed until its window closes.
    /// </summary>
    public class ObjectAudittrailViewManager : IObjectAudittrailViewManager
    {
        private static bool IsCm6Uri(Uri dataItemUri)
        {
            IDataItem dataItem;
            // Items missing from the cache take the regular audit-trail path.
            if (!ItemCache.TryGetItem(dataItemUri, out dataItem))
                return false;

            return dataItem.DataSource.Type == DataSourceType.Chromeleon6;
        }

        private Uri CheckAndCorrectDataItemUrl(Uri dataItemUrl)
        {
            // Returns null only when the item is missing and the query-stripped URI is invalid or
            // also missing. A missing URI with no query is returned unchanged. Example: "…/item?x"
            // becomes "…/item".
            if (!ItemCache.TryExists(dataItemUrl))
            {
           
                if (!String.IsNullOrEmpty(dataItemUrl.Query))
                {
                    // Check the URL without a query part
                    var url = dataItemUrl.AbsoluteUri.Replace(dataItemUrl.Query, String.Empty);
                    if (!Uri.TryCreate(url, UriKind.Absolute, out dataItemUrl))
                        return null;

                    if (!ItemCache.TryExists(dataItemUrl))
                        return null;
                }

            }
            return dataItemUrl;
        }

        private List<ObjectAudittrailViewInfo> m_OpenViews = new List<ObjectAudittrailViewInfo>();

        #region IObjectAudittrailViewManager Members

        public Control OpenObjectAudittrail(System.Uri dataItemUri)
        {
            if (dataItemUri == null)
            {
                throw new ArgumentNullException("dataItemUri");
            }

            // Any failure, including the not-found ArgumentException below, is reported here and
            // ends in a null return. Only a null URI reaches the caller as an exception.
            try
            {
                if (IsCm6Uri(dataItemUri))
                    return OpenCm6History(dataItemUri);


                // To handle URLs from Chromeleon 7.0 (without an extension) and newer URLs with extensions, we check whether the data item
                // exists and correct the URL if required. The check is required for handling Chromeleon Data Service data items that may consist
                // of multiple audit trail files.

                var resolvedDataItemUri = CheckAndCorrectDataItemUrl(dataItemUri);

                if (resolvedDataItemUri == null)
                {
                    throw new ArgumentException(string.Format(Resources.ERROpenAuditTrail_DataItemNotFound, Uri.UnescapeDataString(dataItemUri.AbsoluteUri)));
                }

                // Lookup and storage use the resolved URI, so requests that differ only by a
                // stripped query share one window.
                dataItemUri = resolvedDataItemUri;

                // Check whether the data item has already been opened
                var viewInfo = FindViewOfItem(dataItemUri, false);
                if (viewInfo == null)
                {
                    // create new audittrail dialog
                    var view = new ObjectAuditTrailDialog();
                    // The constructor hooks FormClosed, which takes this entry out of m_OpenViews
                    // when the dialog closes.
                    viewInfo = new ObjectAudittrailViewInfo(this, view, dataItemUri);

                    // open it!
                    view.Show(dataItemUri);
                    m_OpenViews.Add(viewInfo);
                }
                else
                {
                    // Bugfix for SCR 41029
                    viewInfo.View.RefreshObjectAuditTrailView();

                    viewInfo.View.Window.Activate();

                    // For CMD-5845 
                    // OS ignores inactive windows for the Alt-Tab sequence
                    // therefore we bring an unfocused minimized window to the front.
                    if (viewInfo.View.Window.WindowState == FormWindowState.Minimized)
                        viewInfo.View.Window.WindowState = FormWindowState.Normal;
                }

                // return window
                return viewInfo.View.Window;
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex);
            }
            return null;
        }

        public Control OpenCm6History(Uri dataItemUri)
        {

            // Check whether the data item has already been opened
            var viewInfo = FindViewOfItem(dataItemUri, true);
            if (viewInfo == null)
            {
                // create new audit trail dialog
                var view = new Cm6HistoryDialog();
                viewInfo = new ObjectAudittrailViewInfo(this, view, dataItemUri, true);
                m_OpenViews.Add(viewInfo);

                // open it!
                view.Show(dataItemUri);
            }
            else
            {
                viewInfo.View.RefreshObjectAuditTrailView();
                viewInfo.View.Window.Activate();

                // For CMD-5845 
                // OS ignores inactive windows for the Alt-Tab sequence
                // therefore we bring an unfocused minimized window to the front.
                if (viewInfo.View.Window.WindowState == FormWindowState.Minimized)
                    viewInfo.View.Window.WindowState = FormWindowState.Normal;
            }

            // return window
            return viewInfo.View.Window;
        }

        public bool CloseAllOpenViews()
        {
            // Iterates a copy because each Close raises FormClosed, which removes the entry from
            // m_OpenViews. Enumerating the live list would throw.
            foreach (var viewInfo in m_OpenViews.ToList())
            {
                viewInfo.View.Window.Activate();
                viewInfo.View.Window.Close();
            }
            // Always true.
            return true;
        }

        /// <summary>
        /// Searches the open views for the specified data item Uri.
        /// </summary>
        /// <param name="dataItemUri">The URI of the data item the view shows.</param>
        /// <returns>An ObjectAudittrailViewInfo object or null if no view was found.</returns>
        private ObjectAudittrailViewInfo FindViewOfItem(Uri dataItemUri, bool cm6HistoryView)
        {
            foreach (var viewInfo in m_OpenViews)
            {

                // History views and audit-trail views are matched separately, so the same URI can
                // have one of each open.
                if (viewInfo.IsCm6HistoryView == cm6HistoryView && viewInfo.DataItemUri.Equals(dataItemUri))
                    return viewInfo;
            }
            return null;
        }

        /// <summary>
        /// Called from the FormClosed handler of each tracked view.
        /// </summary>
        internal void RemoveViewInfo(ObjectAudittrailViewInfo viewInfo)
        {
            m_OpenViews.Remove(viewInfo);
        }

        #endregion


    }
}
