/*
 * Groups audit-trail rows by "user_name" without regard to case, keyed by the lowercase invariant
 * name, with one UserGroupItem per key whose ToString becomes the group caption. Names passed to
 * RegisterUserNames keep their given spelling. Names first seen in records start with their first
 * spelling and switch once to the first mixed-case spelling that appears. For example, rows
 * "admin" then "Admin" end up under one group captioned "Admin".
 */
using System;
using System.Collections.Generic;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
    /// <summary>
    /// Column categorizer for the 'user_name' of the Audit Trail grid.
    /// </summary>
    /// <remarks>
    /// A special column categorizer is needed for the user name column because the default
    /// categorizer provided by the grid control would group the values by the dummy categorizer key.
    /// This inhibits the name casing from being reflected in the group caption.
    /// </remarks>
    internal class UserNameColumnCategorizer : IGroupByColumnCategorizer
    {
        /// <summary>
        /// Created lazily by either RegisterUserNames or GetOrCreateGroupItem.
        /// </summary>
        private Dictionary<string, UserGroupItem> m_GroupItems;

        public void RegisterUserNames(IEnumerable<string> userNames)
        {
            if (userNames == null)
                return;

            if (m_GroupItems == null)
                m_GroupItems = new Dictionary<string, UserGroupItem>();

            foreach (var userName in userNames)
            {
                // Null and empty names are skipped, and a registered name replaces any item
                // already stored under the same key.
                if (!string.IsNullOrEmpty(userName))
                    m_GroupItems[DictKey(userName)] = new UserGroupItem(userName, true);
            }
        }

        private static string DictKey(string userName)
        {
            if (string.IsNullOrEmpty(userName))
                return string.Empty;

            // "Admin" and "ADMIN" both map to "admin", so they share a group.
            return userName.ToLowerInvariant();
        }

        public int CompareCategoryKey(SortColumnDescriptor column, bool isForeignKey, object category, Record record)
        {
            var userGroupItem = category as UserGroupItem;
            // Any category that is not a UserGroupItem is treated as not matching.
            if (userGroupItem == null)
                return -1;

            var userName = record.GetValue("user_name") as string;
            // A match returns 0 and may refine the caption's casing, while any other name returns
            // -1.
            if (string.Equals(userGroupItem.DisplayName, userName, StringComparison.InvariantCultureIgnoreCase))
            {
                userGroupItem.UpdateNameCasing(userName);
                return 0;
            }

            return -1;
        }

        public object GetGroupByCategoryKey(SortColumnDescriptor column, bool isForeignKey, Record record)
        {
            var userName = record.GetValue("user_name") as string;
            var groupItem = GetOrCreateGroupItem(userName);
            groupItem.UpdateNameCasing(userName);
            return groupItem;
        }

        private UserGroupItem GetOrCreateGroupItem(string userName)
        {
            if (m_GroupItems == null)
                m_GroupItems = new Dictionary<string, UserGroupItem>();

            var key = DictKey(userName);

            UserGroupItem groupItem;
            // A null or empty name gets the empty key, and its group caption shows as empty.
            m_GroupItems.TryGetValue(key, out groupItem);

            if (groupItem == null)
            {
                groupItem = new UserGroupItem(userName, false);
                m_GroupItems[key] = groupItem;
            }

            return groupItem;
        }

        private class UserGroupItem
        {
            /// <summary>
            /// When true, the display name is fixed and UpdateNameCasing leaves it unchanged.
            /// </summary>
            public bool IsNameCasigKnown { get; set; }
            public bool IsMixedCase { get; set; }
            public string DisplayName { get; set; }

            private static bool IsMixedCaseName(string s)
            {
                if (string.IsNullOrEmpty(s))
                    return false;

                // "Abc" counts as mixed, while "abc", "ABC" and "123" do not.
                return s != s.ToLowerInvariant() && s != s.ToUpperInvariant();
            }

            public UserGroupItem(string userName, bool isNameCasigKnown)
            {
                DisplayName = userName;

                IsNameCasigKnown = isNameCasigKnown;
                // A null name leaves IsMixedCase false, so a later mixed-case spelling can still
                // replace it.
                if (userName != null)
                    IsMixedCase = IsMixedCaseName(userName);
            }

            public void UpdateNameCasing(string userName)
            {
                if (IsNameCasigKnown)
                    return;

                if (IsMixedCase)
                    return;

                // An all-lower or all-upper spelling never replaces the display name, and after
                // one mixed spelling is taken no later spelling does.
                if (IsMixedCaseName(userName))
                {
                    DisplayName = userName;
                    IsMixedCase = true;
                }
            }

            public override string ToString()
            {
                return DisplayName ?? string.Empty;
            }
        }
    }
}
