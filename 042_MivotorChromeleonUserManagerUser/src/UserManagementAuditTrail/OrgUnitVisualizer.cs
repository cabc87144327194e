/*
 * Gives org-unit audit records the org-unit category text; every other column, including the
 * operation name, falls back to UserManagementVisualizer.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using System;

namespace Mivotor.Chromeleon.UserManager.UserInterface.UserManagementAuditTrail
{
	internal class OrgUnitVisualizer : UserManagementVisualizer
	{
		public override object GetColumnValue(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId)
		{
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
				// Only the category text differs here, so operation images and details still come
				// from UserManagementVisualizer's lookup table and localizer.
				case "category":
					return UserManagementAuditTrailResources.CATEGORY_ORG_UNIT;
				default:
					return base.GetColumnValue(slot, record, columnId);
			}
		}
	}
}
