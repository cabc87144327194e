/*
 * Records a user name that may not be taken again, together with the Guid of its last owner, when
 * it was last used, why it is blocked and optional free text. Instances are serialized by protobuf
 * from fields 1 to 5 only and constructors are skipped, so the convenience constructors matter
 * only for newly created entries. The reason is exposed as the EntryType enum but stored as a
 * separate integer code, and the Type property translates in both directions.
 */
using ProtoBuf;
using System;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ForbiddenUserNameEntry
    {

        public ForbiddenUserNameEntry()
        {
            // Nothing
        }//cnstr


        public ForbiddenUserNameEntry(
            String userName, 
            Guid lastUserId, 
            EntryType type, 
            String additionalInformation = null
            )
        {
            // New entries are stamped with the local current time, including its offset.
            LastUsed = DateTimeOffset.Now;
            UserName = userName;
            LastUserId = lastUserId;
            Type = type;
            AdditionalInformation = additionalInformation;
        }//cnstr


        public ForbiddenUserNameEntry(
            UserData user, 
            EntryType type, 
            String additionalInformation = null
            )
        {
            LastUsed = DateTimeOffset.Now;
            // A null user leaves UserName null and LastUserId as Guid.Empty, yet the entry is
            // still created.
            if (user != null)
            {
                UserName = user.Name;
                LastUserId = user.Id;
            }
            Type = type;
            AdditionalInformation = additionalInformation;
        }//cnstr



        public String UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }


        public DateTimeOffset LastUsed
        {
            get { return m_LastUsed; }
            set { m_LastUsed = value; }
        }


        public Guid LastUserId
        {
            get { return m_LastUserId; }
            set { m_LastUserId = value; }
        }


        /// <summary>
        /// These numeric enum values are not what is persisted; the stored code in m_Type follows
        /// its own mapping inside Type, so changing either side must keep that mapping intact.
        /// </summary>
        public enum EntryType
        {
             /// <summary>
            ///     User has been renamed. Their name cannot be taken.
            ///     userId is the ID of a user that is not available.
            /// </summary>
            UserRenamed = 0,

            /// <summary>
            ///     User may be deleted if their name is used by another user.
            /// </summary>
            UserDeleted = 1,

            /// <summary>
            ///     userId is a well-known ID of an OrgUnit, and may not exist.
            /// </summary>
            OrgUnitDismounted = 2,

            /// <summary>
            ///     Other cases such as benign merging.
            /// </summary>
            Other = 3,
        }


        public EntryType Type 
        {
            get 
            {
                // Stored code 0 means Other, 1 UserRenamed, 2 UserDeleted and 3 OrgUnitDismounted;
                // for example a stored 2 reads back as UserDeleted even though that enum member's
                // value is 1. A field missing from the serialized data deserializes as 0 and so
                // reads as Other.
                switch(m_Type)
                {
                    case 0:
                        return EntryType.Other;
                    case 1:
                        return EntryType.UserRenamed;
                    case 2:
                        return EntryType.UserDeleted;
                    case 3:
                        return EntryType.OrgUnitDismounted;
                }
                // Any other stored code, such as 7 or -1, falls back to Other.
                return EntryType.Other;
            }
            set 
            {
                // Writes the code matching the getter's table, so UserDeleted stores 2 and
                // round-trips back to UserDeleted.
                switch(value)
                {
                    case EntryType.Other:
                        m_Type = 0;
                        return;
                    case EntryType.UserRenamed:
                        m_Type = 1;
                        return;
                    case EntryType.UserDeleted:
                        m_Type = 2;
                        return;
                    case EntryType.OrgUnitDismounted:
                        m_Type = 3;
                        return;
                }
                // An undefined enum value, such as (EntryType)9, is stored as 0 and therefore
                // reads back as Other.
                m_Type = 0;
            }
        }


        public string AdditionalInformation
        {
            get { return m_AdditionalInformation; }
            set { m_AdditionalInformation = value; }
        }


        [ProtoMember(1)]
        private string m_UserName;


        [ProtoMember(2)]
        private DateTimeOffset m_LastUsed;


        [ProtoMember(3)]
        private Guid m_LastUserId;


        /// <summary>
        /// Holds the persisted code, not the EntryType value; only 0 to 3 have a meaning here.
        /// </summary>
        [ProtoMember(4)]
        private int m_Type;


        [ProtoMember(5)]
        private String m_AdditionalInformation;

    }//cls ForbiddenUserNameEntry
}//ns
