/*
 * Orders data vaults for display by a chain of rules, each consulted only when the earlier ones
 * tie. Null comes first. In service mode only, non-controller vaults come before controller
 * vaults. Non-legacy types come before Chromeleon6Legacy, local vaults before remote ones, and
 * display name decides the rest.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.UserProfiles;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects {
	public class DataVaultSortComparer : IComparer<IDataSource> {
		/// <summary>
		/// Compares display names, which for remote vaults begin with the upper-cased host prefix
		/// added by DisplayName.
		/// </summary>
		StringNaturalComparer m_NameComparer = new StringNaturalComparer();

		#region IComparer<IDataSource> Members

		/// <summary>
		/// Reference equality covers both-null and same-instance cases. The next two checks then
		/// place a null before any non-null vault.
		/// </summary>
		public int Compare(IDataSource x, IDataSource y) {
			// -- check for References --
			if (x == y)
				return 0;
			if (x == null && y != null)
				return -1;
			if (x != null && y == null)
				return 1;

			// -- in service mode, controller vaults sort last --

			if (UserProfiles.ServiceMode)
			{
				if (!x.IsControllerVault && y.IsControllerVault)
					return -1;

				if (x.IsControllerVault && !y.IsControllerVault)
					return 1;
			}

			// -- sort by type --
			if (x.Type != DataSourceType.Chromeleon6Legacy && y.Type == DataSourceType.Chromeleon6Legacy)
				return -1;

			if (x.Type == DataSourceType.Chromeleon6Legacy && y.Type != DataSourceType.Chromeleon6Legacy)
				return 1;

			// -- bubble local vaults to the top --

			if (DataVaultFavorites.IsLocal(x) && !DataVaultFavorites.IsLocal(y))
				return -1;

			if (!DataVaultFavorites.IsLocal(x) && DataVaultFavorites.IsLocal(y))
				return 1;

			// -- remaining sort by name --
			return m_NameComparer.Compare(x.DisplayName(), y.DisplayName());
		}

		#endregion
	}
}
