/*
 * Answers a request for the forbidden user names by assigning the module's ForbiddenUserNames to
 * the result. Deleting a user adds its name to that set, and creating a user with that name
 * removes it when name reuse is allowed.
 */
using System;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule.ExecCommands
{
	internal class GetForbiddenUserNamesCommandExecutor
	{
		private XmlCmUserModule m_Module;
		private GetForbiddenUserNamesCommand m_Command;
		private GetForbiddenUserNamesResult m_Result;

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

			m_Module = module;
			m_Command = command;
			m_Result = new GetForbiddenUserNamesResult();
		}

		public XmlCmUserModule Module
		{
			get { return (m_Module); }
		}

		public GetForbiddenUserNamesCommand Command
		{
			get { return (m_Command); }
		}

		public GetForbiddenUserNamesResult Result
		{
			get { return (m_Result); }
		}

		public void Execute()
		{
			Result.Entries = Module.ForbiddenUserNames;
		}

	} // class
}
