/*
 * Adds helpers to IUserObjectNameResolver that turn sequences of user, access-group or role ids
 * into display names. Each List method resolves every id through the resolver and sorts the names
 * case-insensitively in the current culture. Each Names method joins such a list with a separator.
 * Duplicate ids give duplicate names, names come back in sorted order rather than input order, and
 * an empty id sequence gives an empty list or an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
    public static class IUserObjectNameResolver_Extensions
    {
        /// <summary>
        /// Current culture's list separator followed by a space, for example ", " when the
        /// separator is a comma.
        /// </summary>
        private static string DefaultSeparator
        {
            get { return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator + " "; }
        }

        public static List<string> GetUserNameList(this IUserObjectNameResolver resolver, IEnumerable<Guid> userIds)
        {
            // A null resolver throws NullReferenceException, as a call on a null instance would,
            // rather than ArgumentNullException.
            if (resolver == null)
                throw new NullReferenceException();
            if (userIds == null)
                throw new ArgumentNullException("userIds");
            // The Cast to Guid is an identity step on an IEnumerable of Guid. Every id is resolved
            // once, so the list has as many names as there are ids.
            var result = new List<string>(userIds.Cast<Guid>().Select(userId => resolver.GetUserName(userId)));
            result.Sort(StringComparer.CurrentCultureIgnoreCase);
            return result;
        }

        public static string GetUserNames(this IUserObjectNameResolver resolver, IEnumerable<Guid> userIds, string separator)
        {
            if (resolver == null)
                throw new NullReferenceException();
            if (userIds == null)
                throw new ArgumentNullException("userIds");
            // A null separator falls back to DefaultSeparator; for names "bob" and "Alice" the
            // result is "Alice, bob".
            if (separator == null)
                separator = DefaultSeparator;
            List<string> names = GetUserNameList(resolver, userIds);
            return string.Join(separator, names);
        }

        public static string GetUserNames(this IUserObjectNameResolver resolver, IEnumerable<Guid> userIds)
        {
            return GetUserNames(resolver, userIds, DefaultSeparator);
        }

        public static List<string> GetAccessGroupNameList(this IUserObjectNameResolver resolver, IEnumerable<Guid> groupIds)
        {
            if (resolver == null)
                throw new NullReferenceException();
            if (groupIds == null)
                throw new ArgumentNullException("groupIds");
            var result = new List<string>(groupIds.Cast<Guid>().Select(groupId => resolver.GetAccessGroupName(groupId)));
            result.Sort(StringComparer.CurrentCultureIgnoreCase);
            return result;
        }

        /// <summary>
        /// Unlike GetUserNames, this passes the separator to string.Join exactly as it is given.
        /// </summary>
        public static string GetAccessGroupNames(this IUserObjectNameResolver resolver, IEnumerable<Guid> groupIds, string separator)
        {
            if (resolver == null)
                throw new NullReferenceException();
            if (groupIds == null)
                throw new ArgumentNullException("groupIds");
            List<string> names = GetAccessGroupNameList(resolver, groupIds);
            return string.Join(separator, names);
        }

        public static string GetAccessGroupNames(this IUserObjectNameResolver resolver, IEnumerable<Guid> groupIds)
        {
            return GetAccessGroupNames(resolver, groupIds, DefaultSeparator);
        }

        public static List<string> GetRoleNameList(this IUserObjectNameResolver resolver, IEnumerable<Guid> roleIds)
        {
            if (resolver == null)
                throw new NullReferenceException();
            if (roleIds == null)
                throw new ArgumentNullException("roleIds");
            var result = new List<string>(roleIds.Cast<Guid>().Select(roleId => resolver.GetRoleName(roleId)));
            result.Sort(StringComparer.CurrentCultureIgnoreCase);
            return result;
        }

        /// <summary>
        /// Passes the separator to string.Join exactly as it is given.
        /// </summary>
        public static string GetRoleNames(this IUserObjectNameResolver resolver, IEnumerable<Guid> roleIds, string separator)
        {
            if (resolver == null)
                throw new NullReferenceException();
            if (roleIds == null)
                throw new ArgumentNullException("roleIds");
            List<string> names = GetRoleNameList(resolver, roleIds);
            return string.Join(separator, names);
        }

        public static string GetRoleNames(this IUserObjectNameResolver resolver, IEnumerable<Guid> roleIds)
        {
            return GetRoleNames(resolver, roleIds, DefaultSeparator);
        }
    };
}
