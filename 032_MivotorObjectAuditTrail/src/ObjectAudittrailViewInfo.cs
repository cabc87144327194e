/*
 * Records one open audit trail window with the data item URI it shows and whether it is a
 * Chromeleon 6 history view, so the view manager can find and reuse an already open window. The
 * constructor subscribes to the window's FormClosed event, and closing the window makes this
 * record remove itself from the manager's open-view list.
 */
using System;
using System.Windows.Forms;

namespace Mivotor.ObjectAuditTrail
{
	#region Class ObjectAudittrailViewInfo

	public class ObjectAudittrailViewInfo
	{
		private ObjectAudittrailViewManager m_ViewManager;
		private IObjectAuditTrailWindow m_View;
		private Uri m_DataItemUri;
		private Boolean m_IsCm6HistoryView;

		internal ObjectAudittrailViewInfo(ObjectAudittrailViewManager viewManager, IObjectAuditTrailWindow view, Uri dataItemUri, Boolean isCm6HistoryView)
		{
			if (viewManager == null)
				throw new ArgumentNullException("viewManager");

			if (view == null)
				throw new ArgumentNullException("view");

			if (dataItemUri == null)
				throw new ArgumentNullException("dataItemUri");

			m_ViewManager = viewManager;
			m_View = view;
			m_View.Window.FormClosed += new FormClosedEventHandler(View_FormClosed);
			m_DataItemUri = dataItemUri;
			m_IsCm6HistoryView = isCm6HistoryView;
		}


		/// <summary>
		/// Treats the view as not a Chromeleon 6 history view, so lookups for history views never
		/// match it.
		/// </summary>
		internal ObjectAudittrailViewInfo(ObjectAudittrailViewManager viewManager, IObjectAuditTrailWindow view, Uri dataItemUri) :
			this(viewManager, view, dataItemUri, false)
		{
		}


		private void View_FormClosed(object sender, FormClosedEventArgs e)
		{
			// remove info about this view from the list in the view manager
			m_ViewManager.RemoveViewInfo(this);
		}

		#region Properties

		internal IObjectAuditTrailWindow View
		{
			get
			{
				return m_View;
			}
		}

		public Uri DataItemUri
		{
			get
			{
				return m_DataItemUri;
			}
		}

		public Boolean IsCm6HistoryView
		{
			get
			{
				return m_IsCm6HistoryView;
			}
		}

		#endregion


	}
	#endregion


}
