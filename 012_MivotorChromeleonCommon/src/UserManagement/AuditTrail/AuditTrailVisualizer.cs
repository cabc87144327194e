/*
 * Turns one admin audit trail slot and one of its records into what a grid shows for each column
 * id defined in AuditTrailColumnInfo. GetColumnValue switches on the column id and reads most
 * values from the record, while the org unit and category columns come from the slot. Org unit
 * names are looked up through LogonData. No column gets an image, and the details pair comes from
 * the record itself. All three methods are virtual, so a derived visualizer can replace any one of
 * them.
 */
using System;
using System.Drawing;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.AuditTrail
{
    /// <summary>
    /// A simple audit trail visualizer for single audit trail slot.
    /// </summary>
    public class AuditTrailVisualizer : IAuditTrailVisualizer
    {
        /// <summary>
        /// Creates an instance.
        /// </summary>
        public AuditTrailVisualizer()
        {
            
        }

        /// <inheritdoc/>
        public virtual object GetColumnValue(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");
            if (record == null)
                throw new ArgumentNullException("record");
            if (columnId == null)
                throw new ArgumentNullException("columnId");

            // Ids are matched to the AuditTrailColumnInfo constants by exact, case-sensitive
            // comparison. Any id not listed here, such as a custom column, falls to the default
            // branch and yields null.
            switch (columnId)
            {
                case AuditTrailColumnInfo.COLUMN_ID_SLOT:
                    return slot;
                case AuditTrailColumnInfo.COLUMN_ID_RECORD:
                    return record;
                case AuditTrailColumnInfo.COLUMN_ID_TIME:
                    return record.TimeStamp;
                case AuditTrailColumnInfo.COLUMN_ID_USER_ID:
                    return record.UserId.ToString();
                case AuditTrailColumnInfo.COLUMN_ID_USER:
                    // A non-empty stored name wins. Otherwise the user id is shown as text, except
                    // when the id is Guid.Empty, which gives an empty string instead of a row of
                    // zeros.
                    if (!string.IsNullOrEmpty(record.UserName))
                        return record.UserName;

                    if (record.UserId == Guid.Empty)
                        return string.Empty;
                    return record.UserId.ToString();
                case AuditTrailColumnInfo.COLUMN_ID_COMPUTER:
                    return record.ClientHostName;
                case AuditTrailColumnInfo.COLUMN_ID_APPLICATION:
                    return record.Application;
                case AuditTrailColumnInfo.COLUMN_ID_VERSION:
                    return record.ApplicationVersion;
                case AuditTrailColumnInfo.COLUMN_ID_USER_COMMENT:
                    return record.UserComment;
                case AuditTrailColumnInfo.COLUMN_ID_ADDITIONAL_INFO:
                    return record.AdditionalInformation;
                case AuditTrailColumnInfo.COLUMN_ID_OPERATION:
                    return record.Operation;
                case AuditTrailColumnInfo.COLUMN_ID_AFFECTED_OBJECT:
                    return record.AffectedObject;
                case AuditTrailColumnInfo.COLUMN_ID_OLD_VALUE:
                    return record.OldValue;
                case AuditTrailColumnInfo.COLUMN_ID_NEW_VALUE:
                    return record.NewValue;
                case AuditTrailColumnInfo.COLUMN_ID_ORGUNIT_ID:
                    // Org unit values come from the slot, not the record, so every record read
                    // under the same slot shows the same org unit.
                    return slot.OrgUnitId;
                case AuditTrailColumnInfo.COLUMN_ID_ORGUNIT:
                    // When the lookup finds no org unit for the id, the column shows the id's text
                    // instead of a name.
                    var orgUnit = LogonData.GetOrgUnit(slot.OrgUnitId);
                    if (orgUnit == null)
                        return slot.OrgUnitId.ToString();
                    return orgUnit.Name;
                case AuditTrailColumnInfo.COLUMN_ID_CATEGORY:
                    return slot.Category;
                case AuditTrailColumnInfo.COLUMN_ID_SERVER_HOST:
                    return record.ServerHostName;
                case AuditTrailColumnInfo.COLUMN_ID_OBJECT_TYPE:
                    return null;
                default:
                    return null;
            } // switch
        }

        /// <inheritdoc/>
        public virtual Image GetColumnImage(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId)
        {
            // The same argument checks as GetColumnValue run first, so both methods throw
            // identically on null input before this one returns null for every column.
            if (slot == null)
                throw new ArgumentNullException("slot");
            if (record == null)
                throw new ArgumentNullException("record");
            if (columnId == null)
                throw new ArgumentNullException("columnId");

    
            // there is not icon now
            return null;
        }

        /// <inheritdoc/>
        public virtual IDetailsPair GetDetails(AdminAuditTrailSlot slot, AdminAuditTrailRecord record)
        {
            // The details are built from the record alone; the slot does not affect them.
            return record.GetDetails();
        }
    }
}
