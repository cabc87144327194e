/*
 * Gives logon audit records the logon category text; every other column goes to
 * UserManagementVisualizer, which supplies localized operation names.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using System;

namespace Mivotor.Chromeleon.UserManager.UserInterface.UserManagementAuditTrail
{
	internal class LogonVisualizer : UserManagementVisualizer
	{
		public override object GetColumnValue(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId)
		{
			// The null checks run before the switch, so an invalid argument throws here rather
			// than inside the base class.
			if (slot == null)
			{
				throw new ArgumentNullException("slot");
			}
			if (record == null)
			{
				throw new ArgumentNullException("record");
			}
			if (columnId == null)
			{
				throw new ArgumentNullException("columnId");
			}

			switch (columnId)
			{
				case "category":
					return UserManagementAuditTrailResources.CATEGORY_LOGON;
				default:
					return base.GetColumnValue(slot, record, columnId);
			}
		}
	}
}
