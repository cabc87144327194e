using Mivotor.Chromeleon.Common.UserManagement.Logon;
using System;
using System.Xml.Serialization;

namespace Mivotor.Chromeleon.Common
{
    /// <summary>
    /// Implementations of this interface are intended to create permanent storage for <see cref="LogonUserData"/>
    /// and allow clients to load and optionally delete the contents.
    /// </summary>
    public interface IPersistUserData
    {
        /// <summary>
        /// Creates a file containing the user data.
        /// </summary>
        /// <param name="userData">The user data that need to be written to file.</param>
        /// <returns>The generated file path.</returns>
        String CreateFile(LogonUserData userData);

        /// <summary>
        /// Reads the user data from disk.
        /// </summary>
        /// <param name="fullPath">Full path of the personality file</param>
        /// <param name="deleteAtEnd">Delete file at end.</param>
        /// <returns>The reconstructed user data instance</returns>
        LogonUserData ReadFile(String fullPath, Boolean deleteAtEnd);
    }
}
