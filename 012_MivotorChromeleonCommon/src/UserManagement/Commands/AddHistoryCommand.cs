using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands {
    /// <summary>
    /// Adds History Entries to the database
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    [CmDataContract]
    public class AddHistoryCommand : CmUserCommandBase {

        /// <summary>
        /// Tag 1 and the member name "HistoryEntries" are the wire contract for both serializers.
        /// Renumbering or renaming them breaks exchange with peers built against this contract.
        /// </summary>
        [CmDataMember(MemberName = "HistoryEntries", KnownType = typeof(HistoryEntry))]
        [ProtoMember(1)]
        private List<HistoryEntry> m_HistoryEntries = null;

        /// <summary>
        /// Used only by serializers. Because the contract sets SkipConstructor, protobuf-net
        /// bypasses this constructor and the field initializers, so m_HistoryEntries can be null
        /// after deserialization.
        /// </summary>
        private AddHistoryCommand() {
        }

        /// <summary>
        /// Initializes an instance of <see cref="AddHistoryCommand"/>
        /// </summary>
        /// <param name="orgUnit">Organizational Unit for the user</param>
        /// <param name="entry">Will be added to the database</param>
        public AddHistoryCommand(Guid orgUnit, HistoryEntry entry) {
            if (entry == null) {
                throw new ArgumentNullException("entry");
            }
            m_OrgUnit = orgUnit;
            // A single entry is still stored as a list, so both constructors leave the command in
            // the same shape.
            m_HistoryEntries = new List<HistoryEntry>();
            m_HistoryEntries.Add(entry);
        }

        /// <summary>
        /// Initializes an instance of <see cref="AddHistoryCommand"/>
        /// </summary>
        /// <param name="orgUnit">Organizational Unit for the user</param>
        /// <param name="entries">Will be added to the database</param>
        public AddHistoryCommand(Guid orgUnit, IEnumerable<HistoryEntry> entries) {
            if (entries == null) {
                throw new ArgumentNullException("entries");
            }
            m_OrgUnit = orgUnit;
            // Copies the sequence, so later changes to the caller's collection do not alter the
            // command.
            m_HistoryEntries = new List<HistoryEntry>(entries);
        }

        /// <summary>
        /// Entries to be added to the database
        /// </summary>
        public IEnumerable<HistoryEntry> HistoryEntries{
            get {
                // Created lazily because deserialization can leave the field null. Callers
                // therefore always get a list, possibly an empty one.
                if (m_HistoryEntries == null) {
                    m_HistoryEntries = new List<HistoryEntry>();
                }
                return m_HistoryEntries;
            }
        }

        /// <summary>
        /// The initializer runs only on constructor-based creation. With SkipConstructor, a message
        /// without tag 2 leaves Guid.Empty here.
        /// </summary>
        [CmDataMember(MemberName = "OrgUnit")]
        [ProtoMember(2)]
        private Guid m_OrgUnit = UserManagerConst.COMMON_ORG_UNIT_ID;

        /// <summary>
        /// Id of the <see cref="OrganizationalUnit"/> the user should be shown
        /// </summary>
        public Guid OrgUnit{
            get{
                return m_OrgUnit;
            }
            set{
                m_OrgUnit = value;
            }
        }

        /// <summary>
        /// Nullable so that "not given" stays distinct from Guid.Empty.
        /// </summary>
        [CmDataMember(MemberName = "OrgUnit2")]
        [ProtoMember(3)]
        private Guid? m_OrgUnit2;

        /// <summary>
        /// Second Id of the <see cref="OrganizationalUnit"/> the user should be shown
        /// Is used in UnitTests for JSON serialization verification
        /// </summary>
        public Guid? OrgUnit2{
            get{
                return m_OrgUnit2;
            }
            set{
                m_OrgUnit2 = value;
            }
        }

        /// <summary>
        /// Hands itself to the module's method for this command type, so the module needs no type
        /// switch.
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module) {
            if (module == null) {
                throw new ArgumentNullException("module");
            }
            return module.AddHistory(this);
        }

        /// <summary>
        /// Returns a debug string
        /// </summary>
        public override string ToString() {
            // The list may be null after deserialization, which counts as 0. Example: three
            // entries give "Add History (3): <first entry>, ...".
            int count = m_HistoryEntries == null ? 0 : m_HistoryEntries.Count;
            string result = "Add History (" + count + ")";
            if (count > 0) {
                result += ": " + m_HistoryEntries[0];
            }
            if (count > 1) {
                result += ", ...";
            }
            return result;
        }
    }

    /// <summary>
    /// Response of a <see cref="AddHistoryCommand"/>
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    [CmDataContract]
    public class AddHistoryResult : CmUserResultBase {
    }
}
