/*
 * Turns admin audit trail records into station audit trail column values. The operation column
 * shows a localized action name from the station resources, user_name is returned as is or as an
 * empty string, and any other column goes to the base visualizer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Mivotor.Chromeleon.Common.UserManagement.AuditTrail;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.UserManager.UserInterface.StationAuditTrail
{
    internal class StationAuditTrailVisualizer : AuditTrailVisualizer
    {
        private Dictionary<string, string> m_LocalizedActionNames;

        public StationAuditTrailVisualizer()
        {
        }

        // usefull function to just get resx value of resource names
        // to use in xml localization and avoid to use only a normal string --> method is fetching the actual UI Culture 
        public static string GetResourceString(string resourceName, string fallbackText)
        {
            // Looks up the resource in the current UI culture; a missing name gives null, which is
            // then replaced by the fallback text.
            string resxDescription = StationAuditTrailResources.ResourceManager.GetString(resourceName, CultureInfo.CurrentUICulture);
            if (resxDescription == null)
                resxDescription = fallbackText;

            return resxDescription;
        }

        // action string from the dba needs to be converted
        private string GetLocalizedActionName(string action)
        {
            if (String.IsNullOrEmpty(action))
                return String.Empty;

            // The cache is created on first use and kept per instance. Both resource hits and
            // fallbacks are stored, so each action reaches the resources once.
            if (m_LocalizedActionNames == null)
                m_LocalizedActionNames = new Dictionary<string, string>();

            string localizedAction;
            if (!m_LocalizedActionNames.TryGetValue(action, out localizedAction))
            {
                // For example, operation "X" is looked up as "NAME_X"; if that is absent, "X"
                // itself is shown.
                localizedAction = GetResourceString("NAME_" + action, action);
                m_LocalizedActionNames[action] = localizedAction;
            }

            return localizedAction;
        }

        public override object GetColumnValue(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string columnId)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");
            if (record == null)
                throw new ArgumentNullException("record");
            if (columnId == null)
                throw new ArgumentNullException("columnId");

            switch (columnId)
            {
                case "operation":
                    return GetLocalizedActionName(record.Operation);

                case "user_name":
                    // Null and empty user names both return an empty string, so this column never
                    // yields null.
                    if (!String.IsNullOrEmpty(record.UserName))
                        return record.UserName;
                    return String.Empty;  // user_name wouldn't be set for StationAuditTrail

                default:
                    return base.GetColumnValue(slot, record, columnId);
            }
        }
    }
}
