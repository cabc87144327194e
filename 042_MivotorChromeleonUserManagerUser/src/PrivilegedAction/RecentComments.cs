/*
 * Keeps a most-recent-first list of at most 20 comments in a per-user setting. Saving reads the
 * stored list, moves the comment to the front and writes it back, swallowing any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Common.Configuration;

namespace Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction
{
    public static class RecentComments
    {
        public static void SaveToRecentComments(string comment)
        {
            if (string.IsNullOrEmpty(comment))
            {
                throw new ArgumentNullException("comment");
            }

            try
            {
                var recentComments = GetRecentComments();
                recentComments.RemoveAll(item => item == comment);
                recentComments.Insert(0, comment);
                
                // Distinct keeps the first of any case-insensitive duplicates, so saving "Fix"
                // when "fix" is stored leaves only "Fix" at the front.
                CmConfiguration.TryWriteUserSetting(
                    "UserManagement",
                    "RecentUserComments",
                    recentComments.Distinct(StringComparer.CurrentCultureIgnoreCase).Take(20).ToList());
            }
            catch(Exception)
            {
                // Ignored
            }
        }

        public static List<string> GetRecentComments()
        {
            List<string> recentComments = null;
            CmConfiguration.TryReadUserSetting("UserManagement", "RecentUserComments", out recentComments);
            // A missing or null setting gives an empty list, so callers never get null.
            return recentComments ?? new List<string>();
        }
    }
}
