using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities
{
	/// <summary>
	/// Provides extensions for working with <see cref="IDataItem"/> objects.
	/// </summary>
	public static partial class DataItemExtensions
	{
		/// <summary>
		/// Checks the specified item and returns a indicating whether
		/// the item has been electronically signed.
		/// </summary>
		/// <param name="dataItem">The item to check.</param>
		/// <returns>
		/// True if the item or one of its parent items is electronically
		/// signed. Otherwise false.
		/// </returns>
		public static bool IsSigned(this IDataItem dataItem)
		{
			if (dataItem == null) return false;

			// A sequence is its own signing scope. Any other item is judged by the sequence that
			// contains it, and an item with no sequence is never signed.
			var sequence = dataItem as ISequence ?? dataItem.Sequence;
			return (sequence != null && sequence.ElectronicSignature.Status != SignatureStatus.None);
		}

		/// <summary>
		/// Checks if the item includes an electronic report that was modified but not yet saved.
		/// If it does, only that electronic report is visible in the data browser, with no
		/// trace of the signing process.
		/// </summary>
		/// <param name="dataItem">The item to check.</param>
		/// <returns>True, if the item contains a modified, unsaved EReport</returns>
		public static bool ContainsModifiedElectronicReport(this IDataItem dataItem)
		{
			if (dataItem == null) return false;

			ISequence sequence = dataItem as ISequence ?? dataItem.Sequence;
			if (sequence == null) return false;

			// Only the first electronic report is checked. If there are no reports, there is no
			// modified report.
			if (sequence.ElectronicReports.Count == 0) return false;

			IElectronicReport report = sequence.ElectronicReports[0];

			//Check if the property Transaction is set. If it is set, 
			//the SaveToNewRevision or the SaveToTransaction was called on the DataItem.
			//So it contains a modified EReport that has not been saved yet.
			if (report.Transaction != null) return true;

			return false;
		}

		/// <summary>
		/// Returns the target item. If the item is redirected this is the object
		/// the redirectUri is pointing to if this refers to a loadbalancing scenario
		/// otherwise this is the parent item of the passed <see cref="IDataItem"/> object.
		/// </summary>
		public static IDataItem WorkingDataItem(this IDataItem dataItem)
		{
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			IDataItem workingDataItem = null;
			IRedirectInfo redirectInfo;
			// The null test repeats the guard above and is always true here. The real condition is
			// that redirect info exists and the redirection rule holds; otherwise the method falls
			// through and returns the item itself.
			if (dataItem != null && dataItem.TryGetRedirectInfo(out redirectInfo) && RequiresRedirection(redirectInfo))
			{
				Uri itemUri = redirectInfo.RedirectUrl;
				try
				{
					workingDataItem = ItemCache.GetItem(itemUri); // Get the cached
				}
				catch (Exception ex)
				{
					// If the database cannot be reached, return the original item right away
					// instead of trying to reload from the server. Any other exception leaves
					// workingDataItem null and falls through to the reload path below.
					if (ex.IsDatabaseConnectException())
					{
						return dataItem;
					}
				}

				if (workingDataItem == null)
				{
					// Never retrieved item, maybe new -> reload from server
					itemUri.ReloadParentUri();

					ItemCache.TryGetItem(itemUri, out workingDataItem); // Retrieve from server
				}

				if (workingDataItem != null)
				{
					try
					{
						// If an external change is found, the cached target is refreshed before it
						// is returned. If the row is gone or the database is unreachable, the
						// target is dropped and the caller gets the original item. Any other
						// exception keeps the cached target unchanged.
						if (workingDataItem.HasChangedExternally())
						{
							workingDataItem.Reload(ItemReloadOptions.ForceReload); // Reload changed externally
						}
					}
					catch (NoDataRowException)
					{
						workingDataItem = null;
					}
					catch (Exception ex)
					{
						if (ex.IsDatabaseConnectException())
						{
							workingDataItem = null;
						}
					}
				}
			}

			// Never returns null. When no target can be resolved, the passed item itself is the
			// working item.
			return workingDataItem ?? dataItem;
		}

		/// <summary>
		/// Returns true if the <see cref="IRedirectInfo"/> object exists.
		/// <para>If the item is not cached reload its parent.</para>
		/// </summary>
		public static bool TryGetRedirectInfo(this IDataItem dataItem, out IRedirectInfo redirectInfo)
		{
			redirectInfo = null;
			if (dataItem != null)
			{
				bool retryNeeded = false;
				try
				{
					redirectInfo = dataItem.RedirectInfo;
				}
				catch (NoDataRowException)
				{
					// A missing data row means the local copy is stale. Reloading the parent
					// hierarchy and fetching the item again may restore its redirect info. Any
					// other failure is treated as having no redirect info.
					retryNeeded = true; // Try to launch a .ReloadParent()
				}
				catch
				{
					redirectInfo = null;
				}

				if (retryNeeded)
				{
					try
					{
						Uri itemUrl = dataItem.Url;
						// ReloadParentUri walks up from the item's own URL, so the cache entry for
						// this URL is refreshed before TryGetItem reads it again.
						itemUrl.ReloadParentUri();

						IDataItem parentItem;
						if (ItemCache.TryGetItem(itemUrl, out parentItem))
						{
							redirectInfo = parentItem.RedirectInfo;
						}
					}
					catch
					{
						redirectInfo = null;
					}
				}
			}
			// Every failure path above leaves redirectInfo null, so this returns false instead of
			// throwing.
			return redirectInfo != null;
		}

		/// <summary>
		/// Reloads all items in the hierarchy of the passed <see cref="IDataItem"/> object.
		/// </summary>
		/// <param name="dataItem">The data item.</param>
		/// <exception cref="ArgumentNullException"><paramref name="dataItem"/> is a <c>null</c> reference.</exception>
		public static void ReloadParent(this IDataItem dataItem)
		{
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			dataItem.Url.ReloadParentUri();
		}

		/// <summary>
		/// Reloads all items in the hierarchy of the passed <see cref="Uri"/>.
		/// </summary>
		/// <param name="itemUri">The item URI.</param>
		public static void ReloadParentUri(this Uri itemUri)
		{
			if (itemUri == null) throw new ArgumentNullException("itemUri");

			// Walks up one segment at a time. Only the nearest ancestor the cache can resolve is
			// reloaded from the server, and then the loop stops. A root URI has a single "/"
			// segment, so it is never reloaded itself.
			while ((itemUri != null) && (itemUri.Segments.Length > 1))
			{
				Uri parentUri = itemUri.ParentUri();
				if (parentUri != null)
				{
					try
					{
						IDataItem parentItem = ItemCache.GetItem(parentUri);
						if (parentItem != null)
						{
							parentItem.Reload(ItemReloadOptions.ForceReload);
							return;
						}
					}
					catch (ItemNotFoundException)
					{
					}
					catch
					{
						// Any other failure stops the walk without reloading and without
						// rethrowing.
						return;
					}
				}
				itemUri = parentUri;
			}
		}

		/// <summary>
		/// Checks if the passed item requires redirection.
		/// <para>Attention: Returns false if redirection information are not available.</para>
		/// </summary>
		public static bool RequiresRedirection(this IDataItem dataItem)
		{
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			IRedirectInfo redirectInfo;
			return (dataItem.TryGetRedirectInfo(out redirectInfo) && RequiresRedirection(redirectInfo));
		}
		/// <summary>
		/// Checks if the passed item requires redirection.
		/// <para>Attention: Returns false if redirection information are not available.</para>
		/// </summary>
		public static bool RequiresRedirection(this IRedirectInfo redirectInfo)
		{
			// Redirection is needed when a target URL exists and one of three holds: there is no
			// original item ID (an all-empty Guid), the target host is local, or the item uses an
			// MS device. Without a RedirectUrl this returns false in every case, even when the
			// other flags are set.
			return (redirectInfo != null && redirectInfo.RedirectUrl != null && (redirectInfo.OriginalItemId == Guid.Empty || redirectInfo.RedirectUrl.Host.IsHostLocal() || redirectInfo.UsesMSDevice));
		}

		/// <summary>
		/// Checks if the passed item is a redirected one.
		/// <para>Attention: Returns false if redirection information are not available.</para>
		/// </summary>
		public static bool IsRedirected(this IDataItem dataItem)
		{
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			IRedirectInfo redirectInfo;
			return (dataItem.TryGetRedirectInfo(out redirectInfo) && IsRedirected(redirectInfo));
		}

		/// <summary>
		/// Checks if the passed item is a redirected one.
		/// <para>Attention: Returns false if redirection information are not available.</para>
		/// </summary>
		public static bool IsRedirected(IRedirectInfo redirectInfo)
		{
			// An item counts as redirected only when it has an OriginalUrl and no RedirectUrl. An
			// item with a RedirectUrl is therefore never "redirected" here, even though it may
			// still require redirection.
			return (redirectInfo != null && redirectInfo.RedirectUrl == null && redirectInfo.OriginalUrl != null);
		}

		/// <summary>
		/// Checks if the loadbalancer master is online (i.e. pointed by chromeleon server).
		/// </summary>
		public static bool IsMasterLoadBalancerOnline(this IDataSource dataSource)
		{
			if (dataSource == null)
				throw new ArgumentNullException("dataSource");

			// Returns true only for a load-balanced DataSource whose connection adapter has a load
			// balancer. Every other case reports the master as offline.
			if (dataSource.IsLoadBalanced)
			{
				DataSource dataSourceImpl = dataSource as DataSource;
				if (dataSourceImpl != null)
				{
					DbConnectionAdapter adapter = dataSourceImpl.ConnectionAdapter as DbConnectionAdapter;
					if (adapter != null && adapter.DataVaultLoadBalancer != null)
					{
						return adapter.DataVaultLoadBalancer.IsMasterOnline;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Checks if the passed <see cref="IDataItem"/> is downloaded from a remote (i.e. load balanced) site.
		/// </summary>
		public static bool IsDownloaded(this IDataItem dataItem)
		{
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			IRedirectInfo redirectInfo;
			return (dataItem.TryGetRedirectInfo(out redirectInfo) && IsDownloaded(redirectInfo));
		}
		/// <summary>
		/// Checks if the passed <see cref="IDataItem"/> is downloaded from a remote (i.e. load balanced) site.
		/// </summary>
		public static bool IsDownloaded(IRedirectInfo redirectInfo)
		{
			// Having either URL is enough, so every item that is redirected or requires
			// redirection also counts as downloaded.
			return (redirectInfo != null && (redirectInfo.RedirectUrl != null || redirectInfo.OriginalUrl != null));
		}

		#region PrivilegedAction

		/// <summary>
		/// Checks if the passed <see cref="IDataItem"/> object support the privileged action API usage.
		/// </summary>
		public static bool PrivilegedActionsEnabled(this IDataItem item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			IDataSource dataSource = item.DataSource;
			if (dataSource == null)
			{
				return false;
			}
			Chromeleon7DataVaultSettings dataSettings;
			IRedirectInfo redirectInfo;
			// In a controller vault, an item with an OriginalUrl is being browsed from a remote
			// source, so the settings of the original vault decide. Otherwise the local effective
			// settings decide.
			if (dataSource.IsControllerVault && item.TryGetRedirectInfo(out redirectInfo) && redirectInfo != null && redirectInfo.OriginalUrl != null)
			{
				//We are browsing a remote data source 
				dataSettings = redirectInfo.OriginalDataVaultSettings;
			}
			else
			{
				dataSettings = dataSource.EffectiveSettings as Chromeleon7DataVaultSettings;
			}

			if (dataSettings == null) return false;
			// Both the item audit trail and privileged actions must be enabled. If the settings
			// are missing or of another type, the result is false.
			return dataSettings.ItemAuditTrailEnabled && dataSettings.PrivilegedActionsEnabled;
		}

		/// <summary>
		/// Gets an <see cref="IPrivilegedAction"/> object, identified by a certain <paramref name="privilegeId"/> with rights to access a specific <see cref="IDataItem"/>. 
		/// </summary>
		/// <param name="dataItem">The <see cref="IDataItem"/> instance to evaluate the privileged action for.</param>
		/// <param name="privilegeId">The identifier of the privilege.</param>
		/// <returns><see cref="IPrivilegedAction"/> object with rights to access a specific <see cref="IDataItem"/> and identified by a certain<paramref name="privilegeId"/>.</returns>
		/// <exception cref="ArgumentNullException">One or more input parameters are <c>null</c>.</exception>
		/// <exception cref="DatabaseConnectException">An error occurred while accessing the data source.</exception> 
		public static IPrivilegedAction GetPrivilegedActionByPrivilegeId(this IDataItem dataItem, string privilegeId)
		{
			if (dataItem == null)
			{
				throw new ArgumentNullException("dataItem");
			}
			IDataItem[] dataItems = { dataItem };
			IEnumerable<IPrivilegedAction> privilegedActions = dataItems.GetPrivilegedActionsByPrivilegeId(new string[] { privilegeId });
			// SingleOrDefault returns null when no action matches and throws if more than one
			// action comes back for this single item and ID.
			return privilegedActions.SingleOrDefault();
		}

		/// <summary>
		/// Gets an <see cref="IEnumerable<IPrivilegedAction>"/> object identified by a key that combines the user name and a certain <paramref name="privilegeId"/> and that provides rights to access the provided <see cref="IDataItem"/> objects. Returns empty result set if no privileged action exists for a certain privilege ID . 
		/// </summary>
		/// <param name="dataItems">The <see cref="IDataItem"/> instances to evaluate the privileged actions for.</param>
		/// <param name="privilegeIds">Collection of privileged action identifiers</param>
		/// <returns>An <see cref="IEnumerable<IPrivilegedAction>"/> object identified by a key that combines the user name and a certain <paramref name="privilegeId"/> and provides rights to access certain <see cref="IDataItem">dataItems</see>.</returns>
		/// <exception cref="ArgumentNullException">One or more input parameters are <c>null</c>.</exception>
		/// <exception cref="DatabaseConnectException">An error occurred while accessing the data source.</exception>
		public static IEnumerable<IPrivilegedAction> GetPrivilegedActionsByPrivilegeId(this IEnumerable<IDataItem> dataItems, IEnumerable<string> privilegeIds)
		{
			// The flag selects lookup by privilege ID. GetPrivilegedActionsById passes false to
			// look up by privileged action ID instead.
			return GetPrivilegedActions(dataItems, privilegeIds, true);
		}

		/// <summary>
		/// Gets an <see cref="IEnumerable<IPrivilegedAction>"/> object identified by a key that combines the user name and a certain <paramref name="privilegedActionId"/> and that provides rights to access the provided <see cref="IDataItem"/> objects.Returns empty result set if no privileged action exists for a certain privilegedActionId . 
		/// </summary>
		/// <param name="dataItems">The <see cref="IDataItem"/> instances to evaluate the privileged actions for.</param>
		/// <param name="privilegedActionIds">Collection of privileged action identifiers</param>
		/// <returns>An <see cref="IEnumerable<IPrivilegedAction>"/> object identified by a key that combines the user name and a certain <paramref name="privilegedActionId"/> and provides rights to access certain <see cref="IDataItem">dataItems</see>.</returns>
		public static IEnumerable<IPrivilegedAction> GetPrivilegedActionsById(this IEnumerable<IDataItem> dataItems, IEnumerable<string> privilegedActionIds)
		{
			return GetPrivilegedActions(dataItems, privilegedActionIds, false);
		}

		/// <summary>
		/// The privileged actions of the logged-on user for the ids (privilege ids or privileged
		/// action ids); empty when none of the items lies where privileged actions are enabled.
		/// </summary>
		private static IEnumerable<IPrivilegedAction> GetPrivilegedActions(IEnumerable<IDataItem> dataItems, IEnumerable<string> ids, bool byPrivilegeId)
		{
			if (dataItems == null)
				throw new ArgumentNullException("dataItems");
			if (ids == null)
				throw new ArgumentNullException("ids");

			if (!dataItems.Any(item => item != null && item.PrivilegedActionsEnabled()))
			{
				return Enumerable.Empty<IPrivilegedAction>();
			}
			return byPrivilegeId ? PrivilegedActions.GetByPrivilegeId(ids) : PrivilegedActions.GetById(ids);
		}

		#endregion PrivilegedAction
	}
}
