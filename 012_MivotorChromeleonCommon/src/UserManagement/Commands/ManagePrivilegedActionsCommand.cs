namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System;
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Common.UserManagement.Service;
    using Mivotor.Common.Serialization;
    using ProtoBuf;

    /// <summary>
    /// The <see cref="ManagePrivilegedActionsCommand"/> allows adding, changing, or removing privileged actions 
    /// and allows to pass data around related to active and inactive privileged actions and to special rules (policies) applied to them.
    /// Privileged action are identified and matched by their Guid. 
    /// </summary>
    [CmDataContract]
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ManagePrivilegedActionsCommand : CmUserCommandBase
    {
        /// <summary>
        /// Determine active privileged actions or query privileged actions
        /// A list of privileged action guids the caller wants to be active
        /// Not part of <see cref="ManagePrivilegedActionsResult"/>
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        [CmDataMember(MemberName = "WantPrivilegedActions")]
        private List<Guid> m_WantPrivilegedActions; 

        /// <summary>
        /// Determine the special policies applied on privileged actions
        /// A list of privileged action guids the caller wants special policies
        /// Not part of <see cref="ManagePrivilegedActionsResult"/>
        /// </summary>
        [ProtoMember(2, OverwriteList = true)]
        [CmDataMember(MemberName = "WantPrivilegedActionSettings")]
        private List<Guid> m_WantPrivilegedActionSettings;

        #region ● constructor

        /// <summary>
        /// Constructs <see cref="ManagePrivilegedActionsCommand"/> 
        /// </summary>
        public ManagePrivilegedActionsCommand()
        {
        }

        #endregion

        #region public

        /// <summary>
        /// Guids of the privileged actions that are requested
        /// </summary>
        public IEnumerable<Guid> WantPrivilegedActions
        {
            // Lazily creates an empty list, so callers never see null here even after a null
            // assignment or an empty message.
            get
            {
                if (m_WantPrivilegedActions == null)
                {
                    m_WantPrivilegedActions = new List<Guid>();
                }

                return m_WantPrivilegedActions;
            }
            // Assigning null is allowed; the next get then replaces it with an empty list.
            set { m_WantPrivilegedActions = value == null ? null : new List<Guid>(value); }
        }

        /// <summary>
        /// Guids of the privileged actions for which requested password policies shall be returned.
        /// </summary>
        public IEnumerable<Guid> WantPrivilegedActionSettings
        {
            // Same lazy creation as WantPrivilegedActions; the two lists are independent and may
            // overlap.
            get
            {
                if (m_WantPrivilegedActionSettings == null)
                {
                    m_WantPrivilegedActionSettings = new List<Guid>();
                }

                return m_WantPrivilegedActionSettings;
            }
            set { m_WantPrivilegedActionSettings = value == null ? null : new List<Guid>(value); }
        }

        #endregion

        /// <summary>
        /// Double dispatch: the command selects the module operation that handles it, so the server
        /// needs no type switch.
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
        {
            if (module == null)
            {
                // A null module is rejected before dispatch rather than failing inside the call.
                throw new ArgumentNullException("module");
            }

            return module.ManagePrivilegedActions(this);
        }
    }
}
