using System;
using Mivotor.Chromeleon.Common.UserManagement.Commands;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    /// <summary>
    /// Module-side implementation of <see cref="GetForbiddenUserNamesCommand"/>.
    /// </summary>
    /// <remarks>
    /// Note that the XML module intentionally provides some proprietary
    /// objects and methods, solely for the purpose of testing, so keep
    /// the XmlCmUserModule public.
    /// </remarks>
    internal class GetForbiddenUserNamesCommandExecutor
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public GetForbiddenUserNamesCommandExecutor(XmlCmUserModule module, GetForbiddenUserNamesCommand command)
        {
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            this.m_Module = module;
            this.m_Command = command;
            this.m_Result = new GetForbiddenUserNamesResult();
        }

        /// <summary>
        /// The current module.
        /// </summary>
        public XmlCmUserModule Module
        {
            get { return this.m_Module; }
        }

        /// <summary>
        /// The command being executed.
        /// </summary>
        public GetForbiddenUserNamesCommand Command
        {
            get { return m_Command; }
        }

        /// <summary>
        /// The result of the command. To be returned to the caller.
        /// </summary>
        public GetForbiddenUserNamesResult Result
        {
            get { return this.m_Result; }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        public void Execute()
        {
            // Returns the module's list of forbidden user names directly. This command takes no
            // input and changes nothing, so running it again gives the same entries as long as the
            // module's list stays the same.
            this.Result.Entries = this.Module.ForbiddenUserNames;
        }

        /// <summary>
        /// The data module (not owned).
        /// </summary>
        private XmlCmUserModule m_Module;

        /// <summary>
        /// The command being executed (not owned).
        /// </summary>
        private GetForbiddenUserNamesCommand m_Command;

        /// <summary>
        /// Result data.
        /// </summary>
        private GetForbiddenUserNamesResult m_Result;
    }
}
