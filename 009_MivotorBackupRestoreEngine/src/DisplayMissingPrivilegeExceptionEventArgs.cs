/*
 * Wraps a MissingPrivilegeException in event arguments so a handler receives it; only the
 * constructor sets it.
 */
using System;
using Mivotor.Chromeleon.Common.UserManagement.Core;

namespace Mivotor.BackupRestore.Engine
{
	public class DisplayMissingPrivilegeExceptionEventArgs : EventArgs
	{
		public DisplayMissingPrivilegeExceptionEventArgs(MissingPrivilegeException missingPrivilegeException)
		{
			MissingPrivilegeException = missingPrivilegeException;
		}

		public MissingPrivilegeException MissingPrivilegeException { get; private set; }
	}
}
