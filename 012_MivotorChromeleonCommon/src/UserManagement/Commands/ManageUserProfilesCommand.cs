namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System;
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Common.UserManagement.Service;
    using Mivotor.Common.Serialization;
    using ProtoBuf;

    /// <summary>
    /// The <see cref="ManageUserProfilesCommand"/> provides details for read or write requests of
    /// platform level persistence data.
    /// 
    /// This data is accessible by any user of the same operating system (Windows user).
    /// Therefore there is no security implication of accessing this data.
    /// </summary>
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ManageUserProfilesCommand : CmUserCommandBase
    {
        #region ● attributes

        /// <summary>
        /// One list holds both writes and deletions; AddRecordToDelete builds an entry from just a
        /// name.
        /// </summary>
        [CmDataMember(MemberName = "RecordsToWrite", KnownType = typeof(UserProfileRecordEntry))]
        [ProtoMember(1, OverwriteList = true)]
        private List<UserProfileRecordEntry> m_RecordsToWrite;

        #endregion

          #region ● constructor

          /// <summary>
          /// Constructs <see cref="ManageUserProfilesCommand"/> 
          /// </summary>
          public ManageUserProfilesCommand()
          {
          }

        #endregion

        #region ● public

        /// <summary>
        /// Records to write
        /// </summary>
        public IEnumerable<UserProfileRecordEntry> RecordsToWrite
        {
            get { return m_RecordsToWrite; }
            set
            {
                if (value == null)
                {
                    m_RecordsToWrite = null;
                    return;
                }

                // Copies the sequence, so later changes to the caller's collection have no effect.
                m_RecordsToWrite = new List<UserProfileRecordEntry>(value);

            }
        }


        /// <summary>
        /// Adds the entry as given; a null entry is not rejected here.
        /// </summary>
        public void AddRecordToWrite(UserProfileRecordEntry recordEntry)
        {
            if (m_RecordsToWrite == null)
            {
                m_RecordsToWrite = new List<UserProfileRecordEntry>();
            }
            m_RecordsToWrite.Add(recordEntry);
        }

        public void AddRecordToWrite(UserProfileId user, UserProfileRecord record)
        {
            var recordEntry = new UserProfileRecordEntry(user, record);

            AddRecordToWrite(recordEntry);
        }

        /// <summary>
        /// A delete is sent as a write entry that has a name but no record. How the server
        /// interprets it is decided by the module.
        /// </summary>
        public void AddRecordToDelete(UserProfileId user, string name)
        {
            var recordEntry = new UserProfileRecordEntry(user, name);

            AddRecordToWrite(recordEntry);
        }

        public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }

            // The result type has no payload, so success or failure is carried by
            // CmUserResultBase.
            return module.ManageUserProfiles(this);
        }

        #endregion
    }
}
