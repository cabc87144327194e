using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands {
    /// <summary>
    /// Sets new password policies
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    [CmDataContract]
    public class ChangePoliciesCommand : CmUserCommandBase {

        /// <summary>
        /// Carried only by the CmData serializer; the protobuf contract includes only
        /// m_ChangePolicies.
        /// </summary>
        [CmDataMember(MemberName = "Policies")]
        private Policies m_Policies;

      /// <summary>
      /// Keys are organizational unit ids, so one command can set policies for several units.
      /// </summary>
      [CmDataMember(MemberName = "UserDbPolicies", KnownType = typeof(PoliciesSet))]
      [ProtoMember(1)]
      private Dictionary<Guid, PoliciesSet> m_ChangePolicies;

        private ChangePoliciesCommand() {
        }

        /// <summary>
        /// Creates an instance of <see cref="ChangePoliciesCommand"/>
        /// </summary>
        public ChangePoliciesCommand(Policies policies) {
            if (policies == null) {
                throw new ArgumentNullException("policies");
            }
            m_Policies = policies;
        }

        /// <summary>
        /// Creates an instance of <see cref="ChangePoliciesCommand"/>
        /// </summary>
        public ChangePoliciesCommand(Guid orgUnitId, PoliciesSet policies) {
            if (policies == null) {
                throw new ArgumentNullException("policies");
            }
            // Each constructor fills exactly one of the two policy fields and leaves the other
            // null, so the handler has to check which one is present.
            m_ChangePolicies = new Dictionary<Guid, PoliciesSet>();
            m_ChangePolicies[orgUnitId] = policies;
        }


        /// <summary>
        /// Policies to be set
        /// </summary>
        public Policies Policies {
            get {
                return m_Policies;
            }
        }

      /// <summary>
      /// Policies to be set, keyed by the id of the organizational unit
      /// </summary>
      public IDictionary<Guid, PoliciesSet> ChangePolicies
      {
        get {
          return m_ChangePolicies;
        }
        set {
          // Stores a copy so the caller's dictionary cannot change the command afterwards. Null
          // stays null rather than becoming empty.
          m_ChangePolicies = value == null ? null : new Dictionary<Guid, PoliciesSet>(value);
        }
      }

      public override CmUserResultBase ExecuteOnModule(ICmUserModule module)  {
            if (module == null) {
                throw new ArgumentNullException("module");
            }
            return module.ChangePolicies(this);
        }

    }

    /// <summary>
    /// Response of a <see cref="ChangePoliciesCommand"/>
    /// </summary>
    [ProtoContract(SkipConstructor = true, UseProtoMembersOnly = true)]
    [CmDataContract]
    public class ChangePoliciesResult : CmUserResultBase {
    }
}
