using System;

namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
    /// <summary>
    /// Indicates which Chromeleon application is running
    /// </summary>
    public enum UserManagementApplicationType
    {
        /// <summary>
        /// Chromeleon Admin Console is running
        /// </summary>
        AdminConsole,

        /// <summary>
        /// Chromeleon Client is running
        /// </summary>
        GeneralClient,

        /// <summary>
        /// A separate custom Sdk3 application is running
        /// </summary>
        SdkApplication,

        /// <summary>
        /// The application type is not known
        /// </summary>
        UnknownEnumValue,

        /// <summary>
        /// A client of an older version that sends no application type (no command is being executed)
        /// </summary>
        OldClient
    }
}
