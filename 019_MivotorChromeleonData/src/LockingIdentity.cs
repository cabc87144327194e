using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents an object that can be locked.
    /// </summary>
    [CmDataContract]
    public class LockingIdentity
    {
        /// <summary>
        /// The serialized member names are the contract; UserName maps to m_Name, so the field can
        /// be renamed only if the MemberName stays.
        /// </summary>
        [CmDataMember(MemberName = "UserId")]
        private System.Guid m_UserId;

        [CmDataMember(MemberName = "UserName")]
        private string m_Name;

        [CmDataMember(MemberName = "InstanceId")]
        private System.Guid m_InstanceId;

        [CmDataMember(MemberName = "HostName")]
        private string m_HostName;

        /// <summary>
        /// The Id of the locking instance.
        /// </summary>
        public System.Guid InstanceId
        {
            get { return m_InstanceId; }
        }

        /// <summary>
        /// The Id of the locking user.
        /// </summary>
        public System.Guid UserId
        {
            get { return m_UserId; }
        }

        /// <summary>
        /// The locking user.
        /// </summary>
        public string UserName
        {
            get { return m_Name; }
        }

        /// <summary>
        /// The host name of the machine that created the lock
        /// </summary>
        public string HostName
        {
            get { return m_HostName; }
        }

        #region ctor

        /// <summary>
        /// Default ctor for de-serialization
        /// </summary>
        private LockingIdentity()
        {
        }

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="userName">The username.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="instanceId">The instance id.</param>
        /// <param name="hostName">The host name of the machine that created the lock.</param>
        public LockingIdentity(string userName, System.Guid userId, System.Guid instanceId, string hostName)
        {
            // The values are stored as given; no null or empty check is made, and the identity
            // cannot change after construction.
            m_Name = userName;
            m_UserId = userId;
            m_InstanceId = instanceId;
            m_HostName = hostName;
        }

        #endregion

        #region reasonable ToString

        /// <summary>
        /// Returns the instance id and the username, as expected by CM exception localization.
        /// </summary>
        public override string ToString()
        {
            // The "[instance,user]" format is consumed by exception localization, so changing it
            // affects the messages built from it.
            return string.Format("[{0},{1}]", (object)InstanceId, (object)UserName);
        }
        #endregion
    }
}
