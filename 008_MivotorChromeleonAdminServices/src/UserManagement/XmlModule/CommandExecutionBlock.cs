using System;
using Mivotor.Chromeleon.Common.UserManagement.Commands;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    /// <summary>
    /// Mark the execution of a user management command
    /// This allows the module to know which command is being executed
    /// </summary>
    internal class CommandExecutionBlock : IDisposable
    {
        private XmlCmUserModule m_Module;
        private CmUserCommandBase m_Command;

        public CommandExecutionBlock( XmlCmUserModule module, CmUserCommandBase command )
        {
            m_Module = module;
            m_Command = command;

            if (m_Module != null)
            {
                m_Module.CurrentCommand = command;

                // command is dereferenced here, so a null command with a non-null module throws.
                XmlCmUserModule.Log.Debug("XmlCmUserModule: " + command.GetType().Name + ":\n" + command.ToString());
            }
        }

        public void Dispose()
        {
            if (m_Module != null)
            {
                // Resets to null rather than restoring a previous command, so nested blocks leave
                // no current command after the inner one ends.
                m_Module.CurrentCommand = null;
            }
        }
    }
}
