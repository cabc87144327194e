/*
 * Carries a change to an organizational unit's global policies to a user-management module, which
 * applies it in SetGlobalPolicies. The same policies set can be supplied either directly or
 * through a GlobalPolicies wrapper, because both properties share one field. The command also
 * holds privileged-action settings and lists of actions to change or delete, plus five
 * per-category policy objects. Only the first five fields are written by protobuf-net; the
 * category policies are carried only by the CmDataMember contract.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [CmDataContract]
    public class SetGlobalPoliciesCommand : CmUserCommandBase
    {
        public SetGlobalPoliciesCommand()
        {
        }

        /// <summary>
        /// Fills the same field that the GlobalPolicies overload below fills, so the two
        /// constructors differ only in the form in which the caller supplies the policies.
        /// </summary>
        public SetGlobalPoliciesCommand(Guid orgUnitId, PoliciesSet policiesSet)
        {
            this.OrgUnitId = orgUnitId;
            this.PoliciesSet = policiesSet;
        }

        public SetGlobalPoliciesCommand(Guid orgUnitId, GlobalPolicies policies)
        {
            this.OrgUnitId = orgUnitId;
            this.Policies = policies;
        }

        public Guid OrgUnitId
        {
            get { return m_OrgUnitId; }
            set { m_OrgUnitId = value; }
        }

        public PoliciesSet PoliciesSet
        {
            get { return m_PoliciesSet; }
            set { m_PoliciesSet = value; }
        }

        /// <summary>
        /// Reads and writes m_PoliciesSet, the field behind PoliciesSet. The getter builds a new
        /// GlobalPolicies around the stored set on each call, and setting null clears that set.
        /// </summary>
        public GlobalPolicies Policies
        {
            get { return m_PoliciesSet == null ? null : new GlobalPolicies(m_PoliciesSet); }
            set { m_PoliciesSet = value == null ? null : value.PoliciesSet; }
        }

        public PoliciesSet ChangePrivilegedActionSettings
        {
            get { return m_ChangePrivilegedActionSettings; }
            set { m_ChangePrivilegedActionSettings = value; }
        }

        /// <summary>
        /// Getter creates an empty list if none exists. Setter copies the given sequence into a new
        /// list, and null resets the field, so the next read yields an empty list again.
        /// </summary>
        public IEnumerable<PrivilegedAction> ChangePrivilegedActions
        {
            get
            {
                if (m_ChangePrivilegedActions == null)
                    m_ChangePrivilegedActions = new List<PrivilegedAction>();
                return m_ChangePrivilegedActions;
            }
            set
            {
                if (value == null)
                    m_ChangePrivilegedActions = null;
                else
                    m_ChangePrivilegedActions = new List<PrivilegedAction>(value);
            }
        }

        /// <summary>
        /// Same lazy creation and copy-on-set rules as ChangePrivilegedActions.
        /// </summary>
        public IEnumerable<string> DeletePrivilegedActions
        {
            get
            {
                if (m_DeletePrivilegedActions == null)
                    m_DeletePrivilegedActions = new List<string>();
                return m_DeletePrivilegedActions;
            }
            set
            {
                if (value == null)
                    m_DeletePrivilegedActions = null;
                else
                    m_DeletePrivilegedActions = new List<string>(value);
            }
        }

        /// <summary>
        /// Dispatches to the module's SetGlobalPolicies handler.
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
        {
            if (module == null)
                throw new ArgumentNullException("module");
            return module.SetGlobalPolicies(this);
        }

        public NetworkPolicies NetworkPolicies
        {
            get { return m_NetworkPolicies; }
            set { m_NetworkPolicies = value; }
        }

        public InstrumentPolicies InstrumentPolicies
        {
            get { return m_InstrumentPolicies; }
            set { m_InstrumentPolicies = value; }
        }

        public SecurityPolicies SecurityPolicies
        {
            get { return m_SecurityPolicies; }
            set { m_SecurityPolicies = value; }
        }

        public ProcessingPolicies ProcessingPolicies
        {
            get { return m_ProcessingPolicies; }
            set { m_ProcessingPolicies = value; }
        }

        public ReportingPolicies ReportingPolicies
        {
            get { return m_ReportingPolicies; }
            set { m_ReportingPolicies = value; }
        }

        /// <summary>
        /// Protobuf field numbers and CmDataMember names fix the serialized form, so renumbering or
        /// renaming a field breaks compatibility with the other side.
        /// </summary>
        [CmDataMember(MemberName = "OrgUnitId")]
        [ProtoMember(1)]
        private Guid m_OrgUnitId;

        [ProtoMember(2)]
        [CmDataMember(MemberName = "PoliciesSet")]
        private PoliciesSet m_PoliciesSet;

        [CmDataMember(MemberName = "ChangePrivilegedActionSettings")]
        [ProtoMember(3)]
        private PoliciesSet m_ChangePrivilegedActionSettings;

        [CmDataMember(MemberName = "ChangePrivilegedActions")]
        [ProtoMember(4, OverwriteList = true)]
        private List<PrivilegedAction> m_ChangePrivilegedActions;

        /// <summary>
        /// Note that the data member name is singular, unlike the property name.
        /// </summary>
        [ProtoMember(5, OverwriteList = true)]
        [CmDataMember(MemberName = "DeletePrivilegedAction")]
        private List<string> m_DeletePrivilegedActions;

        /// <summary>
        /// No ProtoMember, so with UseProtoMembersOnly this and the following category fields are
        /// absent from the protobuf form.
        /// </summary>
        [CmDataMember(MemberName = "InstrumentPolicies")]
        private InstrumentPolicies m_InstrumentPolicies;

        [CmDataMember(MemberName = "SecurityPolicies")]
        private SecurityPolicies m_SecurityPolicies;

        [CmDataMember(MemberName = "ReportingPolicies")]
        private ReportingPolicies m_ReportingPolicies;

        [CmDataMember(MemberName = "ProcessingPolicies")]
        private ProcessingPolicies m_ProcessingPolicies;

        [CmDataMember(MemberName = "NetworkPolicies")]
        private NetworkPolicies m_NetworkPolicies;
    }
}
