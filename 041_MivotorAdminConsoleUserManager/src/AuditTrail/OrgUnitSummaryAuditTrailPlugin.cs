/*
 * Provides an admin-console node that shows the audit trail of one organizational unit, or of the
 * common unit when none is given. The plugin creates an AuditTrailControl when EditControl is
 * first read and hands it an OrgUnitSummaryAuditTrailViewContext with one slot per known org-unit
 * audit category. Activation sets the status bar text and refreshes the control. A deactivation
 * that the base class allows notifies the control. When the unit changes,
 * EditorNotify_OrgUnitChanged looks it up again by id and renames both the node and the context.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.AdminConsole.UserManager.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView;
using Resources = Mivotor.AdminConsole.UserManager.Properties.Resources;

namespace Mivotor.AdminConsole.UserManager.AuditTrail
{
	public class OrgUnitSummaryAuditTrailPlugin : AdminConsolePluginBase
	{
		#region Fields

		private OrgUnitSummaryAuditTrailViewContext m_Context;
		private OrgUnit m_OrgUnit;
		private AuditTrailControl m_Control;

		#endregion

		public OrgUnitSummaryAuditTrailPlugin(OrgUnit orgUnit)
		{
			// Replacing null with the common unit means the title, OrgUnitId and context always
			// have a unit to use.
			if (orgUnit == null)
				orgUnit = OrgUnit.CommonOrgUnit;
			m_OrgUnit = orgUnit;
			m_Context = new OrgUnitSummaryAuditTrailViewContext(orgUnit);
			// Runs after m_Context is created so the title is applied to both the node and the
			// context.
			UpdateOrgUnitInPluginName();

			Image = UserManagementImages.AuditTrailImage_16x16;
		}

		private AdminConsole.UserManager.Common.UserManagementEditor Editor { get {
			return AdminConsoleServices.GetService<AdminConsole.UserManager.Common.UserManagementEditor>(); } }

		public override Control EditControl
		{
			get
			{
				// Built once; later reads return the same control bound to the same context.
				if (m_Control == null)
				{
					m_Control = new AuditTrailControl();
					m_Control.Context = m_Context;
					m_Control.HelpRequested += Control_HelpRequested;
				}
				return m_Control;
			}
		}

		protected CmUserAccess CmUserAccess
		{
			get { return AdminConsoleServices.GetService<CmUserAccess>(); }
		}

		public override int SortOrderIndex
		{
			get { return 700; }
		}

		public Guid OrgUnitId
		{
			get
			{
				if (this.m_OrgUnit == null)
					return OrgUnit.CommonOrgUnit.Id;
				return this.m_OrgUnit.Id;
			}
		}

		// Update the audit trail node with the currently correct org unit name
		private void UpdateOrgUnitInPluginName()
		{
			string title;
			// For a unit named Lab the title becomes the resource text followed by " (Lab)"; the
			// common unit gets the plain text.
			if (m_OrgUnit == null || m_OrgUnit.IsCommonOrgUnit)
				title = Resources.NODE_NAME_AUDIT_TRAIL;
			else
				title = Resources.NODE_NAME_AUDIT_TRAIL + " (" + m_OrgUnit.Name + ")";
			if (m_Context != null)
				m_Context.Name = title;
			this.Name = title;
		}

		public void SetDefaultStatusBarText()
		{
			var statusBarText = string.Empty;
			// With org units enabled, the text is the formatted org-unit prefix, ": ", and then
			// the audit-trail text. Without them, only the audit-trail text is shown.
			if (Editor.AreOrgUnitsEnabled)
				statusBarText = String.Format(
					Resources.STATUSBAR_ORG_UNIT_1,
					Editor.GetOrgUnitName(OrgUnitId)) + ": ";
			statusBarText += Resources.STATUSBAR_ORGUNIT_AUDIT_TRAIL;
			AdminConsoleCommands.StatusBarText = statusBarText;
		}

		#region Events

		public override void OnActivate()
		{
			SetDefaultStatusBarText();
			base.OnActivate();
			if (m_Control != null)
				m_Control.RefreshAuditTrail();
		}

		public override bool OnDeactivate()
		{
			// The control is told only when the base class agreed to deactivate.
			var result = base.OnDeactivate();
			if (result && m_Control != null)
				m_Control.OnDeactivatingAuditTrailView();
			return result;
		}

		private void Control_HelpRequested(object sender, HelpEventArgs hlpevent)
		{
			AdminConsoleCommands.ShowHelp(EditControl, HelpTopicId.OrgUnit_AuditTrail);
			// Marking the request handled stops it from being passed on further.
			hlpevent.Handled = true;
		}

		/// <summary>
		/// This function will enable this plugin to update its OU object
		/// </summary>
		
		internal void EditorNotify_OrgUnitChanged()
		{
			if (m_OrgUnit != null)
			{
				var ou = Editor.FindOrgUnit(m_OrgUnit.Id);
				// If the unit is no longer found, the previous object and title are kept.
				if (ou != null)
				{
					m_OrgUnit = ou;
					UpdateOrgUnitInPluginName();
				}
			}
		}

		#endregion

		public override HelpTopicId HelpTopic
		{
			get
			{
				if (m_Context != null)
					return m_Context.HelpTopic;
				return base.HelpTopic;
			}
		}
	}

	internal class OrgUnitSummaryAuditTrailViewContext : AuditTrailViewContext
	{
		#region Fields

		private OrgUnit m_OrgUnit;

		#endregion

		public OrgUnitSummaryAuditTrailViewContext(OrgUnit orgUnit)
			: base(ViewerContextType.OrgUnitSummary)
		{
			if (orgUnit == null)
				orgUnit = OrgUnit.CommonOrgUnit;
			m_OrgUnit = orgUnit;
			var catList = AdminAuditTrailSlot.GetAllKnownOrgUnitCategories();
			// The "from string" clause casts each category to string; every slot shares this
			// unit's id.
			var slotList = from string cat in catList select new AdminAuditTrailSlot(cat, orgUnit.Id);
			Slots = slotList;
		}

		public OrgUnit OrgUnit
		{
			get { return this.m_OrgUnit; }
		}

		/// <summary>
		/// Specifies how much of the audit trail the user wants to see when the view is first switched to.
		/// The function will reset the time range based upon the current date.
		/// </summary>
		public override void ComputeInitialTimeRange(out DateTime timeFrom, out DateTime timeTo)
		{
			// Built from local time. At 14:30 on day D, thisday is D at 00:00, so the range runs
			// from D-1 at 00:00 to D+1 at 00:00, a 48-hour window.
			var nowTime = DateTime.Now;

			TimeSpan timeSpan = new TimeSpan(1, 0, 0, 0); // = 1 day

			// Search range is not taken literally. Chromeleon searches extend one day into
			// the past and one day into the future.
			var thisday = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 0, 0, 0);
			timeFrom = thisday - timeSpan;
			timeTo = thisday + timeSpan;
		}
	}
}
