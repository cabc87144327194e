/*
 * Defines the unsubscribe request, which carries only a client Guid, and a result type with no
 * members of its own.
 */
#region Using Directives

using System;
using Mivotor.Common.Serialization;

#endregion

namespace Mivotor.Chromeleon.Common.LicenseManagement.Commands
{
    [CmDataContract]
    class UnsubscribeCommand : ClientCommandBase
    {
        [CmDataMember(MemberName = "ClientId")]
        Guid m_ClientId;

        /// <summary>
        /// Leaves m_ClientId as Guid.Empty until the field is populated.
        /// </summary>
        UnsubscribeCommand()
            : base()
        {
        }

        public UnsubscribeCommand(Guid clientId)
            : base()
        {
            m_ClientId = clientId;
        }

        public Guid ClientId
        {
            get
            {
                return m_ClientId;
            }
        }
    }

    [CmDataContract]
    class UnsubscribeResult
    {
        public UnsubscribeResult()
            : base() { }
    }
}
