/*
 * Holds the outcome of a privileged action: whether it was authorized, the comment given and the
 * logon user token, all set once by the constructor and read-only afterward.
 */
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction
{
    public class PrivilegedActionResult
    {
        public bool IsAuthorized { get; private set; }
        public string Comment { get; private set; }
        public LogonUserToken UserToken { get; private set; }

        public PrivilegedActionResult(bool isAuthorized, string comment, LogonUserToken userToken)
        {
            IsAuthorized = isAuthorized;
            Comment = comment;
            UserToken = userToken;
        }
    }
}
