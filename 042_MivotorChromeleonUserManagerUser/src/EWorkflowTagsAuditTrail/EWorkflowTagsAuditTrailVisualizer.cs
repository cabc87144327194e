/*
 * Turns admin audit-trail records about EWorkflowTags into what an audit view shows. The operation
 * column gets localized text and an icon, the category column gets a fixed localized label, and
 * the details pair gets both node trees localized. All other columns and the raw details come from
 * the base AuditTrailVisualizer. The two column methods reject null arguments before choosing a
 * column.
 */
using System;
using System.Drawing;
using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserManager.UserInterface.EWorkflowTagsAuditTrail
{
    internal class EWorkflowTagsAuditTrailVisualizer : AuditTrailVisualizer
    {
        /// <summary>
        /// Only "operation" and "category" are answered here, and the category is the same resource
        /// string for every record; any other column id falls through to the base visualizer.
        /// </summary>
        public override object GetColumnValue(AdminAuditTrailSlot slot, AdminAuditTrailRecord record,
            string columnId)
        {
            if (slot == null)
            {
                throw new ArgumentNullException(nameof(slot));
            }
            if (record == null)
            {
                throw new ArgumentNullException(nameof(record));
            }
            if (columnId == null)
            {
                throw new ArgumentNullException(nameof(columnId));
            }

            switch (columnId)
            {
                case "operation":
                    return GetLocalizedOperationName(record.Operation);
                case "category":
                    return EWorkflowTagsAuditTrailResources.CATEGORY_EWORKFLOW_TAGS;
            }

            return base.GetColumnValue(slot, record, columnId);
        }

        /// <summary>
        /// A null or empty id gives an empty string, and an id not listed is returned unchanged.
        /// For example, "CreatedEWorkflowTag" yields its resource text, while "RenamedTag" is shown
        /// raw as "RenamedTag".
        /// </summary>
        private object GetLocalizedOperationName(string operationId)
        {
            if (string.IsNullOrEmpty(operationId))
            {
                return String.Empty;
            }

            switch (operationId)
            {
                case "ChangedEWorkflowTags":
                    return EWorkflowTagsAuditTrailResources.ChangedEWorkflowTags;
                case "CreatedEWorkflowTag":
                    return EWorkflowTagsAuditTrailResources.CreatedEWorkflowTag;
                case "DeletedEWorkflowTag":
                    return EWorkflowTagsAuditTrailResources.DeletedEWorkflowTag;
                case "ChangedEWorkflowTag":
                    return EWorkflowTagsAuditTrailResources.ChangedEWorkflowTag;
            }
            return operationId;
        }


        /// <summary>
        /// In the operation column, "DeletedEWorkflowTag" gets the delete icon and every other
        /// operation, including null, gets the tag icon; other columns use the base image.
        /// </summary>
        public override Image GetColumnImage(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId)
        {
            if (slot == null)
            {
                throw new ArgumentNullException(nameof(slot));
            }
            if (record == null)
            {
                throw new ArgumentNullException(nameof(record));
            }
            if (columnId == null)
            {
                throw new ArgumentNullException(nameof(columnId));
            }

            switch (columnId)
            {
                case "operation":
                    switch (record.Operation)
                    {
                        case "DeletedEWorkflowTag":
                            return UserManagementImages.DeleteImage_16x16;
                        default:
                            return UserManagementImages.EWorkflowTagsImage_16x16;
                    }
            }

            return base.GetColumnImage(slot, record, columnId);
        }

        /// <summary>
        /// Null details from the base pass straight through; otherwise the original and changed
        /// trees are both run through a localizer built on the tags resources, and the same details
        /// object is returned.
        /// </summary>
        public override IDetailsPair GetDetails(AdminAuditTrailSlot slot, AdminAuditTrailRecord record)
        {
            IDetailsPair details = base.GetDetails(slot, record);
            if (details == null)
            {
                return null;
            }
            var localizer = new DefaultBaseNodeTextLocalizer(EWorkflowTagsAuditTrailResources.ResourceManager);
            IBaseNodeTreeUtils.LocalizeIBaseNodeTree(localizer, details.OriginalVersion);
            IBaseNodeTreeUtils.LocalizeIBaseNodeTree(localizer, details.ChangedVersion);
            return details;
        }
    }
}
