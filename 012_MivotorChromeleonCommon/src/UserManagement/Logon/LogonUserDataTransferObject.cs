using ProtoBuf;
using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Logon
{
    /// <summary>
    ///   Provides data for login.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true)]
    [CmDataContract]
    public class LogonUserDataTransferObject
    {
        /// <summary>
        /// Only the keys of the source dictionaries are copied, so the receiver gets privilege
        /// names and access group ids without their values. OverwriteList makes deserialization
        /// replace the list instead of appending to it.
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        [CmDataMember(MemberName = "EffectivePrivileges")]
        private List<string> m_EffectivePrivileges;

        [ProtoMember(2, OverwriteList = true)]
        [CmDataMember(MemberName = "EffectiveAccessGroups")]
        private List<Guid> m_EffectiveAccessGroups;

        [ProtoMember(3)]
        [CmDataMember(MemberName = "UserId")]
        private Guid m_UserId;

        [CmDataMember(MemberName = "LogonRoleId")]
        [ProtoMember(4)]
        private Guid m_LogonRoleId;

        [CmDataMember(MemberName = "NoUserModeUser")]
        [ProtoMember(5)]
        private Data.FullUserData m_NoUserModeUser;


        [CmDataMember(MemberName = "SiiContext")]
        [ProtoMember(6)]
        private SiiContext m_SiiContext;


        /// <summary>
        /// Initializes a new instance of the <see cref="LogonUserDataTransferObject"/> class.
        /// </summary>
        private LogonUserDataTransferObject()
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="LogonUserDataTransferObject"/> class.
        /// From a <see cref="LogonUserData"/> object
        /// </summary>
        /// <param name="logonUserData">The <see cref="LogonUserData"/> object</param>
        public LogonUserDataTransferObject( LogonUserData logonUserData )
        {
            // Null is rejected before any dictionary or user access, so a partly filled object is
            // never built.
            if (logonUserData == null)
            {
                throw new ArgumentNullException("logonUserData");
            }
            
            m_EffectivePrivileges = new List<string>(logonUserData.EffectivePrivileges.Keys);
            m_EffectiveAccessGroups = new List<Guid>(logonUserData.EffectiveAccessGroups.Keys);
            // In user mode only ids cross the boundary. In no-user mode the whole user goes over
            // instead, and the id is kept only for the two built-in service accounts.
            if (LogonData.IsUserModeEnabled)
            {
                m_UserId = logonUserData.User.Id;
                if (logonUserData.LogonRole != null)
                {
                    m_LogonRoleId = logonUserData.LogonRole.Id;
                }
                else
                {
                    // Guid.Empty marks "no logon role", so receivers compare against it rather
                    // than checking for null.
                    m_LogonRoleId = Guid.Empty;
                }
                m_NoUserModeUser = null;
            }
// the no-user mode user needs to be sent over to client for eSignature.
            else
            {
                // Every other no-user-mode user is sent with an empty id, so the receiver tells
                // them apart through NoUserModeUser alone.
                if (null != logonUserData.User && (logonUserData.User.Id == UserManagerConst.USER_ID_SCHEDULER || logonUserData.User.Id == UserManagerConst.USER_ID_INSTRUMENT_SERVER))
                    m_UserId = logonUserData.User.Id;
                else
                    m_UserId = Guid.Empty;
                m_LogonRoleId = Guid.Empty;
                m_NoUserModeUser = new Data.FullUserData( logonUserData.User );
            }
            m_SiiContext = logonUserData.SiiContext;
        }

        #region LogonUserData copier

        /// <summary>
        /// Gets the Effective Privileges associated with the logged in user.
        /// </summary>
        public IEnumerable<string> EffectivePrivileges
        {
            // After deserialization an absent or empty list can leave the field null, so it is
            // created lazily and callers never see null.
            get
            {
                if (m_EffectivePrivileges == null)
                {
                    m_EffectivePrivileges = new List<string>();
                }
                return m_EffectivePrivileges;
            }
        }
        
        /// <summary>
        /// Gets the Effective Access Groups associated with the logged in user.
        /// </summary>
        public IEnumerable<Guid> EffectiveAccessGroups
        {
            get
            {
                if (m_EffectiveAccessGroups == null)
                {
                    m_EffectiveAccessGroups = new List<Guid>();
                }
                return m_EffectiveAccessGroups;
            }
        }

        /// <summary>
        /// Gets the user object id
        /// </summary>
        public Guid UserId
        {
            get { return m_UserId; }
        }

        /// <summary>
        /// Gets the role object id
        /// </summary>
        public Guid LogonRoleId
        {
            get { return m_LogonRoleId; }
        }


        /// <summary>
        /// Gets the no user-mode user data
        /// </summary>
        public Data.FullUserData NoUserModeUser
        {
            get { return m_NoUserModeUser; }
        }


        /// <summary>
        /// Gets the SII context
        /// </summary>
        public SiiContext SiiContext
        {
            get { return m_SiiContext; }
        }

        #endregion
    }
}
