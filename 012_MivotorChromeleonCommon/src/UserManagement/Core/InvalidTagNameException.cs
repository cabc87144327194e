/*
 * Exception for a bad tag name that keeps the offending name and builds a localized message from
 * it.
 */
using System;

namespace Mivotor.Chromeleon.Common.UserManagement.Core
{
    public class InvalidTagNameException : Exception
    {
        public InvalidTagNameException(string tagName)
            : base(BuildMessageText(tagName))
        {
            m_InvalidTagName = tagName;
        }

        public string InvalidTagName
        {
            get { return m_InvalidTagName; }
        }

        private static string BuildMessageText(string tagName)
        {
            // A null tag name appears in the message as "(null)", but InvalidTagName still returns
            // null.
            return string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                UserManagementResources.ERR_INVALID_TAG_NAME_1,
                tagName ?? "(null)");
        }
        private string m_InvalidTagName;
    }
}
