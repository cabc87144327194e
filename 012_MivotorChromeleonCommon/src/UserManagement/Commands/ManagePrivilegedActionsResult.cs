namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using System;
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Common.Serialization;
    using ProtoBuf;

    /// <summary>
    /// The <see cref="ManagePrivilegedActionsResult"/> provides information for active and inactive privileged actions and contains special rules (policies) applied to them.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [CmDataContract]
    public class ManagePrivilegedActionsResult : CmUserResultBase
    {
        /// <summary>
        /// Keyed by privileged action guid; OverwriteList replaces the whole dictionary content on
        /// deserialization.
        /// </summary>
        [ProtoMember(1, OverwriteList = true)]
        [CmDataMember(MemberName = "PrivilegedActionSettings")]
        private Dictionary<Guid, PoliciesSet> m_PrivilegedActionSettings;

        /// <summary>
        /// Each key maps to a list of actions, so one guid can group several PrivilegedAction
        /// entries.
        /// </summary>
        [CmDataMember(MemberName = "PrivilegedActions")]
        [ProtoMember(2, OverwriteList = true)]
        private Dictionary<Guid, List<PrivilegedAction>> m_PrivilegedActions;

        #region ● constructor

        /// <summary>
        /// Constructs <see cref="ManagePrivilegedActionsResult"/> 
        /// </summary>
        public ManagePrivilegedActionsResult()
        {
        }

        #endregion

        #region public

        /// <summary>
        /// All groups of privileged actions.
        /// The key is the guid of the privileged action which are available in the system
        /// </summary>
        public IDictionary<Guid,List<PrivilegedAction>> PrivilegedActions
        {
            // Lazily creates an empty dictionary; both branches return the same field, so the
            // result is never null.
            get
            {
                if (m_PrivilegedActions == null)
                {
                    m_PrivilegedActions = new Dictionary<Guid, List<PrivilegedAction>>();
                }
                else
                {
                    return m_PrivilegedActions;
                }

                return m_PrivilegedActions;
            }
            // The setter copies the outer dictionary only; the inner lists are shared with the
            // caller's dictionary.
            set { m_PrivilegedActions = value == null ? null : new Dictionary<Guid,List<PrivilegedAction>>(value); }
        }

        /// <summary>
        /// Dictionary of privileged actions and their details.
        /// Only keys which are part of the queried privileged actions as part of <see cref="ManagePrivilegedActionsCommand"/> 
        /// will be provided in this dictionary.
        /// </summary>
        public IDictionary<Guid, PoliciesSet> PrivilegedActionSettings
        {
            // Never returns null; an absent or null-assigned field becomes an empty dictionary on
            // first read.
            get
            {
                if (m_PrivilegedActionSettings == null)
                {
                    m_PrivilegedActionSettings = new Dictionary<Guid, PoliciesSet>();
                }

                return m_PrivilegedActionSettings;
            }
            set { m_PrivilegedActionSettings = value == null ? null : new Dictionary<Guid, PoliciesSet>(value); }
        }

        #endregion
    }
}
