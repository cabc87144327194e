/*
 * Carries a service-control request, made of an optional target id, a list of command strings and
 * named parameter values, to a user-management module through protobuf-net serialization.
 * ExecuteOnModule hands the command to the module's ServiceControl method. HasTarget lets a
 * receiver decide whether the command applies to it.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Service;

namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    /// <summary>
    /// SkipConstructor means deserialization runs no constructor, so the list and dictionary fields
    /// may stay null until a getter creates them.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    public class ServiceControlCommand : CmUserCommandBase
    {
        public ServiceControlCommand()
        {
        }

        public string TargetId
        {
            get { return m_TargetId; }
            set { m_TargetId = value; }
        }

        /// <summary>
        /// Created on first access, so callers can add to it directly without a null check.
        /// </summary>
        public IList<string> Commands
        {
            get
            {
                if (m_Commands == null)
                    m_Commands = new List<string>();
                return m_Commands;
            }
        }

        public Dictionary<string, string> ParameterValues
        {
            get
            {
                if (m_ParameterValues == null)
                    m_ParameterValues = new Dictionary<string, string>();
                return m_ParameterValues;
            }
        }

        /// <summary>
        /// Hands this command to the module's own ServiceControl handler and returns whatever
        /// result that produces.
        /// </summary>
        public override CmUserResultBase ExecuteOnModule(ICmUserModule module)
        {
            if (module == null)
                throw new ArgumentNullException("module");
            return module.ServiceControl(this);
        }

        /// <summary>
        /// Determines whether a commands has a specific target.
        /// </summary>
        /// <param name="moduleId">The module id of the target.</param>
        /// <returns><c>true</c> for commands without a target at all, otherwise the result
        /// of comparing the specified module id.</returns>
        public bool HasTarget(string moduleId)
        {
            if (String.IsNullOrEmpty(m_TargetId))
                return true; // commands without a target are executed everywhere.

            // Invariant-culture, case-insensitive comparison: a target of "PC1" matches a module
            // id of "pc1".
            if (m_TargetId.Equals(moduleId, StringComparison.InvariantCultureIgnoreCase))
                return true;

            // A target that UserManagerConst recognizes as a local host address also counts as a
            // match, whatever the module id is.
            if (UserManagerConst.IsLocalHostAddress(m_TargetId))
                return true;

            return false;
        }

        [ProtoMember(1)]
        private string m_TargetId;

        [ProtoMember(2)]
        private List<string> m_Commands;

        /// <summary>
        /// OverwriteList makes deserialization replace an existing dictionary instead of merging
        /// into it.
        /// </summary>
        [ProtoMember(3, OverwriteList = true)]
        private Dictionary<string, string> m_ParameterValues;
    }
}
