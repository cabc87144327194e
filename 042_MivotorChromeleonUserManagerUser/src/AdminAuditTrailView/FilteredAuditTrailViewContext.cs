/*
 * Narrows an admin audit trail query by adding one custom-field condition, fixed and required at
 * construction, to the filter.
 */
using System;

using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
    public class FilteredAuditTrailViewContext : AuditTrailViewContext
    {
        public AdminAuditTrailCustomFieldCondition Condition { get; private set; }


        public FilteredAuditTrailViewContext(AdminAuditTrailCustomFieldCondition condition, ViewerContextType contextType)
            : base(contextType)
        {
            if (condition == null)
                throw new ArgumentNullException("condition");

            this.Condition = condition;
        }


        public override void ModifyAdminAuditTrailFilter(AdminAuditTrailFilter filter)
        {
            // Adds rather than replaces, so existing conditions stay; calling this twice adds the
            // condition twice.
            filter.CustomFieldFilters.Add(this.Condition);
        }
    }
}
