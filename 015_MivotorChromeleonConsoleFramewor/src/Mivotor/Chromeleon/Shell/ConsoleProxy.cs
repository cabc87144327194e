/*
 * Decides whether data items may undergo an action, and forwards refresh and open-in-studio
 * requests to console objects through the environment obtained from a provider. Taking a data
 * vault offline is decided here by querying the vault for running injections, while every other
 * action is passed to DataTransactionContext. The refresh and studio methods fetch the environment
 * on each call and do nothing when the provider or its environment is null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.ObjectProperties;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.ConsoleFramework.Properties;
using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.Shell {
	public class ConsoleProxy : IConsoleProxy {
		private IConsoleEnvironmentProvider ConsoleEnvironmentProvider { get; set; }

		/// <summary>
		/// The provider is not checked for null; if it is null, the environment-dependent methods
		/// silently do nothing.
		/// </summary>
		public ConsoleProxy(IConsoleEnvironmentProvider consoleEnvironmentProvider) {
			ConsoleEnvironmentProvider = consoleEnvironmentProvider;
		}

		/// <summary>
		/// Returns the CanPerformResult for the specified DataItem and the specified DataItemAction
		/// </summary>
		public CanPerformResult CanPerform(Chromeleon.Data.IDataItem dataItem, DataItemAction action) {
			if (dataItem == null)
				throw new ArgumentNullException("dataItem");

			// TakeOffline is only valid for IDataSource items, and any other item type throws
			// instead of returning a failed result.
			if (action == DataItemAction.TakeOffline) {
				var dataVault = dataItem as IDataSource;
				if (dataVault == null)
					throw new InvalidOperationException(Resources.DataItemActionIsOnlyValidForDataVaultItems);

				// A vault with a running injection reports InUse, while a default CanPerformResult
				// means the action may proceed.
				if (!CanTakeOffline(dataVault))
					return new CanPerformResult(LockedDownState.InUse, Resources.DataVaultIsUsedForDataAcquisition);
				else
					return new CanPerformResult();
			} else
				return DataTransactionContext.CanPerform(dataItem, action);
		}

		/// <summary>
		/// Returns the CanPerformResult for the specified DataItems and the specified DataItemAction
		/// </summary>
		public CanPerformResult CanPerform(IEnumerable<Chromeleon.Data.IDataItem> dataItems, DataItemAction action) {
			if (dataItems == null)
				throw new ArgumentNullException("dataItems");

			if (action == DataItemAction.TakeOffline) {
				// Returns the first failing item's result and stops there, so an empty sequence
				// succeeds; a null element throws from the single-item overload.
				foreach (var item in dataItems) {
					var canPerform = CanPerform(item, action);
					if (!canPerform.Success)
						return canPerform;
				}
				return new CanPerformResult();
			} else
				return DataTransactionContext.CanPerform(dataItems, action);
		}

		/// <summary>
		/// Refresh DataNavigator in background thread
		/// </summary>
		public void BeginRefresh(Uri dataItemUri, bool resetCache = true) {
			// Sends the same arguments as Refresh, URI then resetCache, but through
			// LazyInvokeObjectFeature instead of InvokeObjectFeature.
			var env = ConsoleEnvironmentProvider != null ? ConsoleEnvironmentProvider.ConsoleEnvironment : null;
			if (env != null)
				env.LazyInvokeObjectFeature(ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh, dataItemUri, resetCache);
		}

		/// <summary>
		/// Refresh DataNavigator item and its children
		/// </summary>
		public void Refresh(Uri dataItemUri, bool resetCache = true) {
			var env = ConsoleEnvironmentProvider != null ? ConsoleEnvironmentProvider.ConsoleEnvironment : null;
			if (env != null)
				env.InvokeObjectFeature(ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh, dataItemUri, resetCache);
		}

		/// <summary>
		/// Shows a modal properties dialog box for the specified data item
		/// </summary>
		public System.Windows.Forms.DialogResult ShowItemProperties(Chromeleon.Data.IDataItem item, Control owner, params object[] args) {
			return DataItemHelper.ShowItemProperties(item, owner, args);
		}

		/// <summary>
		/// Returns true if the Sequence is readonly
		/// </summary>
		public bool IsSequenceReadOnly(Chromeleon.Data.ISequence sequence) {
			if (sequence == null)
				throw new ArgumentNullException("sequence");

			return sequence.IsReadOnly(null, null);
		}

		public void OpenStudio(Uri dataItemUri, string channelName) {
			var env = ConsoleEnvironmentProvider != null ? ConsoleEnvironmentProvider.ConsoleEnvironment : null;
			if (env != null) {
				// The studio request is packed as parsed command-line arguments with a single URI
				// and sent to the DataView object rather than the DataNavigator.
				var parsedArguments = new ParsedCommandLineArguments();
				parsedArguments.OpenStudio = true;
				parsedArguments.UriList.Add(dataItemUri);
				parsedArguments.ChannelName = channelName;
				env.LazyInvokeObjectFeature(ConsoleObjectId.DataView, ConsoleFeatures.OpenStudio, parsedArguments);
			}
		}

		private bool CanTakeOffline(IDataSource dataVault) {
			var lockedDownState = LockedDownState.None;

			// A null or inaccessible vault skips the query, so the state stays None and the method
			// returns true.
			if ((dataVault != null) && dataVault.IsAccessible()) {
				//create main groupOperators
				var parentGroup = new InjectionQueryDataModel(LogicalOperator.Or);
				//create stringQueryRule for the Injection Status Group
				var rule1 = new InjectionQueryRule(RuleType.Injection, "injstatus", ComparisonOperator.Equal);
				// A single rule, injstatus equal to Running, is placed under an Or group, so the
				// query returns only running injections.
				rule1.Values.AssignValues(Data.InjectionStatus.Running);
				//add the rules to the groupOperators
				parentGroup.QueryRules.Add(rule1);

				// Any exception from building or running the query is swallowed, which also leaves
				// the result true.
				try {
					var injectionQuery = new Chromeleon.Data.InjectionQuery();
					var queryResults = injectionQuery.Execute(parentGroup, null, dataVault);

					if (queryResults != null) {
						// With eps at 0, the check is exact equality of the status values
						// converted to double, re-checking each returned injection.
						const Double eps = 0;
						foreach (var injection in queryResults) {
							// if an injection is Running, the data vault is locked down
							if (Math.Abs((Double)injection.Status - (Double)Data.InjectionStatus.Running) <= eps) {
								lockedDownState = LockedDownState.SequenceRunning;
								break;
							}
						}
					}
				} catch { }
			}

			return lockedDownState == LockedDownState.None;
		}
	}
}
