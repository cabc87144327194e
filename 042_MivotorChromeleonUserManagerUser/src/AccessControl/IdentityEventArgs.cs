/*
 * Wraps a single identity as event data. The constructor rejects null, so handlers can read
 * Identity without a null check.
 */
using System;

using Mivotor.Chromeleon.Common.UserManagement.Data;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AccessControl
{
	public class IdentityEventArgs : EventArgs
	{
		#region Public Properties

		public IIdentity Identity { get { return m_Identity; } }
		#endregion Public Properties

		#region Construction

		public IdentityEventArgs(IIdentity identity)
		{
			if (identity == null) {	throw new ArgumentNullException("identity"); }
			m_Identity = identity;
		}

		#endregion Construction

		#region Private Fields

		/// <summary>
		/// Set only in the constructor and never exposed for writing, so it holds one identity for
		/// the object's lifetime.
		/// </summary>
		IIdentity m_Identity;
		#endregion Private Fields
	}
}
